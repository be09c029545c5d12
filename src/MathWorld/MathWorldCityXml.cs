/*
 * Reads the city rows once into a list in row order and answers lookups by scanning that list.
 */
using System.Collections.Generic;
using System.Xml;

namespace MathWorld
{
    /// <summary>
    /// The city table.
    /// </summary>
    public class MathWorldCityXml
    {
        private readonly List<MathWorldCityData> _cities = new List<MathWorldCityData>();

        public MathWorldCityXml(List<XmlElement> rows)
        {
            foreach (XmlElement row in rows)
            {
                MathWorldCityData data = new MathWorldCityData();
                data.Id = row.GetAttribute("Id");
                // int.Parse throws on an empty or non-numeric UnlockLevel, so every row needs one.
                data.UnlockLevel = int.Parse(row.GetAttribute("UnlockLevel"));
                data.AssetBundleName = row.GetAttribute("AssetBundleName");
                data.PrefabName = row.GetAttribute("PrefabName");
                _cities.Add(data);
            }
        }

        public MathWorldCityData[] GetAllData()
        {
            // Returns a new array, so callers cannot add or remove cities from the table.
            return _cities.ToArray();
        }

        /// <summary>Null when no city has the id.</summary>
        public MathWorldCityData GetDataById(string id)
        {
            // If ids repeat, the first match in row order wins.
            return _cities.Find(c => c.Id == id);
        }
    }
}
