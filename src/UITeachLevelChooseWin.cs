using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// The lesson picker's level window: the lesson's picture and name and a button for each of its
/// levels, videos first. Choosing one saves the lesson and level as the last chosen and enters
/// it as the picker enters a free level: a paid level only once the pay status says it is bought.
/// </summary>
public class UITeachLevelChooseWin : MonoBehaviour
{
    [SerializeField]
    private Image _imgLesson;
    [SerializeField]
    private Text _txtName;
    [SerializeField]
    private UIButton[] _btnLevels;
    [SerializeField]
    private UIButton _btnClose;

    private LessonInfo _lesson;
    private readonly List<LevelInfo> _levels = new List<LevelInfo>();

    private void Awake()
    {
        for (int i = 0; i < _btnLevels.Length; i++)
        {
            int index = i;
            _btnLevels[i].SetClickCallback(() => OnLevelClick(index));
        }
        _btnClose.SetClickCallback(() => Hide(true));
    }

    public void Show(LessonInfo lesson, Sprite lessonImg)
    {
        _lesson = lesson;
        _levels.Clear();
        _levels.AddRange(lesson.VideoLevels);
        _levels.AddRange(lesson.Levels);
        _imgLesson.sprite = lessonImg;
        _txtName.text = lesson.Data.Name;
        for (int i = 0; i < _btnLevels.Length; i++)
        {
            _btnLevels[i].gameObject.SetActive(i < _levels.Count);
            if (i < _levels.Count)
            {
                _btnLevels[i].GetComponentInChildren<Text>().text = _levels[i].Name;
            }
        }
        gameObject.SetActive(true);
    }

    /// <summary>byUser: closed by the player (back), not by a list refresh.</summary>
    public void Hide(bool byUser)
    {
        gameObject.SetActive(false);
    }

    /// <summary>The world position of the lesson's first game level.</summary>
    public Vector3 GetLevel1Pos()
    {
        return _btnLevels[_lesson.VideoLevels.Length].transform.position;
    }

    private void OnLevelClick(int index)
    {
        LevelInfo level = _levels[index];
        string userId = ProxyPlayer.Instance.CurrentUserInfo.Id;
        PlayerPrefs.SetString(UITeachLevelChoose.SAVE_KEY_LAST_LESSON_ID + userId, level.LessonID);
        PlayerPrefs.SetInt(UITeachLevelChoose.SAVE_KEY_LAST_LEVEL_INDEX + userId, index);
        PlayerPrefs.Save();
        if (level.IsFree)
        {
            EnterLevel(level);
            return;
        }
        UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, ui => ProxyPlayer.Instance.CheckSectionPayed((code, buyState, needShowExpireWin) =>
        {
            UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
            if (LoginManager.Instance.DealLoginException(code))
            {
                return;
            }
            if (buyState == ELESSONBUYSTATE.Yes)
            {
                EnterLevel(level);
            }
            else if (buyState == ELESSONBUYSTATE.No || buyState == ELESSONBUYSTATE.Expire)
            {
                UIIntent intent = new UIIntent(EUITYPE.UpgradeDialog);
                intent.PutExtra("showType", buyState == ELESSONBUYSTATE.Expire && needShowExpireWin ? 2 : 1);
                UIManager.Instance.OpenUI(intent);
            }
            else
            {
                CmdNetStageWarring.ShowNoneNetWorkToast();
            }
        }));
    }

    /// <summary>
    /// Past the day's play count a tip says so; a video opens over the loading overlay, a game
    /// behind the game's loading screen.
    /// </summary>
    private void EnterLevel(LevelInfo level)
    {
        if (!GameRest.Instance.PlayTimesPermissions())
        {
            UIIntent tip = new UIIntent(EUITYPE.TipWindow);
            tip.PutExtra("tipWindowType", TipWindowType.Normal);
            tip.PutExtra("content", "你已经完成今天的学习了\n明天再来吧");
            Callback closeCallback = () => UIManager.Instance.CloseUI(EUITYPE.TipWindow);
            tip.PutExtra("btnOkName", "知道了");
            tip.PutExtra("btnOkCallback", closeCallback);
            tip.PutExtra("btnCloseCallback", closeCallback);
            UIManager.Instance.OpenUI(tip);
            return;
        }
        if (level.Type == ELEVELTYPE.Video)
        {
            if (!CmdNetStageWarring.CheckNetStage())
            {
                CmdNetStageWarring.ShowNoneNetWorkToast();
                return;
            }
            UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, ui =>
            {
                UIIntent intent = new UIIntent(EUITYPE.LessonVideo);
                intent.PutExtra("moduleID", level.ModuleID);
                intent.PutExtra("lessonID", level.LessonID);
                intent.PutExtra("levelID", level.LevelID);
                intent.PutExtra("index", level.IndexInLesson);
                intent.PutExtra("url", level.VideoData.Url);
                // The picker closes first: a video without a url goes straight back to a new picker.
                UIManager.Instance.CloseUI(EUITYPE.TeachLevelChoose);
                UIManager.Instance.OpenUI(intent);
            });
            return;
        }
        UIIntent loadingIntent = new UIIntent(EUITYPE.LoadingGame);
        loadingIntent.PutExtra("id", level.LevelID);
        loadingIntent.PutExtra("name", DataDef.GetFreeLevelName(level.LevelID));
        loadingIntent.LoadDoneCallback = ui =>
        {
            GameIntent intent = new GameIntent();
            intent.Type = EGAME_TYPE.Lesson;
            intent.ModuleID = level.ModuleID;
            intent.ID = level.LessonID;
            intent.Index = level.IndexInLesson;
            intent.NeedRookieGuide = ProxyGame.Instance.IsFirstEnter(EGAME_TYPE.Lesson, level.LevelID);
            intent.GameID = level.GameData.Id;
            intent.LevelIndex = level.IndexInGame;
            GameController.Instance.Begin(intent);
        };
        UIManager.Instance.OpenUI(loadingIntent);
    }
}
