using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// The game's configuration tables, read from Resources/Config/GameData.xml: one element per row,
/// its values as attributes.
/// </summary>
public class XmlManager
{
    private static XmlManager _instance;

    public static XmlManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new XmlManager();
                // Parsed at once, so scenes that never wait for it (FunnyTest) can read it too.
                _instance.Parse();
            }
            return _instance;
        }
    }

    private XmlDocument _doc;

    public UserLevelXml UserLevelData { get; private set; }

    public ExerciseXml ExerciseData { get; private set; }
    public MathWorld.MathWorldCityXml MathWorldCityData { get; private set; }

    public TeachXml TeachData { get; private set; }

    public IEnumerator WaitParseXml(Callback<float> onProgress)
    {
        Parse();
        if (onProgress != null)
        {
            onProgress(1f);
        }
        yield return null;
    }

    private void Parse()
    {
        if (_doc != null)
        {
            return;
        }
        _doc = new XmlDocument();
        _doc.LoadXml(Resources.Load<TextAsset>("Config/GameData").text);
        UserLevelData = new UserLevelXml(Rows("UserLevel"));
        ExerciseData = new ExerciseXml(Rows("Exercise"));
        MathWorldCityData = new MathWorld.MathWorldCityXml(Rows("MathWorldCity"));
        TeachData = new TeachXml(Rows("TeachModule"));
    }

    /// <summary>The rows of one table: the elements with that name.</summary>
    public List<XmlElement> Rows(string tableName)
    {
        List<XmlElement> rows = new List<XmlElement>();
        foreach (XmlNode node in _doc.DocumentElement.GetElementsByTagName(tableName))
        {
            rows.Add((XmlElement)node);
        }
        return rows;
    }
}
