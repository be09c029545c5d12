using System.Xml;

/// <summary>
/// A module of the lesson table and its lessons.
/// </summary>
public class TeachModuleInfo
{
    public TeachData Data { get; private set; }
    public LessonInfo[] Lessons { get; private set; }

    public TeachModuleInfo(XmlElement row)
    {
        Data = new TeachData(row);
        XmlNodeList nodes = row.SelectNodes("Lesson");
        Lessons = new LessonInfo[nodes.Count];
        for (int i = 0; i < Lessons.Length; i++)
        {
            Lessons[i] = new LessonInfo((XmlElement)nodes[i], Data.Id);
        }
    }
}
