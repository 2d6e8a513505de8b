// Stand-in for the Unity engine.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static void Write(string kind, object message)
        {
            Console.WriteLine(kind + (message == null ? "Null" : message.ToString()));
        }

        public static void Log(object message)
        {
            Write(string.Empty, message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning: ", message);
        }

        public static void LogError(object message)
        {
            Write("Error: ", message);
        }

        public static void LogError(object message, Object context)
        {
            Write("Error: ", message);
        }

        internal static void LogException(Exception exception)
        {
            Write("Exception: ", exception);
        }

        public static void LogAssert(object message)
        {
            Write("Assert: ", message);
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
