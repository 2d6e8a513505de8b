using System.Collections.Generic;

/// <summary>
/// Groups the kill achievements; which achievements and their thresholds come from serialized data.
/// </summary>
[System.Serializable]
public class KillingAchievements
{
    [UnityEngine.SerializeField]
    List<Achievement> m_achievements = new List<Achievement>();

    public List<Achievement> GetAchiements()
    {
        return new List<Achievement>(m_achievements);
    }
}
