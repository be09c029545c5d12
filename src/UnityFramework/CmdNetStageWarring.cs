/*
 * Pairs the device network check with its failure toast: CheckNetStage is false only for
 * ENETWORKTYPE.NONE, and EnterLevel then shows the toast.
 */
namespace UnityFramework
{
    public static class CmdNetStageWarring
    {
        /// <summary>True when a network is reachable.</summary>
        public static bool CheckNetStage()
        {
            return DeviceManager.Instance.CheckNetworkState() != ENETWORKTYPE.NONE;
        }

        public static void ShowNoneNetWorkToast()
        {
            CommonUtil.ShowToast("网络连接失败，请检查网络设置");
        }
    }
}
