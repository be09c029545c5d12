using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A cell of the lesson picker, drawn by its type: a module name (the first header has no
/// module), a free level, a lesson with its mark until it is first chosen, the parent-video cell,
/// coming soon, or blank. A tap reports the cell's data index.
/// </summary>
public class UITeachScrollItem : YScrollerCellView
{
    [SerializeField]
    private Image _img;
    [SerializeField]
    private Text _txtName;
    [SerializeField]
    private Text _txtMark;
    [SerializeField]
    private UIButton _btn;
    [SerializeField]
    private Sprite _imgSuggest;
    [SerializeField]
    private Sprite _imgComingSoon;

    private Callback<int> _onClick;

    public void SetData(UITeachScrollItemData data, Callback<int> onClick)
    {
        // The button is hooked on the first SetData, so the scroller's hidden template never is.
        if (_onClick == null)
        {
            _btn.SetClickCallback(() => _onClick(DataIndex));
        }
        _onClick = onClick;
        _img.gameObject.SetActive(data.Type != EUITEACHLEVELITEMTYPE.Empty && data.Type != EUITEACHLEVELITEMTYPE.ModuleName);
        _img.sprite = data.Type == EUITEACHLEVELITEMTYPE.Suggest ? _imgSuggest : data.Type == EUITEACHLEVELITEMTYPE.ComingSoon ? _imgComingSoon : data.ImgLesson;
        _txtName.text = GetName(data);
        LessonInfo lesson = data.LessonInfo;
        bool showMark = lesson != null && lesson.Mark != null && !PlayerPrefs.HasKey(UITeachLevelChoose.SAVE_KEY_TEACH_LESSON_CLICK + lesson.ID);
        _txtMark.gameObject.SetActive(showMark);
        _txtMark.text = showMark ? lesson.Mark : "";
    }

    private static string GetName(UITeachScrollItemData data)
    {
        switch (data.Type)
        {
            case EUITEACHLEVELITEMTYPE.ModuleName:
                return data.TeachModuleInfo == null ? "开始自主学习" : data.TeachModuleInfo.Data.Name;
            case EUITEACHLEVELITEMTYPE.FreeLevel:
                return DataDef.GetFreeLevelName(data.LevelInfo.LevelID);
            case EUITEACHLEVELITEMTYPE.Normal:
                return data.LessonInfo.Data.Name;
            case EUITEACHLEVELITEMTYPE.Suggest:
                return "家长必看视频";
            case EUITEACHLEVELITEMTYPE.ComingSoon:
                return "敬请期待";
            default:
                return "";
        }
    }
}
