// Stand-in for the Unity engine's Debug: writes to EngineHost's log.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>The player is a release build.</summary>
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message) { EngineHost.Write("Log: " + message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { EngineHost.Write("Warning: " + message); }
        public static void LogError(object message) { EngineHost.Write("Error: " + message); }
        public static void LogException(Exception exception) { EngineHost.Write("Exception: " + exception); }

        /// <summary>Pauses the editor; the player goes on.</summary>
        public static void Break() { }
    }
}
