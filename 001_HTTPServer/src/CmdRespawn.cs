using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

/// <summary>
/// Every peer has prepared the player: its character comes out of the point's gate.
/// </summary>
public class CmdRespawn : CmdHandler<CmdRespawnDesc>
{
    public override bool Validate()
    {
        return base.Validate() && this.CheckForClient() && this.ValidateRespawnPointIndex(m_desc.RespawnPointIndex);
    }

    public override void Execute()
    {
        base.Execute();
        MultiplayerHelper.GetRespawnPoint(m_desc.RespawnPointIndex).MPPoint.StartActions();
    }
}
