using System;
using UnityEngine;

/// <summary>
/// Hands on the engine's log messages to the game's listeners (the debug console). The engine
/// takes one handler; it is registered when the first listener is added.
/// </summary>
public static class UnityLogHandler
{
    private static Action<string, string, LogType> sm_eventLog;
    private static bool sm_registered = false;

    public static event Action<string, string, LogType> EventLog
    {
        add
        {
            sm_eventLog += value;
            if (!sm_registered)
            {
                sm_registered = true;
                Application.RegisterLogCallback(OnLog);
            }
        }
        remove
        {
            sm_eventLog -= value;
        }
    }

    private static void OnLog(string condition, string stackTrace, LogType type)
    {
        sm_eventLog.SafeInvoke(condition, stackTrace, type);
    }
}
