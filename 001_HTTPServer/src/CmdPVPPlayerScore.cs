/*
 * Applies a received score to player PlayerId in the current lobby, which Execute casts to
 * LobbyPvP. Validate adds nothing beyond the base checks.
 */
using SM_Core;
using SM_MasterServer;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

public class CmdPVPPlayerScore : CmdHandler<CmdPVPPlayerScoreDesc>
	{
		public CmdPVPPlayerScore()
		{
		}

		public override bool Validate()
		{
			bool res = true;
			res &= base.Validate();
			return res;
		}

		public override void Execute()
		{
			base.Execute();
			LobbyPvP lobby = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().GetLobby() as LobbyPvP;
			lobby.UpdateScore(this.m_desc.PlayerId, this.m_desc.Score);
		}
}
