// Stand-in for the game server: starts the server on 127.0.0.1 at the port given as first argument.
using System;
using System.Threading;

namespace GameServerStub
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: GameServer <port>");
                return 1;
            }
            var server = new GameServer();
            server.Start(port);
            Console.WriteLine("GameServer stand-in listening on 127.0.0.1:" + server.Port + "; Ctrl-C stops it");
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
