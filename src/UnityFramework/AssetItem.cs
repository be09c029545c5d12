using System.Collections.Generic;

namespace UnityFramework
{
    /// <summary>
    /// A request to load named assets from one asset bundle, and what it loaded.
    /// </summary>
    public class AssetItem
    {
        public string AssetBundleName { get; private set; }
        public List<string> AssetNameList { get; private set; }
        public Dictionary<string, UnityEngine.Object> AssetObjectDic { get; private set; }
        public EASSETSTAGE AssetStage { get; internal set; }

        internal bool IsHotUpdate { get; private set; }
        internal Callback<AssetItem> FinishCallBack { get; private set; }

        public AssetItem(string bundleName, params string[] assetNames)
        {
            AssetBundleName = bundleName;
            AssetNameList = new List<string>(assetNames);
            AssetObjectDic = new Dictionary<string, UnityEngine.Object>();
        }

        /// <summary>True loads the bundle from the hot-update directory instead of the built-in copy.</summary>
        public AssetItem SetHotUpdate(bool hotUpdate)
        {
            IsHotUpdate = hotUpdate;
            return this;
        }

        public AssetItem SetFinishCallBack(Callback<AssetItem> callback)
        {
            FinishCallBack = callback;
            return this;
        }
    }
}
