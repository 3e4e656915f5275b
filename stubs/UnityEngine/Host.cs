// Part of the stand-in of the Unity engine: StandInHost, what Unity's player does around the
// scripts: the frame loop (Step, Run, RunUntil), a clean start (Reset), the logs the start and
// the tests read (exceptions, sounds, opened links), the settings (platform, version) and the
// lookup of scene objects by path. The typed commands are in HostCommands.cs.
//
// A frame: time moves on and work finished on other threads is handed over; this frame's input
// is applied; Start for pending components; the UI events of this frame (clicks, typing,
// pointer); Update; coroutines and Invoke calls that are due; the FrameUpdate event; coroutines
// waiting for the end of the frame; objects given to Destroy go; this frame's input edges end.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;

// The native-services stand-in needs to know when the host was reset.
[assembly: InternalsVisibleTo("EssentialKit")]

namespace UnityEngine
{
    public static partial class StandInHost
    {
        private const double FrameSeconds = 1.0 / 60.0;

        private static readonly ConcurrentQueue<Action> fromOtherThreads = new ConcurrentQueue<Action>();
        private static readonly List<Action> uiEvents = new List<Action>();
        private static readonly Stopwatch pacing = Stopwatch.StartNew();
        private static readonly object logLock = new object();
        private static double lastPacedFrame = -1;
        private static string dataPath;

        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.WindowsPlayer;
        public static string Version { get; set; } = "1.0";

        // Application.Quit was called.
        public static bool IsQuit { get; internal set; }

        public static List<string> Exceptions { get; } = new List<string>();
        public static List<string> SoundsPlayed { get; } = new List<string>();
        public static List<string> OpenedUrls { get; } = new List<string>();

        // Texts shown on the share sheet (the native-services stand-in adds them).
        public static List<string> SharedTexts { get; } = new List<string>();

        // The picture the gallery stand-in hands over next (set by the `gallery FILE` command).
        public static string GalleryFile { get; set; }

        private static TextWriter output = Console.Out;

        // Where the host and the stand-ins print (default: standard output).
        public static TextWriter Output
        {
            get { return output; }
            set { output = value ?? TextWriter.Null; }
        }

        // Raised once per frame, after Update and the coroutines (tweens run on it).
        public static event Action FrameUpdate;

        // Counts the resets, so work waiting for a later frame can tell that its session ended.
        internal static int ResetCount { get; private set; }

        internal static string DataPath
        {
            get
            {
                if (dataPath == null)
                    SetDataPath(null);
                return dataPath;
            }
        }

        private static void SetDataPath(string path)
        {
            dataPath = path ?? Environment.GetEnvironmentVariable("CASINO_DATA");
            if (string.IsNullOrEmpty(dataPath))
                dataPath = Path.Combine(Path.GetTempPath(), "casinogames-player");
            dataPath = Path.GetFullPath(dataPath);
            Directory.CreateDirectory(dataPath);
            PlayerPrefs.Load();
        }

        // Destroys every object and starts afresh: time, input, invokes, coroutines, the logs and
        // the quit flag are cleared; PlayerPrefs are read again from the data folder.
        public static void Reset(string persistentDataPath = null)
        {
            ResetCount++;
            LifeCycle.DestroyAll();
            CoroutineRunner.Clear();
            Invoker.Clear();
            Input.Reset();
            Time.Reset();
            uiEvents.Clear();
            while (fromOtherThreads.TryDequeue(out _))
            {
            }
            lock (logLock)
                Exceptions.Clear();
            SoundsPlayed.Clear();
            soundsPrinted = 0;
            OpenedUrls.Clear();
            SharedTexts.Clear();
            IsQuit = false;
            quitRequested = false;
            GalleryFile = null;
            GUIUtility.systemCopyBuffer = "";
            lastPacedFrame = -1;
            SetDataPath(persistentDataPath);
        }

        // One frame, at once.
        public static void Step()
        {
            Time.BeginFrame();
            int handed = fromOtherThreads.Count;
            for (int i = 0; i < handed && fromOtherThreads.TryDequeue(out Action action); i++)
                Guard(action, "completion of background work");
            Input.BeginFrame();
            LifeCycle.RunStarts();
            Action[] events = uiEvents.ToArray();
            uiEvents.Clear();
            foreach (Action uiEvent in events)
                Guard(uiEvent, "UI event");
            LifeCycle.RunUpdates();
            CoroutineRunner.ResumeDue();
            Invoker.RunDue();
            Action frameUpdate = FrameUpdate;
            if (frameUpdate != null)
                foreach (Action handler in frameUpdate.GetInvocationList())
                    Guard(handler, "FrameUpdate handler");
            CoroutineRunner.ResumeEndOfFrame();
            LifeCycle.ProcessDestroyQueue();
            Input.EndFrame();
        }

        // Frames in real time (about 60 a second) for that many seconds; at least one.
        public static void Run(float seconds)
        {
            var clock = Stopwatch.StartNew();
            do
            {
                PacedStep();
            }
            while (clock.Elapsed.TotalSeconds < seconds);
        }

        // Frames in real time until the condition holds (true) or the time is up (false).
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds)
        {
            var clock = Stopwatch.StartNew();
            if (condition())
                return true;
            while (clock.Elapsed.TotalSeconds < timeoutSeconds)
            {
                PacedStep();
                if (condition())
                    return true;
            }
            return false;
        }

        // A scene object by its path from a scene root, like "MainMenu/Login/UserName"; a name X
        // also matches "X(Clone)"; inactive objects are found too.
        public static GameObject Find(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return null;
            return Scene.FindByPath(path.Trim().Trim('/'), true);
        }

        private static void PacedStep()
        {
            double now = pacing.Elapsed.TotalSeconds;
            if (lastPacedFrame >= 0)
            {
                double wait = lastPacedFrame + FrameSeconds - now;
                if (wait > 0)
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
            lastPacedFrame = pacing.Elapsed.TotalSeconds;
            Step();
        }

        private static void Guard(Action action, string where)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                ReportException(e, where);
            }
        }

        // ---- for the rest of the stand-in ----

        internal static void ReportException(Exception e, string where)
        {
            lock (logLock)
                Exceptions.Add(where + ": " + e);
            Console.Error.WriteLine("Exception in " + where + ": " + e);
        }

        internal static void RecordSound(string clipName)
        {
            SoundsPlayed.Add(clipName);
        }

        internal static void Print(string line)
        {
            Output.WriteLine(line);
            Output.Flush();
        }

        // Work done on another thread hands its outcome to the frame thread with this; it runs at
        // the start of the next frame.
        internal static void PostToFrameThread(Action action)
        {
            fromOtherThreads.Enqueue(action);
        }

        private static void QueueUiEvent(Action action)
        {
            uiEvents.Add(action);
        }
    }
}
