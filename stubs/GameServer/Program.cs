// Stand-in for the game's servers: the console entry, `GameServer.exe ROOT [PORT]`, serving
// ROOT on 127.0.0.1:PORT (default 8123) until the process is ended.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: GameServer.exe ROOT [PORT]");
                return 2;
            }
            int port = args.Length > 1 ? int.Parse(args[1]) : 8123;
            port = new Server().Start(args[0], port);
            Console.WriteLine("GameServer listening on 127.0.0.1:" + port + " serving " + args[0]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
