/*
 * A player joined: the described player is added to the current session's lobby, once the base
 * checks and CheckForClient pass.
 */
using SM_Core;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

public class CmdPlayerAdded : CmdHandler<CmdPlayerAddedDesc>
{
		public CmdPlayerAdded()
		{
		}

		public override bool Validate()
		{
			return base.Validate() && this.CheckForClient();
		}

		public override void Execute()
		{
			base.Execute();
			SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().GetLobby().AddPlayer(this.m_desc.Player);
		}
}
