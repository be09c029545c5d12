using UnityEngine;

namespace UnityFramework
{
    public static class CommonUtil
    {
        /// <summary>A toast is printed on standard output, one line.</summary>
        public static void ShowToast(string msg)
        {
            Debug.Log("Toast: " + msg);
        }
    }
}
