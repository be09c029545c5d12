/// <summary>
/// The record of a completed lesson level, as it is uploaded and kept.
/// </summary>
public class LevelArchiveData
{
    public ELEVELTYPE Type { get; private set; }
    public string LevelID { get; private set; }
    public string ModuleID { get; private set; }
    public string LessonID { get; private set; }
    public int IndexInLesson { get; private set; }
    /// <summary>Topics played; 0 for a video.</summary>
    public int TopicCount { get; set; }
    public string UpdateTime { get; set; }

    public LevelArchiveData(ELEVELTYPE type, string levelId, string moduleId, string lessonId, int indexInLesson)
    {
        Type = type;
        LevelID = levelId;
        ModuleID = moduleId;
        LessonID = lessonId;
        IndexInLesson = indexInLesson;
    }
}
