// Part of the stand-in of the Unity engine: Debug, the log. Log and LogWarning are dropped
// unless the environment has CASINO_VERBOSE=1; errors go to standard error.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static bool Verbose
        {
            get { return Environment.GetEnvironmentVariable("CASINO_VERBOSE") == "1"; }
        }

        public static void Log(object message)
        {
            if (Verbose)
                Console.Error.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            if (Verbose)
                Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }
}
