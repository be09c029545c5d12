using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The lesson table: TeachModule rows holding Lesson rows, which hold their Video and Level rows.
/// </summary>
public class TeachXml
{
    public TeachModuleInfo[] Modules { get; private set; }
    /// <summary>Every level, videos first within each lesson.</summary>
    public List<LevelInfo> Levels { get; private set; }

    public TeachXml(List<XmlElement> rows)
    {
        Modules = rows.ConvertAll(row => new TeachModuleInfo(row)).ToArray();
        Levels = new List<LevelInfo>();
        foreach (TeachModuleInfo module in Modules)
        {
            foreach (LessonInfo lesson in module.Lessons)
            {
                Levels.AddRange(lesson.VideoLevels);
                Levels.AddRange(lesson.Levels);
            }
        }
    }
}
