using System.Collections;
using UnityEngine;

namespace UnityFramework
{
    /// <summary>
    /// Loads asset bundles: built in under Assets/ResourcesHot/, or under the hot-update path.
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
            // A hot bundle that is not downloaded yet loads from its built-in copy.
            AssetBundle bundle = item.IsHotUpdate ? AssetBundle.LoadFromFile(ResourcesHotUpdateManager.Instance.HotUpdatePath + "/" + item.AssetBundleName) : null;
            if (bundle == null)
            {
                bundle = AssetBundle.LoadFromFile(Application.dataPath + "/ResourcesHot/" + item.AssetBundleName);
            }
            item.AssetStage = EASSETSTAGE.LOADED;
            foreach (string name in item.AssetNameList)
            {
                Object asset = bundle != null ? bundle.LoadAsset(name) : null;
                if (asset == null)
                {
                    Debug.LogError("ResourcesManager: no asset " + item.AssetBundleName + "/" + name);
                    item.AssetStage = EASSETSTAGE.LOAD_FAILED;
                    break;
                }
                item.AssetObjectDic[name] = asset;
            }
            if (bundle != null)
            {
                bundle.Unload(false);
            }
            if (item.FinishCallBack != null)
            {
                item.FinishCallBack(item);
            }
        }
    }
}
