/*
 * Applies a received leader flag to player PlayerId in the current lobby, which Execute casts to
 * LobbyPvP. Validate adds nothing beyond the base checks.
 */
using SM_Core;
using SM_MasterServer;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

public class CmdPVPPlayerLeader : CmdHandler<CmdPVPPlayerLeaderDesc>
	{
		public CmdPVPPlayerLeader()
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
			lobby.UpdateLeader(this.m_desc.PlayerId, this.m_desc.IsLeader);
		}
}
