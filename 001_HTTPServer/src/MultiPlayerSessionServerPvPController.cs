/*
 * Keeps per-player PvP progress: a timeline of kill times, a score equal to the kills that fall
 * within the score period, a leader flag, stars and wins. PlayerDead updates these on each death
 * and schedules a recount after the score period, so that a kill stops counting once it ages out.
 * Each change is announced through the four events. Init must supply the description before
 * PlayerDead runs. Each player must be added with AddPlayer before their death or removal, because
 * both index the action dictionary by player id.
 */
using LORROTEC.MultiplayerCommands;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class MultiPlayerSessionServerPvPController
{
	private MultiPlayerSessionPvPDesc m_pvpDesc;

	private List<PlayerProgress> m_players = new List<PlayerProgress>();
	/// <summary>
	/// Recount actions scheduled for each killer, kept so RemovePlayer can cancel them;
	/// Dictionary.Add in AddPlayer throws if the id is already present.
	/// </summary>
	private Dictionary<int, List<Action>> m_playersActions = new Dictionary<int, List<Action>>();

	public MultiPlayerSessionServerPvPController() {}

	public event Action<PlayerInfo, int> EventPlayerScoreChanged;
	public event Action<PlayerInfo, bool> EventPlayerLeaderChanged;
	public event Action<PlayerInfo, int> EventPlayerStarsChanged;
	public event Action<PlayerInfo, int> EventPlayerWinsChanged;

	public class PlayerProgress
	{
		public PlayerInfo m_player;

		public int m_score = 0;
		public int m_wins = 0;
		public int m_stars = 0;
		public bool m_isLeader = false;

		public List<float> m_timeline = new List<float>();
	}

	#region Logs
	[Conditional("DEBUG_MULTIPLAYER_SESSION_SERVER_PVP_CONTROLLER")]
	private void Log(string msg)
	{
	}
	#endregion

	public void AddPlayer(PlayerInfo player)
	{
		PlayerProgress progress = new PlayerProgress();
		progress.m_player = player;
		m_players.Add(progress);

		m_playersActions.Add(player.Id, new List<Action>());
	}

	public void RemovePlayer(PlayerInfo player)
	{
		PlayerProgress progress = m_players.Find(c => c.m_player.Id == player.Id);
		m_players.Remove(progress);

		foreach (Action action in m_playersActions[player.Id])
		{
			SingletonGameObject<SceneHelper>.Instance.CancelAction(action);
		}
	}

	public void Init(MultiPlayerSessionPvPDesc pvpDesc)
	{
		m_pvpDesc = pvpDesc;
	}

	public void DeInit()
	{

	}

	public void PlayerDead( PlayerInfo victimInfo, PlayerInfo killerInfo )
	{
		PlayerProgress victimProgress = m_players.Find(c => c.m_player.Id == victimInfo.Id);

		PlayerProgress killerProgress = null;
		if ( killerInfo != null )
		{
			killerProgress = m_players.Find(c => c.m_player.Id == killerInfo.Id);
		}

		// A suicide by a player with a positive score removes their oldest kill time still inside the
		// score period, lowering the count on the next recount.
		if ( killerInfo != null && victimInfo != null && killerInfo.Id == victimInfo.Id && killerProgress.m_score > 0 )
		{
			float now = Time.realtimeSinceStartup;
			// With a period of 10, a timeline of [1, 5, 12] and now at 14, the kill at 1 is too
			// old (14 - 1 = 13), so the kill at 5 (index 1) is removed.
			int liveIndex = killerProgress.m_timeline.FindIndex( t => now - t < m_pvpDesc.GetScorePeriod() );
			if ( liveIndex >= 0 )
			{
				killerProgress.m_timeline.RemoveAt( liveIndex );
			}
		}

		// Only killing another player adds to the timeline; a suicide falls through with its
		// killer progress still set and triggers a recount.
		if (killerInfo != null && victimInfo.Id != killerInfo.Id)
		{
			killerProgress.m_timeline.Add(Time.realtimeSinceStartup);

			//update Star system
			if ( killerProgress.m_isLeader )
			{
				killerProgress.m_stars++;
				ActionExt.SafeInvoke(EventPlayerStarsChanged, killerProgress.m_player, killerProgress.m_stars);
				if (killerProgress.m_stars >= m_pvpDesc.GetWinStarsCount())
				{
					killerProgress.m_wins++;
					ActionExt.SafeInvoke(EventPlayerWinsChanged, killerProgress.m_player, killerProgress.m_wins);
					killerProgress.m_stars = 0;
				}
			}
		}

		if ( victimProgress.m_stars > 0 )
		{
			// Clamped at zero: 1 star minus a decrement of 2 leaves 0.
			victimProgress.m_stars -= m_pvpDesc.GetDeathDecrementStarCount();
			if (victimProgress.m_stars < 0)
			{
				victimProgress.m_stars = 0;
			}
			ActionExt.SafeInvoke(EventPlayerStarsChanged, victimProgress.m_player, victimProgress.m_stars);
		}

		// Without a killer there is no timeline change, so only the leader flags are recomputed.
		if ( killerProgress == null )
		{
			UpdateLeaders();
			return;
		}

		UpdateScoreProgress(killerProgress);

		// The closure holds this progress object and recounts once the score period has passed,
		// when the kill just recorded no longer counts.
		Action updateAction = delegate()
		{
			UpdateScoreProgress(killerProgress);
		};

		m_playersActions[killerProgress.m_player.Id].Add(updateAction);
		SingletonGameObject<SceneHelper>.Instance.ScheduleAction(updateAction, m_pvpDesc.GetScorePeriod(), SceneHelper.ActionType.Host);
	}

	public void RemovePlayers()
	{
		m_players.Clear();
	}

	public void Tick()
	{

	}
	
	private void UpdateScoreProgress( PlayerProgress killerProgress )
	{
		float curTime = Time.realtimeSinceStartup;

		// Counts kills strictly younger than the period: with a period of 10 and times [2, 8, 11]
		// at time 14, the ages are 12, 6 and 3, giving a score of 2.
		int score = 0;
		foreach( var time in killerProgress.m_timeline )
		{
			if ( curTime - time < m_pvpDesc.GetScorePeriod() )
			{
				score++;
			}
		}

		// The score event fires only on change, but leaders are recomputed on every call.
		if ( killerProgress.m_score != score )
		{
			killerProgress.m_score = score;
		    ActionExt.SafeInvoke(EventPlayerScoreChanged, killerProgress.m_player, killerProgress.m_score);
		}

		UpdateLeaders();
	}

	private void UpdateLeaders()
	{
		// Every player tied at the top score becomes leader. When the top score is 0 or less, the
		// function returns early and existing flags stay as they were.
		int maxScore = -1;
		foreach ( PlayerProgress progress in m_players )
		{
			if ( progress.m_score > maxScore )
			{
				maxScore = progress.m_score;
			}
		}

		if (maxScore <= 0) 
		{ 
			return;
		}

		foreach (PlayerProgress progress in m_players)
		{
			if (progress.m_score == maxScore)
			{
				if (!progress.m_isLeader)
				{
					progress.m_isLeader = true;
					ActionExt.SafeInvoke(EventPlayerLeaderChanged, progress.m_player, true);
					// Resends stars on gaining leadership, because stars are only earned while
					// leading.
					ActionExt.SafeInvoke(EventPlayerStarsChanged, progress.m_player, progress.m_stars);
				}
			}
			else
			{
				if (progress.m_isLeader)
				{
					progress.m_isLeader = false;
					ActionExt.SafeInvoke(EventPlayerLeaderChanged, progress.m_player, false);
				}
			}
		}
	}

	public List< PlayerProgress > GetPlayersProgress()
	{
		// Returns the live list, so callers see later changes and RemovePlayers empties it.
		return m_players;
	}

	public PlayerProgress GetPlayerProgress(int playerInfoId)
	{
		return m_players.Find(i => i.m_player.Id == playerInfoId);
	}
}
