using System.Xml;

/// <summary>
/// The id and name of a module or lesson row of the lesson table.
/// </summary>
public class TeachData
{
    public string Id;
    public string Name;

    public TeachData(XmlElement row)
    {
        Id = row.GetAttribute("Id");
        Name = row.GetAttribute("Name");
    }
}
