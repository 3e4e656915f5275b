// The start: does what Unity's player does for this game and no more. It starts the game server stand-in
// (in-process, on this machine) unless an address is given, points WebConstants at it, builds the boot scene
// and the scene prefabs out of the real classes in src/, then runs the stand-in host's frame loop on the typed
// commands read from standard input (see README.md).
using System;
using System.Linq;
using GameServer;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string address = args.FirstOrDefault(a => a.StartsWith("http"));
            ServerHost server = null;
            if (address == null)
            {
                server = ServerHost.Start();
                address = server.BaseUrl;
            }
            if (args.Contains("--android"))
            {
                StandInHost.Platform = RuntimePlatform.Android;
            }

            Console.WriteLine("game server: " + address);
            Game.Boot(address);
            // As the player does, the first scene is loaded and started before any input is taken.
            StandInHost.RunUntil(() => StandInHost.Find("MainMenu") != null, 10);
            StandInHost.Step();
            StandInHost.RunConsole(Console.In, Console.Out);
            server?.Stop();
            return 0;
        }
    }
}
