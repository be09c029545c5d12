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

        public Play(string component)
        {
            DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Console.SetOut(m_Out);
            Player.Host.Start(component, DataPath);
        }

        public string DataPath { get; }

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
            Directory.Delete(DataPath, true);
        }
    }
}
