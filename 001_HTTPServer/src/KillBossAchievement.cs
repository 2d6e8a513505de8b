/// <summary>
/// Ingame achievement for killing one boss type, chosen at construction; the Spikula variant can
/// also require a handfight. Init subscribes to the current session and DeInit unsubscribes. Only
/// OnKillBoss acts, and it sets no progress.
/// </summary>
[System.Serializable]
public class KillBossAchievement : Achievement, IKillSessionListener
{
    public enum BossType
    {
        Kaysan,
        Byark,
        Kolhid,
        Spikula
    }

    BossType m_bossType;

    /// <summary>
    /// When true, a Spikula kill counts only during a handfight. The switch checks this flag for no
    /// other boss.
    /// </summary>
    bool m_killWithHandfightAchievement;


    /// <summary>
    /// Leaves m_bossType at Kaysan, the enum's default first member, leaves the handfight flag
    /// false, and does not set m_isIngame.
    /// </summary>
    public KillBossAchievement ()
    {

    }

    public KillBossAchievement (BossType type)
    {
        m_bossType = type;
        m_killWithHandfightAchievement = false;
        m_isIngame = true;
    }

    public KillBossAchievement(BossType type, bool withHandfight)
    {
        m_bossType = type;
        m_killWithHandfightAchievement = withHandfight;
        m_isIngame = true;
    }

    public override void Init ()
    {
        base.Init();

        GameManager.Instance.GetCurrentSession().AddListener(this);
    }

    public override void DeInit ()
    {
        GameManager.Instance.GetCurrentSession().RemoveListener(this);
    }

    public void OnKillLion(int killTotal)
    {

    }

    public void OnKill(KillDesc killTotal)
    {

    }

    public void OnGore(GoreDesc goreDesc)
    {

    }

    public void OnKillBoss(KillBossDesc killDesc)
    {
        if (IsAchieved())
        {
            return;
        }

        // The switch reads only the kill counter for this boss type, and any value above zero
        // counts. For example, a Spikula entry with the handfight flag that sees
        // m_spikulaKillCount 1 outside a handfight stays unachieved and keeps listening for a
        // later report.
        bool achieved = false;

        switch (m_bossType)
        {
            case BossType.Kaysan:
            {
                if (killDesc.m_kaysanKillCount > 0)
                {
                    achieved = true;
                }

                break;
            }

            case BossType.Byark:
            {
                if (killDesc.m_byarkKillCount > 0)
                {
                    achieved = true;
                }

                break;
            }

            case BossType.Kolhid:
            {
                if (killDesc.m_kolhidKillCount > 0)
                {
                    achieved = true;
                }

                break;
            }

            case BossType.Spikula:
            {
                if (killDesc.m_spikulaKillCount > 0)
                {
                    if (m_killWithHandfightAchievement)
                    {
                        if (GameManager.Instance.IsHandfight())
                        {
                            achieved = true;
                        }
                    }
                    else
                    {
                        achieved = true;
                    }
                }

                break;
            }
        }

        if (achieved)
        {
            Achieve();
        }
    }
}
