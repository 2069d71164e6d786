// Stand-in for the Unity engine: UnityEngine.Debug (the log goes to standard error).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Console log: every message goes to standard error.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }

        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }

        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }

        internal static void LogException(Exception e) { Console.Error.WriteLine("Exception: " + e); }
    }
}
