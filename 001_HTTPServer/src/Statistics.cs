/*
 * Groups eight categories of game statistics, each a set of integer counters, behind typed
 * indexers, so each key enum reaches exactly one category. Merge folds another Statistics into
 * this one. It adds most counters, keeps the larger value for chain counters, and in multiplayer
 * modes takes only keys whose names appear in a shared allowed-name list built from the fixed
 * arrays and whole enums. The chain helpers keep current and best streaks in step. GetValue<T>
 * lets callers pick a category by enum type with a plain int key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using System.Collections;
using System.Diagnostics;

public class Statistics 
{
	protected StGeneral m_general = null;
	protected StGoodFighting m_goodFighting = null;
	protected StBadFighting m_badFighting = null;
	protected StCrowd m_crowd = null;
	protected StInventory m_inventory = null;
	protected StChain m_chain = null;
	protected StTraps m_traps = null;
	protected StRealTime m_multiplayer = null;

	/// <summary>
	/// Helmet names; StatisticsStore fills and clears this list on the Profile's Statistics
	/// instance.
	/// </summary>
	protected List<string> m_collectedHelmetsFromCutoffHeads = new List<string>();
	
	public Statistics()
	{
		// The allowed-name list is static, so constructing any Statistics empties it for every
		// instance.
		m_timeShiftAllowedStats.Clear();

		m_general = new StGeneral();
		m_goodFighting = new StGoodFighting();
		m_badFighting = new StBadFighting();
		m_crowd = new StCrowd();
		m_inventory = new StInventory();
		m_chain = new StChain();
		m_traps = new StTraps();
		m_multiplayer = new StRealTime();
	}

	/// <summary>
	/// Filled only by Merge in multiplayer. Matching is by enum member name as a string, so it
	/// depends on names being distinct across all categories.
	/// </summary>
	private static List<string> m_timeShiftAllowedStats = new List<string>();
	/// <summary>
	/// Crowd keys allowed in a multiplayer merge; the other crowd counters keep their current
	/// values there.
	/// </summary>
	private static StCrowd.Key[] sm_stChain = new StCrowd.Key[]
	{
		StCrowd.Key.st_glory_points,
		StCrowd.Key.st_glory_level1,
		StCrowd.Key.st_glory_level2,
		StCrowd.Key.st_rose_leaf_cnt,
		StCrowd.Key.st_tears_of_joy
	};

	/// <summary>
	/// General keys allowed in a multiplayer merge; the remaining general counters are left
	/// unchanged.
	/// </summary>
	private static StGeneral.Key[] sm_stGeneral = new StGeneral.Key[]
	{
		StGeneral.Key.st_game_time,
		StGeneral.Key.st_fight_all,
		StGeneral.Key.st_vict_all,
		StGeneral.Key.st_death_count,
		StGeneral.Key.st_meters_run,
		StGeneral.Key.st_calories,
		StGeneral.Key.st_day_in_row
	};

	/// <summary>
	/// Good-fighting keys allowed in a multiplayer merge. Keys such as st_kill_boss, st_stun_boss,
	/// st_gore_boss, st_evasion_lion and the timed kill counters are absent, so they are not merged
	/// in multiplayer.
	/// </summary>
	private static StGoodFighting.Key[] sm_stGoodFighting = new StGoodFighting.Key[]
	{
		StGoodFighting.Key.st_kill_all,
		StGoodFighting.Key.st_kill_standart,
		StGoodFighting.Key.st_kill_thin,
		StGoodFighting.Key.st_kill_fat,
		StGoodFighting.Key.st_kill_giant,
		StGoodFighting.Key.st_kill_with_no_damage,
		StGoodFighting.Key.st_kill_with_crowd_weapon,
		StGoodFighting.Key.st_kill_with_enemy_weapon,
		StGoodFighting.Key.st_kill_with_different_weapon,
		StGoodFighting.Key.st_kill_with_only_super,

		StGoodFighting.Key.st_dmg_all,
		StGoodFighting.Key.st_dmg_sword,
		StGoodFighting.Key.st_dmg_mace,
		StGoodFighting.Key.st_dmg_spear,
		StGoodFighting.Key.st_dmg_shield,
		StGoodFighting.Key.st_dmg_hand,

		StGoodFighting.Key.st_stun_total,
		StGoodFighting.Key.st_stun_standart,
		StGoodFighting.Key.st_stun_thin,
		StGoodFighting.Key.st_stun_fat,
		StGoodFighting.Key.st_stun_giant,

		StGoodFighting.Key.st_gore_all,
		StGoodFighting.Key.st_gore_standart,
		StGoodFighting.Key.st_gore_thin,
		StGoodFighting.Key.st_gore_fat,
		StGoodFighting.Key.st_gore_giant,

		StGoodFighting.Key.st_gore_foothold,
		StGoodFighting.Key.st_gore_handoffate,
		StGoodFighting.Key.st_gore_stunned,

		StGoodFighting.Key.st_shield_block,
		StGoodFighting.Key.st_evasion,
		StGoodFighting.Key.st_super_punch,
		StGoodFighting.Key.st_unique_punch,

		StGoodFighting.Key.st_lost_blood_enemy,

		StGoodFighting.Key.st_bleed_enemy,
		StGoodFighting.Key.st_bleed_enemy_different,

		StGoodFighting.Key.st_penetrate_block,
		StGoodFighting.Key.st_penetrate_block_different,

		StGoodFighting.Key.st_stun_mace,
		StGoodFighting.Key.st_stun_mace_different,
	};

	/// <summary>
	/// Because of the Conditional attribute, calls to this method are kept only when
	/// DEBUG_STATISTIC is defined; the body is empty in either case.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG_STATISTIC")]
	private void Log(string msg)
	{
	}
	
	/// <summary>
	/// Extends the win streak, raises the best win streak when it is passed, and ends any losing
	/// streak. Example: chain 2 with best 2 becomes chain 3, best 3, and losing chain 0.
	/// </summary>
	public void IncVictoryChain()
	{
		this[StChain.Key.st_vict_chain]++;
		if (this[StChain.Key.st_vict_chain] > this[StChain.Key.st_vict_maxchain])
		{
			this[StChain.Key.st_vict_maxchain] = this[StChain.Key.st_vict_chain];
		}
		this[StChain.Key.st_lose_chain] = 0;
	}

	/// <summary>
	/// Mirror of IncVictoryChain for losses. For example, losing chain 4 with best 6 becomes 5, the
	/// best stays 6, and the win streak resets to 0.
	/// </summary>
	public void IncLoseChain()
	{
		this[StChain.Key.st_lose_chain]++;
		if (this[StChain.Key.st_lose_chain] > this[StChain.Key.st_lose_maxchain])
		{
			this[StChain.Key.st_lose_maxchain] = this[StChain.Key.st_lose_chain];
		}
		this[StChain.Key.st_vict_chain] = 0;
	}

	/// <summary>
	/// Folds stat into this object and only reads stat. The GameManager singleton is queried before
	/// anything is merged, so it must be available whenever Merge is called.
	/// </summary>
	public void Merge(Statistics stat)
	{
		#region GoodTimeShift
		bool isMultiplayer = SingletonGameObject<GameManager>.Instance.IsMPTimeShiftMode() ||
									SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode();

		// Names are appended on every multiplayer merge and emptied only by a constructor, so
		// repeated merges add duplicate entries; Contains answers the same either way.
		if (isMultiplayer)
		{
			//StBadFighting
			var StBFighting = Enum.GetNames(typeof(StBadFighting.Key)).ToList();
			// Every bad-fighting, chain and trap key is allowed in full. Crowd, general and
			// good-fighting keys come from the arrays above. No inventory enum is added, so
			// inventory entries pass in multiplayer only if their names happen to be in the list.
			m_timeShiftAllowedStats.AddRange(StBFighting);

			//StChain
			var StCChain = Enum.GetNames(typeof(StChain.Key)).ToList();
			m_timeShiftAllowedStats.AddRange(StCChain);

			//StCrowd
			foreach (StCrowd.Key item in sm_stChain)
			{
				m_timeShiftAllowedStats.Add(item.ToString());
			}

			//StGeneral
			foreach (StGeneral.Key item in sm_stGeneral)
			{
				m_timeShiftAllowedStats.Add(item.ToString());
			}
			//StGoodFighting
			foreach (StGoodFighting.Key gFighting in sm_stGoodFighting)
			{
				m_timeShiftAllowedStats.Add(gFighting.ToString());
			}

			//StTrap
			var StTTrap = Enum.GetNames(typeof(StTraps.Key)).ToList();
			m_timeShiftAllowedStats.AddRange(StTTrap);
		}
		#endregion

		#region General
		foreach (KeyValuePair<StGeneral.Key, int> item in stat.m_general.GetValues())
		{
			// Outside multiplayer every key is summed. In multiplayer, a key whose name is absent
			// from the list keeps its current value.
			if (isMultiplayer && !m_timeShiftAllowedStats.Contains(item.Key.ToString())) continue;

			m_general.GetValues()[item.Key] += item.Value;
		}
		#endregion

        #region GoodFighting
		foreach (KeyValuePair<StGoodFighting.Key, int> item in stat.m_goodFighting.GetValues())
		{
			if (isMultiplayer && !m_timeShiftAllowedStats.Contains(item.Key.ToString())) continue;

			m_goodFighting.GetValues()[item.Key] += item.Value;
		}
		#endregion
		#region BadFighting
		foreach (KeyValuePair<StBadFighting.Key, int> item in stat.m_badFighting.GetValues())
		{
			if (isMultiplayer && !m_timeShiftAllowedStats.Contains(item.Key.ToString())) continue;

			m_badFighting.GetValues()[item.Key] += item.Value;
		}
		#endregion
		#region Crowd
		foreach (KeyValuePair<StCrowd.Key, int> item in stat.m_crowd.GetValues())
		{
			if (isMultiplayer && !m_timeShiftAllowedStats.Contains(item.Key.ToString())) continue;

			m_crowd.GetValues()[item.Key] += item.Value;
		}
		#endregion
		#region Inventory
		foreach (KeyValuePair<StInventory.Key, int> item in stat.m_inventory.GetValues())
		{
			if (isMultiplayer && !m_timeShiftAllowedStats.Contains(item.Key.ToString())) continue;

			m_inventory.GetValues()[item.Key] += item.Value;
		}
		// Weapon name lists are appended without removing names that are already present.
		foreach (KeyValuePair<StInventory.WeaponKey, List<string>> go_item in stat.m_inventory.GetWeapons())
		{
			if (isMultiplayer && !m_timeShiftAllowedStats.Contains(go_item.Key.ToString())) continue;

			m_inventory.GetWeapons()[go_item.Key].AddRange(go_item.Value);
		}
		#endregion
		#region Chain
		foreach (KeyValuePair<StChain.Key, int> item in stat.m_chain.GetValues())
		{
			if (isMultiplayer && !m_timeShiftAllowedStats.Contains(item.Key.ToString())) continue;

			// Chain values take the larger of the two instead of a sum, so streaks are not added
			// together. For example, 3 here and 5 incoming leaves 5.
			m_chain.GetValues()[item.Key] = Mathf.Max(m_chain.GetValues()[item.Key], item.Value);
		}
		#endregion
		#region Traps
		foreach (KeyValuePair<StTraps.Key, int> item in stat.m_traps.GetValues())
		{
			if (isMultiplayer && !m_timeShiftAllowedStats.Contains(item.Key.ToString())) continue;

			m_traps.GetValues()[item.Key] += item.Value;
		}
		#endregion
	}

	public List<string> GetCollectedHelmetsFromCutoffHeads()
	{
		return m_collectedHelmetsFromCutoffHeads;
	}
	
	/// <summary>
	/// Packs real-time counters into a Hashtable keyed by fixed slot numbers 0 to 18. Slot 2
	/// carries the score argument, and slots 0, 3 and 16 to 18 hold fixed constants rather than
	/// counters.
	/// </summary>
	public Hashtable GetMultiplayerStatistic(int score)
	{
		Hashtable stat = new Hashtable();
		stat.Add(0, 1); // always win
		stat.Add(1, this[StRealTime.Key.sc_kills]);
		stat.Add(2, score);
		stat.Add(3, 0); // deaths
		stat.Add(4, this[StRealTime.Key.sc_cut_off_heads_standard]);
		stat.Add(5, this[StRealTime.Key.sc_cut_off_heads_thin]);
		stat.Add(6, this[StRealTime.Key.sc_cut_off_heads_fat]);
		stat.Add(7, this[StRealTime.Key.sc_cut_off_heads_giant]);
		stat.Add(8, this[StRealTime.Key.sc_kills_trap_vortex]);
		stat.Add(9, this[StRealTime.Key.sc_kills_trap_foothold]);
		stat.Add(10, this[StRealTime.Key.sc_kills_trap_fire_flame]);
		stat.Add(11, this[StRealTime.Key.sc_kills_trap_stake_of_vengence]);
		stat.Add(12, this[StRealTime.Key.sc_cut_off_hands_by_sword]);
		stat.Add(13, this[StRealTime.Key.sc_cut_off_heads_by_mace]);
		stat.Add(14, this[StRealTime.Key.sc_cut_off_legs_by_sprear]);
		stat.Add(15, this[StRealTime.Key.sc_kills_in_a_row]);
		stat.Add(16, 0); // blow by giant
		stat.Add(17, 0); // king killer
		stat.Add(18, 0); // drag king
		return stat;
	}

	#region Functions
	public StGeneral GetGeneral()
	{
		return m_general;
	}
	public StGoodFighting GetGoodFighting()
	{
		return m_goodFighting;
	}
	public StBadFighting GetBadFighting()
	{
		return m_badFighting;
	}
	public StChain GetChain()
	{
		return m_chain;
	}
	public StTraps GetTraps()
	{
		return m_traps;
	}
	public StRealTime GetMultiplayer()
	{
		return m_multiplayer;
	}
	public StCrowd GetCrowd()
	{
		return m_crowd;
	}

	public StInventory GetInventory()
	{
		return m_inventory;
	}

	/// <summary>
	/// A null weapon is rejected with false before the inventory is asked.
	/// </summary>
	public bool AddWeapon(Weapon weapon)
	{
		if (weapon == null)
			return false;

		return m_inventory.AddWeapon(weapon);
	}

	public int GetWeaponsCount()
	{
		return m_inventory.GetWeaponsCount();
	}
	#endregion

	#region Indexators
	/// <summary>
	/// Each indexer forwards to the matching category's dictionary. Because that category's
	/// constructor fills every key with 0, any defined key can be read right away.
	/// </summary>
	public int this[StChain.Key key]
	{
		get
		{
			return m_chain.GetValues()[key];
		}
		set
		{
			m_chain.GetValues()[key] = value;
		}
	}
	public int this[StGeneral.Key key]
	{
		get
		{
			return m_general.GetValues()[key];
		}
		set
		{
			m_general.GetValues()[key] = value;
		}
	}
	public int this[StGoodFighting.Key key]
	{
		get
		{
			return m_goodFighting.GetValues()[key];
		}
		set
		{
			m_goodFighting.GetValues()[key] = value;
		}
	}
	public int this[StBadFighting.Key key]
	{
		get
		{
			return m_badFighting.GetValues()[key];
		}
		set
		{
			m_badFighting.GetValues()[key] = value;
		}
	}
	public int this[StCrowd.Key key]
	{
		get
		{
			return m_crowd.GetValues()[key];
		}
		set
		{
			m_crowd.GetValues()[key] = value;
		}
	}
	public int this[StInventory.Key key]
	{
		get
		{
			return m_inventory.GetValues()[key];
		}
		set
		{
			m_inventory.GetValues()[key] = value;
		}
	}
	public int this[StTraps.Key key]
	{
		get
		{
			return m_traps.GetValues()[key];
		}
		set
		{
			m_traps.GetValues()[key] = value;
		}
	}
	/// <summary>
	/// Real-time counters go through StRealTime's own indexer rather than a dictionary from
	/// GetValues.
	/// </summary>
	public int this[StRealTime.Key key]
	{
		get
		{
			return m_multiplayer[key];
		}
		set
		{
			m_multiplayer[key] = value;
		}
	}

	/// <summary>
	/// Read-only: returns how many names are stored for that weapon key, not a counter value.
	/// </summary>
	public int this[StInventory.WeaponKey key]
	{
		get
		{
			return m_inventory.GetWeapons()[key].Count;
		}
	}


	/// <summary>
	/// Chooses the indexer by comparing T with each key enum and casting key to that enum; for
	/// example, GetValue&lt;StChain.Key&gt;(2) reads st_vict_maxchain. Any other T, including
	/// StRealTime.Key, returns 0.
	/// </summary>
	public int GetValue<T>(int key)
	{
		if (typeof(T) == typeof(StChain.Key)) return this[(StChain.Key)key];
		if (typeof(T) == typeof(StGeneral.Key)) return this[(StGeneral.Key)key];
		if (typeof(T) == typeof(StGoodFighting.Key)) return this[(StGoodFighting.Key)key];
		if (typeof(T) == typeof(StBadFighting.Key)) return this[(StBadFighting.Key)key];
		if (typeof(T) == typeof(StCrowd.Key)) return this[(StCrowd.Key)key];
		if (typeof(T) == typeof(StInventory.Key)) return this[(StInventory.Key)key];
		if (typeof(T) == typeof(StTraps.Key)) return this[(StTraps.Key)key];
		if (typeof(T) == typeof(StInventory.WeaponKey)) return this[(StInventory.WeaponKey)key];
		
		return 0;
	}
	#endregion
}
