using System.Collections.Generic;

/// <summary>
/// The player's hall of fame as last received from the server: the hall level, the fame points
/// and each trophy. The level the player has already seen is kept apart, so a rise waits as
/// IsNeedUpgrade until the hall screen shows it. Both levels are saved with the online settings.
/// </summary>
public class HallOfFame : IStorable
{
    public static string sm_hall_level = "hof_hall_level";
    public static string sm_hall_shown_level = "hof_hall_shown_level";
    public static string sm_hall_max_level = "hof_hall_max_level";
    public static string sm_trophy_level = "hof_trophy_level_";
    public static string sm_trophy_max_level = "hof_trophy_max_level_";

    private Dictionary<Trophy.Trophies, Trophy> m_trophies = new Dictionary<Trophy.Trophies, Trophy>();
    private bool m_isHallDataExists = false;
    private int m_currentHallLevel = 0;
    private int m_shownHallLevel = 0;
    private int m_maxHallLevel = 0;
    private int m_currentHallProgress = 0;
    private int m_neededForCurrentHallLevel = 0;
    private int m_neededForNextHallLevel = 0;
    private int m_famePoints = 0;

    public bool IsHallDataExists { get { return m_isHallDataExists; } }
    public int CurrentHallLevel { get { return m_currentHallLevel; } }
    public int MaxHallLevel { get { return m_maxHallLevel; } }
    public int CurrentHallProgress { get { return m_currentHallProgress; } }
    public int NeededForNextHallLevel { get { return m_neededForNextHallLevel; } }
    public int FamePoints { get { return m_famePoints; } }

    /// <summary>
    /// The hall rose above the level the player has seen.
    /// </summary>
    public bool IsNeedUpgrade
    {
        get { return m_currentHallLevel > m_shownHallLevel; }
    }

    /// <summary>
    /// The Rudis can be taken (and the hall started again) once the hall is at its top level.
    /// </summary>
    public bool IsRudisCanReset
    {
        get { return m_maxHallLevel > 0 && m_currentHallLevel >= m_maxHallLevel; }
    }

    public Trophy GetTrophy(Trophy.Trophies type)
    {
        Trophy trophy;
        m_trophies.TryGetValue(type, out trophy);
        return trophy;
    }

    /// <summary>
    /// Takes the server's progress. Returns the trophies whose level rose against what was
    /// known before, or null when none did (and always when isFirstData is set or res is null).
    /// </summary>
    public List<Trophy> SetHallOfFameProgress(HallOfFameParsingItem res, bool isFirstData)
    {
        if (res == null)
        {
            return null;
        }
        List<Trophy> raised = new List<Trophy>();
        foreach (HallOfFameParsingItem.TrophyProgress progress in res.m_tropheis)
        {
            Trophy trophy = GetTrophy(progress.m_type);
            int oldLevel = 0;
            if (trophy == null)
            {
                trophy = new Trophy(progress.m_type);
                m_trophies[progress.m_type] = trophy;
            }
            else
            {
                oldLevel = trophy.CurrentLevel;
            }
            trophy.SetProgress(progress);
            if (m_isHallDataExists && !isFirstData && trophy.CurrentLevel > oldLevel)
            {
                raised.Add(trophy);
            }
        }
        if (!m_isHallDataExists || isFirstData)
        {
            // The first data ever seen is not an upgrade to show.
            m_shownHallLevel = res.m_currentHallLevel;
        }
        m_currentHallLevel = res.m_currentHallLevel;
        m_maxHallLevel = res.m_maxHallLevel;
        m_currentHallProgress = res.m_currentHallProgress;
        m_neededForCurrentHallLevel = res.m_neededCurrentHallLevelProgress;
        m_neededForNextHallLevel = res.m_neededNextHallLevelProgress;
        m_famePoints = res.m_famePoints;
        m_isHallDataExists = true;

        return raised.Count > 0 ? raised : null;
    }

    /// <summary>
    /// The hall screen showed the rise.
    /// </summary>
    public void UpgradeHallOfFame()
    {
        m_shownHallLevel = m_currentHallLevel;
    }

    public void Save(IStorage storage)
    {
        storage.SetInt(sm_hall_level, m_currentHallLevel);
        storage.SetInt(sm_hall_shown_level, m_shownHallLevel);
        storage.SetInt(sm_hall_max_level, m_maxHallLevel);
        foreach (Trophy trophy in m_trophies.Values)
        {
            storage.SetInt(sm_trophy_level + (int)trophy.Type, trophy.CurrentLevel);
            storage.SetInt(sm_trophy_max_level + (int)trophy.Type, trophy.MaxLevel);
        }
    }

    /// <summary>
    /// Brings back the levels only; the rest comes with the next server reply, so the data is not
    /// marked as existing.
    /// </summary>
    public void Load(IStorage storage)
    {
        m_currentHallLevel = storage.GetInt(sm_hall_level, 0);
        m_shownHallLevel = storage.GetInt(sm_hall_shown_level, m_currentHallLevel);
        m_maxHallLevel = storage.GetInt(sm_hall_max_level, 0);
        m_trophies.Clear();
        for (int i = 0; i < (int)Trophy.Trophies.Number; ++i)
        {
            if (storage.HasKey(sm_trophy_level + i))
            {
                Trophy trophy = new Trophy((Trophy.Trophies)i);
                trophy.SetLevel(storage.GetInt(sm_trophy_level + i, 0), storage.GetInt(sm_trophy_max_level + i, 0));
                m_trophies[trophy.Type] = trophy;
            }
        }
    }

    public void Reset()
    {
        m_trophies.Clear();
        m_isHallDataExists = false;
        m_currentHallLevel = 0;
        m_shownHallLevel = 0;
        m_maxHallLevel = 0;
        m_currentHallProgress = 0;
        m_neededForCurrentHallLevel = 0;
        m_neededForNextHallLevel = 0;
        m_famePoints = 0;
    }
}
