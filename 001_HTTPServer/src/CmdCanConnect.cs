/*
 * Answers a client's connection request. Validate requires the base checks and CheckForServer.
 * Execute works out a CanConnectResult, sends it only to the requester, and on success registers
 * the requester and adds them to the lobby. A successful answer also carries a copy of each lobby
 * player. The answer is sent before the requester is added to the lobby, so its player list leaves
 * the requester out. At the end the master server is told that the player's MpuId connected.
 */
using System;
using SM_Core;
using SM_MasterServer;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

	public class CmdCanConnect : CmdHandler<CmdCanConnectDesc>
	{
		public CmdCanConnect()
		{
		}

		public override bool Validate()
		{
			return base.Validate() && this.CheckForServer();
		}

		public override void Execute()
		{
			base.Execute();
			CmdConnectAnswerDesc connectDesryptoionAnswer = CmdDesc.Get<CmdConnectAnswerDesc>();
			connectDesryptoionAnswer.CanConnect = this.CheckCanConnect();
			if(connectDesryptoionAnswer.CanConnect == CmdConnectAnswerDesc.CanConnectResult.CanConnectOK)
            {
				connectDesryptoionAnswer.ClientId = this.m_desc.From;
				connectDesryptoionAnswer.Players.Clear();
				foreach (PlayerInfo playerInfo in SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().GetLobby().Players)
				{
					PlayerInfo info = playerInfo.Clone();
					// Each lobby player is cloned before editing. Rewriting Platform for a version
					// 2 requester therefore changes only the copy being sent, not the lobby's own
					// entry. Android, Oculus, Quest, GearVR and Pico players are reported to such
					// a requester as PC.
					if (this.m_desc.Version == 2)
					{
						if(info.Platform == PlayerInfo.PlatformType.Android ||
							info.Platform == PlayerInfo.PlatformType.Oculus ||
							info.Platform == PlayerInfo.PlatformType.Quest||
							info.Platform == PlayerInfo.PlatformType.GearVR ||
							info.Platform == PlayerInfo.PlatformType.Pico 
							)
                        {
							info.Platform = PlayerInfo.PlatformType.PC;
                        }
					}
					connectDesryptoionAnswer.Players.Add(info);
				}
			}

            SingletonGameObject<MultiPlayerManager>.Instance.SendCmd(connectDesryptoionAnswer, this.m_desc.From);

			if (connectDesryptoionAnswer.CanConnect == CmdConnectAnswerDesc.CanConnectResult.CanConnectOK)
			{
				MultiPlayerManager manager = SingletonGameObject<MultiPlayerManager>.Instance;
				// Registering the From id here makes any later request from the same From return
				// CanOnlyReconnect in CheckCanConnect.
				manager.GetCurSession().RegisterUser(manager.Connection.GetGUID(this.m_desc.From), this.m_desc.From);
				LobbyBase lobby = manager.GetCurSession().GetLobby();
				PlayerInfo info = this.m_desc.PlayerInfo.Clone();
				info.Version = this.m_desc.Version;
				// From is narrowed to a byte to become the player's lobby id.
				info.Id = (byte)this.m_desc.From;
				// Only an exact empty string is replaced with a generated name; a null name does
				// not equal string.Empty and is kept.
				if (info.Name == string.Empty)
				{
					info.Name = MultiplayerHelper.GetNameForClient();
				}
				lobby.AddPlayer(info);
				CmdPlayerConnectedDesc connectedDesc = CmdDesc.Get<CmdPlayerConnectedDesc>();
				connectedDesc.Connected = true;
				connectedDesc.MpuID = info.MpuId;
				MasterServerClient.Send(connectedDesc);
			}
		}

		/// <summary>
		/// The checks run in a fixed order. An already registered From gets CanOnlyReconnect even
		/// if the session is full or the version is old. A full session is reported before a
		/// version below 2. For example, an unregistered Version 1 client on a full session gets
		/// CanNotConnect_SessionFull.
		/// </summary>
		private CmdConnectAnswerDesc.CanConnectResult CheckCanConnect()
		{
			if (MultiplayerHelper.MPManager(this).GetCurSession().IsRegistered(this.m_desc.From))
			{
				return CmdConnectAnswerDesc.CanConnectResult.CanOnlyReconnect;
			}
			if (!MultiplayerHelper.MPManager(this).GetCurSession().CanAddNewPlayer())
			{
				return CmdConnectAnswerDesc.CanConnectResult.CanNotConnect_SessionFull;
			}
			if (this.m_desc.Version < 2)
			{
				return CmdConnectAnswerDesc.CanConnectResult.CanNotConnect_WrongClientVersion;
			}
			return CmdConnectAnswerDesc.CanConnectResult.CanConnectOK;
		}
	}
