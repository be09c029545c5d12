namespace MathWorld
{
    /// <summary>
    /// A row of the city table (GameData.xml, MathWorldCity).
    /// </summary>
    public class MathWorldCityData
    {
        public string Id { get; set; }
        /// <summary>The user level that unlocks the city; -1 is still in development.</summary>
        public int UnlockLevel { get; set; }
        /// <summary>The hot-update bundle holding the city's map prefab PrefabName.</summary>
        public string AssetBundleName { get; set; }
        public string PrefabName { get; set; }
    }
}
