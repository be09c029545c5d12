using System.Collections;
using System.Collections.Generic;

namespace MathWorld
{
    /// <summary>
    /// A city's saved lands, by land id.
    /// </summary>
    public class CityArchive
    {
        private readonly Dictionary<string, LandArchive> _landDic = new Dictionary<string, LandArchive>();

        /// <summary>lands: the land archives as hashtables (LandArchive's server form).</summary>
        public CityArchive(ArrayList lands)
        {
            if (lands != null)
            {
                foreach (object land in lands)
                {
                    SetLandArchive(new LandArchive((Hashtable)land));
                }
            }
        }

        /// <summary>Null when the land was never dressed.</summary>
        public LandArchive GetLandArchiveInfo(string landId)
        {
            LandArchive land;
            return _landDic.TryGetValue(landId, out land) ? land : null;
        }

        public void SetLandArchive(LandArchive land)
        {
            _landDic[land.LandId] = land;
        }

        /// <summary>The city is dressed when each of its landCount lands has a house.</summary>
        public bool IsCompletion(int landCount)
        {
            int dressed = 0;
            foreach (LandArchive land in _landDic.Values)
            {
                if (!string.IsNullOrEmpty(land.HouseId))
                {
                    dressed++;
                }
            }
            return dressed >= landCount;
        }
    }
}
