using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// The main menu: the user's coins and one button for each screen it leads to.
/// </summary>
public class UIMainMenu : UIBase
{
    [SerializeField]
    private Text _txtCoin;
    [SerializeField]
    private UIButton _btnTask;
    [SerializeField]
    private UIButton _btnExercise;
    [SerializeField]
    private UIButton _btnLesson;
    [SerializeField]
    private UIButton _btnMathWorld;

    public override void OnCreate()
    {
        base.OnCreate();
        _btnTask.SetClickCallback(OnBtnTaskClick);
        _btnExercise.SetClickCallback(() => GoToUI(new UIIntent(EUITYPE.ExerciseChoose)));
        _btnLesson.SetClickCallback(() => GoToUI(new UIIntent(EUITYPE.TeachLevelChoose)));
        _btnMathWorld.SetClickCallback(() => GoToUI(new UIIntent(EUITYPE.MathWorldCityList)));
    }

    public override void OnVisible()
    {
        base.OnVisible();
        ShowCoin();
    }

    private void ShowCoin()
    {
        _txtCoin.text = ProxyPlayer.Instance.CurrentUserInfo.GameInfo.CoinTotal.ToString();
    }

    private void OnBtnTaskClick()
    {
        UIIntent intent = new UIIntent(EUITYPE.Task);
        intent.PutExtra("EnterType", EUITYPE.MainMenu);
        GoToUI(intent);
    }

    /// <summary>The menu closes once the screen it leads to has loaded.</summary>
    private void GoToUI(UIIntent intent)
    {
        intent.LoadDoneCallback = ui => UIManager.Instance.CloseUI(this);
        UIManager.Instance.OpenUI(intent);
    }
}
