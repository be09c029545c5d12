using System.Collections;
using System.Collections.Generic;
using UnityFramework;

namespace MathWorld
{
    /// <summary>
    /// One land's dress: its house, its roof and the decorations by slot ("1".."N"). A null or
    /// empty id is an empty place. As a hashtable (the server's form): land_id, house_id, roof_id
    /// and decorate {slot: id}.
    /// </summary>
    public class LandArchive
    {
        public string LandId { get; private set; }
        public string RoofId { get; set; }
        public string HouseId { get; set; }
        public Dictionary<string, string> DecorateDic { get; set; }

        public LandArchive(string landId)
        {
            LandId = landId;
            DecorateDic = new Dictionary<string, string>();
        }

        public LandArchive(Hashtable data) : this(HashtableUtility.GetSafeStringValue(data, "land_id"))
        {
            RoofId = HashtableUtility.GetSafeStringValue(data, "roof_id");
            HouseId = HashtableUtility.GetSafeStringValue(data, "house_id");
            Hashtable decorate = data["decorate"] as Hashtable;
            if (decorate != null)
            {
                foreach (DictionaryEntry slot in decorate)
                {
                    DecorateDic[slot.Key.ToString()] = slot.Value as string;
                }
            }
        }

        public Hashtable ToHashtable()
        {
            Hashtable data = new Hashtable();
            data["land_id"] = LandId;
            data["roof_id"] = RoofId;
            data["house_id"] = HouseId;
            data["decorate"] = new Hashtable(DecorateDic);
            return data;
        }
    }
}
