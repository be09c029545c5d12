using System.Collections;
using System.IO;
using UnityEngine;

namespace UnityFramework
{
    /// <summary>
    /// Loads asset bundles. A bundle is a folder named after it (built in under
    /// Assets/ResourcesHot/, or under the hot-update path) holding one file per asset.
    /// </summary>
    public class ResourcesManager
    {
        private static ResourcesManager _instance;

        public static ResourcesManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ResourcesManager();
                }
                return _instance;
            }
        }

        /// <summary>Loads the item's assets; its finish callback runs on a later frame, with LOADED or LOAD_FAILED.</summary>
        public void Load(AssetItem item)
        {
            item.AssetStage = EASSETSTAGE.LOADING;
            CoroutineManager.Instance.StartCoroutine(ILoad(item));
        }

        /// <summary>Releases the loaded assets; objects already instantiated from them stay.</summary>
        public void UnLoad(AssetItem item)
        {
            item.AssetObjectDic.Clear();
            item.AssetStage = EASSETSTAGE.NONE;
        }

        private IEnumerator ILoad(AssetItem item)
        {
            yield return null;
            string dir = item.IsHotUpdate
                ? ResourcesHotUpdateManager.Instance.HotUpdatePath + "/" + item.AssetBundleName + "/"
                : Path.Combine(UnityStandIn.Engine.ProjectRoot, "Assets", "ResourcesHot", item.AssetBundleName) + "/";
            item.AssetStage = EASSETSTAGE.LOADED;
            foreach (string name in item.AssetNameList)
            {
                Object asset = UnityStandIn.Layout.LoadAsset(dir + name, typeof(Object));
                if (asset == null)
                {
                    Debug.LogError("ResourcesManager: no asset " + dir + name);
                    item.AssetStage = EASSETSTAGE.LOAD_FAILED;
                    break;
                }
                item.AssetObjectDic[name] = asset;
            }
            if (item.FinishCallBack != null)
            {
                item.FinishCallBack(item);
            }
        }
    }
}
