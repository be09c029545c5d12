using System.Globalization;
using UnityEngine;

namespace UnityFramework
{
    /// <summary>
    /// Plays sounds and the background music. Nothing is heard here: each play, pause and stop
    /// is printed as one line.
    /// </summary>
    public class AudioManager
    {
        private static AudioManager _instance;

        public static AudioManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AudioManager();
                }
                return _instance;
            }
        }

        private AudioClip _music;
        private bool _musicPlaying;

        /// <summary>Starts the clip at once; stopOthers first stops the sounds still playing.</summary>
        public void PlaySound(AudioClip clip, bool stopOthers = false)
        {
            Debug.Log("Audio: play sound " + Describe(clip) + (stopOthers ? ", others stopped" : ""));
        }

        public void StopSound()
        {
            Debug.Log("Audio: stop sound");
        }

        public void StopSound(AudioClip clip)
        {
            Debug.Log("Audio: stop sound " + Describe(clip));
        }

        public void PlayMusic(AudioClip clip)
        {
            _music = clip;
            _musicPlaying = true;
            Debug.Log("Audio: play music " + Describe(clip));
        }

        /// <summary>Resumes the current music if it is paused or stopped.</summary>
        public void PlayMusic()
        {
            if (_music != null && !_musicPlaying)
            {
                _musicPlaying = true;
                Debug.Log("Audio: play music " + Describe(_music));
            }
        }

        /// <summary>Pauses the current music and keeps it for PlayMusic().</summary>
        public void PushMusic()
        {
            if (_musicPlaying)
            {
                _musicPlaying = false;
                Debug.Log("Audio: pause music " + Describe(_music));
            }
        }

        public void StopMusic()
        {
            _musicPlaying = false;
            Debug.Log("Audio: stop music");
        }

        private static string Describe(AudioClip clip)
        {
            if (clip == null)
            {
                return "(no clip)";
            }
            return clip.name + " (" + clip.length.ToString("0.##", CultureInfo.InvariantCulture) + "s)";
        }
    }
}
