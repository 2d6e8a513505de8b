/*
 * A player left: the player with the described id is removed from the current session's lobby,
 * once CheckForClient passes.
 */
using SM_Core;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

public class CmdPlayerRemoved : CmdHandler<CmdPlayerRemovedDesc>
{
		public CmdPlayerRemoved()
		{
		}

		public override bool Validate()
		{
			return base.Validate() && this.CheckForClient();
		}

		public override void Execute()
		{
			base.Execute();
			SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().GetLobby().RemovePlayer(this.m_desc.PlayerId);
		}
}
