/*
 * Holds the five boss achievements, one per boss type plus a second Spikula entry that also
 * requires a handfight, and hands them to the manager as a list.
 */
using System.Collections.Generic;


[System.Serializable]
public class BossAchievements
{
    [UnityEngine.SerializeField]
    KillBossAchievement m_killKaysan = new KillBossAchievement (KillBossAchievement.BossType.Kaysan);
    [UnityEngine.SerializeField]
    KillBossAchievement m_killByark = new KillBossAchievement (KillBossAchievement.BossType.Byark);
    [UnityEngine.SerializeField]
    KillBossAchievement m_killKolhid = new KillBossAchievement (KillBossAchievement.BossType.Kolhid);
    [UnityEngine.SerializeField]
    KillBossAchievement m_killSpikula = new KillBossAchievement(KillBossAchievement.BossType.Spikula);
    [UnityEngine.SerializeField]
    KillBossAchievement m_killSpikulaWithHandfight = new KillBossAchievement(KillBossAchievement.BossType.Spikula, true);


    public List<Achievement> GetAchiements ()
    {
        
        // A new list is built on each call in this order, which sets their place at the head of
        // the manager's combined list.
        return new List<Achievement>
        {
            m_killKaysan,
            m_killByark,
            m_killKolhid,
            m_killSpikula,
            m_killSpikulaWithHandfight,
        };
    }
}
