using UnityEngine;

namespace UnityFramework
{
    /// <summary>
    /// Plays the shared sounds kept under Resources.
    /// </summary>
    public class CommonAudioResManager
    {
        private static CommonAudioResManager _instance;

        public static CommonAudioResManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CommonAudioResManager();
                }
                return _instance;
            }
        }

        /// <summary>Plays the clip at the Resources path as a sound; a missing file only prints the play.</summary>
        public void PlayAudio(string path)
        {
            AudioClip clip = Resources.Load<AudioClip>(path);
            if (clip == null)
            {
                Debug.Log("Audio: play sound " + path + " (no clip file)");
                return;
            }
            AudioManager.Instance.PlaySound(clip);
        }
    }
}
