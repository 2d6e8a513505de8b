using UnityEngine;

/// <summary>
/// Lays a foothold trap at its owner's feet; the owner may have only so many traps set at once,
/// and none may be laid inside a zone that disables boosters.
/// </summary>
public class TrapperBooster : Booster
{
    [SerializeField]
    private int m_maxTraps = 2;

    [SerializeField]
    private string m_trapName = "TrapFoothold";

    [SerializeField]
    private float m_trapDamage = 20.0f;

    private bool m_trapperAllow = true;
    private bool m_isTriggeredDisable = false;

    public override BoosterType BoostType
    {
        get { return BoosterType.TrapperBooster; }
    }

    public override bool IsAllow
    {
        get { return base.IsAllow && m_trapperAllow && !m_isTriggeredDisable; }
    }

    /// <summary>
    /// Set while the owner stands in a zone that disables boosters.
    /// </summary>
    public bool IsTriggeredDisable
    {
        get { return m_isTriggeredDisable; }
        set
        {
            if (m_isTriggeredDisable == value)
            {
                return;
            }
            m_isTriggeredDisable = value;
            NotifyAllowChange();
        }
    }

    public int GetMaxTraps()
    {
        return m_maxTraps;
    }

    /// <summary>
    /// Allowed while fewer than the maximum traps are set.
    /// </summary>
    public void SetTrapperAllow(bool allow)
    {
        if (m_trapperAllow == allow)
        {
            return;
        }
        m_trapperAllow = allow;
        NotifyAllowChange();
    }

    public override string Replace(string text)
    {
        return base.Replace(text).Replace("{traps}", m_maxTraps.ToString());
    }

    protected override void OnActivate()
    {
        TrapFoothold trap = SingletonManual<TrapManager>.Instance.CreateTrap<TrapFoothold>(Owner.GetPosition(), m_trapName);
        trap.SetOwner(Owner);
        trap.SetGeneralDamage(m_trapDamage);
        Controller.SetTrap(trap);
    }

    /// <summary>
    /// A laid trap stays until it catches someone; the booster has nothing to take back.
    /// </summary>
    protected override void OnComplete()
    {
    }
}
