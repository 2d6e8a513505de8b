/*
 * Keeps the real-time modes' configuration and player state: per-mode starting skill points and
 * Skills, award tables for each place, the seasons whose PvP awards have been collected, and a PvP
 * rank comparer. Save and Load walk the same members in the same order through an IStorage with
 * matching keys, and Load fills objects that already exist. ChooseSkills and ResetSkills switch
 * the base class's active Skills and point pool for a mode, adding the hall-of-fame level each
 * time. AddToAwardedList and the two progress filters share the four award lists, so a season once
 * added is dropped from later filter results.
 */
using System.Collections.Generic;

using UnityEngine;
using GameMode = MultiPlayerManager.GameMode;

[System.Serializable]
public class RealTimeSettings : ModeSettingsBase, IStorable
{
	/// <summary>
	/// Base names for the retrieved-award keys; Save and Load put "pvp_" or "pvp_bs_" in front,
	/// giving keys such as "pvp_rt_world_retrieved_awards".
	/// </summary>
	private static string sm_worldRetrievedAwards = "rt_world_retrieved_awards";
	private static string sm_regionRetrievedAwards = "rt_region_retrieved_awards";

	[SerializeField]
	private int m_pvpStartSkillPoints = 15;
	[SerializeField]
	private Skills m_pvpSkills = new Skills();
	
	[SerializeField]
	private int m_survivalStartSkillPoints = 10;
	[SerializeField]
	private Skills m_survivalSkills = new Skills();
	
	[SerializeField]
	private int m_gloryStartSkillPoints = 13;
	[SerializeField]
	private Skills m_glorySkills = new Skills();

	/// <summary>
	/// Award tables per mode; SaveAwardsConfig and LoadAwardsConfig handle the PvP, Glory and
	/// Survival ones.
	/// </summary>
	[SerializeField]
	private ModeSettingsBase.AwardConfig m_PVPAwardsConfig = new ModeSettingsBase.AwardConfig();
	[SerializeField]
	private ModeSettingsBase.AwardConfig m_gloryAwardsConfig = new ModeSettingsBase.AwardConfig();
	[SerializeField]
	private ModeSettingsBase.AwardConfig m_survivalAwardsConfig = new ModeSettingsBase.AwardConfig();
	[SerializeField]
	private ModeSettingsBase.AwardConfig m_chinaPVPAwardsConfig = new ModeSettingsBase.AwardConfig();

	/// <summary>
	/// Seasons whose PvP awards have been taken, one list per scope (world or region) and result
	/// type (marathon or best shot); AddToAwardedList appends without checking for duplicates.
	/// </summary>
	private List<int> m_realTimeWorldMarathonRetrievedAwards = new List<int>(); //award -- season
	private List<int> m_realTimeRegionMarathonRetrievedAwards = new List<int>(); //award -- season
	private List<int> m_realTimeWorldBestShotRetrievedAwards = new List<int>(); //award -- season
	private List<int> m_realTimeRegionBestShotRetrievedAwards = new List<int>(); //award -- season

	private ModeSettingsBase.ModeRankComparer m_PVPRankComparer = new ModeSettingsBase.ModeRankComparer();

	/// <summary>
	/// Passes "rt_" to the base class and creates an empty Progress so Save and Load can use it at
	/// once.
	/// </summary>
	public RealTimeSettings() : base("rt_") 
	{
		Progress = new RealTimeProgress();
	}

	public RealTimeProgress Progress { get; set; }

	/// <summary>
	/// Each key written here is read by Load under the same name; renaming one side alone means the
	/// saved value is not found again.
	/// </summary>
	public override void Save(IStorage storage)
	{
		base.Save(storage);
		m_pvpSkills.Save(storage);
		m_survivalSkills.Save(storage);
		m_glorySkills.Save(storage);
		Progress.Save(storage);

		SaveAwardsConfig(storage, m_PVPAwardsConfig, MultiPlayerManager.GameMode.PvP);
		SaveAwardsConfig(storage, m_gloryAwardsConfig, MultiPlayerManager.GameMode.Glory);
		SaveAwardsConfig(storage, m_survivalAwardsConfig, MultiPlayerManager.GameMode.Survival);

		SaveList(storage, m_realTimeWorldMarathonRetrievedAwards, "pvp_" + sm_worldRetrievedAwards);
		SaveList(storage, m_realTimeRegionMarathonRetrievedAwards, "pvp_" + sm_regionRetrievedAwards);
		SaveList(storage, m_realTimeWorldBestShotRetrievedAwards, "pvp_bs_" + sm_worldRetrievedAwards);
		SaveList(storage, m_realTimeRegionBestShotRetrievedAwards, "pvp_bs_" + sm_regionRetrievedAwards);

		m_PVPRankComparer.Save(storage, "rt_pvp");
	}

