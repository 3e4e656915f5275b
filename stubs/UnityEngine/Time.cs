// Part of the stand-in of the Unity engine: Time. The host's frame loop moves it on: each frame
// takes the real time passed since the previous one (the first frame none), scaled by
// timeScale for Time.time.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static double lastFrameRealtime;
        private static float scale = 1f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        public static float realtimeSinceStartup
        {
            get { return (float)clock.Elapsed.TotalSeconds; }
        }

        public static double realtimeSinceStartupAsDouble
        {
            get { return clock.Elapsed.TotalSeconds; }
        }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }

        internal static void BeginFrame()
        {
            double now = clock.Elapsed.TotalSeconds;
            // The first frame starts the clock of the game: Time.time begins at 0 there.
            float unscaled = frameCount == 0 ? 0f : (float)(now - lastFrameRealtime);
            lastFrameRealtime = now;
            frameCount++;
            unscaledTime += unscaled;
            deltaTime = unscaled * scale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            clock.Restart();
            lastFrameRealtime = 0;
            scale = 1f;
            time = 0f;
            deltaTime = 0f;
            unscaledTime = 0f;
            frameCount = 0;
        }
    }
}
