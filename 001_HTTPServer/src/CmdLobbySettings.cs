/*
 * Copies the arena type the host chose into the current session; Validate adds CheckForClient to
 * the base checks.
 */
using SM_Core;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

public class CmdLobbySettings : CmdHandler<CmdLobbySettingsDesc>
{
		public CmdLobbySettings()
		{
		}

		public override bool Validate()
		{
			return base.Validate() && this.CheckForClient();
		}

		public override void Execute()
		{
			base.Execute();
			SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().ArenaType = this.m_desc.ArenaType;
		}
}
