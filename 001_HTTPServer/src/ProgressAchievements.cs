using System.Collections.Generic;

/// <summary>
/// The progress achievements: experience levels and a full set of helmets and armors.
/// </summary>
[System.Serializable]
public class ProgressAchievements
{
    [UnityEngine.SerializeField]
    LevelAchievement m_level5 = new LevelAchievement(5);
    [UnityEngine.SerializeField]
    LevelAchievement m_level10 = new LevelAchievement(10);
    [UnityEngine.SerializeField]
    LevelAchievement m_level20 = new LevelAchievement(20);
    [UnityEngine.SerializeField]
    LevelAchievement m_level30 = new LevelAchievement(30);
    [UnityEngine.SerializeField]
    BuyAllArmorsAchievement m_buyAllArmors = new BuyAllArmorsAchievement();

    public List<Achievement> GetAchiements()
    {
        return new List<Achievement>
        {
            m_level5,
            m_level10,
            m_level20,
            m_level30,
            m_buyAllArmors,
        };
    }
}
