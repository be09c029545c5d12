namespace UnityFramework
{
    /// <summary>
    /// A blocking overlay shown while a request is on its way; the back key asks its opener to
    /// cancel.
    /// </summary>
    public class UILoadingSimple : UIBase
    {
        public override void OnBackPressed()
        {
            BroadcastManager.Broadcast(BroadcastType.CancelLoadingUI);
        }
    }
}
