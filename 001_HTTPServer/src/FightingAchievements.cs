/*
 * Groups twenty fighting achievements configured through serialized data: three each for combo,
 * flight, stars, enemy blood and calories, one per weapon effect, plus lion dodge and handfight.
 * Thresholds live in each entry's serialized fields. The class holds no logic beyond handing them
 * over. The manager reads them through GetAchiements and appends them right after the boss group.
 */
using System.Collections.Generic;


[System.Serializable]
public class FightingAchievements
{
    [UnityEngine.SerializeField]
    ComboAchievement m_combo5;
    [UnityEngine.SerializeField]
    ComboAchievement m_combo10;
    [UnityEngine.SerializeField]
    ComboAchievement m_combo20;
    [UnityEngine.SerializeField]
    FlightAchievement m_fly1;
    [UnityEngine.SerializeField]
    FlightAchievement m_fly2;
    [UnityEngine.SerializeField]
    FlightAchievement m_fly3;
    [UnityEngine.SerializeField]
    BleedSwordAchievement m_swordCritCount;
    [UnityEngine.SerializeField]
    BlockPenetrateAchievement m_spearCritCount;
    [UnityEngine.SerializeField]
    StunWithMaceAchievement m_maceCritCount;
    [UnityEngine.SerializeField]
    StarCounterAchievement m_countStars100;
    [UnityEngine.SerializeField]
    StarCounterAchievement m_countStars250;
    [UnityEngine.SerializeField]
    StarCounterAchievement m_countStars500;
    [UnityEngine.SerializeField]
    LostBloodAchievement m_enemyBloodLost1;
    [UnityEngine.SerializeField]
    LostBloodAchievement m_enemyBloodLost2;
    [UnityEngine.SerializeField]
    LostBloodAchievement m_enemyBloodLost3;
    [UnityEngine.SerializeField]
    CaloriesAchievement m_caloriesLoss1;
    [UnityEngine.SerializeField]
    CaloriesAchievement m_caloriesLoss2;
    [UnityEngine.SerializeField]
    CaloriesAchievement m_caloriesLoss3;
    [UnityEngine.SerializeField]
    DodgeLionAchievement m_dodgeLion;
    [UnityEngine.SerializeField]
    HandfightAchievement m_handfight;


    public List<Achievement> GetAchiements()
    {
        // A fresh list is built on every call, in field order. That order fixes where these
        // entries sit in the manager's combined list, which GetAchievement searches for the first
        // ID match. Callers may add to or change the returned list without affecting these fields.
        return new List<Achievement>
        {
            m_combo5,
            m_combo10,
            m_combo20,
            m_fly1,
            m_fly2,
            m_fly3,
            m_swordCritCount,
            m_spearCritCount,
            m_maceCritCount,
            m_countStars100,
            m_countStars250,
            m_countStars500,
            m_enemyBloodLost1,
            m_enemyBloodLost2,
            m_enemyBloodLost3,
            m_caloriesLoss1,
            m_caloriesLoss2,
            m_caloriesLoss3,
            m_dodgeLion,
            m_handfight
        };
    }
}
