using System.Collections.Generic;

/// <summary>
/// Groups the special achievements; which achievements and their thresholds come from serialized data.
/// </summary>
[System.Serializable]
public class SpecialAchievements
{
    [UnityEngine.SerializeField]
    List<Achievement> m_achievements = new List<Achievement>();

    public List<Achievement> GetAchiements()
    {
        return new List<Achievement>(m_achievements);
    }

    /// <summary>
    /// The days in a row the player has played, as the profile statistics count them.
    /// </summary>
    public int GetDaysForAchievement()
    {
        return Profile.Instance.GetStatistics()[StGeneral.Key.st_day_in_row];
    }
}
