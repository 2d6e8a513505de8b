/*
 * Serialized PvP tuning values: Unity fills them from serialized data, and the field initializers
 * act as defaults. Getters and a few read-only properties expose them, and GetScene maps an arena
 * type to a scene name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class MultiPlayerSessionPvPDesc
{
    [SerializeField]
	List<string>    m_scenes              = new List<string>();
	
	[SerializeField]
	float           m_scorePeriod         = 300;

	[SerializeField]
	float           m_lostLeaderDecrementStarTime = 10;
	
	[SerializeField]
	float           m_timeToFight         = 10;
	
	[SerializeField]
	float           m_inactiveTime        = 30;

	[SerializeField]
	float           m_kickTime            = 10;

	[SerializeField]
	int             m_deathDecrementStarCount = 1;

	[SerializeField]
	int             m_winStarsCount       = 3;
	
	[SerializeField]
	int             m_maxPlayersCount     = 6;

	[SerializeField]
	float 			m_weponDestroingTimer = 5f;

	[SerializeField]
	float 			m_prepareResourcesTimeout = 5f;

	[SerializeField]
	float			m_disconnectPlayerTimeout = 5f;

	[SerializeField]
	float			m_loadLevelTimeout = 40f;

	public List<string> Scenes { get { return m_scenes; } }
	public float PrepareResourcesTimeout { get { return m_prepareResourcesTimeout; } }
	public float DisconnectPlayerTimeout { get { return m_disconnectPlayerTimeout; } }
	public float LoadLevelTimeout { get { return m_loadLevelTimeout; } }

    /// <summary>
    /// Empty constructor; every value comes from the field initializers or serialized data.
    /// </summary>
    public MultiPlayerSessionPvPDesc()
    {
    }

	/// <summary>
	/// Returns the scene at the arena-type index; past the end of the list it asserts with the
	/// arena's enum name and returns an empty string.
	/// </summary>
	public string GetScene(int arenaType)
	{
		int index = arenaType;
		if (index < m_scenes.Count)
		{
			return m_scenes[index];
		}

		Assert.Throw("ArenaType '" + (GameManager.LevelType)arenaType + "' not initiated in MultiplayerManager.SessionPvPDesc");

		return string.Empty;
	}
	
	public float GetInactiveTime()
	{
		return m_inactiveTime;
	}
	
	public float GetKickTime()
	{
		return m_kickTime;
	}
	
	public int GetDeathDecrementStarCount()
	{
		return m_deathDecrementStarCount;
	}
	
	public float GetLostLeaderDecrementStarTime()
	{
		return m_lostLeaderDecrementStarTime;
	}

	public float GetScorePeriod()
	{
		return m_scorePeriod;
	}
	
	public float GetTimeToFight()
	{
		return m_timeToFight;
	}

	public int GetWinStarsCount()
	{
		return m_winStarsCount;
	}

	public int GetMaxPlayersCount()
	{
		return m_maxPlayersCount;
	}

	public float GetWeaponDestroingTimer()
	{
		return m_weponDestroingTimer;
	}
}
