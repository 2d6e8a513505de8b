/*
 * Defines a button that switches on every trap in its serialized list and then locks itself until
 * those traps finish and a cooldown runs out. In multiplayer real-time mode, a press without
 * mpForce only raises EventMPSetActive and returns. A forced or offline press activates the traps,
 * hands them this button and starts the cooldown. Tick counts the cooldown down and re-enables
 * pressing.
 */
using System.Linq;
using UnityEngine;

public class TrapButton : Button
{
    [SerializeField] private Trap[] m_componentTrap;
    /// <summary>
    /// The default of -1 means no wait, because the countdown starts already below zero and
    /// pressing returns as soon as no trap is active.
    /// </summary>
    [SerializeField] private float m_cooldown = -1f;
    private float m_curCooldownTime = -1f;

    public override void Init()
    {
        base.Init();
    }


    public Trap GetTrap()
    {
        // Expects at least one entry in the serialized list.
        return this.m_componentTrap[0];
    }

    public Trap[] GetAllTraps()
    {
        return this.m_componentTrap;
    }

    public T[] GetAllTraps<T>() where T : Trap
    {
        // The cast result is tested through Unity's bool conversion, so only entries of type T
        // that are not null or destroyed are kept.
        return this.m_componentTrap.Where(i => i as T).Select(i => i as T).ToArray();
    }

    public override void SetActive(CharacterHuman character, bool mpForce = false)
    {
        if (!this.m_canPressed && !mpForce)
        {
            return;
        }

        if (!mpForce && SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
        {
            EventMPSetActive.SafeInvoke(this, character);
            return;
        }
        base.SetActive(character, mpForce);
        this.m_characterActive = character;
        foreach (Trap trap in this.m_componentTrap)
        {
            trap.SetTrapButton(this);
            trap.SetActive(true);
        }
        this.m_canPressed = false;
        this.m_state = Button.ButtonStates.ButtonStart;
        this.m_pressed = true;
        this.m_curCooldownTime = this.m_cooldown;
    }

    public override void Tick()
    {
        base.Tick();
        // Counting stops once the value is negative. For example, a cooldown of 2 s drops below
        // zero after about 2 s of frame time.
        if (this.m_curCooldownTime >= 0f)
        {
            this.m_curCooldownTime -= Time.deltaTime;
        }
        int activeTrapCount = 0;
        foreach (Trap trap in m_componentTrap)
        {
            if (trap.IsActive())
            {
                activeTrapCount++;
            }
        }
        if (activeTrapCount == 0 && m_curCooldownTime < 0f)
        {
            m_canPressed = true;
        }
    }

    public float CurCooldownTime
    {
        get
        {
            return this.m_curCooldownTime;
        }
        set
        {
            this.m_curCooldownTime = value;
        }
    }
}
