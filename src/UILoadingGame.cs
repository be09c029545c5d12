using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// The loading screen of a lesson game, showing the level's name ("name"); its opener starts the
/// game in the intent's LoadDoneCallback, and the game's start closes it.
/// </summary>
public class UILoadingGame : UIBase
{
    [SerializeField]
    private Text _txtName;

    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);
        _txtName.text = intent.GetExtra("name") as string;
    }
}
