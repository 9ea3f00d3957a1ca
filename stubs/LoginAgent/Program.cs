// Stand-in for the login agent: starts it on 127.0.0.1 at the port given as first argument, with the
// accounts file given as second argument (accounts.json beside the program when none is given).
using System;
using System.Threading;

namespace LoginAgentStub
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: LoginAgent <port> [accounts.json]");
                return 1;
            }
            var agent = new LoginAgent(args.Length > 1 ? args[1] : null);
            agent.Start(port);
            Console.WriteLine("LoginAgent stand-in listening on 127.0.0.1:" + agent.Port + "; Ctrl-C stops it");
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            agent.Stop();
            return 0;
        }
    }
}
