using System.Collections.Generic;

/// <summary>
/// The trap achievements: enemies killed by each kind of trap and by different traps.
/// </summary>
[System.Serializable]
public class TrapAchievements
{
    [UnityEngine.SerializeField]
    KillAchievement m_handsOfFate = new KillAchievement(KillAchievement.Counter.TrapHandsOfFate, 10);
    [UnityEngine.SerializeField]
    KillAchievement m_fireFlame = new KillAchievement(KillAchievement.Counter.TrapFire, 10);
    [UnityEngine.SerializeField]
    KillAchievement m_vortex = new KillAchievement(KillAchievement.Counter.TrapVortex, 10);
    [UnityEngine.SerializeField]
    KillAchievement m_stakeOfVengence = new KillAchievement(KillAchievement.Counter.TrapStakeOfVengence, 10);
    [UnityEngine.SerializeField]
    KillAchievement m_differentTraps = new KillAchievement(KillAchievement.Counter.DifferentTraps, 4);
    [UnityEngine.SerializeField]
    KillAchievement m_goreHandsOfFate = new KillAchievement(KillAchievement.Counter.GoreHandOfFate, 5);
    [UnityEngine.SerializeField]
    KillAchievement m_killCutter = new KillAchievement(KillAchievement.Counter.Cutter, 10);

    public List<Achievement> GetAchiements()
    {
        return new List<Achievement>
        {
            m_handsOfFate,
            m_fireFlame,
            m_vortex,
            m_stakeOfVengence,
            m_differentTraps,
            m_goreHandsOfFate,
            m_killCutter,
        };
    }
}
