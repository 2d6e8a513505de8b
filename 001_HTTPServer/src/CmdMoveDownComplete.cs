using System;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

/// <summary>
/// A peer has seen a leaving player's character go down: the host's disconnect controllers
/// listen to EventMoveDownCompleted (who saw it, whose character).
/// </summary>
public class CmdMoveDownComplete : CmdHandler<CmdMoveDownCompleteDesc>
{
    public static event Action<int, int> EventMoveDownCompleted;

    public override bool Validate()
    {
        return base.Validate() && this.CheckForServer();
    }

    public override void Execute()
    {
        base.Execute();
        EventMoveDownCompleted.SafeInvoke(m_desc.From, m_desc.PlayerWhomId);
    }
}
