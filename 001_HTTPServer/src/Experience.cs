/*
 * Tracks a player's level, experience and skill points, and holds a table of tuned reward amounts
 * that other code reads through plain getters. AddExperience is the only method here that raises
 * progress: it carries surplus experience across levels, grants skill points and gold for each new
 * level, and notifies the listeners returned by GetListeners. Save and Load persist progress
 * together with the server-tunable balance values (global experience and money coefficients, the
 * arena-level pair and both triumph amounts) under fixed keys. OnUpdatedFromServer replaces those
 * balance values only when a strictly newer balance version arrives.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class Experience : IStorable
{
    public static int sm_buySkillPointsCount = 5;

    /// <summary>
    /// Progress state: m_experience counts only toward the current level and drops back to 0 on
    /// each level-up, while m_skillPoints grows by m_skillPointsPerLevel per level gained.
    /// </summary>
    [SerializeField] int m_level = 0;
    [SerializeField] int m_experience = 0;
    [SerializeField] int m_skillPoints = 0;
    [SerializeField] int m_maxLevel = 50;
    [SerializeField] int m_skillPointsPerLevel = 3;
    /// <summary>
    /// Entry i is the experience needed to go from level i to i + 1; indices 0 to m_maxLevel - 1
    /// are read, so the list needs at least m_maxLevel entries.
    /// </summary>
    [SerializeField] List<int> m_expForLvl;
    [SerializeField] int m_expVictory = 1000;
    [SerializeField] int m_expDefeat;
    [SerializeField] int m_expKillLion = 50;
    [SerializeField]
    int        m_expSingleKill      =  50;
    [SerializeField]
    int        m_expDoubleKill      = 150;
    [SerializeField]
    int        m_expTripleKill      = 250;
    [SerializeField]
    int        m_expStakeTrapKill   =  25;
    [SerializeField]
    int        m_expFlameTrapKill   =  25;
    [SerializeField]
    int        m_expVortexTrapKill  =  25;
    [SerializeField]
    int        m_expHandsOfFateTrapKill  =  25;
    [SerializeField]
    int        m_expFootholdKill      =  20;
    [SerializeField]
    int        m_expCutterKill      = 100;
    [SerializeField]
    int        m_expCharacterSingleStun    =  5;
    [SerializeField]
    int        m_expCharacterDoubleStun    = 15;
    [SerializeField]
    int        m_expCharacterTripleStun    = 25;
    [SerializeField]
    int        m_expSingleGore      =  25;
    [SerializeField]
    int        m_expDoubleGore      =  75;
    [SerializeField]
    int        m_expTripleGore      = 125;
    [SerializeField]
    int        m_expCharacterDodge = 10;
    [SerializeField]
    int m_timeBetweenDodge = 3;
    [SerializeField]
    int        m_expTriumphLevel1   =  50;
    [SerializeField]
    int        m_expTriumphLevel2   = 150;
    [SerializeField]
    int        m_expDecPerSecNegative = 10;
    [SerializeField]
    int m_expKillDruid = 100;
    [SerializeField]
    int m_expKillBerserker = 200;
    [SerializeField]
    int m_expKillKolhid = 300;
    [SerializeField]
    int m_expKillSpikul = 400;
    [SerializeField]
    float m_expXStartWithHandfight = 1.2f;
    [SerializeField]
    float[] m_expFactors;
    [SerializeField]
    float m_goldRate = 10f;
    [SerializeField]
    float m_steamGoldRate = 10f;
    [SerializeField]
    ArenaLevelDiff m_expDiffArenaLevel;
    [SerializeField]
    ArenaLevelStarAward[] m_areaLevelStarAwards;
    /// <summary>
    /// Both coefficients are saved, loaded and replaced by server balance updates, but this class
    /// only stores and returns them and applies neither itself.
    /// </summary>
    [SerializeField]
    float m_globalExpCoeficient = 1.0f;
    [SerializeField]
    float m_globalMoneyCoeficient = 1.0f;
    [SerializeField]
    List<int> m_expInTimeShiftPerSingleLevel = new List<int>(50);
    [SerializeField]
    List<int> m_expForKillInPvpPerSingleLevel = new List<int>(50);
    [SerializeField]
    List<int> m_expForStarInPvpPerSingleLevel = new List<int>(50);
    [SerializeField]
    List<int> m_expForWinInPvpPerSingleLevel = new List<int>(50);

    /// <summary>
    /// Shared with callers through GetListeners; AddExperience calls OnLevelUp on every registered
    /// listener for each level gained.
    /// </summary>
    ListenersContainer<IExperienceListener> m_listeners = new ListenersContainer<IExperienceListener>();

    /// <summary>
    /// Storage keys used by Save and Load; the triumph key gets "1" or "2" appended, one per
    /// triumph level.
    /// </summary>
    public static string sm_exp_global_exp_coeficient = "exp_global_exp_coeficient";
    public static string sm_exp_global_money_coeficient = "exp_global_money_coeficient";
    public static string sm_arena_level_diff_less = "arena_level_diff_less";
    public static string sm_arena_level_diff_more_or_equal = "arena_level_diff_more_or_equal";
    public static string sm_exp_level = "exp_level";
    public static string sm_exp_experience = "exp_experience";
    public static string sm_exp_skill_points = "exp_skill_points";
    public static string sm_exp_triumph = "exp_triumph_level";
    public static string sm_exp_balance_version = "exp_balance_version";
    //=============================================
    public Experience()
    {
        // Starts below any non-negative version, so the first server balance update with version 0
        // or higher passes the version check.
        BalanceVersion = -1;
    }
    //=============================================
    public int BalanceVersion { get; private set; }

    public float SteamGoldRate
    {
        get { return m_steamGoldRate; }
        set { m_steamGoldRate = value; }
    }

    float GoldRate
    {
        get { return m_goldRate; }
    }
    //=============================================
    public ListenersContainer<IExperienceListener> GetListeners()
    {
        // Returns the same container instance, so listeners added through it receive level-up
        // notifications from this object.
        return m_listeners;
    }
    //=============================================
    public void    Save(IStorage storage)
    {     
        // Only progress, the balance version and the server-tunable values are written; the kill,
        // stun, gore and other reward amounts are not stored and come from the serialized fields.
        storage.SetInt(sm_exp_balance_version, BalanceVersion);
        storage.SetInt(sm_exp_level, m_level);
        storage.SetInt(sm_exp_experience, m_experience);
        storage.SetInt(sm_exp_skill_points, m_skillPoints);
        storage.SetInt(sm_exp_triumph + "1", m_expTriumphLevel1);
        storage.SetInt(sm_exp_triumph + "2", m_expTriumphLevel2);
        storage.SetFloat(sm_exp_global_exp_coeficient, m_globalExpCoeficient);
        storage.SetFloat(sm_exp_global_money_coeficient, m_globalMoneyCoeficient);
        storage.SetFloat(sm_arena_level_diff_less, m_expDiffArenaLevel.m_less);
        storage.SetFloat(sm_arena_level_diff_more_or_equal, m_expDiffArenaLevel.m_moreOrEqual);
    }
    //=============================================
    public void    Load(IStorage storage)
    {
        // Progress fields fall back to fixed 0 and -1, while the balance fields below pass their
        // own current value as the fallback argument.
        BalanceVersion = storage.GetInt(sm_exp_balance_version, -1);
        m_level = storage.GetInt(sm_exp_level, 0);
        m_experience = storage.GetInt(sm_exp_experience, 0);
        m_skillPoints = storage.GetInt(sm_exp_skill_points, 0);
        m_expTriumphLevel1 = storage.GetInt(sm_exp_triumph + "1", m_expTriumphLevel1);
        m_expTriumphLevel2 = storage.GetInt(sm_exp_triumph + "2", m_expTriumphLevel2);
        m_globalExpCoeficient = storage.GetFloat(sm_exp_global_exp_coeficient, m_globalExpCoeficient);
        m_globalMoneyCoeficient = storage.GetFloat(sm_exp_global_money_coeficient, m_globalMoneyCoeficient);
        m_expDiffArenaLevel.m_less = storage.GetFloat(sm_arena_level_diff_less, m_expDiffArenaLevel.m_less);
        m_expDiffArenaLevel.m_moreOrEqual = storage.GetFloat(sm_arena_level_diff_more_or_equal, m_expDiffArenaLevel.m_moreOrEqual);
    }
    //=============================================
    public void    Reset()
    {
        // Clears progress only; BalanceVersion and the balance values keep whatever was loaded or
        // received from the server.
        m_level = 0;
        m_experience = 0;
        m_skillPoints = 0;
    }
    //=============================================
    public int     GetSkillPoints()
    {
        return m_skillPoints;
    }
    //=============================================
    public void    SetSkillPoints(int value)
    {
        // Stores the value as given, with no range check.
        m_skillPoints = value;
    }
    //=============================================
    public int     GetMaxLevel()
    {
        return m_maxLevel;
    }
    //=============================================
    public int     GetSkillPointsPerLevel()
    {
        return m_skillPointsPerLevel;
    }
    //=============================================
    public int     GetLevel() 
    {
        return m_level; 
    }
    //=============================================
    public int     GetExperience() 
    {
        return m_experience; 
    }
    //=============================================
    public int     GetExperianceForLevel() 
    {
        // At the level cap there is no next level, so 0 is returned instead of indexing past the
        // table.
        if (m_level == m_maxLevel)
            return 0;

        return m_expForLvl[m_level]; 
    }
    //=============================================
    public int     GetExperianceForLevel(int level)
    {
        // Unlike the parameterless overload this has no cap check; level must be a valid index of
        // m_expForLvl.
        return m_expForLvl[level]; 
    }
    //=============================================
    public ArenaLevelStarAward GetStarAwardForLevel(int level)
    {
        // No bounds check; level must be a valid index of m_areaLevelStarAwards.
        return m_areaLevelStarAwards[level];
    }
    //=============================================
    public bool    AddExperience(int experience)
    {
        // At the cap the experience is dropped and nothing changes.
        if (m_level == m_maxLevel)
            return false;

        int needExpForLvl = m_expForLvl[m_level];

        // Example with table 100, 200, 300, level 0, experience 0 and 350 added: 350 >= 100 gives
        // level 1 with 250 left over, the recursive call turns 250 >= 200 into level 2 with 50
        // left, and the next call stores 50 since 50 < 300.
        if (m_experience + experience >= needExpForLvl)
        {
            // newLevel is captured before the recursion so the gold below matches the level this
            // call reached, even if the recursion raises m_level further.
            int newLevel = ++m_level;
            m_skillPoints += m_skillPointsPerLevel;
            experience = m_experience + experience - needExpForLvl;
            m_experience = 0;
            // The surplus is fed back through AddExperience so several levels can be gained at
            // once, each adding its skill points, gold and notification; if the cap is reached the
            // surplus is discarded.
            AddExperience(experience);

            Money money = SingletonGameObject<Profile>.Instance.GetMoney();
            money.AddGold(money.GetGoldPerLevel(newLevel));

            // m_level is read when the callback runs, after the recursion, so with a multi-level
            // gain every notification carries the final level; notifications from deeper calls run
            // first.
            m_listeners.CallMethod((i) =>
                {
                    i.OnLevelUp(m_level);
                });
            return true;
        }
        else
            m_experience += experience;
        
        // False means no level was gained by this call; only the else branch and the cap check
        // reach here.
        return false;
    }
    //=============================================
    public ArenaLevelDiff   GetExpDiffArenaLevel()
    {
        // Returns the stored instance, so changes made by the caller alter the values that Save
        // writes.
        return m_expDiffArenaLevel;
    }
    //=============================================
    public float GetExpDiffArenaLevel(int areaLevel)
    {
        // Значение AreaLevel больше или равный текущему уровню
        if (areaLevel - m_level < 0)
            return m_expDiffArenaLevel.m_less;
        else
            return m_expDiffArenaLevel.m_moreOrEqual;
    }
    //=============================================
    public  int     GetExpVictory() { return m_expVictory; }
    public  int     GetExpDefeat()      { return m_expDefeat; }
    public  int     GetExpKillLion()       { return m_expKillLion; }
    public  int     GetExpSingleKill()  { return m_expSingleKill; }
    public  int     GetExpDoubleKill()  { return m_expDoubleKill; }
    public  int     GetExpTripleKill()  { return m_expTripleKill; }
    public  int     GetExpStakeTrapKill()   { return m_expStakeTrapKill; }
    public  int     GetExpFlameTrapKill()   { return m_expFlameTrapKill; }
    public  int     GetExpVortexTrapKill()  { return m_expVortexTrapKill; }
    public  int     GetExpHandsOfFateTrapKill() { return m_expHandsOfFateTrapKill; }
    public int      GetExpFootholdTrapKill() { return m_expFootholdKill; }
    public  int     GetExpCutterKill()      { return m_expCutterKill; }
    public  int     GetExpCharacterSingleStun() { return m_expCharacterSingleStun; }
    public  int     GetExpCharacterDoubleStun() { return m_expCharacterDoubleStun; }
    public  int     GetExpCharacterTripleStun() { return m_expCharacterTripleStun; }
    public  int     GetExpSingleGore()  { return m_expSingleGore; }
    public  int     GetExpDoubleGore()  { return m_expDoubleGore; }
    public  int     GetExpTripleGore()  { return m_expTripleGore; }
    public int GetExpCharacterDodge() { return m_expCharacterDodge; }
    public int GetTimeBetweenDodge() { return m_timeBetweenDodge; }
    public  int     GetExpTriumphLevel1() { return m_expTriumphLevel1; }
    public  int     GetExpTriumphLevel2() { return m_expTriumphLevel2; }
    public int GetExpDecPerSecNegative() { return m_expDecPerSecNegative; }
    public int GetExpKillDruid() { return m_expKillDruid; }
    public int GetExpKillBerserker() { return m_expKillBerserker; }
    public int GetExpKillKolhid() { return m_expKillKolhid; }
    public int GetExpKillSpicul() { return m_expKillSpikul; }
    public float GetGoldRate()   { return GoldRate; }
    public float GetXExpStartWithHandfight() { return m_expXStartWithHandfight; }
    //=============================================
    public float[] GetExpFactors()
    {
        // Returns the serialized array itself, so changes made by the caller affect this object.
        return m_expFactors;
    }
    //=============================================
    public float    GetGlobalExpCoeficient() { return m_globalExpCoeficient; }    
    public float    GetGlobalMoneyCoeficient() { return m_globalMoneyCoeficient; }

    //=============================================
    public void OnUpdatedFromServer(HTTPServer.Error errorType, BalanceExperienceParsingItem expParameters)
    {
        // Failed requests leave every balance value as it was.
        if (errorType != HTTPServer.Error.None)
            return;

        // A version equal to or older than the stored one is reported through Assert.Throw and not
        // applied; since Load restores BalanceVersion, a re-sent version after a restart is also
        // refused.
        if (expParameters.m_balanceVersion <= BalanceVersion)
        {
            Assert.Throw("New version of the balance experience " +
                            expParameters.m_balanceVersion + " must be greater then old version " + BalanceVersion, null);
            return;
        }

        // Only these five balance values come from the server; the other reward amounts stay as
        // serialized.
        BalanceVersion = expParameters.m_balanceVersion;
        m_globalExpCoeficient = expParameters.m_globalExpCoeficient;
        m_globalMoneyCoeficient = expParameters.m_globalMoneyCoeficient;
        m_expDiffArenaLevel.m_moreOrEqual = expParameters.m_moreOrEqual;
        m_expDiffArenaLevel.m_less = expParameters.m_less;
    }
    //=============================================
    public int GetExperienceForTimeshift(int singleLevel)
    {
        // Out-of-range levels take the nearest entry: with 50 entries, 70 becomes 49 and -3
        // becomes 0; the list still needs at least one entry for the index to be valid.
        singleLevel = Mathf.Clamp(singleLevel, 0, m_expInTimeShiftPerSingleLevel.Count - 1);
        return m_expInTimeShiftPerSingleLevel[singleLevel];
    }
    //=============================================
    public int GetExperienceForKillInPvp(int singleLevel)
    {
        singleLevel = Mathf.Clamp(singleLevel, 0, m_expForKillInPvpPerSingleLevel.Count - 1);
        return m_expForKillInPvpPerSingleLevel[singleLevel];
    }
    //=============================================
    public int GetExperienceForStarInPvp(int singleLevel)
    {
        singleLevel = Mathf.Clamp(singleLevel, 0, m_expForStarInPvpPerSingleLevel.Count - 1);
        return m_expForStarInPvpPerSingleLevel[singleLevel];
    }
    //=============================================
    public int GetExperienceForWinInPvp(int singleLevel)
    {
        singleLevel = Mathf.Clamp(singleLevel, 0, m_expForWinInPvpPerSingleLevel.Count - 1);
        return m_expForWinInPvpPerSingleLevel[singleLevel];
    }
    //=============================================
    [Serializable]
    public class ArenaLevelDiff
    {
        /// <summary>
        /// Pair chosen by GetExpDiffArenaLevel(int): m_less when the arena level is below the
        /// player's level, m_moreOrEqual otherwise.
        /// </summary>
        public float m_less = 0.25f;
        public float m_moreOrEqual = 1f;
    }
    //=============================================
    [Serializable]
    public class ArenaLevelStarAward
    {
        public int m_goldAward;
        public int m_denariusAward;
    }
}
