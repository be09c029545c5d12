using UnityEngine;

namespace UnityFramework
{
    /// <summary>
    /// A screen's lookup of sprites and clips by name, filled in the layout.
    /// </summary>
    public class ResProvider : MonoBehaviour
    {
        [SerializeField] private Sprite[] _sprites;
        [SerializeField] private AudioClip[] _audioClips;

        /// <summary>The sprite with that name, or null.</summary>
        public Sprite GetSprite(string name)
        {
            return Find(_sprites, name);
        }

        /// <summary>The clip with that name, or null.</summary>
        public AudioClip GetAudioClip(string name)
        {
            return Find(_audioClips, name);
        }

        private static T Find<T>(T[] assets, string name) where T : Object
        {
            if (assets != null)
            {
                foreach (T asset in assets)
                {
                    if (asset != null && asset.name == name)
                    {
                        return asset;
                    }
                }
            }
            return null;
        }
    }
}
