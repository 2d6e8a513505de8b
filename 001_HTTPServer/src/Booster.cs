using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A booster in one of a character's slots: while allowed and not cooling down it can be
/// activated, which spends one from the owner's count, runs its effect for its duration, then
/// cools down. The slot's BoosterController hears every change and tells the HUD. In real-time
/// multiplayer a client waits for the host to complete, ready or allow it (mpForce).
/// </summary>
public abstract class Booster : ScriptableObject
{
    public enum BoosterType
    {
        InvincibleBooster,
        TrapperBooster,
        Number
    }

    /// <summary>
    /// Orders boosters by type, so the same set is always shown in the same order.
    /// </summary>
    public class Comparer : IComparer<Booster>
    {
        public int Compare(Booster x, Booster y)
        {
            return ((int)x.BoostType).CompareTo((int)y.BoostType);
        }
    }

    [SerializeField]
    private float m_duration = 10.0f;

    [SerializeField]
    private float m_cooldown = 20.0f;

    private int m_id;
    private int m_index = -1;
    private CharacterHuman m_owner;
    private BoosterController m_controller;
    private IBoosterCountController m_countController;

    private bool m_allow = true;
    private bool m_active = false;
    private bool m_isCooldown = false;
    private float m_curTime = 0.0f;
    private float m_cooldownTime = 0.0f;

    public abstract BoosterType BoostType { get; }

    /// <summary>
    /// Binds the booster to its owner's slot; id is the booster's shop item id.
    /// </summary>
    public void Init(CharacterHuman owner, BoosterController controller, IBoosterCountController countController, int id, int index)
    {
        m_owner = owner;
        m_controller = controller;
        m_countController = countController;
        m_id = id;
        m_index = index;
        m_allow = true;
        m_active = false;
        m_isCooldown = false;
        m_curTime = 0.0f;
        m_cooldownTime = 0.0f;
    }

    public void SetIndex(int index)
    {
        m_index = index;
    }

    /// <summary>
    /// A running effect is taken off the owner.
    /// </summary>
    public void DeInit()
    {
        if (m_active)
        {
            m_active = false;
            OnComplete();
        }
        m_isCooldown = false;
    }

    public int GetID()
    {
        return m_id;
    }

    public float GetDuration()
    {
        return m_duration;
    }

    public float GetCooldown()
    {
        return m_cooldown;
    }

    public virtual bool IsAllow
    {
        get { return m_allow; }
    }

    public bool IsActive
    {
        get { return m_active; }
    }

    public bool IsCooldown
    {
        get { return m_isCooldown; }
    }

    /// <summary>
    /// Seconds the running effect has lasted.
    /// </summary>
    public float CurTime
    {
        get { return m_curTime; }
    }

    public float GetCooldownRemainingTime()
    {
        return m_isCooldown ? Mathf.Max(0.0f, m_cooldown - m_cooldownTime) : 0.0f;
    }

    /// <summary>
    /// How many of this booster the owner has left; an unknown booster counts as none.
    /// </summary>
    public int GetCount()
    {
        if (m_countController == null)
        {
            return 0;
        }
        return Mathf.Max(0, m_countController.GetCount(m_id));
    }

    protected CharacterHuman Owner
    {
        get { return m_owner; }
    }

    protected BoosterController Controller
    {
        get { return m_controller; }
    }

    protected int Index
    {
        get { return m_index; }
    }

    /// <summary>
    /// Activates when allowed, not running, not cooling down (its own or its type's, shared by
    /// the owner's boosters of the same type) and one is left.
    /// </summary>
    public bool TryActivate()
    {
        if (!IsAllow || m_active || m_isCooldown || GetCount() <= 0)
        {
            return false;
        }
        if (m_controller != null && m_controller.GetCooldownRemainingTime(this) > 0.0f)
        {
            return false;
        }
        Activate();
        return true;
    }

    /// <summary>
    /// Activates without the checks; the host has already made them.
    /// </summary>
    public void ForceActivate()
    {
        if (m_active)
        {
            return;
        }
        Activate();
    }

    public void SetAllow(bool value, bool mpForce)
    {
        if (!mpForce && IsMPClient())
        {
            return;
        }
        if (m_allow == value)
        {
            return;
        }
        m_allow = value;
        NotifyAllowChange();
    }

    /// <summary>
    /// Ends the running effect and starts the cooldown; the slot is freed when none is left.
    /// </summary>
    public void Complete(bool mpForce)
    {
        if (!m_active)
        {
            return;
        }
        if (!mpForce && IsMPClient())
        {
            return;
        }

        m_active = false;
        OnComplete();

        if (m_cooldown > 0.0f)
        {
            m_isCooldown = true;
            m_cooldownTime = 0.0f;
            if (m_controller != null)
            {
                m_controller.BoosterCooldownChange(m_index, true, this);
            }
        }
        if (m_controller != null)
        {
            m_controller.BoosterComplete(this);
        }
    }

    /// <summary>
    /// Ends the cooldown.
    /// </summary>
    public void Ready(bool mpForce)
    {
        if (!m_isCooldown)
        {
            return;
        }
        if (!mpForce && IsMPClient())
        {
            return;
        }
        m_isCooldown = false;
        m_cooldownTime = 0.0f;
        if (m_controller != null)
        {
            m_controller.BoosterCooldownChange(m_index, false, this);
        }
    }

    public void Tick()
    {
        if (m_active)
        {
            m_curTime += Time.deltaTime;
            if (m_curTime >= m_duration)
            {
                Complete(false);
            }
        }
        else if (m_isCooldown)
        {
            m_cooldownTime += Time.deltaTime;
            if (m_cooldownTime >= m_cooldown)
            {
                Ready(false);
            }
        }
    }

    /// <summary>
    /// Tells the slot's listeners the booster's whole state again (after the HUD rebuilt it).
    /// </summary>
    public void Refresh()
    {
        NotifyAllowChange();
        if (m_controller != null && m_isCooldown)
        {
            m_controller.BoosterCooldownChange(m_index, true, this);
        }
    }

    /// <summary>
    /// Fills the booster's values into its description: {duration}, {cooldown}.
    /// </summary>
    public virtual string Replace(string text)
    {
        return text.Replace("{duration}", Mathf.RoundToInt(m_duration).ToString())
                   .Replace("{cooldown}", Mathf.RoundToInt(m_cooldown).ToString());
    }

    protected void NotifyAllowChange()
    {
        if (m_controller != null)
        {
            m_controller.BoosterAllowChange(m_index, IsAllow, this);
        }
    }

    protected abstract void OnActivate();

    protected abstract void OnComplete();

    private void Activate()
    {
        m_active = true;
        m_curTime = 0.0f;
        if (m_countController != null && GetCount() > 0)
        {
            m_countController.DecCount(m_id);
        }
        if (m_controller != null)
        {
            m_controller.BoosterActivated(m_index, this);
            m_controller.BoosterDecrease(m_index);
        }
        OnActivate();
    }

    private static bool IsMPClient()
    {
        return SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode() &&
               SingletonGameObject<MultiPlayerManager>.Instance.IsClient();
    }
}
