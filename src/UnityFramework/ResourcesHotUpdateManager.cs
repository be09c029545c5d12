using UnityEngine;

namespace UnityFramework
{
    /// <summary>
    /// Keeps the hot-update resources: where they live and how they are checked and fetched.
    /// </summary>
    public class ResourcesHotUpdateManager
    {
        private static ResourcesHotUpdateManager _instance;

        public static ResourcesHotUpdateManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ResourcesHotUpdateManager();
                }
                return _instance;
            }
        }

        /// <summary>The writable root of the hot-updated resources, without a trailing '/'.</summary>
        public string HotUpdatePath
        {
            get { return Application.persistentDataPath + "/HotUpdate"; }
        }
    }
}
