// Replacement of the NavCenter web API ("velriza3"): `Server PORT [DATAFILE]` serves http://127.0.0.1:PORT/velriza3 until stopped.
using System;
using System.IO;
using System.Threading;

namespace WelreNix.Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out var port))
            {
                Console.Error.WriteLine("usage: Server PORT [DATAFILE]");
                return 2;
            }

            var dataFile = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data.xml");
            using (var server = new NavCenterServer(port, dataFile) { Log = Console.Out })
            {
                server.Start();
                Console.WriteLine($"NavCenter server on {server.BaseAddress} (data: {dataFile})");
                new ManualResetEvent(false).WaitOne();
            }
            return 0;
        }
    }
}
