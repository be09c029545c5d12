/*
 * Holds a hot-update resource description, made of a root path, a version code and a list of
 * per-item entries, and converts it to and from JSON through MiniJSON hashtables. The string
 * constructor first passes its input through CmdRequestData.Decode and then parses it.
 * WriteResourceInfo serializes the same fields and saves them as ResourceHotUpdateInfo.txt under
 * WildcardPath.
 */
using System.Collections;
using System.Collections.Generic;
using UnityFramework;

namespace ResourcePackage
{
    public class ResourceHotUpdateInfo
    {
        public const string InfoFileName = "ResourceHotUpdateInfo.txt";

        /// <summary>
        /// 根路径
        /// </summary>
        public string WildcardPath;

        /// <summary>
        /// 版本号
        /// </summary>
        public string VersionCode;

        /// <summary>
        /// 小项信息
        /// </summary>
        public List<ResourceHotUpdateItemInfo> ItemList = new List<ResourceHotUpdateItemInfo>();

        public ResourceHotUpdateInfo()
        {
        }

        public ResourceHotUpdateInfo(string jsonVale)
        {
            // Empty input, or input that does not decode to a JSON object, leaves an empty
            // description with a non-null ItemList.
            if (string.IsNullOrEmpty(jsonVale)) return;
            jsonVale = CmdRequestData.Decode(jsonVale);
            Hashtable tHt = MiniJSON.jsonDecode(jsonVale) as Hashtable;
            if (tHt == null)
            {
                return;
            }
            WildcardPath = tHt["WildcardPath"] as string;
            VersionCode = tHt["VersionCode"] as string;
            // Once the object parses, ItemInfo must be present as an array; each element becomes
            // one ResourceHotUpdateItemInfo, in order.
            ArrayList itemArr = tHt["ItemInfo"] as ArrayList;
            for (int i = 0; i < itemArr.Count; i++)
            {
                ResourceHotUpdateItemInfo tInfo = new ResourceHotUpdateItemInfo(itemArr[i] as Hashtable);
                ItemList.Add(tInfo);
            }
        }

        /// <summary>
        /// 写下载的资源信息
        /// </summary>
        public void WriteResourceInfo()
        {
            string tText = ToJson();
            FileTool.WriteTxtFile(WildcardPath, InfoFileName, tText);
        }

        private string ToJson()
        {
            Hashtable tRoot = new Hashtable();
            // Uses the same keys the constructor reads, so the written file has the shape the
            // string constructor parses.
            tRoot.Add("WildcardPath", WildcardPath);
            tRoot.Add("VersionCode", VersionCode);
            ArrayList tArr = new ArrayList();
            for (int i = 0; i < ItemList.Count; i++)
            {
                tArr.Add(ItemList[i].ToHash());
            }
            tRoot.Add("ItemInfo", tArr);
            return tRoot.toJson();
        }

    }
}
