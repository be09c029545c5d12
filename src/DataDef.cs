/// <summary>
/// Display names of the lesson content.
/// </summary>
public static class DataDef
{
    /// <summary>The level's name, e.g. "数一数 第1关", for any level; "" for an unknown id.</summary>
    public static string GetFreeLevelName(string levelId)
    {
        LevelInfo level = ProxyGame.Instance.GetLevelInfo(levelId);
        return level == null ? "" : level.Name;
    }
}
