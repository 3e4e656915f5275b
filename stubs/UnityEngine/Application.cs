// Part of the stand-in of the Unity engine: Application. The platform and version are the
// host's settings; Quit ends the host's run; OpenURL prints the link and records it.
namespace UnityEngine
{
    public static class Application
    {
        public static RuntimePlatform platform
        {
            get { return StandInHost.Platform; }
        }

        public static string version
        {
            get { return StandInHost.Version; }
        }

        public static string persistentDataPath
        {
            get { return StandInHost.DataPath; }
        }

        public static void Quit()
        {
            if (StandInHost.IsQuit)
                return;
            StandInHost.IsQuit = true;
            StandInHost.Print("Application.Quit: the app closed");
        }

        public static void OpenURL(string url)
        {
            StandInHost.OpenedUrls.Add(url);
            StandInHost.Print("open url: " + url);
        }
    }
}
