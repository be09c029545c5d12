using UnityEngine;

namespace UnityFramework
{
    /// <summary>
    /// Base of every screen. UIManager calls OnCreate once, then OnVisible and GetIntentHandle on
    /// each open; OnStop before the screen is destroyed; OnResume when the screen above it closes;
    /// OnBackPressed for the back key.
    /// </summary>
    public class UIBase : MonoBehaviour
    {
        protected bool _handelAble = true;

        public EUITYPE UIType { get; internal set; }

        public virtual void OnCreate()
        {
        }

        public virtual void OnVisible()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnBackPressed()
        {
        }

        public virtual void OnDestroy()
        {
        }

        protected virtual void GetIntentHandle(UIIntent intent)
        {
        }

        internal void HandleIntent(UIIntent intent)
        {
            GetIntentHandle(intent);
        }

        /// <summary>Opens the given screen once; this one closes when that one has loaded.</summary>
        protected void BackTo(EUITYPE type)
        {
            if (!_handelAble)
            {
                return;
            }
            _handelAble = false;
            UIIntent intent = new UIIntent(type);
            intent.LoadDoneCallback = ui => UIManager.Instance.CloseUI(this);
            UIManager.Instance.OpenUI(intent);
        }
    }
}