	public override void Load(IStorage storage)
	{
		base.Load(storage);
		m_pvpSkills.Load(storage);
		m_survivalSkills.Load(storage);
		m_glorySkills.Load(storage);
		Progress.Load(storage);

		LoadAwardsConfig(storage, m_PVPAwardsConfig, MultiPlayerManager.GameMode.PvP);
		LoadAwardsConfig(storage, m_gloryAwardsConfig, MultiPlayerManager.GameMode.Glory);
		LoadAwardsConfig(storage, m_survivalAwardsConfig, MultiPlayerManager.GameMode.Survival);

		LoadList(storage, m_realTimeWorldMarathonRetrievedAwards, "pvp_" + sm_worldRetrievedAwards);
		LoadList(storage, m_realTimeRegionMarathonRetrievedAwards, "pvp_" + sm_regionRetrievedAwards);
		LoadList(storage, m_realTimeWorldBestShotRetrievedAwards, "pvp_bs_" + sm_worldRetrievedAwards);
		LoadList(storage, m_realTimeRegionBestShotRetrievedAwards, "pvp_bs_" + sm_regionRetrievedAwards);

		m_PVPRankComparer.Load(storage, "rt_pvp");
	}

	/// <summary>
	/// Clears the active Skills, the results, the three per-mode Skills and the rank comparer; the
	/// award tables and retrieved-award lists are left as they are.
	/// </summary>
	public void Reset()
	{
		this.Skills.Reset ();
		Progress.Reset ();
		m_pvpSkills.Reset ();
		m_survivalSkills.Reset ();
		m_glorySkills.Reset ();
		
		this.m_PVPRankComparer.Reset ();
	}

	/// <summary>
	/// Writes seven winner entries per mode: world places 1 to 3, the others entry under place 4,
	/// and region places 1 to 3.
	/// </summary>
	private void SaveAwardsConfig(IStorage storage, ModeSettingsBase.AwardConfig config, GameMode gameMode)
	{
		SaveWinner(storage, config.m_worldWinner1, 1, true, gameMode);
		SaveWinner(storage, config.m_worldWinner2, 2, true, gameMode);
		SaveWinner(storage, config.m_worldWinner3, 3, true, gameMode);
		SaveWinner(storage, config.m_othersWorldWinner, 4, true, gameMode);
		
		SaveWinner(storage, config.m_regionWinner1, 1, false, gameMode);
		SaveWinner(storage, config.m_regionWinner2, 2, false, gameMode);
		SaveWinner(storage, config.m_regionWinner3, 3, false, gameMode);
	}

	/// <summary>
	/// Each entry is three ints under one prefix, e.g. PvP world place 1 gives
	/// "rt_pvp_world_winner_1_booster", "_random" and "_gold".
	/// </summary>
	private void SaveWinner(IStorage storage, ModeSettingsBase.WinnerAward winnerConfig, int place, bool isWorld, GameMode gameMode)
	{
		string prefix = GetWinnerConfigKey(gameMode, place, isWorld);
		
		storage.SetInt(prefix+"_booster", winnerConfig.m_boosterEachType);
		storage.SetInt(prefix+"_random", winnerConfig.m_randomBoosters);
		storage.SetInt(prefix+"_gold", winnerConfig.m_gold);
	}
	
	private void LoadAwardsConfig(IStorage storage, ModeSettingsBase.AwardConfig config, GameMode gameMode)
	{
		LoadWinner(storage, config.m_worldWinner1, 1, true, gameMode);
		LoadWinner(storage, config.m_worldWinner2, 2, true, gameMode);
		LoadWinner(storage, config.m_worldWinner3, 3, true, gameMode);
		LoadWinner(storage, config.m_othersWorldWinner, 4, true, gameMode);
		
		LoadWinner(storage, config.m_regionWinner1, 1, false, gameMode);
		LoadWinner(storage, config.m_regionWinner2, 2, false, gameMode);
		LoadWinner(storage, config.m_regionWinner3, 3, false, gameMode);
	}
	
