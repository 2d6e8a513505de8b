using LORROTEC.MultiplayerCommands;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// PvP session on the host: forwards kills to the score controller, broadcasts its changes and
/// removes weapons left on the floor.
/// </summary>
public class MultiPlayerSessionServerPvP : MultiPlayerSessionServer
{
	private MultiPlayerSessionPvPDesc m_pvpDesc;

	private MultiPlayerSessionServerPvPController m_gameController = new MultiPlayerSessionServerPvPController();

	private List< TimeShiftSessionBase.WeaponTimer > m_droppedWeapons = new List< TimeShiftSessionBase.WeaponTimer >();

	public MultiPlayerSessionServerPvP(MultiPlayerSessionPvPDesc desc, int arenaType) :
		base(arenaType)
	{
		m_maxPlayerCount = desc.GetMaxPlayersCount();
		m_pvpDesc = desc;
		m_lobby = new LobbyPvP();
	}

	#region Logs
	[Conditional("DEBUG_MULTIPLAYER_SESSION_SERVER_PVP")]
	private void Log(string msg)
	{
	}
	#endregion

	#region Interface realization

	public override string GetCurLevelName()
	{
		return m_pvpDesc.GetScene(ArenaType);
	}

	/// <summary>
	/// Controller events are hooked after base init and unhooked in DeInit, so each Init must be
	/// matched by one DeInit or handlers fire twice.
	/// </summary>
	public override void Init()
	{
		base.Init();
		m_gameController.Init(m_pvpDesc);
		m_gameController.EventPlayerLeaderChanged += OnPlayerLeaderChanged;
		m_gameController.EventPlayerScoreChanged += OnPlayerScoreChanged;
		m_gameController.EventPlayerStarsChanged += OnPlayerStarsChanged;
		m_gameController.EventPlayerWinsChanged += OnPlayerWinsChanged;
	}

	public override void DeInit()
	{
		base.DeInit();
		m_gameController.EventPlayerLeaderChanged -= OnPlayerLeaderChanged;
		m_gameController.EventPlayerScoreChanged -= OnPlayerScoreChanged;
		m_gameController.EventPlayerStarsChanged -= OnPlayerStarsChanged;
		m_gameController.EventPlayerWinsChanged -= OnPlayerWinsChanged;
		m_gameController.DeInit();
	}

	public override void GameBegin()
	{
		base.GameBegin();

		// Lobby players are registered only when the game begins; later joins go through
		// OnPlayerAdded.
		foreach ( PlayerInfo player in m_lobby.Players )
		{
			AddPlayer( player );
		}

		SingletonManual<CrowdManager>.Instance.EventOnCharacterMoodChanged += OnCharacterMoodChanged;
		SingletonManual<WeaponManager>.Instance.EventWeaponDropped += OnWeaponDrop;
	}

	/// <summary>
	/// Scene events are unhooked first so no drop or mood change arrives while players are being
	/// cleared.
	/// </summary>
	public override void GameEnd()
	{
		SingletonManual<WeaponManager>.Instance.EventWeaponDropped -= OnWeaponDrop;
		SingletonManual<CrowdManager>.Instance.EventOnCharacterMoodChanged -= OnCharacterMoodChanged;

		m_gameController.RemovePlayers();
		// Cancels all scheduled host actions, including the score recounts queued by the
		// controller on each kill.
		SingletonGameObject<SceneHelper>.Instance.CancelNotRepeatedActionsByType(SceneHelper.ActionType.Host);
		base.GameEnd();
	}

	public override void Tick()
	{
		base.Tick();

		// Nothing is counted or destroyed while the connection is down; weapon timers pause as
		// well.
		if (m_mpManager.Connection.State != SM_NetworkCore.NetworkState.Connected)
		{
			return;
		}

		m_gameController.Tick();

		// destroy weap control
		for ( int i = 0; i < m_droppedWeapons.Count; ++i )
		{
			TimeShiftSessionBase.WeaponTimer weaponTimer = m_droppedWeapons[ i ];
			weaponTimer.m_timeLeft -= Time.deltaTime;

			// A weapon picked up again leaves the list; removing at the index and stepping i back
			// keeps the next entry from being skipped.
			if ( weaponTimer.m_weapon.GetOwner() != null )
			{
				m_droppedWeapons.Remove( weaponTimer );
				i--;
			}
			else if ( weaponTimer.m_timeLeft <= 0.0f )
			{
				if ( weaponTimer.m_weapon != null && weaponTimer.m_weapon.GetOwner() == null )
				{
					// Destruction waits while the local player is taking up arms and this weapon
					// is the nearest one, so it is not removed mid-pickup.
					bool conditionGetWeapon = SingletonManual<CharacterManager>.Instance.GetPlayer().GetStateController().State( CharacterStateControllerHuman.Action.TakeUpArms ) == 0.0f;
					conditionGetWeapon &= SingletonManual<CharacterManager>.Instance.GetPlayer().GetStateController().State( CharacterStateControllerHuman.Action.TakeUpDblArms ) == 0.0f;

					if ( conditionGetWeapon || weaponTimer.m_weapon != SingletonManual<WeaponManager>.Instance.GetNearestWeapon( SingletonManual<CharacterManager>.Instance.GetPlayer() ) )
					{
						SingletonManual<WeaponManager>.Instance.DestroyWeapon( weaponTimer.m_weapon, true, false );
					}
				}

				// An expired entry is dropped whether or not the weapon was destroyed, so each
				// drop is checked at most once.
				m_droppedWeapons.Remove( weaponTimer );
				i--;
			}
		}
	}
	#endregion

