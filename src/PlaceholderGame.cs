using UnityEngine;

/// <summary>
/// Stands in for every mini-game, which the project does not have: each topic is answered with
/// the right or the wrong answer button.
/// </summary>
public class PlaceholderGame : GameBase
{
    [SerializeField]
    private UIButton _btnRight;
    [SerializeField]
    private UIButton _btnWrong;

    private void Awake()
    {
        _btnRight.SetClickCallback(() => Answer(true));
        _btnWrong.SetClickCallback(() => Answer(false));
    }
}
