using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

/// <summary>
/// A player pressed fight: the host finds it a point and spawns it on every peer.
/// </summary>
public class CmdWantRespawn : CmdHandler<CmdWantRespawnDesc>
{
    public override bool Validate()
    {
        return base.Validate() && this.CheckForServer() && this.ValidatePlayerId(m_desc.RespawnData.m_playerId);
    }

    public override void Execute()
    {
        base.Execute();
        MultiPlayerManager manager = SingletonGameObject<MultiPlayerManager>.Instance;
        manager.GetCurSession().AsyncContainer.AddAsyncController(new MultiPlayerAsync.AddPlayerController(m_desc.RespawnData, manager.PvPDesc.PrepareResourcesTimeout));
    }
}
