// Stand-in for the game's server: a dressed land of the math world.
using System.Collections.Generic;

namespace GameServer
{
    /// <summary>A dressed land, as the client's LandArchive posts it: house, roof and decorations by slot.</summary>
    public class Land
    {
        public string LandId;
        public string HouseId;
        public string RoofId;
        public Dictionary<string, string> Decorate = new Dictionary<string, string>();

        /// <summary>The dresses placed on the land as "Type:Id", one per placement.</summary>
        public IEnumerable<string> Dresses()
        {
            if (!string.IsNullOrEmpty(HouseId))
                yield return "House:" + HouseId;
            if (!string.IsNullOrEmpty(RoofId))
                yield return "Roof:" + RoofId;
            foreach (string id in Decorate.Values)
                if (!string.IsNullOrEmpty(id))
                    yield return "Decorate:" + id;
        }
    }
}
