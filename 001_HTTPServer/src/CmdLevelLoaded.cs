using System;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

/// <summary>
/// A client has loaded the level: the host's loading controllers listen to EventExecute.
/// </summary>
public class CmdLevelLoaded : CmdHandler<CmdLevelLoadedDesc>
{
    public static event Action<CmdLevelLoadedDesc> EventExecute;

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
