using UnityEngine;

namespace UnityFramework
{
    /// <summary>
    /// Stand-in for the native phone layer: each call is printed, one line, as "Device: name(args)".
    /// </summary>
    public class DeviceEventHandle
    {
        private static DeviceEventHandle _instance;

        public static DeviceEventHandle Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DeviceEventHandle();
                }
                return _instance;
            }
        }

        public void CallFunction(string functionName, params string[] args)
        {
            Debug.Log("Device: " + functionName + "(" + string.Join(", ", args) + ")");
        }
    }
}
