using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

/// <summary>
/// The player's character has left the gate on the host: it fights from here on.
/// </summary>
public class CmdPlayerStart : CmdHandler<CmdPlayerStartDesc>
{
    public override bool Validate()
    {
        return base.Validate() && this.CheckForClient() && this.ValidatePlayerId(m_desc.PlayerId);
    }

    public override void Execute()
    {
        base.Execute();
        MultiPlayerSessionBase session = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession();
        MultiplayerHelper.GetRespawnPoint(session.GetHumanById(m_desc.PlayerId)).MPPoint.FinishActions(true);
        session.GetLobby().GetPlayerInfo(m_desc.PlayerId).CurrentGameSate = PlayerInfo.GameState.InGame;
    }
}
