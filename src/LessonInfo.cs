using System;
using System.Xml;

/// <summary>
/// A lesson of the lesson table: its videos and game levels. Mark (null when none) is shown on
/// the lesson until it is first chosen.
/// </summary>
public class LessonInfo
{
    public TeachData Data { get; private set; }
    public string ID { get; private set; }
    public string Mark { get; private set; }
    public LevelInfo[] VideoLevels { get; private set; }
    public LevelInfo[] Levels { get; private set; }
    public bool ContainFreeLevel { get; private set; }

    public LessonInfo(XmlElement row, string moduleId)
    {
        Data = new TeachData(row);
        ID = Data.Id;
        Mark = row.HasAttribute("Mark") ? row.GetAttribute("Mark") : null;
        VideoLevels = ReadLevels(row, "Video", moduleId);
        Levels = ReadLevels(row, "Level", moduleId);
        ContainFreeLevel = Array.Exists(VideoLevels, l => l.IsFree) || Array.Exists(Levels, l => l.IsFree);
    }

    private LevelInfo[] ReadLevels(XmlElement row, string name, string moduleId)
    {
        XmlNodeList nodes = row.SelectNodes(name);
        LevelInfo[] levels = new LevelInfo[nodes.Count];
        for (int i = 0; i < levels.Length; i++)
        {
            levels[i] = new LevelInfo((XmlElement)nodes[i], moduleId, Data, i);
        }
        return levels;
    }
}
