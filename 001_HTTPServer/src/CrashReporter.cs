using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// The client's crash reporter. Writing crash reports is TelmeNix.CrashReporter's job (unhandled
/// exceptions and the errors of the core log); this behaviour adds the engine's exceptions to it,
/// with the game's extra information, and at start finds the reports not sent yet and hands them
/// to SendCrashLogs. A sent report is marked by renaming it.
/// </summary>
public class CrashReporter : SingletonGameObject<CrashReporter>
{
    private const string SENT_SUFFIX = ".sent";
    private const string REPORT_MARK = "_crash_report_";

    protected override void Init()
    {
        base.Init();
        TelmeNix.CrashReporter.InitInstance();
        Application.logMessageReceived += OnLogMessageReceived;
    }

    protected override void DeInit()
    {
        Application.logMessageReceived -= OnLogMessageReceived;
        base.DeInit();
    }

    protected string CurrentTime
    {
        get { return DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"); }
    }

    private void OnLogMessageReceived(string condition, string stackTrace, LogType type)
    {
        if (type != LogType.Exception)
        {
            return;
        }
        StringBuilder builder = new StringBuilder();
        builder.AppendLine(condition);
        builder.AppendLine(stackTrace);
        AppendExtraInformation(builder);
        // The player is unknown here; -1 names a report without one.
        TelmeNix.CrashReporter.Instance.SaveClientCrashLog(-1, builder.ToString());
    }

    /// <summary>
    /// Reports are written next to the program, named after it, as TelmeNix.CrashReporter does.
    /// </summary>
    private static string GetReportPrefix()
    {
        return Path.GetFullPath(Environment.GetCommandLineArgs()[0]);
    }

    public void CheckForNewCrashLogs()
    {
        string prefix = GetReportPrefix();
        string directory = Path.GetDirectoryName(prefix);
        string name = Path.GetFileName(prefix);
        List<string> reports = new List<string>();
        if (Directory.Exists(directory))
        {
            foreach (string path in Directory.GetFiles(directory, name + "*" + REPORT_MARK + "*.txt"))
            {
                reports.Add(path);
            }
        }
        reports.Sort(StringComparer.Ordinal);
        SendCrashLogs(reports);
    }

    protected virtual void AppendExtraInformation(StringBuilder builder)
    {
        builder.AppendLine("UTC Time: " + CurrentTime);
    }

    /// <summary>
    /// The plain reporter has nowhere to send to; the game's reporter overrides this.
    /// </summary>
    protected virtual void SendCrashLogs(List<string> logPathes)
    {
        if (logPathes.Count > 0)
        {
            Debug.LogWarning("CrashReporter: " + logPathes.Count + " crash report(s) wait to be sent");
        }
    }

    protected void MarkCrashLogAsSended(string path)
    {
        if (File.Exists(path))
        {
            File.Move(path, path + SENT_SUFFIX);
        }
    }
}
