using System.Collections.Generic;

namespace UnityFramework
{
    /// <summary>
    /// What a screen is opened with: its type, named extras, and a callback once it has loaded.
    /// </summary>
    public class UIIntent
    {
        private readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

        public UIIntent(EUITYPE type)
        {
            UIType = type;
        }

        public EUITYPE UIType { get; private set; }

        public Callback<UIBase> LoadDoneCallback { get; set; }

        public void PutExtra(string key, object value)
        {
            _extras[key] = value;
        }

        public bool ExistExtra(string key)
        {
            return _extras.ContainsKey(key);
        }

        public object GetExtra(string key)
        {
            object value;
            return _extras.TryGetValue(key, out value) ? value : null;
        }
    }
}
