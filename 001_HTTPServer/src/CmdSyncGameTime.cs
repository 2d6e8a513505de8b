using System;
using SM_NetworkCore;

/// <summary>
/// The game clock exchange: the host stamps its time and the client answers with its own; both
/// sides listen to EventExecute.
/// </summary>
public class CmdSyncGameTime : CmdHandler<CmdSyncGameTimeDesc>
{
    public static event Action<CmdSyncGameTimeDesc> EventExecute;

    public override void Execute()
    {
        base.Execute();
        EventExecute.SafeInvoke(m_desc);
    }
}
