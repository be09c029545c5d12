namespace MathWorld
{
    /// <summary>
    /// A row of the dress table (GameData.xml, MathWorldDress).
    /// </summary>
    public class MathWorldDressData
    {
        public string Id { get; set; }
        public LandDressType Type { get; set; }
        /// <summary>The price in coins; -1 is not for sale (a reward).</summary>
        public int Coin { get; set; }
        /// <summary>The city whose unlock brings the dress; "-" is none.</summary>
        public string UnlockCityid { get; set; }
    }
}
