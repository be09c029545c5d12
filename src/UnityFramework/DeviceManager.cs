using UnityEngine;

namespace UnityFramework
{
    /// <summary>
    /// Stand-in at the device's edge: the network state comes from the engine's reachability
    /// (the Player's `net` command), and each change is broadcast as ESYSTEMTYPE.NETWORKSTATE
    /// with the last and the current state.
    /// </summary>
    public class DeviceManager : MonoBehaviour
    {
        private static DeviceManager _instance;

        public static DeviceManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("DeviceManager").AddComponent<DeviceManager>();
                    _instance.NetworkState = _instance.CheckNetworkState();
                }
                return _instance;
            }
        }

        public ENETWORKTYPE NetworkState { get; private set; }

        public ENETWORKTYPE CheckNetworkState()
        {
            switch (Application.internetReachability)
            {
                case NetworkReachability.NotReachable:
                    return ENETWORKTYPE.NONE;
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                    return ENETWORKTYPE.MOBILE;
                default:
                    return ENETWORKTYPE.WIFI;
            }
        }

        private void Update()
        {
            ENETWORKTYPE current = CheckNetworkState();
            if (current != NetworkState)
            {
                ENETWORKTYPE last = NetworkState;
                NetworkState = current;
                BroadcastManager.Broadcast((ushort)ESYSTEMTYPE.NETWORKSTATE, last, current);
            }
        }
    }
}
