using Common.Const;
using UnityFramework;

/// <summary>
/// A video level's clip: a file of the server's hot-update folder; an empty file means the video
/// is not made yet.
/// </summary>
public class VideoData
{
    private readonly string _file;

    public VideoData(string file)
    {
        _file = file;
    }

    /// <summary>"" when there is no file.</summary>
    public string Url
    {
        get { return string.IsNullOrEmpty(_file) ? "" : ConfigManager.Instance.ServerUrl + NetCmd.HotFile + _file; }
    }
}