	#region Handlers
	/// <summary>
	/// Suicides and deaths without a killer pass a null or equal killer into the controller, which
	/// handles both.
	/// </summary>
	public void OnPlayerDead(Character current, CharacterDeadInfo deadInfo)
	{
		Character killerCharacter = deadInfo.GetKiller();
		PlayerInfo killerInfo = null;

		if (killerCharacter != null)
		{
			killerInfo = GetPlayerInfo(killerCharacter as CharacterHuman);
		}

		PlayerInfo victimInfo = GetPlayerInfo(deadInfo.m_victim as CharacterHuman);

		m_gameController.PlayerDead(victimInfo, killerInfo);

		if (MultiplayerHelper.IsLocal(victimInfo))
		{
			SingletonManual<HudManager>.Instance.HUDMultiPlayerElement.HUDPvPMode.ShowPanels(true, m_pvpDesc.GetTimeToFight());
		}
		// A player in the LiveInBank state keeps that state on death.
		if (victimInfo.CurrentGameSate != PlayerInfo.GameState.LiveInBank)
		{
			victimInfo.CurrentGameSate = PlayerInfo.GameState.Dead;
		}
	}

	private void AddPlayer(PlayerInfo playerInfo)
	{
		m_gameController.AddPlayer(playerInfo);
		CharacterHuman character = GetHumanById(playerInfo.Id);
		character.EventCharacterDead += OnPlayerDead;
	}

	/// <summary>
	/// Players joining while disconnected are not tracked by the controller.
	/// </summary>
	protected override void OnPlayerAdded(PlayerInfo playerInfo)
	{
		base.OnPlayerAdded(playerInfo);

		if (SingletonGameObject<MultiPlayerManager>.Instance.Connection.State == SM_NetworkCore.NetworkState.Connected)
		{
			AddPlayer(playerInfo);
		}
	}

	/// <summary>
	/// Only a connected host reports the result; the dead handler is removed before the player's
	/// character goes away.
	/// </summary>
	protected override void OnPlayerRemoved(PlayerInfo playerInfo)
	{
		if (SingletonGameObject<MultiPlayerManager>.Instance.Connection.State == SM_NetworkCore.NetworkState.Connected)
		{
			if (m_mpManager.GetGameType() == SM_NetworkCore.GameType.Host)
			{
				CharacterHuman character = GetHumanById(playerInfo.Id);
				character.EventCharacterDead -= OnPlayerDead;

				Hashtable stats = new Hashtable();
				StRealTime statisticObj = SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetRTCharacterStatistic(character).Statistic;
				// The reported score is the wins count, not the kill score shown in the match.
				stats.Add("score", statisticObj[StRealTime.Key.sc_wins]);
				stats.Add("kills", statisticObj[StRealTime.Key.sc_kills]);
				HTTPServer.Multiplayer.SendHostResult(playerInfo.MpuId, 2, GameManager.State.MPRealTimeMode, LevelType, 0, stats, statisticObj.GetHashTableResults(),  OnSendPVPResult);
			}

			m_gameController.RemovePlayer(playerInfo);
		}

		base.OnPlayerRemoved(playerInfo);
	}
	private void OnSendPVPResult(HTTPServer.Error error, Hashtable statistic, bool isNewBestScore)
	{
		if (error != HTTPServer.Error.None)
		{

		}
	}

	private void OnPlayerLeaderChanged(PlayerInfo player, bool isLeader)
	{
		SM_NetworkCore.CmdDesc desc = SM_NetworkCore.CmdDesc.Get<CmdPVPPlayerLeaderDesc>();
		CmdPVPPlayerLeaderDesc leaderDesc = desc as CmdPVPPlayerLeaderDesc;

		leaderDesc.PlayerId = player.Id;
		leaderDesc.IsLeader = isLeader;

		m_mpManager.SendCmd(desc, SM_NetworkCore.CmdSendMode.Broadcast);
	}

