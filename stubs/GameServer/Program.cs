// Stand-in of the game server: runs it from the command line until Ctrl+C.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
            var host = ServerHost.Start(args.Length > 0 ? args[0] : "http://127.0.0.1:5080");
            Console.WriteLine("Game server stand-in on " + host.BaseUrl + " (Ctrl+C stops it)");
            stop.Wait();
            host.Stop();
        }
    }
}
