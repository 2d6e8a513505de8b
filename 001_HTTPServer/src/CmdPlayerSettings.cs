using SM_Core;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

public class CmdPlayerSettings : CmdHandler<CmdPlayerSettingsDesc>
{
		public CmdPlayerSettings()
		{
		}

		public override bool Validate()
		{
			return base.Validate();
		}

		public override void Execute()
		{
			base.Execute();
			MultiPlayerManager manager = SingletonGameObject<MultiPlayerManager>.Instance;
			// The host sends a player's update to every client, its sender too, which keeps its own.
			if (manager.IsClient() && this.m_desc.PlayerInfo.IsLocal())
			{
				return;
			}
			manager.GetCurSession().GetLobby().AddPlayer(this.m_desc.PlayerInfo);
		}
}
