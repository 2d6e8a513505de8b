using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// The client's crash reporter. Writing crash reports is TelmeNix.CrashReporter's job (unhandled
/// exceptions and the errors of the core log); this behaviour finds the reports not sent yet, adds
/// the game's extra information to each one once, and hands them to SendCrashLogs. A sent report
/// is marked by renaming it.
/// </summary>
public class CrashReporter : SingletonGameObject<CrashReporter>
{
    private const string SENT_SUFFIX = ".sent";
    private const string REPORT_MARK = "_crash_report_";
    private const string EXTRA_MARK = "--- extra information ---";

    protected override void Init()
    {
        base.Init();
        TelmeNix.CrashReporter.InitInstance();
    }

    protected string CurrentTime
    {
        get { return DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"); }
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
                AddExtraInformation(path);
                reports.Add(path);
            }
        }
        reports.Sort(StringComparer.Ordinal);
        SendCrashLogs(reports);
    }

    private void AddExtraInformation(string path)
    {
        if (File.ReadAllText(path).Contains(EXTRA_MARK))
        {
            return;
        }
        StringBuilder builder = new StringBuilder();
        builder.AppendLine().AppendLine(EXTRA_MARK);
        AppendExtraInformation(builder);
        File.AppendAllText(path, builder.ToString());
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
