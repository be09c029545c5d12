using System.Xml;

/// <summary>
/// A level of a lesson: a Video row (VideoData) or a Level row, a game (GameData, and the level
/// within that game). IndexInLesson counts within the lesson's videos or its game levels.
/// </summary>
public class LevelInfo
{
    public string LevelID { get; private set; }
    public ELEVELTYPE Type { get; private set; }
    public string ModuleID { get; private set; }
    public string LessonID { get; private set; }
    public int IndexInLesson { get; private set; }
    /// <summary>The lesson's name and the level's, e.g. "数一数 第1关".</summary>
    public string Name { get; private set; }
    public bool IsFree { get; private set; }
    public VideoData VideoData { get; private set; }
    public GameData GameData { get; private set; }
    public int IndexInGame { get; private set; }

    public LevelInfo(XmlElement row, string moduleId, TeachData lesson, int indexInLesson)
    {
        LevelID = row.GetAttribute("Id");
        Type = row.Name == "Video" ? ELEVELTYPE.Video : ELEVELTYPE.Game;
        ModuleID = moduleId;
        LessonID = lesson.Id;
        IndexInLesson = indexInLesson;
        IsFree = row.GetAttribute("IsFree") == "1";
        if (Type == ELEVELTYPE.Video)
        {
            Name = lesson.Name + " 视频";
            VideoData = new VideoData(row.GetAttribute("Url"));
        }
        else
        {
            Name = lesson.Name + " 第" + (indexInLesson + 1) + "关";
            GameData = new GameData { Id = row.GetAttribute("GameID") };
            IndexInGame = int.Parse(row.GetAttribute("IndexInGame"));
        }
    }
}
