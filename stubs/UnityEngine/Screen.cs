// Part of the stand-in of the Unity engine: Screen, a fixed 1366 x 768 display.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width
        {
            get { return 1366; }
        }

        public static int height
        {
            get { return 768; }
        }

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }
}
