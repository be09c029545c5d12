/*
 * Shared in-game overlay with a back button and a coin display. The back button and the back key
 * broadcast CommonGameTryQuitGame while input is enabled. ChangeUIHandleAble events for this UI
 * type switch input on or off, and the showBtnBack extra shows or hides the button.
 */
using UnityEngine;
using UnityFramework;

public class UIGameCommon : UIBase
{
    [SerializeField]
    private UIButton _btnBack;
    [SerializeField]
    private CoinDisplayer _coinDisplayer;

    public override void OnCreate()
    {
        base.OnCreate();

        _btnBack.SetClickCallback(OnBtnBackClick);
        BroadcastManager.AddListener<bool, EUITYPE>((ushort) UIEvent.ChangeUIHandleAble, SetHandleAble);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        _btnBack.RemoveClickCallback(OnBtnBackClick);
        BroadcastManager.RemoveListener<bool, EUITYPE>((ushort) UIEvent.ChangeUIHandleAble, SetHandleAble);
    }

    public override void OnVisible()
    {
        base.OnVisible();

        // The coin total is read again on each OnVisible, so it is current whenever the overlay
        // shows.
        _coinDisplayer.Init(ProxyPlayer.Instance.CurrentUserInfo.GameInfo.CoinTotal, false);
    }

    protected override void GetIntentHandle(UIIntent intent)
    {
        if (intent.ExistExtra("showBtnBack"))
        {
            bool showBack = (bool) intent.GetExtra("showBtnBack");
            _btnBack.gameObject.SetActive(showBack);
        }
    }

    public override void OnStop()
    {
        base.OnStop();

    }

    public override void OnBackPressed()
    {
        OnBtnBackClick();
    }

    private void OnBtnBackClick()
    {
        if (!_handelAble)
            return;

        BroadcastManager.Broadcast((ushort) UIEvent.CommonGameTryQuitGame);
    }

    private void SetHandleAble(bool handleAble, EUITYPE uiType)
    {
        if (UIType == uiType)
            _handelAble = handleAble;
    }
}
