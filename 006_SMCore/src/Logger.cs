/*
 * Each overload fixes a LogType and a layer, then calls Write. Write drops the message when nobody
 * listens or the filter rejects it; otherwise it raises EventLog once.
 */
using System;

namespace SM_Core
{
    /// <summary>
    /// The library's log: each message goes, through Filter, to the listeners of EventLog with its
    /// type and layer ("" when none is given).
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Listeners get (type, layer, message) in that order. With no listener attached, every
        /// message is dropped before the filter is asked.
        /// </summary>
        public static event Action<LogType, string, string> EventLog;

        /// <summary>
        /// Null means no filtering, so every message reaches the listeners.
        /// </summary>
        public static LogFilter Filter { get; set; }

        public static void Log(string message) { Write(LogType.Info, string.Empty, message); }
        public static void Log(string layer, string message) { Write(LogType.Info, layer, message); }
        public static void LogDebug(string message) { Write(LogType.Debug, string.Empty, message); }
        public static void LogDebug(string layer, string message) { Write(LogType.Debug, layer, message); }
        public static void LogWarning(string message) { Write(LogType.Warning, string.Empty, message); }
        public static void LogWarning(string layer, string message) { Write(LogType.Warning, layer, message); }
        public static void LogAttention(string message) { Write(LogType.Attention, string.Empty, message); }
        public static void LogAttention(string layer, string message) { Write(LogType.Attention, layer, message); }
        public static void LogError(string message) { Write(LogType.Error, string.Empty, message); }
        public static void LogError(string layer, string message) { Write(LogType.Error, layer, message); }
        /// <summary>
        /// Sends the exception's ToString text, stack trace included. A null exception throws
        /// NullReferenceException here.
        /// </summary>
        public static void LogException(Exception exception) { Write(LogType.Exception, string.Empty, exception.ToString()); }
        /// <summary>
        /// Asserts have no overload that takes a layer, so their layer is always empty.
        /// </summary>
        public static void LogAssert(string message) { Write(LogType.Assert, string.Empty, message); }

        public static void Write(LogType type, string layer, string message)
        {
            // The delegate is read into a local once, so the null check and the call use the same
            // list of listeners.
            Action<LogType, string, string> handler = EventLog;
            // The filter is asked only when a listener exists. For example, a filter that returns
            // false for Debug silences LogDebug but still lets LogError through.
            if (handler == null || (Filter != null && !Filter.IsEnabled(type, layer)))
            {
                return;
            }
            handler(type, layer, message);
        }
    }
}
