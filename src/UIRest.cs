using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// The rest reminder GameRest opens after the user's rest time of play; closing it restarts the count.
/// </summary>
public class UIRest : UIBase
{
    [SerializeField] private Text _txtTip;
    [SerializeField] private UIButton _btnClose;

    public override void OnCreate()
    {
        base.OnCreate();
        _txtTip.text = "玩了很久了，休息一下，保护眼睛吧！";
        _btnClose.SetClickCallback(() => UIManager.Instance.CloseUI(this));
    }

    public override void OnStop()
    {
        base.OnStop();
        BroadcastManager.Broadcast(EngineEvent.ON_REST_UI_CLOSED);
    }
}
