/// <summary>
/// Plain value structs of kill statistics. The first holds kill counts for each boss; the second
/// holds general kill counters plus two flags for timed multi-kills.
/// </summary>
public struct KillBossDesc 
{
    public int m_kaysanKillCount;
    public int m_byarkKillCount;
    public int m_kolhidKillCount;
    public int m_spikulaKillCount;
}

public struct KillDesc 
{
    public int m_killTotal;
    public int m_differentWeaponsKilled;
    public int m_killWithCrowdWeapon;
    public int m_killWithEnemyWeapon;
    public int m_killWithNoDamage;
    public int m_killCutter;
    public int m_sentTrapHandsOfFate;
    public int m_trapFireKilled;
    public int m_vortexKilled;
    public int m_stakeOfVengenceKilled;
    public int m_killTrapDifferent;
    /// <summary>
    /// These flags mark kill bursts within a time window. Like every field of a new struct, they
    /// default to false, and the counters default to zero.
    /// </summary>
    public bool m_kill3in40seconds;
    public bool m_kill4in30seconds;
}
