/// <summary>
/// Unlocks once one of the session's kill or gore counters reaches m_killsToAchieve. The counters
/// are running totals, so each report overwrites the progress.
/// </summary>
[System.Serializable]
public class KillAchievement : Achievement, IKillSessionListener
{
    public enum Counter
    {
        KillTotal,
        DifferentWeapons,
        CrowdWeapon,
        EnemyWeapon,
        NoDamage,
        Cutter,
        TrapHandsOfFate,
        TrapFire,
        TrapVortex,
        TrapStakeOfVengence,
        DifferentTraps,
        ThreeIn40Seconds,
        FourIn30Seconds,
        Gore,
        GoreHandOfFate,
        GoreChain,
        MultiGore,
        Lions
    }

    [UnityEngine.SerializeField]
    Counter m_counter;

    [UnityEngine.SerializeField]
    int m_killsToAchieve = 1;

    public KillAchievement()
    {
        m_isIngame = true;
    }

    public KillAchievement(Counter counter, int killsToAchieve)
    {
        m_counter = counter;
        m_killsToAchieve = killsToAchieve;
        m_isIngame = true;
    }

    public override void Init()
    {
        base.Init();
        GameManager.Instance.GetCurrentSession().AddListener(this);
        SetTargetProgress(m_killsToAchieve);
    }

    public override void DeInit()
    {
        GameManager.Instance.GetCurrentSession().RemoveListener(this);
    }

    public void OnKillBoss(KillBossDesc killDesc)
    {
    }

    public void OnKillLion(int killTotal)
    {
        if (m_counter == Counter.Lions)
        {
            Check(killTotal);
        }
    }

    public void OnKill(KillDesc killDesc)
    {
        switch (m_counter)
        {
            case Counter.KillTotal: Check(killDesc.m_killTotal); break;
            case Counter.DifferentWeapons: Check(killDesc.m_differentWeaponsKilled); break;
            case Counter.CrowdWeapon: Check(killDesc.m_killWithCrowdWeapon); break;
            case Counter.EnemyWeapon: Check(killDesc.m_killWithEnemyWeapon); break;
            case Counter.NoDamage: Check(killDesc.m_killWithNoDamage); break;
            case Counter.Cutter: Check(killDesc.m_killCutter); break;
            case Counter.TrapHandsOfFate: Check(killDesc.m_sentTrapHandsOfFate); break;
            case Counter.TrapFire: Check(killDesc.m_trapFireKilled); break;
            case Counter.TrapVortex: Check(killDesc.m_vortexKilled); break;
            case Counter.TrapStakeOfVengence: Check(killDesc.m_stakeOfVengenceKilled); break;
            case Counter.DifferentTraps: Check(killDesc.m_killTrapDifferent); break;
            case Counter.ThreeIn40Seconds: Check(killDesc.m_kill3in40seconds ? 1 : 0); break;
            case Counter.FourIn30Seconds: Check(killDesc.m_kill4in30seconds ? 1 : 0); break;
        }
    }

    public void OnGore(GoreDesc goreDesc)
    {
        switch (m_counter)
        {
            case Counter.Gore: Check(goreDesc.m_gore); break;
            case Counter.GoreHandOfFate: Check(goreDesc.m_goreHandOfFate); break;
            case Counter.GoreChain: Check(goreDesc.m_maxGoreChain); break;
            case Counter.MultiGore: Check(goreDesc.m_multiGoreCount); break;
        }
    }

    private void Check(int count)
    {
        if (IsAchieved())
        {
            return;
        }
        SetCurrentProgress(count);
        if (count >= m_killsToAchieve)
        {
            Achieve();
        }
    }
}
