// Stand-in for the app's backend server: starts it on loopback (--port N, --data <dir>, --bundles <dir>).
using System;
using System.Threading;

namespace Backend
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 5080;
            string data = null;
            string bundles = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--data": data = args[i + 1]; break;
                    case "--bundles": bundles = args[i + 1]; break;
                    default:
                        Console.Error.WriteLine("usage: Server [--port N] [--data <dir>] [--bundles <dir>]");
                        return 2;
                }
            }
            var server = new BackendServer(data, bundles);
            server.Log = Console.WriteLine;
            server.Start(port);
            Console.WriteLine("listening on http://127.0.0.1:" + port + "/");
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.Wait();
            server.Stop();
            return 0;
        }
    }
}
