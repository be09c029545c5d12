using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// The membership offer shown when paid content is locked: showType 2 for a membership that ran
/// out, 1 otherwise. Nothing is bought here; the dialog only closes.
/// </summary>
public class UIUpgradeDialog : UIBase
{
    [SerializeField]
    private Text _txtContent;
    [SerializeField]
    private UIButton _btnClose;

    public override void OnCreate()
    {
        base.OnCreate();
        _btnClose.SetClickCallback(OnBackPressed);
    }

    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);
        bool expired = intent.ExistExtra("showType") && (int)intent.GetExtra("showType") == 2;
        _txtContent.text = expired ? "会员已过期，续费后继续挑战" : "升级会员，解锁全部挑战练习";
    }

    public override void OnBackPressed()
    {
        UIManager.Instance.CloseUI(this);
    }
}
