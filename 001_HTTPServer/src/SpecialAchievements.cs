using System.Collections.Generic;

/// <summary>
/// The special achievements: quick multi-kills and the crowd bribe.
/// </summary>
[System.Serializable]
public class SpecialAchievements
{
    [UnityEngine.SerializeField]
    KillAchievement m_kill3in40seconds = new KillAchievement(KillAchievement.Counter.ThreeIn40Seconds, 1);
    [UnityEngine.SerializeField]
    KillAchievement m_kill4in30seconds = new KillAchievement(KillAchievement.Counter.FourIn30Seconds, 1);
    [UnityEngine.SerializeField]
    BribeAchievement m_bribe = new BribeAchievement();

    public List<Achievement> GetAchiements()
    {
        return new List<Achievement>
        {
            m_kill3in40seconds,
            m_kill4in30seconds,
            m_bribe,
        };
    }

    /// <summary>
    /// The days in a row the player has played, as the profile statistics count them.
    /// </summary>
    public int GetDaysForAchievement()
    {
        return Profile.Instance.GetStatistics()[StGeneral.Key.st_day_in_row];
    }
}
