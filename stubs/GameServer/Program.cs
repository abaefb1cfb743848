// Stand-in of the game's servers (not rebuilt, a plain stand-in): the version host on 127.0.0.1:80
// serving stubs/www, the gate on 127.0.0.1:4001 and its connector on 127.0.0.1:4002. --seed N makes
// the landmine boards repeatable. It runs until it is stopped.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string www = Path.Combine(AppContext.BaseDirectory, "../../../../www");
            int? seed = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if ("--www" == args[i])
                    www = args[i + 1];
                else if ("--seed" == args[i])
                    seed = int.Parse(args[i + 1]);
            }
            using (new VersionHost(www, IPAddress.Loopback, 80))
            using (new Servers(seed))
            {
                Console.WriteLine("version host: http://127.0.0.1:80/ serving " + Path.GetFullPath(www));
                Console.WriteLine("gate: 127.0.0.1:4001; connector: 127.0.0.1:4002");
                ManualResetEvent stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                stop.WaitOne();
            }
            return 0;
        }
    }
}
