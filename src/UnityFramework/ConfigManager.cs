/*
 * Settings load lazily: every getter calls Load, which on first use decodes the GameConfig text
 * asset as JSON into a Hashtable and keeps it. A missing asset or non-object JSON leaves an empty
 * table, so each key falls back to its default.
 */
using System.Collections;
using UnityEngine;

namespace UnityFramework
{
    /// <summary>
    /// The game's settings, read from Resources/Config/GameConfig. The environment variable
    /// GAME_SERVER_URL, when set, points the game at another server.
    /// </summary>
    public class ConfigManager
    {
        private static ConfigManager _instance;

        public static ConfigManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ConfigManager();
                }
                return _instance;
            }
        }

        private Hashtable _config;

        /// <summary>The width the UI was designed for.</summary>
        public int BuildWidth { get { return Get("BuildWidth", 1280); } }

        /// <summary>The height the UI was designed for.</summary>
        public int BuildHeight { get { return Get("BuildHeight", 720); } }

        public string ServerUrl
        {
            get
            {
                string url = System.Environment.GetEnvironmentVariable("GAME_SERVER_URL");
                // The variable is read on every access; an empty value counts as unset and falls
                // back to the config's ServerUrl, or "" when that is absent.
                return string.IsNullOrEmpty(url) ? GetString("ServerUrl") : url;
            }
        }

        public IEnumerator Init()
        {
            Load();
            // Init only forces the first load early; getters load on first access anyway.
            yield return null;
        }

        public string GetString(string key)
        {
            Load();
            return _config.ContainsKey(key) ? _config[key].ToString() : "";
        }

        private int Get(string key, int defaultValue)
        {
            Load();
            // Convert.ToInt32 rounds a fractional value, e.g. 720.6 becomes 721, and throws on
            // non-numeric text instead of using the default.
            return _config.ContainsKey(key) ? System.Convert.ToInt32(_config[key]) : defaultValue;
        }

        private void Load()
        {
            if (_config == null)
            {
                TextAsset text = Resources.Load<TextAsset>("Config/GameConfig");
                _config = (text == null ? null : MiniJSON.jsonDecode(text.text) as Hashtable) ?? new Hashtable();
            }
        }
    }
}
