using UnityEngine;

namespace UnityFramework
{
    /// <summary>
    /// A scene-wide host for coroutines that must outlive any screen, and the place where the
    /// application's pause, focus and end are handed on to plain classes.
    /// </summary>
    public class CoroutineManager : MonoBehaviour
    {
        private static CoroutineManager _instance;

        public static CoroutineManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("CoroutineManager").AddComponent<CoroutineManager>();
                }
                return _instance;
            }
        }

        public Callback<bool> onApplicationPause;
        public Callback<bool> onApplicationFocus;
        public Callback onDestroy;

        private void OnApplicationPause(bool pause)
        {
            if (onApplicationPause != null)
            {
                onApplicationPause(pause);
            }
        }

        private void OnApplicationFocus(bool focus)
        {
            if (onApplicationFocus != null)
            {
                onApplicationFocus(focus);
            }
        }

        private void OnDestroy()
        {
            if (onDestroy != null)
            {
                onDestroy();
            }
        }
    }
}
