using UnityEngine;
using UnityFramework;

/// <summary>
/// The settings, shown on the tab "enterTapIndex" (5: the parent videos); back opens the screen
/// "backToUI" (the main menu when none is given) and then closes the settings.
/// </summary>
public class UISetting : UIBase
{
    [SerializeField]
    private UIButton _btnBack;
    [SerializeField]
    private GameObject[] _tabs;

    private EUITYPE _backToUI = EUITYPE.MainMenu;

    public override void OnCreate()
    {
        base.OnCreate();
        _btnBack.SetClickCallback(OnBackPressed);
    }

    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);
        if (intent.ExistExtra("backToUI"))
        {
            _backToUI = (EUITYPE)intent.GetExtra("backToUI");
        }
        int tab = intent.ExistExtra("enterTapIndex") ? (int)intent.GetExtra("enterTapIndex") : 0;
        for (int i = 0; i < _tabs.Length; i++)
        {
            _tabs[i].SetActive(i == tab);
        }
    }

    public override void OnBackPressed()
    {
        UIManager.Instance.OpenUI(_backToUI, ui => UIManager.Instance.CloseUI(this));
    }
}
