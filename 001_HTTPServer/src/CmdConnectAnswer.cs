/*
 * A client handles the host's answer to its connection request. A refusal shows a board picked by
 * the reason and stops the connection. Acceptance records the client's id, fills the lobby and
 * replies with CmdConnectDesc.
 */
using SM_Core;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

public class CmdConnectAnswer : CmdHandler<CmdConnectAnswerDesc>
{
		public CmdConnectAnswer()
		{
		}

		public override bool Validate()
		{
			return base.Validate() && this.CheckForClient();
		}

		public override void Execute()
		{
			base.Execute();
			MultiPlayerManager manager = SingletonGameObject<MultiPlayerManager>.Instance;
			// Any result but CanConnectOK is a refusal; a reason without its own case keeps
			// MPServerNotAvailable.
			if (this.m_desc.CanConnect != CmdConnectAnswerDesc.CanConnectResult.CanConnectOK)
			{
				MessageBoardManager.Messages message = MessageBoardManager.Messages.MPServerNotAvailable;
				if (this.m_desc.CanConnect == CmdConnectAnswerDesc.CanConnectResult.CanNotConnect_WrongClientVersion)
				{
					message = MessageBoardManager.Messages.TimeshiftOldProtocolVersion;
				}
				else if (this.m_desc.CanConnect == CmdConnectAnswerDesc.CanConnectResult.CanOnlyReconnect)
				{
					message = MessageBoardManager.Messages.MPRejectAlreadyExists;
				}
				SingletonGameObject<MessageBoardManager>.Instance.SetActiveWithArgs(message, null);
				manager.StopConnection();
				return;
			}

			MultiPlayerSessionBase session = manager.GetCurSession();
			session.LocalPlayerId = this.m_desc.ClientId;
			foreach (PlayerInfo player in this.m_desc.Players)
			{
				session.GetLobby().AddPlayer(player);
			}
			// The reply goes out only after the lobby holds every listed player.
			manager.SendCmd(CmdDesc.Get<CmdConnectDesc>());
		}
}
