/*
 * The host starts the match. The client stores every player's respawn data and the last weapon
 * uid, and in PvP each player's standing, then plays the scenario events and begins the game.
 */
using SM_Core;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;

public class CmdStartGame : CmdHandler<CmdStartGameDesc>
{
		public CmdStartGame()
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
			LobbyBase lobby = manager.GetCurSession().GetLobby();
			foreach (RespawnData respawnData in this.m_desc.PlayersRespawnData)
			{
				// Each entry is stored under its own player id.
				lobby.SetRespawnData(respawnData.m_playerId, respawnData);
			}
			SingletonManual<WeaponManager>.Instance.LastWeaponUID = this.m_desc.LastWeaponUID;

			if (manager.GetGameMode() == MultiPlayerManager.GameMode.PvP)
			{
				LobbyPvP lobbyPvP = lobby as LobbyPvP;
				foreach (PlayerProgress progress in this.m_desc.PlayerProgresses)
				{
					// Leader flag, score, stars and wins are set for the player with the entry's
					// Id.
					lobbyPvP.UpdateLeader(progress.Id, progress.IsLeader);
					lobbyPvP.UpdateScore(progress.Id, progress.Scores);
					lobbyPvP.UpdateStars(progress.Id, progress.Stars);
					lobbyPvP.UpdateWins(progress.Id, progress.Wins, false);
				}
			}

			// The events play and the game begins only after all data above is stored.
			SingletonManual<ScenarioManager>.Instance.Events.Play();
			manager.GameBegin();
		}
}