	/// <summary>
	/// The current field value is passed as the default argument, so when storage hands back the
	/// default the serialized value is kept.
	/// </summary>
	private void LoadWinner(IStorage storage, ModeSettingsBase.WinnerAward winnerConfig, int place, bool isWorld, GameMode gameMode)
	{
		string prefix = GetWinnerConfigKey(gameMode, place, isWorld);
		
		winnerConfig.m_boosterEachType = storage.GetInt (prefix + "_booster", winnerConfig.m_boosterEachType);
		winnerConfig.m_randomBoosters = storage.GetInt (prefix + "_random", winnerConfig.m_randomBoosters);
		winnerConfig.m_gold = storage.GetInt (prefix + "_gold", winnerConfig.m_gold);
	}
	
	/// <summary>
	/// Makes the mode's Skills active and sets free points to the mode's start points minus those
	/// already spent, plus the hall-of-fame level; e.g. PvP with the default 15, 4 spent and hall
	/// level 2 gives 15 - 4 + 2 = 13. Any other mode goes to Assert.Throw, and the hall level is
	/// still added.
	/// </summary>
	public void ChooseSkills(GameMode mode)
	{
		
		int sl = SingletonGameObject<Profile>.Instance.GetOnlineSetting().GetHallOfFame().CurrentHallLevel;

		switch (mode)
		{
		case GameMode.PvP:
			Skills = m_pvpSkills;
			SkillsPoints = m_pvpStartSkillPoints - Skills.GetSummarySkillPoints();
			break;
		case GameMode.Survival:
			Skills = m_survivalSkills;
			SkillsPoints = m_survivalStartSkillPoints - Skills.GetSummarySkillPoints();
			break;
		case GameMode.Glory:
			Skills = m_glorySkills;
			SkillsPoints = m_gloryStartSkillPoints - Skills.GetSummarySkillPoints();
			break;
		default:
			Assert.Throw("Unknown game mode: " + mode.ToString());
			break;
		}

		SkillsPoints += sl;
	}

	/// <summary>
	/// Runs the base reset first, then sets SkillsPoints to the current mode's start points times
	/// multiplier plus the hall level; e.g. Glory with the default 13, multiplier 2 and hall level
	/// 1 gives 27. The mode comes from MultiPlayerManager, not a parameter; an unlisted mode keeps
	/// the base value plus the hall level.
	/// </summary>
	public override void ResetSkills(int multiplier)
	{
		base.ResetSkills(multiplier);
		int sl = SingletonGameObject<Profile>.Instance.GetOnlineSetting().GetHallOfFame().CurrentHallLevel;
		
		switch(SingletonGameObject<MultiPlayerManager>.Instance.GetGameMode())
		{
		case GameMode.Survival:
			SkillsPoints = m_survivalStartSkillPoints * multiplier;
			break;
		case GameMode.Glory:
			SkillsPoints = m_gloryStartSkillPoints * multiplier;
			break;
		case GameMode.PvP:
			SkillsPoints = m_pvpStartSkillPoints * multiplier;
			break;
		}
		
		SkillsPoints += sl;
	}

	/// <summary>
	/// Lower-cases the mode name, so PvP, world, place 3 gives "rt_pvp_world_winner_3"; SaveWinner
	/// and LoadWinner both depend on this format.
	/// </summary>
	public static string GetWinnerConfigKey(GameMode gameMode, int place, bool isWorld)
	{
		return string.Format("rt_{0}_{1}_winner_{2}", 
		                     gameMode.ToString().ToLower(), (isWorld) ? "world" : "region" , place);
	}
	
	/// <summary>
	/// Picks one of the four lists from scope and result type and appends the season; only PvP is
	/// handled, other modes go to Assert.Throw.
	/// </summary>
	public void AddToAwardedList(int season, bool isWorld, GameMode gameMode, bool isMarathon)
	{
		List<int> list = null;
		switch (gameMode)
		{
		case GameMode.PvP:
			if (isWorld)
			{
				if (isMarathon)
				{
					list = m_realTimeWorldMarathonRetrievedAwards;
				} else
				{
					list = m_realTimeWorldBestShotRetrievedAwards;
				}
			} else
			{
				if (isMarathon)
				{
					list = m_realTimeRegionMarathonRetrievedAwards;
				} else
				{
					list = m_realTimeRegionBestShotRetrievedAwards;
				}
			}
			break;
		default:
			Assert.Throw("Wrong mode " + gameMode);
			break;
		}
		list.Add(season);
	}
	
