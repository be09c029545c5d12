using UnityEngine;
using UnityFramework;

/// <summary>
/// The video course page, a web page (setting H5VideoUrl). The device's web view is not rebuilt:
/// this stand-in prints what it is asked. Back closes the page and goes to the main menu.
/// </summary>
public class UIH5VideoPage : UIBase
{
    [SerializeField]
    private UIButton _btnBack;

    public override void OnCreate()
    {
        base.OnCreate();
        _btnBack.SetClickCallback(OnBackPressed);
    }

    public override void OnVisible()
    {
        base.OnVisible();
        Debug.Log("WebView (stand-in): open " + ConfigManager.Instance.GetString("H5VideoUrl"));
    }

    public override void OnBackPressed()
    {
        Debug.Log("WebView (stand-in): close");
        UIManager.Instance.OpenUI(EUITYPE.MainMenu, ui =>
        {
            UIManager.Instance.CloseUI(EUITYPE.TeachLevelChoose);
            UIManager.Instance.CloseUI(this);
        });
    }
}
