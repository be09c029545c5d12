/*
 * Represents one hot-update file download. BeginDownload fetches the URL into a DownloadCache
 * folder under the manager's hot-update path. The finish callback then checks the file's MD5,
 * re-downloads on a mismatch, and moves a passing file to SavePath. FinishCallback fires once the
 * item settles, and DownLoadSuccess and FailTimes tell the owner how it ended.
 */
using System.IO;
using System.Security.Cryptography;
using UnityEngine.Networking;
using UnityFramework;

/// <summary>
/// 资源下载任务
/// </summary>
public class ResourcesHotUpdateDownloadItem
{
    public string DownLoadURL;                      //网络下载路径
    public string FileName;                         //下载后文件保存的名称
    public string SavePath;                         //下载保存路径

    public string PackageMD5;                       //平台包中文件的MD5
    /// <summary>
    /// When true and PackageMD5 is set, a downloaded file whose hash differs is deleted and fetched
    /// again.
    /// </summary>
    public bool CheckMD5Code = true;                //检查MD5码
    private HttpHandle _httpHandle;                 //下载Http处理器
    public bool DownLoadSuccess;                    //是否下载成功
    public int FailTimes;                           //失败次数

    public Callback<ResourcesHotUpdateDownloadItem> FinishCallback;

    public ResourcesHotUpdateDownloadItem(string url, string filename, string savePath)
    {
        DownLoadURL = url;
        FileName = filename;
        SavePath = savePath;
    }

    /// <summary>
    /// 开始下载
    /// </summary>
    public void BeginDownload()
    {
        UnityEngine.Debug.Log("进行资源下载 : " + DownLoadURL);
        // Downloads land in a cache folder first and are moved into place only after the hash
        // check.
        string p1 = ResourcesHotUpdateManager.Instance.HotUpdatePath + "/DownloadCache/";
        _httpHandle = new HttpHandle(DownLoadURL, DownloadFinishCallback, EHTTPACTIONHANDLETYPE.LOADFILE);
        _httpHandle.FileName = FileName;
        _httpHandle.Path = p1;
        NetworkManager.Instance.HttpAction(_httpHandle);
    }

    /// <summary>
    /// 停止下载
    /// </summary>
    public void StopDownload()
    {
        if (_httpHandle != null)
        {
            _httpHandle.Abort();
        }
    }

    /// <summary>
    /// 下载完成回调
    /// </summary>
    private void DownloadFinishCallback(HttpHandle httpHandle)
    {
        // Clearing the handle records that no request is in flight, so a later StopDownload does
        // nothing.
        if (_httpHandle != null)
            _httpHandle = null;
        if (httpHandle.State == EHTTPHANDLESTATE.DONE)
        {
            DownLoadSuccess = true;
            FileInfo tfilei = new FileInfo(Path.Combine(httpHandle.Path, httpHandle.FileName).ToString());
            // Both hashes are upper-cased, so the comparison ignores the case of hex letters.
            string MD5Code = ResourcesHotUpdateManager.GetFileHashCodeByMD5(tfilei.FullName).ToUpper();
            UnityEngine.Debug.Log("LoadMD5:" + MD5Code + "<->PackageMD5:" + PackageMD5);
            if (CheckMD5Code)
            {
                if (PackageMD5 != null && !PackageMD5.ToUpper().Equals(MD5Code))
                {
                    FailTimes++;
                    tfilei.Delete();
                    // FailTimes counts across attempts. Starting from zero, each mismatch triggers
                    // a retry until the fifth mismatch, so at most five downloads are made before
                    // failure is reported.
                    if (FailTimes < 5)
                    {
                        BeginDownload();
                        return;
                    }
                    DownLoadSuccess = false; //校验MD5码不通过
                    if (FinishCallback != null)
                    {
                        FinishCallback(this);
                    }
                    return;
                }
            }
            // An existing file at the destination is removed first because FileInfo.MoveTo does
            // not overwrite.
            FileInfo tDestFileInfo = new FileInfo(SavePath);
            if (tDestFileInfo.Exists)
            {
                tDestFileInfo.Delete();
            }

            // SavePath must contain a '/', since its parent folder is cut at the last slash; for
            // example, a/b/c.ab creates a/b.
            FileTool.CreateDirectory(SavePath.Substring(0, SavePath.LastIndexOf("/")));
            tfilei.MoveTo(SavePath);//文件存储在服务器上的路径，移动下载路径以下游戏目录速度快 这样可以灵活的进行局部资源更新和可替换性
            tfilei = null;
            if (FinishCallback != null)
            {
                if (CheckMD5Code)
                {
                    FinishCallback(this);
                }
                else
                {
                    FinishCallback(this);
                }
            }
        }
        else
        {
            // Transfer failures are not retried here; the failure count goes up and the owner
            // decides what to do through FinishCallback.
            FailTimes++;
            DownLoadSuccess = false;
            if (FinishCallback != null)
            {
                FinishCallback(this);
            }
        }
    }
}
