using System.Xml;

/// <summary>
/// One row of the exercise table. An empty GameID means the game is not made yet; Mark is null
/// when the row has none.
/// </summary>
public class ExerciseData
{
    public string ID;
    public string Name;
    public int Index;
    public string GameID;
    public bool IsFree;
    public string Mark;

    public ExerciseData(XmlElement row)
    {
        ID = row.GetAttribute("ID");
        Name = row.GetAttribute("Name");
        Index = int.Parse(row.GetAttribute("Index"));
        GameID = row.GetAttribute("GameID");
        IsFree = row.GetAttribute("IsFree") == "1";
        Mark = row.HasAttribute("Mark") ? row.GetAttribute("Mark") : null;
    }
}
