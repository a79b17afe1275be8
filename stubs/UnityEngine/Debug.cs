// Stand-in for outside code: UnityEngine.Debug of the Unity engine; it prints to the console and raises
// Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Warning, Log, Exception }

    public static class Debug
    {
        public static bool isDebugBuild => true;

        public static void Log(object message) { Write(message, LogType.Log); }
        public static void LogWarning(object message, Object context = null) { Write(message, LogType.Warning); }
        public static void LogError(object message, Object context = null) { Write(message, LogType.Error); }

        public static void LogException(Exception exception)
        {
            Application.Raise(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty, LogType.Exception);
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

        static void Write(object message, LogType type)
        {
            Application.Raise(message == null ? "Null" : message.ToString(), string.Empty, type);
        }
    }
}
