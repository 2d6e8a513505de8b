/*
 * Formats command events as Received, Handle, Execute or Validate messages and passes them to
 * Logger on the MPLogger layer. Before writing, it asks the optional Filter whether the command
 * and log type should be written.
 */
using SM_Core;

namespace SM_NetworkCore
{
    /// <summary>
    /// Logs what happens to commands, on the layer "MPLogger", through Filter when one is set.
    /// </summary>
    public static class MPLogger
    {
        public const string LogLayer = "MPLogger";

        public static IMPLogFilter Filter { get; set; }

        public static void LogCmdReceived(CmdDesc desc)
        {
            // Received messages add the command's own text on a new line and always use the log
            // type.
            Log(desc, "Received " + desc.Name() + "\n" + desc, LogType.log);
        }

        public static void LogCmdHandle(CmdDesc desc, string msg, LogType type)
        {
            Log(desc, "Handle " + desc.Name() + ": " + msg, type);
        }

        public static void LogCmdExecute(CmdDesc desc, string msg, LogType type)
        {
            Log(desc, "Execute " + desc.Name() + ": " + msg, type);
        }

        public static void LogCmdValidate(CmdDesc desc, string msg, LogType type)
        {
            Log(desc, "Validate " + desc.Name() + ": " + msg, type);
        }

        private static void Log(CmdDesc desc, string msg, LogType type)
        {
            // When no Filter is set, every message is written.
            if (Filter != null && !Filter.IsEnabled(desc, type))
            {
                return;
            }
            Logger.Write(type, LogLayer, msg);
        }
    }
}
