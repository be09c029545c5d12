using UnityEngine;

/// <summary>
/// The current user's lesson archives on this device, one per completed level (in PlayerPrefs).
/// </summary>
public class TeachArchive
{
    private const string SAVE_KEY_ARCHIVE = "TeachArchive_";

    /// <summary>Null when the level was never completed.</summary>
    public LevelArchiveData GetLevelArchive(string levelId)
    {
        string saved = PlayerPrefs.GetString(Key(levelId));
        if (string.IsNullOrEmpty(saved))
        {
            return null;
        }
        string[] parts = saved.Split('|');
        LevelArchiveData archive = new LevelArchiveData((ELEVELTYPE)int.Parse(parts[0]), levelId, parts[1], parts[2], int.Parse(parts[3]));
        archive.TopicCount = int.Parse(parts[4]);
        archive.UpdateTime = parts[5];
        return archive;
    }

    public void SaveLevelArchive(LevelArchiveData archive)
    {
        PlayerPrefs.SetString(Key(archive.LevelID), string.Join("|", (int)archive.Type, archive.ModuleID, archive.LessonID, archive.IndexInLesson, archive.TopicCount, archive.UpdateTime));
        PlayerPrefs.Save();
    }

    private static string Key(string levelId)
    {
        return SAVE_KEY_ARCHIVE + ProxyPlayer.Instance.CurrentUserInfo.Id + "_" + levelId;
    }
}
