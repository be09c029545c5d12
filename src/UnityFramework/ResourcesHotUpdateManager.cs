using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Common.Const;
using ResourcePackage;
using UnityEngine;

namespace UnityFramework
{
    /// <summary>
    /// Keeps the hot-update resources: where they live and how they are checked and fetched.
    /// HotUpdatePath holds the server's files under their manifest names, the layout of
    /// Assets/ResourcesHot.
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

        /// <summary>Share of the files of the running check that are done, 0 to 1.</summary>
        public float Progress { get; private set; }

        /// <summary>The last check could not get the manifest or a file.</summary>
        public bool LastCheckFailed { get; private set; }

        /// <summary>The MD5 of the file's bytes in lower-case hex.</summary>
        public static string GetFileHashCodeByMD5(string filePath)
        {
            return Convert.ToHexStringLower(MD5.HashData(File.ReadAllBytes(filePath)));
        }

        /// <summary>
        /// Fetches the server's manifest of the folder dir and the bundle bundleName, downloads the
        /// files that are missing from HotUpdatePath or differ from it, and, when all arrived,
        /// writes the manifest to HotUpdatePath/dir.
        /// </summary>
        public IEnumerator IE_CheckAndDownloadRes(string dir, string bundleName)
        {
            Progress = 0;
            LastCheckFailed = false;
            HttpHandle manifestHandle = null;
            Dictionary<string, string> form = new Dictionary<string, string>();
            form["dir"] = dir;
            form["bundle"] = bundleName;
            NetworkManager.Instance.SendCmd(NetCmd.HotManifest, form, handle => manifestHandle = handle);
            while (manifestHandle == null)
            {
                yield return null;
            }
            NetResultData result = CmdRequestData.GetResultData(manifestHandle, false);
            if (result.ErrorCode != EERRORCODE.RequestSuccess)
            {
                Debug.Log("Hot update manifest failed: " + result.Msg);
                LastCheckFailed = true;
                Progress = 1;
                yield break;
            }
            ResourceHotUpdateInfo info = new ResourceHotUpdateInfo(HashtableUtility.GetSafeStringValue(result.ResultData, "manifest"));
            List<ResourcesHotUpdateDownloadItem> downloads = new List<ResourcesHotUpdateDownloadItem>();
            foreach (ResourceHotUpdateItemInfo item in info.ItemList)
            {
                string savePath = HotUpdatePath + "/" + item.Name;
                if (File.Exists(savePath) && string.Equals(GetFileHashCodeByMD5(savePath), item.MD5, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string url = ConfigManager.Instance.ServerUrl + NetCmd.HotFile + string.Join("/", Array.ConvertAll(item.Name.Split('/'), Uri.EscapeDataString));
                ResourcesHotUpdateDownloadItem download = new ResourcesHotUpdateDownloadItem(url, item.Name, savePath);
                download.PackageMD5 = item.MD5;
                downloads.Add(download);
            }
            for (int i = 0; i < downloads.Count; i++)
            {
                bool finished = false;
                downloads[i].FinishCallback = download => finished = true;
                downloads[i].BeginDownload();
                while (!finished)
                {
                    yield return null;
                }
                if (!downloads[i].DownLoadSuccess)
                {
                    Debug.Log("Hot update download failed: " + downloads[i].DownLoadURL);
                    LastCheckFailed = true;
                }
                Progress = (i + 1f) / downloads.Count;
            }
            if (!LastCheckFailed)
            {
                info.WildcardPath = HotUpdatePath + "/" + dir;
                info.WriteResourceInfo();
            }
            Progress = 1;
        }
    }
}
