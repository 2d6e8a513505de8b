using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

/// <summary>
/// The host spawns a player: this peer prepares that player's character at the chosen point and
/// answers CmdResourcesPrepared when it is ready.
/// </summary>
public class CmdPrepareResources : CmdHandler<CmdPrepareResourcesDesc>
{
    public override bool Validate()
    {
        return base.Validate() && this.CheckForClient() && this.ValidatePlayerId(m_desc.RespawnData.m_playerId);
    }

    public override void Execute()
    {
        base.Execute();
        MultiPlayerSessionBase session = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession();
        session.AsyncContainer.AddAsyncController(new MultiPlayerAsync.ResourcesPreparingController(m_desc));
    }
}
