// Stand-in for the platforms' payment side: starts it on 127.0.0.1 at the port given as first argument.
using System;
using System.Threading;

namespace BillingStub
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: Billing <port>");
                return 1;
            }
            var billing = new Billing();
            billing.Start(port);
            Console.WriteLine("Billing stand-in listening on 127.0.0.1:" + billing.Port + "; every payment stays unpaid; Ctrl-C stops it");
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            billing.Stop();
            return 0;
        }
    }
}
