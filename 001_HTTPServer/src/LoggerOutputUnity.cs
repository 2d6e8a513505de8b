/*
 * Routes SM_Core log events to the Unity console. The static constructor installs a per-layer
 * filter and subscribes OnLog. OnLog prefixes the layer name and maps warnings, attentions and
 * asserts to Unity calls.
 */
using SM_Core;
using UnityEngine;
using LogType = SM_Core.LogType;
using Logger = SM_Core.Logger;

public static class LoggerOutputUnity
{
    static LoggerOutputUnity()
    {
        var filter = new DefaultLogFilter();

        // Debug and Info are removed from the default set. The layer entries below list them again
        // for the unnamed layer, MPLogger, MS and MS.Connection, and list Info without Debug for
        // CI.
        filter.EnabledLogTypes = filter.EnabledLogTypes.RemoveFlag(LogType.Debug).RemoveFlag(LogType.Info);

        filter.EnabledLayers.Add("", LogType.Debug | LogType.Info | LogType.Warning | LogType.Attention | LogType.Assert);

        LogType allLogTypes = LogType.Debug | LogType.Info | LogType.Warning | LogType.Attention | LogType.Assert;
        filter.EnabledLayers.Add("MPLogger", allLogTypes);
        filter.EnabledLayers.Add("CI", LogType.Info | LogType.Warning | LogType.Attention | LogType.Assert); 
        filter.EnabledLayers.Add("MS", allLogTypes);
        filter.EnabledLayers.Add("MS.Connection", allLogTypes);

        Logger.Filter = filter;

        Logger.EventLog += OnLog;
    }

    /// <summary>
    /// Has no body; calling it only forces the static constructor to run.
    /// </summary>
    public static void Init()
    { 
    }

	[System.Diagnostics.DebuggerStepThrough]
	public static void OnLog(LogType logType, string layer, string msg)
    {
		if(layer != string.Empty)
			msg = "[" +  layer + "] " + msg;

        switch(logType)
        {
        // Debug and Info are dropped here even if the filter passes them. Any type not listed goes
        // to LogError.
        case LogType.Debug:
            break;
        case LogType.Warning:
            Debug.LogWarning(msg);
            break;
        case LogType.Attention:
            Debug.LogWarning("<color=red><b>ATTENTION!  " + msg + "</b></color>");
            break;
        case LogType.Assert:
            Debug.LogAssert(msg);
            break;
        case LogType.Info:
            break;
        default:
            Debug.LogError("LoggerOutputUnity. Unknown LogType " + logType + " for message: " + msg);
            break;
        }
    }
}
