/*
 * Captures Unity log messages into an on-screen scrolling console and can also append them to a
 * persistent auto-log file. Init subscribes OnLog to UnityLogHandler.EventLog and DeInit
 * unsubscribes it. OnLog packs messages into chunks, each kept below MaxCharsInTextArea characters
 * and drawn as its own text area. OnGUI draws toggle buttons, dumps or clears the chunks, and can
 * reload the auto-log file. Before reloading it closes the open writer, then splits the file text
 * into chunks of the same maximum size.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class Console : SingletonGameObject<Console>
{
    /// <summary>
    /// Upper bound on the characters in one log chunk; each chunk is shown as a separate text-area
    /// label.
    /// </summary>
    private const int MaxCharsInTextArea = 16382;

    [SerializeField]
    private bool m_visible = true;
    [SerializeField]
    private bool m_autoWriteFile = true;
    private GUILayoutOption m_height = null;
    private Vector2 m_scrollPos = new Vector2();
    private List<string> m_logs = new List<string>();
    /// <summary>
    /// Opened lazily in append mode on the first message logged while auto-write is on, then kept
    /// open between messages.
    /// </summary>
    private System.IO.StreamWriter m_fileWriter = null;
    private Rect m_rect = new Rect();

    protected override void Init()
    {
        base.Init();

        m_rect = OnGUIUtils.ConvertToScreenRect(new Rect(0, 0, 0.65f, 1));
        m_height = GUILayout.Height(Screen.height * 0.05f);
        // Seeds a first chunk, so early messages are appended to it rather than starting a new
        // entry.
        m_logs.Add("UnityLog:\n");
        UnityLogHandler.EventLog += OnLog;
    }

    protected override void DeInit()
    {
        UnityLogHandler.EventLog -= OnLog;
        base.DeInit();
    }

    private void OnLog(string condition, string stackTrace, LogType type)
    {
        // Each entry starts with a blank line. Exceptions omit the type prefix and stack trace.
        string msg = "\n\n";

        if (type != LogType.Exception)
        {
            msg += type + ": ";
        }

        msg += condition;
        if (type != LogType.Exception)
        {
            msg += "\n" + stackTrace;
        }


        // Grows the last chunk while the combined length stays under the limit. For example, a
        // 16,000-character chunk plus a 500-character message gives 16,500, which is not under
        // 16,382, so a new chunk is started.
        if (m_logs.Count != 0 && m_logs[m_logs.Count - 1].Length + msg.Length < MaxCharsInTextArea)
        {
            m_logs[m_logs.Count - 1] += msg;
        }
        else
        {
            m_logs.Add(msg);
        }

        if (m_autoWriteFile)
        {
            if (m_fileWriter == null)
            {
                m_fileWriter = new StreamWriter(Application.persistentDataPath + "/console_auto_log.txt", true);
                m_fileWriter.WriteLine("\n\nStart log at " + DateTime.Now);
            }

            m_fileWriter.Write(msg);
            // Flushing after every message keeps the file current even if the app stops without
            // closing the writer.
            m_fileWriter.Flush();
        }
    }

    private void OnGUI()
    {
        GUI.depth = 0;

        GUILayout.BeginArea(m_rect);
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Visible " + m_visible, m_height))
        {
            m_visible = !m_visible;
        }

        // The horizontal group and area opened above must still be closed here, or the GUILayout
        // begin/end pairs would be unbalanced.
        if (!m_visible)
        {
            GUILayout.EndHorizontal();
            GUILayout.EndArea();
            return;
        }

        if (GUILayout.Button("DeInit", m_height))
        {
            SingletonGameObject<Console>.FreeInstance();
        }

        if (GUILayout.Button("AutoWriteFile " + m_autoWriteFile, m_height))
        {
            m_autoWriteFile = !m_autoWriteFile;
        }

        if (GUILayout.Button("Dump to file", m_height))
        {
            // Overwrites console_log.txt with the current chunks, unlike the auto-log, which is
            // appended to.
            using (var file = System.IO.File.Create(Application.persistentDataPath + "/console_log.txt"))
            {
                using (StreamWriter streamWriter = new StreamWriter(file))
                {
                    foreach (var item in m_logs)
                    {
                        streamWriter.Write(item);
                    }
                }
            }
        }

        if (GUILayout.Button("Clear", m_height))
        {
            m_logs.Clear();
        }

        if (GUILayout.Button("Load AutoLog", m_height))
        {
            try
            {
                m_logs.Clear();
                m_logs.Add("Loaded aoutlog");
                string log = string.Empty;
                // Closing the writer first releases the auto-log file for reading. The next logged
                // message reopens it and writes a new start header.
                if (m_fileWriter != null)
                {
                    m_fileWriter.Close();
                    m_fileWriter = null;
                }
                
                using (var file = System.IO.File.OpenRead(Application.persistentDataPath + "/console_auto_log.txt"))
                {
                    using (StreamReader streamReader = new StreamReader(file))
                    {
                        log = streamReader.ReadToEnd();
                    }
                }
                
                // Splits the file text into maximum-size chunks. For example, 40,000 characters
                // become chunks of 16,382, 16,382 and 7,236.
                while (log != string.Empty)
                {
                    int charsCount = Mathf.Min(log.Length, MaxCharsInTextArea);
                    m_logs.Add(log.Substring(0, charsCount));
                    log = log.Substring(charsCount);
                }
            }
            catch (Exception e)
            {
                // Any failure during reload, such as a missing file, is shown as a console entry
                // instead of escaping OnGUI.
                m_logs.Add("console crash " + e.ToString());
            }
        }
        GUILayout.EndHorizontal();
        m_scrollPos = GUILayout.BeginScrollView(m_scrollPos);

        foreach (string item in m_logs)
        {
            GUILayout.Label(item, GUI.skin.textArea);
        }
        GUILayout.EndScrollView();
        GUILayout.EndArea();

    }
}
