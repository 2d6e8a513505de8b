/*
 * Runs a fire trap that, while active, catches characters inside its damage radius, binds them
 * through TrapManager and burns them at m_rate hits per second. Tick runs the target pass and then
 * the state pass. SetActive sets Start, PlayStartEffect starts the fire and moves to End, and End
 * swaps in the closing effect and moves to Number. Number fades the sound and calls DisableTrap,
 * which releases every held target. In multiplayer real-time mode only the server picks targets
 * and only non-clients deal damage, while other peers take catches through OnCatch and OnUnbind
 * and take state through SetState and EffectEndTime.
 */
#define MP_CLIENT
#undef DEBUG_TRAP

using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class TrapFireFlame : Trap
{
    private class Targets
    {
        public Character m_target;
        public bool m_free;
        public bool m_damaging;
    }

    private enum State
    {
        Start,
        Normal,
        End,
        Number
    }

    /// <summary>
    /// Length of the fire for traps that are not always active; it drives both the effect end and
    /// the activity end.
    /// </summary>
    [SerializeField] private float m_trapWorkTime        = 3f;
    [SerializeField] private float m_damageRadius        = 1f;
    [SerializeField] private float m_freeRadius          = 1.1f;
    /// <summary>
    /// Targets are caught and burned inside the damage radius, become free beyond the free radius,
    /// and are dropped from the list beyond the cool-down radius.
    /// </summary>
    [SerializeField] private float m_coolDownRadius      = 2f;
    /// <summary>
    /// Trap time given to a freed target that is still in the trap state.
    /// </summary>
    [SerializeField] private float m_postFireTime        = 0.5f;
    [SerializeField] private float m_breathingTime       = 1f;
    [SerializeField] private float m_damage              = 10f;
    /// <summary>
    /// Hits per second; PrepareEffects turns it into the interval m_invertRate, so a rate of 2
    /// gives 0.5 s between hits.
    /// </summary>
    [SerializeField] private float m_rate                = 1f;
    [SerializeField] private float m_minVolume           = 1f;
    [SerializeField] private float m_maxVolume           = 1f;
    [SerializeField] private float m_minPitch            = 1f;
    [SerializeField] private float m_maxPitch            = 1f;

    [SerializeField] private bool m_activeAlways;
    [SerializeField] private AudioSource m_audioSource;
    [SerializeField] private AudioClip m_sound;
    [SerializeField] private string m_effectNameStart;
    [SerializeField] private string m_effectName;
    [SerializeField] private string m_effectNameEnd;

    [SerializeField] private float m_outOffControlTimeMin;
    /// <summary>
    /// Range from which a caught or standing human's out-of-control time is drawn.
    /// </summary>
    [SerializeField] private float m_outOffControlTimeMax;

    private Vector3 m_offsetEffect = new Vector3(0f, 0.35f, 0f);
    private List<Targets> m_targets = new List<Targets>();

    private GameObject m_effectTrap;
    private EffectTimeLimiter m_timeLimiter ;
    /// <summary>
    /// Number doubles as the idle state; PrepareEffects and SetActive move the trap out of it.
    /// </summary>
    private State m_state = State.Number;
    private float m_sqrDamageRadius;
    private float m_outOffControlTimeCur = 0f;
    /// <summary>
    /// Shared by all held humans and reset on each human catch, so a later catch also delays the
    /// free time of humans caught earlier.
    /// </summary>
    private float m_freeTime = 0f;
    private float m_activityEndTime = 0f;
    private float m_effectEndTime = 0f;
    private float m_invertRate = 1f;
    private float m_damageEndTime = 0f;
    private float m_fadeTime = 0f;
    private bool m_canDamage = false;

    public TrapFireFlame()
        : base(Trap.Type.Fireflame)
    {
        // Squared radius is taken here from the field initialiser value, before serialized values
        // are applied; Init takes the square again once a damage radius from the inspector is set.
        this.m_sqrDamageRadius = this.m_damageRadius * this.m_damageRadius;
    }

    [Conditional("DEBUG_TRAP")]
    private void Log(string msg)
    {
    }

    /// <summary>
    /// Listeners hear about each hand's weapon before that weapon is detached.
    /// </summary>
    private void DropWeapon(CharacterHuman c)
    {
        if (c.GetWeaponLeft())
        {
            SingletonManual<WeaponManager>.Instance.GetListeners().CallMethod<IWeaponDropListener>(i => { i.OnWeaponDropOnTrap(c.GetWeaponLeft()); });
            c.DetachWeapon(c.GetWeaponLeft());
        }
        if (c.GetWeaponRight())
        {
            SingletonManual<WeaponManager>.Instance.GetListeners().CallMethod<IWeaponDropListener>(i => { i.OnWeaponDropOnTrap(c.GetWeaponRight()); });
            c.DetachWeapon(c.GetWeaponRight());
        }
    }

    public override void Init()
    {
        base.Init();
        this.m_sqrDamageRadius = this.m_damageRadius * this.m_damageRadius;

        // An always-active trap starts through SetActive(true), which also turns its NavMeshAgent
        // on; other traps keep the agent off until activated.
        if (this.m_activeAlways)
        {
            this.SetActive(true);
        }
        else
        {
            gameObject.GetComponentInChildren<NavMeshAgent>().enabled = false;
        }
    }

    public override void Tick()
    {
        base.Tick();
        // m_active is cleared by DisableTrap, after which neither pass runs until the trap is
        // activated again.
        if (!m_active) return;

        TickTargetsDamage();
        TickStates();
    }

    private void TickTargetsDamage()
    {
        // Each target first has its damaging flag updated by distance, with OnFreeFromTrap called
        // once on leaving the damage radius. Then the first matching case applies: a dead or
        // fainted target is unbound and removed; a target not yet free that is past the free
        // radius, or is a human past m_freeTime, is freed; a target beyond the cool-down radius is
        // dropped; anything else is burned if hits are allowed and it is within reach.
        this.UpdateTarget();

        bool damageTrig = false;

        for (int i = 0; i < this.m_targets.Count; i++)
        {
            Targets t = this.m_targets[i];

            float length = (t.m_target.GetPosition() - base.transform.position).magnitude;

            if (length > m_damageRadius)
            {
                if (t.m_damaging)
                {
                    t.m_target.OnFreeFromTrap();
                    t.m_damaging = false;
                }
            }
            else if (!t.m_damaging)
            {
                t.m_damaging = true;
            }

            if (t.m_target.GetHealth().IsDead() ||
                t.m_target.GetHealth().IsFaint())
            {
                int effectId = SingletonGameObject<EffectManager>.Instance.GetEffectId("TrapCharacterSmoke");
                SingletonGameObject<EffectManager>.Instance.PlayEffect(effectId, t.m_target.GetTransform(), m_offsetEffect, Quaternion.Euler(-90f, 0f, 0f), false, false, 0);

                SingletonManual<TrapManager>.Instance.Unbind(this, this.m_targets[i].m_target);

                // needs when faint on fire
                if (t.m_target.GetHealth().IsFaint()) CharacterHelper.EnableInput(this.m_targets[i].m_target);

                // Decrementing the index keeps the loop on the element that moved into this slot.
                this.m_targets.RemoveAt(i--);
                t.m_target.OnFreeFromTrap();
            }
            else if ((length > m_freeRadius || (Time.time >= m_freeTime && t.m_target.IsHuman())) && !t.m_free)
            {
                // Freed targets stay in the list, so they are still burned while inside the damage
                // radius until they walk past the cool-down radius.
                FreeTarget(t);
            }
            else if (length > m_coolDownRadius)
            {
                int effectId = SingletonGameObject<EffectManager>.Instance.GetEffectId("TrapCharacterSmoke");
                SingletonGameObject<EffectManager>.Instance.PlayEffect(effectId, t.m_target.GetTransform(), m_offsetEffect, Quaternion.Euler(-90f, 0f, 0f), false, false, 0);

                SingletonManual<TrapManager>.Instance.OnFreeTrap(t.m_target);
                SingletonManual<TrapManager>.Instance.Unbind(this, this.m_targets[i].m_target);
                this.m_targets.RemoveAt(i--);
            }
            else
            {
                if (m_canDamage && length <= m_damageRadius)
                {
                    DamageTarget(t.m_target);
                    damageTrig = true;
                }
            }
        }

        if (damageTrig)
        {
            m_canDamage = false;
            // With rate 1, a hit at time 10 blocks further hits until 11. If no hit lands, the
            // check below re-arms damage once the interval has passed anyway.
            m_damageEndTime = Time.time + m_invertRate;
        }

        if(Time.time >= m_damageEndTime)
        {
            m_canDamage = true;
            m_damageEndTime = Time.time + m_invertRate;
        }

        // Once the activity window ends, every held target is freed but stays listed until it
        // leaves the cool-down radius or DisableTrap runs.
        if (!m_activeAlways && Time.time >= m_activityEndTime)
        {
            for (int i = 0; i < this.m_targets.Count; i++)
            {
                if (!this.m_targets[i].m_free) this.FreeTarget(this.m_targets[i]);
            }
        }
    }

    private void TickStates()
    {
        // PlayStartEffect moves the state to End in the same call, so the End check below can
        // already run in this tick.
        if( m_state == State.Start)
        {
            PlayStartEffect();
        }
        // With a work time of 3 s started at time 20, the closing effect replaces the fire at
        // 22.95, and the trap is disabled 0.7 s later at about 23.65.
        if (m_state == State.End
            && Time.time >= this.m_effectEndTime - 0.05f)
        {
            // replace effect
            if (m_effectTrap)
            {
                m_effectTrap.SetActive(false);
                m_effectTrap = null;
            }
            int effectId = SingletonGameObject<EffectManager>.Instance.GetEffectId(m_effectNameEnd);
            m_effectTrap = SingletonGameObject<EffectManager>.Instance.PlayEffect(effectId, transform);
            m_effectEndTime = Time.time + 0.7f;
            m_fadeTime = Time.time;
            m_state = State.Number;
        }
        if(m_state == State.Number)
        {
            // A fade time of zero means no fade is pending; PrepareEffects and DisableTrap reset
            // it.
            if (m_fadeTime != 0f)
            {
                FadeSound();
            }
            if(Time.time >= m_effectEndTime)
            {
                DisableTrap();
            }
        }
    }

    /// <summary>
    /// When an effect is already playing, nothing changes, the state included; SetActive clears the
    /// old effect through PrepareEffects so activation starts fresh.
    /// </summary>
    private void PlayStartEffect()
    {
        if (m_effectTrap != null)
        {
            return;
        }
        if(!m_activeAlways)
        {
            int effectId = SingletonGameObject<EffectManager>.Instance.GetEffectId(m_effectNameStart);
            m_effectTrap = SingletonGameObject<EffectManager>.Instance.PlayEffect(effectId, transform);
        }
        else
        {
            int effectId = SingletonGameObject<EffectManager>.Instance.GetEffectId(m_effectName);
            m_effectTrap = SingletonGameObject<EffectManager>.Instance.PlayEffect(effectId, transform);
        }
        if (m_effectTrap)
        {
            m_timeLimiter = m_effectTrap.GetComponent<EffectTimeLimiter>();
            if (m_timeLimiter)
            {
                // The effect's own limiter is matched to the trap: unlimited for always-active
                // traps, otherwise m_trapWorkTime.
                if (m_activeAlways)
                {
                    m_timeLimiter.m_maxTime = float.PositiveInfinity;
                }
                else
                {
                    m_timeLimiter.m_maxTime = this.m_trapWorkTime;
                }
                m_timeLimiter.Restart();
             }
            else
            {
                Assert.Throw("TrapFireFlame: Effect missing 'EffectTimeLimiter' script", null);
            }
         }

        m_state = State.End;
        if (m_activeAlways)
        {
            // Always-active traps get infinite end times, so the End branch and the activity
            // timeout never fire.
            m_effectEndTime = Time.time + float.PositiveInfinity;
            m_activityEndTime = float.PositiveInfinity;
        }
        else
        {
            m_effectEndTime = Time.time + m_trapWorkTime;
            m_activityEndTime = m_effectEndTime;
        }
    }

    private void DamageTarget(Character target)
    {
        // In multiplayer real-time mode, clients never apply fire damage themselves.
        if (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode() && SingletonGameObject<MultiPlayerManager>.Instance.IsClient())
        {
            return;
        }

        if(target.IsHitImmune())
        {
            return;
        }

        // Humans take m_damage with a 0.1 s trap time and a hurt sound. If they are still
        // standing, they also get a zero-damage hit carrying a fresh out-of-control time and drop
        // their weapons. Lions get m_damage and, if standing, a zero-damage hit with the default
        // trap time. Other kinds are not hurt.
        if (target.IsHuman())
        {
            CharacterHuman character = target as CharacterHuman;
            this.DoDamage(character, m_damage, PunchType.FireFlame, 0.1f);

            SoundController sounds = character.GetSounds();
            sounds.PlaySound(SoundController.SoundType.hurt);
            if (character.StateIsStanding())
            {
                m_outOffControlTimeCur = UnityEngine.Random.Range(this.m_outOffControlTimeMin, this.m_outOffControlTimeMax);
                this.DoDamage(character, 0f, PunchType.InFootholdStandingFatal, m_outOffControlTimeCur);
                this.DropWeapon(character);
            }
        }
        else if (target.IsLion())
        {
            CharacterLion character = target as CharacterLion;
            this.DoDamage(character, m_damage, PunchType.FireFlame);

            if (character.StateIsStanding())
            {
                this.DoDamage(character, 0f, PunchType.InFootholdStandingFatal);
            }
        }
    }

    private void UpdateTarget()
    {
        // Only the server, or a game outside multiplayer real-time mode, picks up new targets.
        if(SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode() && !SingletonGameObject<MultiPlayerManager>.Instance.IsServer())
        {
            return;
        }

        foreach (Character t in SingletonManual<CharacterManager>.Instance.GetCharacters())
        {
            Character character = t;
            if(character.IsHitImmune())
            {
                continue;
            }
            if (character.GetHealth().IsDead())
            {
                continue;
            }
            if(character.GetHealth().IsFaint())
            {
                continue;
            }
            if (character.StateIsTrap() || character.StateIsTrapEnd())
            {
                continue;
            }
            if (character.IsHuman() && (character as CharacterHuman).StateIsFootholdEnd())
            {
                continue;
            }
            Vector3 dist = character.GetPosition() - base.transform.position;
            if (dist.sqrMagnitude >= m_sqrDamageRadius)
            {
                continue;
            }

            // A character already held here, or bound to any trap, is not caught again.
            if (m_targets.FindIndex(i => i.m_target == character) > -1 ||
                SingletonManual<TrapManager>.Instance.GetTrapBindedTo(character) != null)
            {
                continue;
            }
            // The initiator is the button's activator when that is a multiplayer player, otherwise
            // the Distributor's target for the character, and otherwise the button's activator.
            Character origin    = null;
            Character botOrigin = SingletonManual<Distributor>.Instance.GetTarget(character);
            if (m_button != null && m_button.GetCharacterActive().IsMPPlayer())
            {
                origin = m_button.GetCharacterActive();
            }
            else if (botOrigin != null)
            {
                origin = botOrigin;
            }
            else if (m_button != null)
            {
                origin = m_button.GetCharacterActive();
            }

            OnTargetAdd(character, origin);
        }
    }

    private void OnTargetAdd(Character c, Character iniciator)
    {
        // This guard matters for catches that arrive through OnCatch rather than UpdateTarget.
        if (this.m_targets.Find(i => i.m_target == c) != null)
        {
            return;
        }

        Targets t       = new Targets();
        t.m_target      = c;
        t.m_free        = false;
        // New targets start as damaging, so leaving the damage radius later calls OnFreeFromTrap.
        t.m_damaging    = true;
        this.m_targets.Add(t);
        SingletonManual<TrapManager>.Instance.Bind(this, c);
        SingletonManual<TrapManager>.Instance.OnCatchTrap(this, c, iniciator);

        if (t.m_target.IsHuman())
        {
            CharacterHuman character = t.m_target as CharacterHuman;

            // A caught human loses control for a random time that also sets m_freeTime, after
            // which the target pass frees it.
            m_outOffControlTimeCur = UnityEngine.Random.Range(this.m_outOffControlTimeMin, this.m_outOffControlTimeMax);
            this.m_freeTime = Time.time + m_outOffControlTimeCur;
            this.DoDamage(character, 0f, PunchType.InFootholdStandingFatal, m_outOffControlTimeCur);

            if (t.m_target.IsMPPlayer())
            {
                // disabling player input until time is up
                CharacterHelper.DisableInput(t.m_target);
            }

            this.DropWeapon(character);
        }
        else if (t.m_target.IsLion())
        {
            CharacterLion character = t.m_target as CharacterLion;
            // Lions take the full m_damage right on capture.
            this.DoDamage(character, m_damage, PunchType.InFootholdStandingFatal, -1f);
        }
    }

    public float GetDamageRadius()
    {
        return this.m_damageRadius;
    }

    public float GetWorkTime()
    {
        // Returns the last drawn out-of-control time, not m_trapWorkTime.
        return this.m_outOffControlTimeCur;
    }

    private void FreeTarget(Targets target)
    {
        if (target.m_target.IsHuman())
        {
            CharacterHuman character = target.m_target as CharacterHuman;

            if (character.IsMPPlayer())
            {
                CharacterHelper.EnableInput(character);
                character.SetBreathingTime(m_breathingTime);
            }
        }

        if (target.m_target.StateIsTrap())
        {
            target.m_target.SetTrapTime(this, m_postFireTime);
        }         

        // Marking the target free keeps the target pass from freeing it twice.
        target.m_free = true;

        int effectId = SingletonGameObject<EffectManager>.Instance.GetEffectId("TrapCharacterSmoke");
        SingletonGameObject<EffectManager>.Instance.PlayEffect(effectId, target.m_target.GetTransform(), m_offsetEffect, Quaternion.Euler(-90f, 0f, 0f), false, false, 0);
    }

    private void FadeSound()
    {
        // The volume falls linearly over 0.7 s from the fade start; for example, 0.35 s in, it is
        // 0.5.
        float value = (Time.time - m_fadeTime) / 0.7f;
        m_audioSource.volume = 1f - value;
    }

    public override void SetActive(bool active)
    {
        gameObject.GetComponentInChildren<NavMeshAgent>().enabled = active;

        // A second activation of an always-active trap that is already running keeps its effect,
        // sound and timers.
        if (m_activeAlways && m_active)
        {
            return;
        }
        m_state = State.Start;
        PrepareEffects();
        // Activation allows a hit on the very next target pass.
        m_canDamage = active;

        // Deactivation stops the sound and releases damaging targets from their trap state, but
        // leaves them listed and bound.
        if (!active)
        {
            if (m_audioSource) m_audioSource.Stop();
            foreach(Targets t in m_targets)
            {
                if (t.m_damaging)
                {
                    t.m_target.OnFreeFromTrap();
                    t.m_damaging = false;
                }
            }
        }

        base.SetActive(active);
    }

    private void DisableTrap()
    {
        if (m_effectTrap)
        {
            m_effectTrap.SetActive(false);
            m_effectTrap = null;
        }
        if (m_audioSource)
        {
            m_audioSource.Stop();
            m_audioSource.clip = null;
        }
        m_fadeTime = 0f;
        m_active = false;
        gameObject.GetComponentInChildren<NavMeshAgent>().enabled = false;
        // Every listed target is reported freed, unbound, released and removed, with the index
        // stepped back after each removal.
        for (int i = 0; i < this.m_targets.Count; i++)
        {
            SingletonManual<TrapManager>.Instance.OnFreeTrap(this.m_targets[i].m_target);
            SingletonManual<TrapManager>.Instance.Unbind(this, this.m_targets[i].m_target);
            this.m_targets[i].m_target.OnFreeFromTrap();
            this.m_targets.RemoveAt(i--);
        }
    }

    private void PrepareEffects()
    {
         if (m_effectTrap)
        {
            m_effectTrap.SetActive(false);
            m_effectTrap = null;
        }

        if (m_sound)
        {
            m_audioSource.clip = m_sound;
            m_audioSource.volume = UnityEngine.Random.Range(m_minVolume, m_maxVolume);
            m_audioSource.pitch = UnityEngine.Random.Range(m_minPitch, m_maxPitch);
            m_audioSource.Play();
        }
        m_fadeTime = 0f;
        m_audioSource.volume = 1f;
        // The hit interval is recomputed on each activation.
        m_invertRate = 1f / m_rate;
    }

    public override void OnCatch(Character target, Character initiator, bool mpForce = false)
    {
        base.OnCatch(target, initiator, mpForce);
        // Only forced catches from outside are mirrored, and a multiplayer server ignores them
        // because it picks targets itself.
        if (!mpForce)
        {
            return;
        }
        if(SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode() && SingletonGameObject<MultiPlayerManager>.Instance.IsServer())
        {
            return;
        }

        this.OnTargetAdd(target, initiator);
    }

    public override void OnUnbind(Character c)
    {
        base.OnUnbind(c);
        // Only non-server peers in multiplayer real-time mode free the target here; the server
        // frees targets in its own target pass.
        if(!SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
        {
            return;
        }
        if (SingletonGameObject<MultiPlayerManager>.Instance.IsServer())
        {
            return;
        }
        Targets t = this.m_targets.Find(i => i.m_target == c);
        if (t == null)
        {
            return;
        }

        this.FreeTarget(t);
    }

    public void SetState(byte state)
    {
        // Values follow the State order Start 0, Normal 1, End 2 and Number 3; TickStates has no
        // branch for Normal.
        this.m_state = (State)state;
    }

    public byte GetState()
    {
        return (byte)this.m_state;
    }

    public float EffectEndTime
    {
        get
        {
            return this.m_effectEndTime;
        }
        set
        {
            // A later end time starts the fire if no effect is playing. The limiter is then set to
            // the time left, so a value of 30 at time 27 gives 3 s, and both end times are moved
            // to the new value.
            if(value > m_effectEndTime)
            {
                PlayStartEffect();
            }

            if (m_effectTrap)
            {
                m_timeLimiter = m_effectTrap.GetComponent<EffectTimeLimiter>();
                if (m_timeLimiter)
                {
                    if (m_activeAlways)
                    {
                        m_timeLimiter.m_maxTime = float.PositiveInfinity;
                    }
                    else
                    {
                        m_timeLimiter.m_maxTime = value - Time.time;

                    }
                    m_timeLimiter.Restart();
                }
            }
            this.m_effectEndTime = value;
            this.m_activityEndTime = this.m_effectEndTime;
        }
    }
}
