// Part of the stand-in of the Unity engine: Time. The host's frame loop moves it on: each frame
// takes the real time passed since the previous one (the first frame none).
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static double lastFrameRealtime;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }

        public static double realtimeSinceStartupAsDouble
        {
            get { return clock.Elapsed.TotalSeconds; }
        }

        internal static void BeginFrame()
        {
            double now = clock.Elapsed.TotalSeconds;
            // The first frame starts the clock of the game: Time.time begins at 0 there.
            deltaTime = frameCount == 0 ? 0f : (float)(now - lastFrameRealtime);
            lastFrameRealtime = now;
            frameCount++;
            time += deltaTime;
        }

        internal static void Reset()
        {
            clock.Restart();
            lastFrameRealtime = 0;
            time = 0f;
            deltaTime = 0f;
            frameCount = 0;
        }
    }
}
