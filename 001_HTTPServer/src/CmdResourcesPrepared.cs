using System;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

/// <summary>
/// A client has prepared what a (re)spawning player needs: the host's controllers listen to
/// EventExecute.
/// </summary>
public class CmdResourcesPrepared : CmdHandler<CmdResourcesPreparedDesc>
{
    public static event Action<CmdResourcesPreparedDesc> EventExecute;

    public override bool Validate()
    {
        return base.Validate() && this.CheckForServer();
    }

    public override void Execute()
    {
        base.Execute();
        EventExecute.SafeInvoke(m_desc);
    }
}
