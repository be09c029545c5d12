using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The user level table.
/// </summary>
public class UserLevelXml
{
    private readonly List<UserLevelData> _levels = new List<UserLevelData>();

    public UserLevelXml(List<XmlElement> rows)
    {
        foreach (XmlElement row in rows)
        {
            UserLevelData data = new UserLevelData();
            data.Level = int.Parse(row.GetAttribute("Level"));
            data.Exp = int.Parse(row.GetAttribute("Exp"));
            data.CoinReward = int.Parse(row.GetAttribute("CoinReward"));
            data.ItemRewardType = int.Parse(row.GetAttribute("ItemRewardType"));
            data.ItemRewardId = row.GetAttribute("ItemRewardId");
            _levels.Add(data);
        }
    }

    /// <summary>The level's row, or null past the last level.</summary>
    public UserLevelData GetUserLevelDataByLevel(int level)
    {
        return _levels.Find(l => l.Level == level);
    }

    /// <summary>The experience needed to reach the level; past the last level, that of the last.</summary>
    public int GetLevelExp(int level)
    {
        UserLevelData data = GetUserLevelDataByLevel(level) ?? _levels[_levels.Count - 1];
        return data.Exp;
    }
}
