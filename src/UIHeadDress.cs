using UnityEngine;
using UnityFramework;

/// <summary>
/// The head dress screen, opened from the task board: the player's head and the owned
/// decorations. A click selects one, OK wears it, back returns to the board.
/// </summary>
public class UIHeadDress : UIBase
{
    [SerializeField]
    private HeadDisplayer _headDisplayer;
    [SerializeField]
    private MyHeadDressView _headDressView;
    [SerializeField]
    private UIButton _okBtn;
    [SerializeField]
    private UIButton _returnBtn;

    public override void OnCreate()
    {
        base.OnCreate();
        _okBtn.SetClickCallback(OnOkClick);
        _returnBtn.SetClickCallback(OnBackPressed);
        _headDressView.SetHeadDressClick((id, select) => select(id));
    }

    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);
        UserAccountInfo user = ProxyPlayer.Instance.CurrentUserInfo;
        _headDisplayer.Init(user.UserIconId, user.GameInfo.HeadDress, true);
        _headDressView.Init();
        _headDressView.UpdateView();
    }

    public override void OnBackPressed()
    {
        BackTo(EUITYPE.Task);
    }

    private void OnOkClick()
    {
        if (!_handelAble)
        {
            return;
        }
        _handelAble = false;
        _headDressView.OnOkBtnClick(ok => _handelAble = true);
    }
}
