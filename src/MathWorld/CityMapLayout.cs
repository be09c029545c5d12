using UnityEngine;

namespace MathWorld
{
    /// <summary>
    /// The root of a city's map prefab: its lands.
    /// </summary>
    public class CityMapLayout : MonoBehaviour
    {
        [SerializeField] private CityLandItem[] _landItemArray;

        public CityLandItem[] LandItemArray
        {
            get { return _landItemArray; }
        }

        /// <summary>Draws every land from the archive (null: all empty); a land's tap gives onLandClick.</summary>
        public void Init(CityArchive archive, Callback<CityLandItem> onLandClick)
        {
            foreach (CityLandItem land in _landItemArray)
            {
                land.Init(onLandClick);
                land.UpdateView(archive != null ? archive.GetLandArchiveInfo(land.LandId) : null);
            }
        }

        public void UpdateLand(string landId, LandArchive landArchive)
        {
            foreach (CityLandItem land in _landItemArray)
            {
                if (land.LandId == landId)
                {
                    land.UpdateView(landArchive);
                }
            }
        }

        /// <summary>The guide starts from an undressed city.</summary>
        public void GuideInit()
        {
            foreach (CityLandItem land in _landItemArray)
            {
                land.UpdateView(null);
            }
        }
    }
}
