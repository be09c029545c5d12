namespace MathWorld
{
    /// <summary>
    /// How many of a dress the user owns and has not placed on a land.
    /// </summary>
    public class MathWorldDressInfo
    {
        public LandDressType DressType { get; private set; }
        public string Id { get; private set; }
        public int Count { get; set; }

        public MathWorldDressInfo(LandDressType dressType, string id, int count)
        {
            DressType = dressType;
            Id = id;
            Count = count;
        }
    }
}
