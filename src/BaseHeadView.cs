using UnityEngine;

/// <summary>
/// A head dress list hosted by the HeadDress screen: Init with the owned decorations, UpdateView
/// to select the one worn, OnOkBtnClick to save the selection (the view reports the result).
/// </summary>
public abstract class BaseHeadView : MonoBehaviour
{
    public virtual void Init(bool isDataRequestSuccsee = true)
    {
    }

    public virtual void UpdateView()
    {
    }

    public virtual void OnOkBtnClick(Callback<bool> okFinishResult)
    {
    }
}
