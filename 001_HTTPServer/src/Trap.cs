/*
 * Gives every trap kind a common base: its type, an active flag, a registered flag and the button
 * that last set it off. Subclasses override the empty Tick, LateTick, OnBind/OnUnbind and
 * OnCatch/OnFree hooks. Init and DeInit toggle registration, and OnDestroy deregisters from
 * TrapManager only while that flag is set. DoDamage fills a punch record and passes it to the
 * target's TakeHit.
 */
#define MP_CLIENT

using System;
using UnityEngine;

public class Trap : MonoBehaviour
{
    private bool m_registered;
    protected TrapButton m_button;
    protected Trap.Type m_type;
    protected bool m_active;
    /// <summary>
    /// One instance is shared by all DoDamage calls of this trap, and each call rewrites every
    /// field it uses before calling TakeHit.
    /// </summary>
    private Punchable.PunchInfo m_punchInfo = new Punchable.PunchInfo();

    /// <summary>
    /// Subclasses pass their kind through this constructor, as TrapFireFlame does with Fireflame.
    /// </summary>
    public Trap(Trap.Type type)
    {
        this.m_type = type;
    }

    public enum Type
    {
        HandsOfFate,
        StakeOfVengence,
        Foothold,
        Vortex,
        Fireflame,
        Number
    }

    public virtual void Init()
    {
        this.m_registered = true;
    }

    public virtual void DeInit()
    {
        this.m_registered = false;
    }

    public bool IsActive()
    {
        return this.m_active;
    }

    public bool IsRegistered()
    {
        return this.m_registered;
    }

    private void OnDestroy()
    {
        // Skipping the call when Init never ran, or DeInit already ran, means the manager is only
        // asked to drop traps it was told about.
        if (!this.IsRegistered())
        {
            return;
        }
        SingletonManual<TrapManager>.Instance.Deregister(this);
    }

    public virtual void Tick()
    {
    }

    public virtual void LateTick()
    {
    }

    public TrapButton GetButton()
    {
        return this.m_button;
    }

    public Trap.Type GetTrapType()
    {
        return this.m_type;
    }

    public virtual void SetActive(bool active)
    {
        this.m_active = active;
    }

    public void SetActive(Trap trap)
    {
        // The manager's active trap for this type is replaced only when the slot is empty or held
        // by this trap, so another trap of the same type that is already active blocks the switch.
        if (SingletonManual<TrapManager>.Instance.GetActiveTrap(this.m_type) == this ||
            SingletonManual<TrapManager>.Instance.GetActiveTrap(this.m_type) == null)
        {
            SingletonManual<TrapManager>.Instance.SetActiveTrap(trap, this.m_type);
        }
    }

    public void SetTrapButton(TrapButton button)
    {
        this.m_button = button;
    }

    public virtual void OnBind(Character c)
    {
    }

    public virtual void OnUnbind(Character c)
    {
    }

    /// <summary>
    /// trapTime defaults to -1 and partsCutoff to the default part, meaning no part is cut off. For
    /// example, damage 10 against current health 8 is a killing hit and keeps the requested part.
    /// </summary>
    protected void DoDamage(Character target, float damage, PunchType ptype, float trapTime = -1f,
        CharacterPart partsCutoff = default(CharacterPart))
    {
        this.m_punchInfo.m_type = ptype;
        this.m_punchInfo.m_damageDone = damage;
        this.m_punchInfo.m_valid = true;
        this.m_punchInfo.m_trap = this;
        this.m_punchInfo.m_trapTime = trapTime;
        // Severed parts are kept only when the hit kills, that is when the damage reaches the
        // current health; for a player target gore must also be allowed, otherwise no part is
        // cut off.
        if (damage >= target.GetHealth().GetCurrentHealth() &&
            (!target.IsPlayer() || SingletonGameObject<GameManager>.Instance.IsPossibleGorePlayer()))
        {
            this.m_punchInfo.m_partCutoff = partsCutoff;
        }
        else
        {
            this.m_punchInfo.m_partCutoff = default(CharacterPart);
        }
        // The hit animation plays unless the punch is one without reaction, and is also dropped
        // for a hit-immune target when this is a Fireflame trap.
        this.m_punchInfo.m_needPlayAnimation = !this.m_punchInfo.IsTrapWithOutReaction();
        this.m_punchInfo.m_needPlayAnimation &= !target.IsHitImmune() || !EnumHelpers.IsFireflame(this.m_type);
        target.TakeHit(this.m_punchInfo, false);
    }

    public virtual void OnCatch(Character target, Character initiator, bool mpForce = false)
    {
    }

    public virtual void OnFree(Character target, bool mpForce = false)
    {
    }
}
