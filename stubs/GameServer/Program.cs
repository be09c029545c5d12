// Stand-in for the game's server: starts it on 127.0.0.1 at the port given as the argument
// (default 5180, the port of ServerUrl in GameConfig.json) and runs until ended.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Server server = new Server();
            int port = server.Start(args.Length > 0 ? int.Parse(args[0]) : 5180);
            Console.WriteLine("GameServer listening on http://127.0.0.1:" + port + "/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
