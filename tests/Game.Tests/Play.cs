using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Drives the Player's host as a person would, with a fresh data folder, and keeps what it printed.</summary>
    public sealed class Play : IDisposable
    {
        readonly StringWriter m_Out = new StringWriter();
        readonly TextWriter m_Console = Console.Out;
        bool m_Keep;

        /// <summary>
        /// Starts the component; with a server, the game's server stand-in runs on a free loopback port for it.
        /// The local clock reads about the given hour (a time zone is chosen), so runs do not depend on when they start.
        /// </summary>
        public Play(string component, bool server = false, string dataPath = null, int hour = 12)
        {
            int offset = ((hour - DateTime.UtcNow.Hour) % 24 + 24) % 24;
            offset = offset > 12 ? offset - 24 : offset;
            Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + (offset > 0 ? "-" : "+") + Math.Abs(offset));
            TimeZoneInfo.ClearCachedData();
            DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Console.SetOut(m_Out);
            if (server)
            {
                Server = new GameServer.Server();
                Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + Server.Start(0) + "/");
            }
            Player.Host.Start(component, DataPath);
        }

        public string DataPath { get; }

        public GameServer.Server Server { get; }

        /// <summary>Ends the run (OnDisable, OnDestroy, PlayerPrefs saved) but keeps the data folder.</summary>
        public string Quit()
        {
            Do("quit");
            Server?.Stop();
            Console.SetOut(m_Console);
            m_Keep = true;
            return DataPath;
        }

        public string Output => m_Out.ToString();

        public Play Do(params string[] commands)
        {
            foreach (string c in commands)
                Player.Host.Execute(c);
            return this;
        }

        public string Dump(string path = "")
        {
            int start = m_Out.GetStringBuilder().Length;
            Do("dump " + path);
            return m_Out.ToString().Substring(start);
        }

        public void Dispose()
        {
            Console.SetOut(m_Console);
            UnityStandIn.Engine.Quit();
            Server?.Stop();
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
            if (!m_Keep && Directory.Exists(DataPath))
                Directory.Delete(DataPath, true);
        }
    }
}
