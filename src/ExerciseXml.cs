using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The exercise table, in the picker's order.
/// </summary>
public class ExerciseXml
{
    public List<ExerciseData> Exercises { get; private set; }

    public ExerciseXml(List<XmlElement> rows)
    {
        Exercises = rows.ConvertAll(row => new ExerciseData(row));
    }
}
