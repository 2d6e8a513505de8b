// Stand-in for the Unity engine.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static void Write(string kind, object message)
        {
            Write(kind, message, LogType.Log);
        }

        private static void Write(string kind, object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(kind + text);
            Application.LogCallback handler = Application.sm_logCallback;
            if (handler != null)
            {
                handler(text, Environment.StackTrace, type);
            }
        }

        public static void Log(object message)
        {
            Write(string.Empty, message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning: ", message, LogType.Warning);
        }

        public static void LogError(object message)
        {
            Write("Error: ", message, LogType.Error);
        }

        public static void LogError(object message, Object context)
        {
            Write("Error: ", message, LogType.Error);
        }

        internal static void LogException(Exception exception)
        {
            Write("Exception: ", exception, LogType.Exception);
        }

        public static void LogAssert(object message)
        {
            Write("Assert: ", message, LogType.Assert);
        }

        // Pausing the editor: no editor here.
        public static void Break()
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }
}
