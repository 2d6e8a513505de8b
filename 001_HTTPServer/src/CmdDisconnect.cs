/*
 * The host has dropped this client: the kicked board is shown, then the multiplayer game ends,
 * once the base checks and CheckForClient pass.
 */
using SM_Core;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

public class CmdDisconnect : CmdHandler<CmdDisconnectDesc>
{
		public CmdDisconnect()
		{
		}

		public override bool Validate()
		{
			return base.Validate() && this.CheckForClient();
		}

		public override void Execute()
		{
			base.Execute();
			SingletonGameObject<MessageBoardManager>.Instance.SetActiveWithArgs(MessageBoardManager.Messages.MPKickedFromServer, null);
			SingletonGameObject<MultiPlayerManager>.Instance.GameEnd();
		}
}
