// Stand-in for the Unity engine: Debug logging to standard output.
using System;

namespace UnityEngine
{

    /// <summary>Log lines go to standard output.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message?.ToString() ?? "Null");
        public static void Log(object message, Object context) => Log(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + (message?.ToString() ?? "Null"));
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }
}
