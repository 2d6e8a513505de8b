using System;
using System.Collections.Generic;
using LORROTEC.MultiplayerCommands;
using SM_Core;
using SM_NetworkCore;

/// <summary>
/// Decides which command messages the network core logs. Warnings and errors always pass; the
/// plain messages pass once EnabledInfo is on, except those of the frequent commands, until
/// EnableAllCommands.
/// </summary>
public class MPLogFilter : SingletonGameObject<MPLogFilter>, IMPLogFilter
{
    public bool EnabledInfo { get; set; }

    private readonly HashSet<Type> m_disabledCommands = new HashSet<Type>();

    protected override void Init()
    {
        base.Init();
        EnabledInfo = false;
        m_disabledCommands.Clear();
        m_disabledCommands.Add(typeof(CmdPingDesc));
        m_disabledCommands.Add(typeof(CmdPingAnswerDesc));
        m_disabledCommands.Add(typeof(CmdSyncGameTimeDesc));
        m_disabledCommands.Add(typeof(CmdCharacterSynchDesc));
        m_disabledCommands.Add(typeof(CmdCharacterSetRotationDesc));
    }

    public void EnableAllCommands()
    {
        m_disabledCommands.Clear();
    }

    public bool IsEnabled(CmdDesc desc, LogType type)
    {
        if ((type & (LogType.Warning | LogType.Error | LogType.Exception)) != 0)
        {
            return true;
        }
        return EnabledInfo && (desc == null || !m_disabledCommands.Contains(desc.GetType()));
    }
}
