using System.Collections.Generic;

/// <summary>
/// The kill achievements: kill counts, kills with various weapons, kills without damage, gore.
/// Each field's constructor fixes its counter and target.
/// </summary>
[System.Serializable]
public class KillingAchievements
{
    [UnityEngine.SerializeField]
    KillAchievement m_kill10 = new KillAchievement(KillAchievement.Counter.KillTotal, 10);
    [UnityEngine.SerializeField]
    KillAchievement m_kill100 = new KillAchievement(KillAchievement.Counter.KillTotal, 100);
    [UnityEngine.SerializeField]
    KillAchievement m_kill1000 = new KillAchievement(KillAchievement.Counter.KillTotal, 1000);
    [UnityEngine.SerializeField]
    KillAchievement m_killDifferentWeapons = new KillAchievement(KillAchievement.Counter.DifferentWeapons, 5);
    [UnityEngine.SerializeField]
    KillAchievement m_killWithCrowdWeapon = new KillAchievement(KillAchievement.Counter.CrowdWeapon, 10);
    [UnityEngine.SerializeField]
    KillAchievement m_killWithEnemyWeapon = new KillAchievement(KillAchievement.Counter.EnemyWeapon, 10);
    [UnityEngine.SerializeField]
    KillAchievement m_killWithNoDamage = new KillAchievement(KillAchievement.Counter.NoDamage, 10);
    [UnityEngine.SerializeField]
    KillAchievement m_killLions = new KillAchievement(KillAchievement.Counter.Lions, 10);
    [UnityEngine.SerializeField]
    KillAchievement m_gore10 = new KillAchievement(KillAchievement.Counter.Gore, 10);
    [UnityEngine.SerializeField]
    KillAchievement m_goreChain = new KillAchievement(KillAchievement.Counter.GoreChain, 3);
    [UnityEngine.SerializeField]
    KillAchievement m_multiGore = new KillAchievement(KillAchievement.Counter.MultiGore, 5);

    /// <summary>
    /// A new list each call, in the order the manager lists them.
    /// </summary>
    public List<Achievement> GetAchiements()
    {
        return new List<Achievement>
        {
            m_kill10,
            m_kill100,
            m_kill1000,
            m_killDifferentWeapons,
            m_killWithCrowdWeapon,
            m_killWithEnemyWeapon,
            m_killWithNoDamage,
            m_killLions,
            m_gore10,
            m_goreChain,
            m_multiGore,
        };
    }
}