	private void OnPlayerScoreChanged(PlayerInfo player, int score)
	{
		SM_NetworkCore.CmdDesc desc = SM_NetworkCore.CmdDesc.Get<CmdPVPPlayerScoreDesc>();
		CmdPVPPlayerScoreDesc scoreDesc = desc as CmdPVPPlayerScoreDesc;

		scoreDesc.PlayerId = player.Id;
		scoreDesc.Score = score;

		m_mpManager.SendCmd(desc, SM_NetworkCore.CmdSendMode.Broadcast);
	}

	private void OnPlayerStarsChanged(PlayerInfo player, int stars)
	{
		SM_NetworkCore.CmdDesc desc = SM_NetworkCore.CmdDesc.Get<CmdPVPPlayerStarsDesc>();
		CmdPVPPlayerStarsDesc starsDesc = desc as CmdPVPPlayerStarsDesc;

		starsDesc.PlayerId = player.Id;
		starsDesc.Stars = stars;

		m_mpManager.SendCmd(desc, SM_NetworkCore.CmdSendMode.Broadcast);
	}

	private void OnPlayerWinsChanged(PlayerInfo player, int wins)
	{
		SM_NetworkCore.CmdDesc desc = SM_NetworkCore.CmdDesc.Get<CmdPVPPlayerWinsDesc>();
		CmdPVPPlayerWinsDesc winsDesc = desc as CmdPVPPlayerWinsDesc;

		winsDesc.PlayerId = player.Id;
		winsDesc.Wins = wins;

		m_mpManager.SendCmd(desc, SM_NetworkCore.CmdSendMode.Broadcast);
	}

	/// <summary>
	/// Mood changes go only to that player's own peer, and not to players in the LiveInBank state.
	/// </summary>
	private void OnCharacterMoodChanged(int points, CharacterHuman character)
	{
		SM_NetworkCore.CmdDesc descCMD = SM_NetworkCore.CmdDesc.Get<LORROTEC.MultiplayerCommands.CmdCrowdMoodChangedDesc>();
		(descCMD as LORROTEC.MultiplayerCommands.CmdCrowdMoodChangedDesc).NewGloryPoints = points;
		PlayerInfo pInfo = GetPlayerInfo(character);

		if (pInfo.CurrentGameSate != PlayerInfo.GameState.LiveInBank)
		{
			m_mpManager.SendCmd(descCMD, SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().GetHumanId(character));
		}
	}

	public void OnWeaponDrop( Weapon weapon )
	{
		AddWeaponForDestroy( weapon );
	}
	#endregion

	/// <summary>
	/// Each drop gets a fresh timer from the session description; dropping the same weapon again
	/// adds a second entry.
	/// </summary>
	private void AddWeaponForDestroy( Weapon weapon )
	{
		TimeShiftSessionBase.WeaponTimer weaponTimer = new TimeShiftSessionBase.WeaponTimer();
		weaponTimer.m_weapon = weapon;
		weaponTimer.m_timeLeft = m_pvpDesc.GetWeaponDestroingTimer();

		m_droppedWeapons.Add( weaponTimer );
	}

	#region Results
	public override List<LORROTEC.MultiplayerCommands.PlayerProgress> GetPlayerProgresses()
	{
		List<LORROTEC.MultiplayerCommands.PlayerProgress> list = new List<LORROTEC.MultiplayerCommands.PlayerProgress>();
		List<MultiPlayerSessionServerPvPController.PlayerProgress> playersProgress = m_gameController.GetPlayersProgress();

		foreach (MultiPlayerSessionServerPvPController.PlayerProgress p in playersProgress)
		{
			LORROTEC.MultiplayerCommands.PlayerProgress progress = new LORROTEC.MultiplayerCommands.PlayerProgress();
			progress.Id = p.m_player.Id;
			progress.IsLeader = p.m_isLeader;
			progress.Scores = p.m_score;
			progress.Wins = p.m_wins; 
			// Stars are cut to a byte; counts above 255 wrap.
			progress.Stars = (byte)p.m_stars;
			list.Add(progress);
		}

		return list;
	}
	#endregion

	public MultiPlayerSessionServerPvPController GetGameController()
	{
		return m_gameController;
	}

	public class PlayerProgress
	{
		public List<float> m_timeline = new List<float>();
		public int m_currentScore = 0;
		public bool m_currentLeader = false;
		public int m_curStars = 0;
	}
}