	/// <summary>
	/// Returns a new list, in input order, of entries whose season is not yet in the region list
	/// for that entry's result type; e.g. a marathon entry for season 7 is dropped once 7 is in the
	/// region marathon list. For other modes Assert.Throw is called and, if it returns, null comes
	/// back.
	/// </summary>
	public List<CurrentSeasonParsingItem.PlayerWinProgress> GetValidRegionProgress(List<CurrentSeasonParsingItem.PlayerWinProgress> playerProgress, GameMode gameMode){
		List<CurrentSeasonParsingItem.PlayerWinProgress> playerWinProgress;
		switch (gameMode)
		{
		case GameMode.PvP:
			playerWinProgress = new List<CurrentSeasonParsingItem.PlayerWinProgress>();
			foreach(CurrentSeasonParsingItem.PlayerWinProgress progress in playerProgress)
			{
				if (progress.m_isMarathon && m_realTimeRegionMarathonRetrievedAwards.Contains(progress.m_season))
				{
					continue;
				}
				if (!progress.m_isMarathon && m_realTimeRegionBestShotRetrievedAwards.Contains(progress.m_season))
				{
					continue;
				}
				playerWinProgress.Add(progress);
			}
			return playerWinProgress;
		default:
			Assert.Throw("Wrong mode " + gameMode);
			break;
		}
		return null;
	}
	
	/// <summary>
	/// Same filter as GetValidRegionProgress, checked against the world lists.
	/// </summary>
	public List<CurrentSeasonParsingItem.PlayerWinProgress> GetValidWorldProgress(List<CurrentSeasonParsingItem.PlayerWinProgress> playerProgress, GameMode gameMode){
		List<CurrentSeasonParsingItem.PlayerWinProgress> playerWinProgress;
		switch (gameMode)
		{
		case GameMode.PvP:
			playerWinProgress = new List<CurrentSeasonParsingItem.PlayerWinProgress>();
			foreach(CurrentSeasonParsingItem.PlayerWinProgress progress in playerProgress)
			{
				if (progress.m_isMarathon && m_realTimeWorldMarathonRetrievedAwards.Contains(progress.m_season))
				{
					continue;
				}
				if (!progress.m_isMarathon && m_realTimeWorldBestShotRetrievedAwards.Contains(progress.m_season))
				{
					continue;
				}
				playerWinProgress.Add(progress);
			}
			return playerWinProgress;
		default:
			Assert.Throw("Wrong mode " + gameMode);
			break;
		}
		return null;
	}
	
	/// <summary>
	/// Maps the mode to its award table and hands it to the base overload, whose arguments come in
	/// the order config, isWorld, place.
	/// </summary>
	public ModeSettingsBase.WinnerAward GetWinnerAwardConfig(int place, bool isWorld, MultiPlayerManager.GameMode gMode)
	{
		ModeSettingsBase.AwardConfig config = null;
		
		switch (gMode)
		{
		case MultiPlayerManager.GameMode.PvP:
			config = m_PVPAwardsConfig;
			break;
		case MultiPlayerManager.GameMode.Glory:
			config = m_gloryAwardsConfig;
			break;
		case MultiPlayerManager.GameMode.Survival:
			config = m_survivalAwardsConfig;
			break;
		default:
			Assert.Throw(string.Format("WRONG MODE '{0}' on GetWinnerAwardConfig!", gMode.ToString()));
			break;
		}
		
		return GetWinnerAwardConfig(config, isWorld, place);
	}
	
	public ModeSettingsBase.ModeRankComparer PVPRankComparer { get { return this.m_PVPRankComparer; } }
	
	/// <summary>
	/// Only the PvP comparer is told the battle ended; other modes go to Assert.Throw.
	/// </summary>
	public void EndBattle(MultiPlayerManager.GameMode gameMode)
	{
		switch (gameMode)
		{
		case MultiPlayerManager.GameMode.PvP:
			this.m_PVPRankComparer.EndBattle();
			break;
		default:
			Assert.Throw("Unknown mode for comparer`s " + gameMode);
			break;
		}
	}
}
