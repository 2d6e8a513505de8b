/*
 * Keeps a rolling text buffer of log entries received from Logger.EventLog, by default only
 * exceptions, errors and asserts. On an unhandled exception in the process, it writes the
 * exception followed by that buffer to a timestamped file, optionally relaunches the same command
 * line, and exits with code 1. Init hooks both events and DeInit removes them, so nothing is
 * captured before Init runs. One static lock serializes buffer writes and file saves.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using SM_Core;

namespace TelmeNix
{
    public class CrashReporter : Singleton<CrashReporter>
    {
        /// <summary>
        /// Shared static lock; Monitor is reentrant, so ToStringBuilder can take it again while
        /// OnUnhandledException already holds it on the same thread.
        /// </summary>
        private static object m_locker = new object();
        [Flags]
        public enum ReportState
        {
            NotProcessed = 1,
            TaskCreated = 2,
            Resolved = 4
        }

        public enum Sender
        {
            Client = 1,
            Host = 2,
            MasterServer = 4
        }

        private StringBuilder m_crashLog = new StringBuilder();

        public bool CollectFullLog { get; set; }

        public bool AutoRestart { get; set; }

        private static int MaximumLengthLog
        {
            // 264,000 characters; the buffer is trimmed only before an append, so it can exceed
            // this by one entry.
            get { return 1000 * 264; }
        }

        public void SaveClientCrashLog(int playerId, string log)
        {
            string name = Environment.GetCommandLineArgs()[0];
            
            // The name is the executable path from the first command-line argument plus a UTC
            // stamp using dots instead of colons; FileMode.Create overwrites a file written in the
            // same second.
            string file = name + "_player_" + playerId + "_crash_report_" + DateTime.Now.ToUniversalTime().ToString("yyyy-MM-dd HH.mm.ss") + ".txt";

            using (StreamWriter sw = new StreamWriter(new FileStream(file, FileMode.Create, FileAccess.Write)))
            {
                sw.Write(log);
            }
        }

        public void SaveCurrentLog()
        {
            lock (m_locker)
            {
                string name = Environment.GetCommandLineArgs()[0];
                
                string file = name + "_log_" + DateTime.Now.ToUniversalTime().ToString("yyyy-MM-dd HH.mm.ss") + ".txt";

                using(StreamWriter sw = new StreamWriter(new FileStream(file, FileMode.Create, FileAccess.Write)))
                {
                    sw.Write(m_crashLog.ToString());
                }
            }
        }

        protected override void Init()
        {
            base.Init();

            CollectFullLog = false;
            AutoRestart = false;

            Logger.EventLog += OnLog;
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
        }

        protected override void DeInit()
        {
            AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;
            Logger.EventLog -= OnLog;

            base.DeInit();
        }

        private void OnLog(LogType type, string layer, string message)
        {
            if (CollectFullLog 
                || type == LogType.Exception 
                || type == LogType.Error 
                || type == LogType.Assert)
                ToStringBuilder(type, message, m_crashLog);
        }

        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            lock (m_locker)
            {
                Logger.LogError("Exception: " + e.ExceptionObject.ToString());

                StringBuilder crashReport = new StringBuilder();
                ToStringBuilder(LogType.Error, "Exception: " + e.ExceptionObject.ToString(), crashReport);

                string name = Environment.GetCommandLineArgs()[0];
                
                string file = name + "_crash_report_" + DateTime.Now.ToUniversalTime().ToString("yyyy-MM-dd HH.mm.ss") + ".txt";

                using (StreamWriter sw = new StreamWriter(new FileStream(file, FileMode.Create, FileAccess.Write)))
                {
                    sw.Write(crashReport.ToString());
                    sw.Write(m_crashLog.ToString());
                }
            }
            
            if (AutoRestart)
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                // cmd.exe runs ping with two echo requests as a short delay, then reruns this
                // process's command line while the current process exits.
                startInfo.Arguments = "/C ping 127.0.0.1 -n 2 && " + Environment.CommandLine.Trim();
                startInfo.WindowStyle = ProcessWindowStyle.Normal;
                startInfo.CreateNoWindow = true;
                startInfo.FileName = "cmd.exe";
                Process.Start(startInfo);
            }

            Environment.Exit(1);
        }

        private static void ToStringBuilder(LogType type, string message, StringBuilder sb)
        {
            lock (m_locker)
            {
                // Skips one frame, this method itself, and includes file and line information
                // where available.
                StackTrace st = new StackTrace(1, true);

                while (sb.Length > MaximumLengthLog)
                {
                    // Each pass drops the oldest line through its newline.
                    sb.Remove(0, sb.ToString().IndexOf("\n", StringComparison.Ordinal) + 1);
                }
                // Each entry is a "Log<type> at <ISO time>" header, the message, the stack trace
                // and a dashed separator.
                sb.Append("Log").Append(type.ToString()).Append(" at ").AppendLine(DateTime.Now.ToUniversalTime().ToString("o"))
                    .AppendLine(message)
                    .AppendLine(st.ToString())
                    .AppendLine("------------------------------------------------------------------------------\r\n");

            }
        }
    }
}
