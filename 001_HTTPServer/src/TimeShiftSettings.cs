/*
 * Holds the saved and configured state for the two time-shift modes, glory and survival: offline
 * and online progress, award tables, seasons whose awards were already claimed, per-mode rank
 * comparers, unlock flags and free-mode rank tracking. Save and Load walk the same keys in the
 * same order through IStorage, under the base prefix "ts_" plus per-list prefixes. The
 * claimed-season lists drive GetValidRegionProgress and GetValidWorldProgress, which drop wins
 * already collected. Unlocking a mode stores a reason and reports it through HTTPServer.AOF. A
 * successful reply clears the reason, and a failed one schedules TrySendUnlockData to run again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TimeShiftSettings : ModeSettingsBase, IStorable
{
    /// <summary>
    /// Keys read and written only by SaveChina and LoadChina.
    /// </summary>
    private const string sm_gloryRival = "ts_glory_rival";
    private const string sm_isGloryUnlocked = "ts_is_glory_unlocked";
    private const string sm_isSurvivalUnlocked = "ts_is_survival_unlocked";
    private const string sm_gloryUnlockReason = "ts_glory_unlock_reason";
    private const string sm_survivalUnlockReason = "ts_survival_unlock_reason";

    public TimeShiftProgress ProgressOnline { get; private set; }
    public TimeShiftProgress ProgressOffline { get; private set; }

    /// <summary>
    /// Season, weapon set and armor set start at -1. LastProtocolVersionCheck starts at
    /// DateTime.MinValue, so any time span measured from it is very large.
    /// </summary>
    public TimeShiftSettings() : base("ts_")
    {
        ProgressTimeLine = String.Empty;
        ProgressOnline = new TimeShiftProgress();
        ProgressOffline = new TimeShiftProgress();
        CurrentSeasonNumber = -1;
        // Kept as an int where 1 is the starting value; Load also falls back to 1 when the key is
        // absent.
        IsPlaySurvivalFirstTime = 1;
        WeaponSetID = -1;
        ArmorSetID = -1;
        ProtocolVersionValid = true;
        LastProtocolVersionCheck = DateTime.MinValue;
    }

    /// <summary>
    /// Key names that Save and Load join with mode prefixes, e.g. "glory_bs_" +
    /// "ts_world_retrieved_awards" gives "glory_bs_ts_world_retrieved_awards".
    /// </summary>
    static private string sm_isPlayTimeshiftFirstTime = "ts_play_first_time";
    public int IsPlaySurvivalFirstTime { get; set; }

    static private string sm_worldRetrievedAwards = "ts_world_retrieved_awards";
    static private string sm_regionRetrievedAwards = "ts_region_retrieved_awards";

    /// <summary>
    /// Set through Unity serialization and exposed read-only through FreeIdBestResultMessage.
    /// </summary>
    [SerializeField] private string m_freeIdBestResultMessage;

    /// <summary>
    /// Set to true only by SetModeUnlocked and never set back to false in this class; persisted
    /// only by SaveChina and LoadChina.
    /// </summary>
    private bool m_isGloryUnlocked;
    private bool m_isSurvivalUnlocked;

    /// <summary>
    /// Only ProgressOffline is written here; ProgressOnline is not persisted by this method. The
    /// steps must stay in the same order and use the same keys as Load, or saved values will be
    /// read back into the wrong fields.
    /// </summary>
    public override void Save(IStorage storage)
    {
        base.Save(storage);
        ProgressOffline.Save(storage);
        // The first-time flag is left out of iCloud-backed storage, so each device keeps its own
        // value.
        if (!storage.IsICloud())
        {
            storage.SetInt(sm_isPlayTimeshiftFirstTime, IsPlaySurvivalFirstTime);
        }
        // Award tables are written under keys built by GetWinnerConfigKey, with a separate set for
        // glory and for survival.
        SaveAwardsConfig(storage, m_gloryAwardsConfig, true);
        SaveAwardsConfig(storage, m_survivalAwardsConfig, false);
        SaveList(storage, m_gloryWorldMarathonRetrievedAwards, "glory_" + sm_worldRetrievedAwards);
        SaveList(storage, m_gloryRegionMarathonRetrievedAwards, "glory_" + sm_regionRetrievedAwards);
        SaveList(storage, m_gloryWorldBestShotRetrievedAwards, "glory_bs_" + sm_worldRetrievedAwards);
        SaveList(storage, m_gloryRegionBestShotRetrievedAwards, "glory_bs_" + sm_regionRetrievedAwards);

        SaveList(storage, m_survivalWorldMarathonRetrievedAwards, "survival_" + sm_worldRetrievedAwards);
        SaveList(storage, m_survivalRegionMarathonRetrievedAwards, "survival_" + sm_regionRetrievedAwards);
        SaveList(storage, m_survivalWorldBestShotRetrievedAwards, "survival_bs_" + sm_worldRetrievedAwards);
        SaveList(storage, m_survivalRegionBestShotRetrievedAwards, "survival_bs_" + sm_regionRetrievedAwards);
        // The prefixes "ts_glory" and "ts_survival" keep the two comparers' keys apart.
        m_gloryRankComparer.Save(storage, "ts_glory");
        m_survivalRankComparer.Save(storage, "ts_survival");
    }

    /// <summary>
    /// Mirrors Save step by step. A missing first-time key yields 1, and missing award keys keep
    /// the values already in memory.
    /// </summary>
    public override void Load(IStorage storage)
    {
        base.Load(storage);
        ProgressOffline.Load(storage);
        if (!storage.IsICloud())
        {
            IsPlaySurvivalFirstTime = storage.GetInt(sm_isPlayTimeshiftFirstTime, 1);
        }       
        LoadAwardsConfig(storage, m_gloryAwardsConfig, true);
        LoadAwardsConfig(storage, m_survivalAwardsConfig, false);
        LoadList(storage, m_gloryWorldMarathonRetrievedAwards, "glory_" + sm_worldRetrievedAwards);
        LoadList(storage, m_gloryRegionMarathonRetrievedAwards, "glory_" + sm_regionRetrievedAwards);
        LoadList(storage, m_gloryWorldBestShotRetrievedAwards, "glory_bs_" + sm_worldRetrievedAwards);
        LoadList(storage, m_gloryRegionBestShotRetrievedAwards, "glory_bs_" + sm_regionRetrievedAwards);

        LoadList(storage, m_survivalWorldMarathonRetrievedAwards, "survival_" + sm_worldRetrievedAwards);
        LoadList(storage, m_survivalRegionMarathonRetrievedAwards, "survival_" + sm_regionRetrievedAwards);
        LoadList(storage, m_survivalWorldBestShotRetrievedAwards, "survival_bs_" + sm_worldRetrievedAwards);
        LoadList(storage, m_survivalRegionBestShotRetrievedAwards, "survival_bs_" + sm_regionRetrievedAwards);   
        m_gloryRankComparer.Load(storage, "ts_glory");
        m_survivalRankComparer.Load(storage, "ts_survival");
    }

    /// <summary>
    /// The Conditional attribute removes every call to this method unless IG_CHINA_PVP_BUILD is
    /// defined. Flags are stored as 1 or 0.
    /// </summary>
    [System.Diagnostics.Conditional("IG_CHINA_PVP_BUILD")]
    private void SaveChina(IStorage storage)
    {
        storage.SetInt(sm_isGloryUnlocked, m_isGloryUnlocked ? 1 : 0);
        storage.SetInt(sm_isSurvivalUnlocked, m_isSurvivalUnlocked ? 1 : 0);
        storage.SetString(sm_gloryUnlockReason, m_gloryUnlockReason);
        storage.SetString(sm_survivalUnlockReason, m_survivalUnlockReason);
    }

    [System.Diagnostics.Conditional("IG_CHINA_PVP_BUILD")]
    private void LoadChina(IStorage storage)
    {
        // The fallback is the current flag, so a missing key leaves it unchanged. Reasons fall
        // back to empty, which TrySendUnlockData treats as nothing to send.
        m_isGloryUnlocked = storage.GetInt(sm_isGloryUnlocked, m_isGloryUnlocked ? 1 : 0) == 1;
        m_isSurvivalUnlocked = storage.GetInt(sm_isSurvivalUnlocked, m_isSurvivalUnlocked ? 1 : 0) == 1;
        m_gloryUnlockReason = storage.GetString(sm_gloryUnlockReason, string.Empty);
        m_survivalUnlockReason = storage.GetString(sm_survivalUnlockReason, string.Empty);
    }

    /// <summary>
    /// Clears offline progress, the season number and both rank comparers. It leaves claimed-award
    /// lists, award tables, unlock state and free-mode progress untouched.
    /// </summary>
    public void Reset()
    {
        ProgressOffline.Reset();
        CurrentSeasonNumber = -1;
        m_gloryRankComparer.Reset();
        m_survivalRankComparer.Reset();
    }

    /// <summary>
    /// Each field's fallback is its current value, so a missing key leaves that part of the award
    /// as configured. Example: glory, world, place 1 reads "glory_world_winner_1_booster",
    /// "_random" and "_gold".
    /// </summary>
    private void LoadWinner(IStorage storage, WinnerAward winnerConfig, int place, bool isWorld, bool isGlory)
    {
        string key = GetWinnerConfigKey(isGlory, place, isWorld);

        winnerConfig.m_boosterEachType = storage.GetInt(key + "_booster", winnerConfig.m_boosterEachType);
        winnerConfig.m_randomBoosters = storage.GetInt(key + "_random", winnerConfig.m_randomBoosters);
        winnerConfig.m_gold = storage.GetInt(key + "_gold", winnerConfig.m_gold);
    }

    /// <summary>
    /// Writes the same three suffixed keys that LoadWinner reads.
    /// </summary>
    private void SaveWinner(IStorage storage, WinnerAward winnerConfig, int place, bool isWorld, bool isGlory)
    {
        string key = GetWinnerConfigKey(isGlory, place, isWorld);

        storage.SetInt(key + "_booster", winnerConfig.m_boosterEachType);
        storage.SetInt(key + "_random", winnerConfig.m_randomBoosters);
        storage.SetInt(key + "_gold", winnerConfig.m_gold);
    }

    /// <summary>
    /// World awards cover places 1 to 3 plus place 4 for everyone else; region awards have only
    /// places 1 to 3.
    /// </summary>
    private void LoadAwardsConfig(IStorage storage, AwardConfig config, bool isGlory)
    {
        LoadWinner(storage, config.m_worldWinner1, 1, true, isGlory);
        LoadWinner(storage, config.m_worldWinner2, 2, true, isGlory);
        LoadWinner(storage, config.m_worldWinner3, 3, true, isGlory);
        LoadWinner(storage, config.m_othersWorldWinner, 4, true, isGlory);

        LoadWinner(storage, config.m_regionWinner1, 1, false, isGlory);
        LoadWinner(storage, config.m_regionWinner2, 2, false, isGlory);
        LoadWinner(storage, config.m_regionWinner3, 3, false, isGlory);
    }

    private void SaveAwardsConfig(IStorage storage, AwardConfig config, bool isGlory)
    {
        SaveWinner(storage, config.m_worldWinner1, 1, true, isGlory);
        SaveWinner(storage, config.m_worldWinner2, 2, true, isGlory);
        SaveWinner(storage, config.m_worldWinner3, 3, true, isGlory);
        SaveWinner(storage, config.m_othersWorldWinner, 4, true, isGlory);

        SaveWinner(storage, config.m_regionWinner1, 1, false, isGlory);
        SaveWinner(storage, config.m_regionWinner2, 2, false, isGlory);
        SaveWinner(storage, config.m_regionWinner3, 3, false, isGlory);
    }

	/// <summary>
	/// The flag chooses between ProgressOnline and ProgressOffline; the chosen object resolves the
	/// level type.
	/// </summary>
	public TimeShiftProgress.LevelSurvivalProgress GetSurvivalProgress(bool online, GameManager.LevelType levelType)
	{
		TimeShiftProgress progress = (online) ? ProgressOnline : ProgressOffline;
		
		return progress.GetSurvivalProgress(levelType);
	}

	public TimeShiftProgress.LevelProgress GetGloryProgress(bool online, GameManager.LevelType levelType)
	{
		TimeShiftProgress progress = (online) ? ProgressOnline : ProgressOffline;
		
		return progress.GetGloryProgress(levelType);
	}
    
    /// <summary>
    /// Overwrites whatever the base set for SkillsPoints. Example: multiplier 2, StartSkillPoints
    /// 10 and hall level 3 give 2 * 10 + 3 = 23.
    /// </summary>
    public override void ResetSkills(int multiplier)
    {
        base.ResetSkills(multiplier);

        SkillsPoints = multiplier * StartSkillPoints;
        SkillsPoints += Profile.Instance.GetOnlineSetting().GetHallOfFame().CurrentHallLevel;
    }

    /// <summary>
    /// Inspector-set balance values, read through StartSkillPoints and StartBoostersCount.
    /// </summary>
    [SerializeField]
    int m_startSkillPoints = 10;

    [SerializeField]
    int m_startBoostersCount = 5;

    public int StartBoostersCount { get { return m_startBoostersCount; } }

    public int StartSkillPoints { get { return m_startSkillPoints; } }

    // Protocol version

    public DateTime LastProtocolVersionCheck { get; set; } 
    public bool ProtocolVersionValid { get; set; }

    [SerializeField]
    int m_protocolVersion = 1;

    /// <summary>
    /// Interval in hours, exposed through CheckProtocolVersionEveryHours.
    /// </summary>
    [SerializeField]
    int m_checkProtocolVersionEveryHours = 20;

    public int CheckProtocolVersionEveryHours { get { return m_checkProtocolVersionEveryHours; } } 

    public int ProtocolVersion { get { return m_protocolVersion; } }


    /// <summary>
    /// Seasons whose award has been claimed, one list for each mode, scope (world or region) and
    /// kind (marathon or best shot). AddToAwardedList fills them, the GetValid methods read them,
    /// and Save and Load persist them.
    /// </summary>
    List<int> m_gloryWorldMarathonRetrievedAwards = new List<int>();
    List<int> m_gloryRegionMarathonRetrievedAwards = new List<int>();
    List<int> m_gloryWorldBestShotRetrievedAwards = new List<int>();
    List<int> m_gloryRegionBestShotRetrievedAwards = new List<int>();

    List<int> m_survivalWorldMarathonRetrievedAwards = new List<int>();
    List<int> m_survivalRegionMarathonRetrievedAwards = new List<int>();
    List<int> m_survivalWorldBestShotRetrievedAwards = new List<int>();
    List<int> m_survivalRegionBestShotRetrievedAwards = new List<int>();

    /// <summary>
    /// Award tables returned by GetWinnerAwardConfig and persisted by Save and Load, which can
    /// override the inspector values.
    /// </summary>
    [SerializeField]
    AwardConfig m_gloryAwardsConfig = new AwardConfig();
    [SerializeField]
    AwardConfig m_survivalAwardsConfig = new AwardConfig();

    //--- Start Balance Params

    [SerializeField]
    private int m_freeStartSkillPoints = 10;

    [SerializeField]
    private int m_freeStartBoostersCount = 5;

    [SerializeField]
    private AwardConfig m_gloryFreeAwardsConfig = new AwardConfig();

    [SerializeField]
    private AwardConfig m_chinaPVPgloryAwardsConfig = new AwardConfig();

    [SerializeField]
    private AwardConfig m_chinaPVPsurvivalAwardsConfig = new AwardConfig();

    /// <summary>
    /// Hall-level thresholds checked by DetectUnclokedModes.
    /// </summary>
    [SerializeField]
    private int m_unlockGloryHallLevel = 10;
    [SerializeField]
    private int m_unlockSurvivalHallLevel = 7;

    /// <summary>
    /// One comparer per mode; EndBattle chooses between them by game mode.
    /// </summary>
    ModeRankComparer m_gloryRankComparer = new ModeRankComparer();
    ModeRankComparer m_survivalRankComparer = new ModeRankComparer();

    /// <summary>
    /// A non-empty reason is an unlock not yet confirmed by the server. OnSetUnlockedMode clears it
    /// after a successful send.
    /// </summary>
    string m_gloryUnlockReason = string.Empty;
    string m_survivalUnlockReason = string.Empty;

    [SerializeField]
    private int m_maxRivalsCount = 30;

    /// <summary>
    /// int.MaxValue here means no earlier rank is recorded; ResetFreeProgress sets FreeLastRank and
    /// FreePrevRank to it.
    /// </summary>
    public int FreeLastRank { get; private set; }
    public int FreePrevRank { get; private set; }

    public int FreeFriendsLastRank { get; private set; }
    public int FreeFriendsPrevRank { get; private set; }

    public ModeRankComparer GloryRankComparer { get { return m_gloryRankComparer; } }
    public ModeRankComparer SurvivalRankComparer { get { return m_survivalRankComparer; } }  

    public class RivalData
    {
        public RivalData(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; private set; }
        public string Name { get; private set; }

    }

    public RivalData CurrentGloryRival { get; set; }
    public List<int> GloryRivals { get; private set; }
    public int ProgressFree { get; set; }
    public string ProgressTimeLine { get; set; }
    public bool FreeProgressSended { get; set; }
    
    /// <summary>
    /// Returns 0 while no earlier rank exists. Otherwise it compares previous to last: previous 5
    /// and last 3 give a positive result, previous 3 and last 5 a negative one.
    /// </summary>
    public int FreeRankCompare
    {
        get 
        {
            if (FreePrevRank == int.MaxValue)
                return 0;
            return FreePrevRank.CompareTo(FreeLastRank);
        }
    }

    /// <summary>
    /// Same rule as FreeRankCompare, applied to the friends ranks.
    /// </summary>
    public int FreeFriendsRankCompare
    {
        get
        {
            if (FreeFriendsPrevRank == int.MaxValue)
                return 0;
            return FreeFriendsPrevRank.CompareTo(FreeFriendsLastRank);
        }
    }   

    public string FreeIdBestResultMessage { get { return m_freeIdBestResultMessage; } }

    public int UnlockGloryHallLevel { get { return m_unlockGloryHallLevel; } }
    public int UnlockSurvivalHallLevel { get { return m_unlockSurvivalHallLevel; } }    

    /// <summary>
    /// Selects the glory table, or the survival table when isGlory is false, then hands it to the
    /// overload that takes a config.
    /// </summary>
    public WinnerAward GetWinnerAwardConfig(int place, bool isWorld, bool isGlory)
    {
        AwardConfig config = m_gloryAwardsConfig;
        
        if (!isGlory)
            config = m_survivalAwardsConfig;
          
        return GetWinnerAwardConfig(config, isWorld, place);
    }

    /// <summary>
    /// With both ranks at int.MaxValue, FreeRankCompare stays 0 after the first
    /// FreeDetectRankChanges. For example, recording 7 moves int.MaxValue into FreePrevRank.
    /// </summary>
    public void ResetFreeProgress()
    {
        ProgressFree = 0;
        FreeProgressSended = false;
        ProgressTimeLine = String.Empty;
        FreeLastRank = int.MaxValue;
        FreePrevRank = int.MaxValue;
    }

    /// <summary>
    /// Shifts only when the rank differs, so repeating the same rank keeps the last real change.
    /// Example: last 7, then 4, gives previous 7 and last 4.
    /// </summary>
    public void FreeDetectRankChanges(int currentRank)
    {
        if (FreeLastRank != currentRank)
        {
            FreePrevRank = FreeLastRank;
            FreeLastRank = currentRank;
        }
    }

    public void FreeFriendsDetectRankChanges(int currentRank)
    {
        if (FreeFriendsLastRank != currentRank)
        {
            FreeFriendsPrevRank = FreeFriendsLastRank;
            FreeFriendsLastRank = currentRank;
        }
    }

    /// <summary>
    /// Example: glory, place 2, region gives "glory_region_winner_2".
    /// </summary>
    public static string GetWinnerConfigKey(bool isGlory, int place, bool isWorld)
    {
        string key = string.Format("{0}_{1}_winner_{2}", isGlory ? "glory" : "survival", isWorld ? "world" : "region", place);

        return key;
    }

    /// <summary>
    /// Chooses the list by mode, scope and marathon flag, then appends the season. Duplicates are
    /// not checked; the Contains filters give the same result either way.
    /// </summary>
    public void AddToAwardedList(int season, bool isWorld, TimeShiftManager.GameMode gameMode, bool isMarathon)
    {
        List<int> list = null;

        switch (gameMode)
        {
            case TimeShiftManager.GameMode.Glory:
                {
                    if (isWorld)
                        list = (isMarathon) ? m_gloryWorldMarathonRetrievedAwards : m_gloryWorldBestShotRetrievedAwards;
                    else
                        list = (isMarathon) ? m_gloryRegionMarathonRetrievedAwards : m_gloryRegionBestShotRetrievedAwards;

                    break;
                }
            case TimeShiftManager.GameMode.Survival:
                {
                    if (isWorld)
                        list = (isMarathon) ? m_survivalWorldMarathonRetrievedAwards : m_survivalWorldBestShotRetrievedAwards;
                    else
                        list = (isMarathon) ? m_survivalRegionMarathonRetrievedAwards : m_survivalRegionBestShotRetrievedAwards;

                    break;
                }
            default:
                {
                    Assert.Throw("Wrong mode " + gameMode);
                    break;
                }
        }

        list.Add(season);
    }

    /// <summary>
    /// Builds a new list and leaves the input unchanged. Each item is checked against the region
    /// marathon or best-shot list for its mode, chosen by the item's own m_isMarathon.
    /// </summary>
    public List<CurrentSeasonParsingItem.PlayerWinProgress> GetValidRegionProgress(List<CurrentSeasonParsingItem.PlayerWinProgress> playerProgress, TimeShiftManager.GameMode gameMode)
    {
        switch (gameMode)
        {
            case TimeShiftManager.GameMode.Glory:
                {
                    List<CurrentSeasonParsingItem.PlayerWinProgress> valid = new List<CurrentSeasonParsingItem.PlayerWinProgress>();

                    foreach (var item in playerProgress)
                    {
                        if (item.m_isMarathon)
                        {
                            if (m_gloryRegionMarathonRetrievedAwards.Contains(item.m_season))
                                continue;
                        }
                        else
                        {
                            if (m_gloryRegionBestShotRetrievedAwards.Contains(item.m_season))
                                continue;
                        }

                        valid.Add(item);
                    }

                    return valid;
                }
            case TimeShiftManager.GameMode.Survival:
                {
                    List<CurrentSeasonParsingItem.PlayerWinProgress> valid = new List<CurrentSeasonParsingItem.PlayerWinProgress>();

                    foreach (var item in playerProgress)
                    {
                        if (item.m_isMarathon)
                        {
                            if (m_survivalRegionMarathonRetrievedAwards.Contains(item.m_season))
                                continue;
                        }
                        else
                        {
                            if (m_survivalRegionBestShotRetrievedAwards.Contains(item.m_season))
                                continue;
                        }

                        valid.Add(item);
                    }

                    return valid;
                }
            default:
                {
                    Assert.Throw("Wrong mode " + gameMode);
                    break;
                }
        }

        // Reached only through the default branch, after Assert.Throw returns.
        return null;
    }

    /// <summary>
    /// Same filtering as GetValidRegionProgress, but against the world claimed-season lists.
    /// </summary>
    public List<CurrentSeasonParsingItem.PlayerWinProgress> GetValidWorldProgress(List<CurrentSeasonParsingItem.PlayerWinProgress> playerProgress, TimeShiftManager.GameMode gameMode)
    {
        switch (gameMode)
        {
            case TimeShiftManager.GameMode.Glory:
                {
                    List<CurrentSeasonParsingItem.PlayerWinProgress> valid = new List<CurrentSeasonParsingItem.PlayerWinProgress>();

                    foreach (var item in playerProgress)
                    {
                        if (item.m_isMarathon)
                        {
                            if (m_gloryWorldMarathonRetrievedAwards.Contains(item.m_season))
                                continue;
                        }
                        else
                        {
                            if (m_gloryWorldBestShotRetrievedAwards.Contains(item.m_season))
                                continue;
                        }

                        valid.Add(item);
                    }

                    return valid;
                }
            case TimeShiftManager.GameMode.Survival:
                {
                    List<CurrentSeasonParsingItem.PlayerWinProgress> valid = new List<CurrentSeasonParsingItem.PlayerWinProgress>();

                    foreach (var item in playerProgress)
                    {
                        if (item.m_isMarathon)
                        {
                            if (m_survivalWorldMarathonRetrievedAwards.Contains(item.m_season))
                                continue;
                        }
                        else
                        {
                            if (m_survivalWorldBestShotRetrievedAwards.Contains(item.m_season))
                                continue;
                        }

                        valid.Add(item);
                    }

                    return valid;
                }
            default:
                {
                    Assert.Throw("Wrong mode " + gameMode);
                    break;
                }
        }

        return null;
    }   

    /// <summary>
    /// Only gameMode affects the result: it chooses which comparer is told that a battle ended.
    /// </summary>
    public void EndBattle(TimeShiftOpponent opponent, int playerScore, TimeShiftManager.GameMode gameMode)
    {
        switch (gameMode)
        {
            case TimeShiftManager.GameMode.Glory:
                m_gloryRankComparer.EndBattle();
                break;
            case TimeShiftManager.GameMode.Survival:
                m_survivalRankComparer.EndBattle();
                break;
            default:
                {
                    Assert.Throw(string.Format("unknown mode for comparer`s {0}", gameMode));
                    break;
                }
        }
    }

    /// <summary>
    /// With the default thresholds, hall level 8 unlocks survival (7) but not glory (10), with the
    /// reason "AOF level 8". Repeated calls change nothing once a mode is unlocked.
    /// </summary>
    public void DetectUnclokedModes(HallOfFame hall)
    {
        if (hall.CurrentHallLevel >= m_unlockGloryHallLevel)
        {
            SetModeUnlocked(TimeShiftManager.GameMode.Glory, "AOF level " + hall.CurrentHallLevel);
        }

        if (hall.CurrentHallLevel >= m_unlockSurvivalHallLevel)
        {
            SetModeUnlocked(TimeShiftManager.GameMode.Survival, "AOF level " + hall.CurrentHallLevel);
        }
    }

    /// <summary>
    /// Casts an int to the mode enum and forwards it, for callers that hold a raw mode value.
    /// </summary>
    public void SetModeUnlocked(int mode, string reason)
    {
        SetModeUnlocked((TimeShiftManager.GameMode)mode, reason);
    }

    /// <summary>
    /// A mode the server already reports unlocked: no reason, so nothing is sent back.
    /// </summary>
    public void SetModeUnlocked(TimeShiftManager.GameMode mode)
    {
        SetModeUnlocked(mode, string.Empty);
    }

    /// <summary>
    /// Only the first unlock of each mode stores a reason and triggers a send; later calls are
    /// ignored, even with a different reason. An empty reason sets the flag without sending
    /// anything for that mode.
    /// </summary>
    public void SetModeUnlocked(TimeShiftManager.GameMode mode, string reason)
    {
        switch (mode)
        {
            case TimeShiftManager.GameMode.Glory:
                {
                    if (!m_isGloryUnlocked)
                    {
                        m_isGloryUnlocked = true;
                        m_gloryUnlockReason = reason;
                        // Sends every pending reason, so an earlier unsent unlock of the other
                        // mode is retried here too.
                        TrySendUnlockData();
                    }
                }
                break;
            case TimeShiftManager.GameMode.Survival:
                {
                    if (!m_isSurvivalUnlocked)
                    {
                        m_isSurvivalUnlocked = true;
                        m_survivalUnlockReason = reason;
                        TrySendUnlockData();
                    }
                }
                break;
            default:
                Assert.Throw("Unknown mode " + mode);
                break;
        }
    }

    /// <summary>
    /// Each mode with a non-empty reason gets its own request, using the profile's player id and
    /// token. Both requests share OnSetUnlockedMode, which receives the mode in its reply.
    /// </summary>
    public void TrySendUnlockData()
    {
        if (!string.IsNullOrEmpty(m_gloryUnlockReason))
        {
            int playerId = Profile.Instance.GetOnlineSetting().PlayerId;
            string playerToken = Profile.Instance.GetOnlineSetting().PlayerToken;
            HTTPServer.AOF.SetUnlockedMode(playerId, playerToken, TimeShiftManager.GameMode.Glory, m_gloryUnlockReason, OnSetUnlockedMode);
        }

        if (!string.IsNullOrEmpty(m_survivalUnlockReason))
        {
            int playerId = Profile.Instance.GetOnlineSetting().PlayerId;
            string playerToken = Profile.Instance.GetOnlineSetting().PlayerToken;
            HTTPServer.AOF.SetUnlockedMode(playerId, playerToken, TimeShiftManager.GameMode.Survival, m_survivalUnlockReason, OnSetUnlockedMode);
        }
    }

    /// <summary>
    /// On success, clears that mode's reason so later calls skip it. On any error, schedules
    /// TrySendUnlockData with a delay of 5 * 60 = 300; it then resends every reason still pending.
    /// </summary>
    void OnSetUnlockedMode(HTTPServer.Error error, TimeShiftManager.GameMode mode)
    {
        if (error == HTTPServer.Error.None)
        {
            switch (mode)
            {
                case TimeShiftManager.GameMode.Glory:
                    m_gloryUnlockReason = string.Empty;
                    break;
                case TimeShiftManager.GameMode.Survival:
                    m_survivalUnlockReason = string.Empty;
                    break;
                default:
                    Assert.Throw("Unknown mode " + mode);
                    break;
            }
        }
        else
        {
            SceneHelper.Instance.ScheduleNotRepeatedAction(TrySendUnlockData, 5 * 60, SceneHelper.ActionType.Simple);
        }
    }

    /// <summary>
    /// Glory returns true without reading m_isGloryUnlocked; survival follows its stored flag.
    /// </summary>
    public bool IsModeUnlocked(TimeShiftManager.GameMode mode)
    {
        switch (mode)
        {
            case TimeShiftManager.GameMode.Glory:
                return true;
            case TimeShiftManager.GameMode.Survival:
                return m_isSurvivalUnlocked;
            default:
                Assert.Throw("Unknown mode " + mode);
                return false;
        }
    }
}
