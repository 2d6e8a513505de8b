/*
 * Tracks a character's health and a separate extra-health pool, and raises an event whenever
 * either value actually changes. Damage drains extra health first and then current health; healing
 * is capped at the max, and OverIncreaseHealth moves any amount above the max into extra health.
 * In multiplayer real-time mode, unforced healing and extra-health changes are not applied here
 * but are raised as MP events instead. Init must run first, since the stored character is used by
 * the events and the bleeding and regeneration helpers. Tick, driven by Time.deltaTime, advances
 * those helpers and decays extra health in fixed steps.
 */
using UnityEngine;
using System;

public class HealthController : MonoBehaviour {
    public enum HitType {
        Simple,
        Super,
        Suicide,
        /// <summary>
        /// Number is the starting hit type; IsSuperHit and IsSuicide are false for it, and the
        /// first Tick replaces it with Simple.
        /// </summary>
        Number,
    }


    public event Action<Character, float> EventHealthChange;
    public event Action<Character, float> EventMPExtraHealthChange;

    public event Action<Character, float> EventMPIncreaseHealth;
    public event Action<Character, float> EventMPOverIncreaseHealth;
    public event Action<Character, float> EventExtraHealthChange;

    [SerializeField]
    bool m_godMode = false;

    [SerializeField]
    public float m_maxHealth = 100;

    [SerializeField]
    private float m_curHealth = 100;

    [SerializeField]
    bool m_faintingPossibility = false;

    //extraheal
    int m_overhealth;
    /// <summary>
    /// A counter rather than a flag: each true assignment adds one and each false subtracts one, so
    /// after true, true, false the getter still returns true. While it is true, CheckOverhealth
    /// does not decay extra health.
    /// </summary>
    public bool IsOverhealth {
        get { return m_overhealth == 0 ? false : true; }
        set { m_overhealth += value ? 1 : (-1); }
    }
    public bool CurrentOverhealth {
        get { return m_extraHealth == 0 ? false : true; }
    }

    /// <summary>
    /// Set to true once CheckOverhealth has removed some extra health, and back to false when
    /// damage or OverIncreaseHealth changes the pool.
    /// </summary>
    public bool IsOverhealthDecrease {
        get; private set;
    }

    // extra health decrease interval
    private float m_interval = 1;
    //heal decrease at tick
    private float m_healDec = 0.1f;
    //accumulated time
    private float m_time = 0;
    //amount heal
    private float m_extraHealth = 0;

    Character m_character;
    BleedingController m_bleedingController = new BleedingController();
    RegenerateController m_regenerateController = new RegenerateController();

    HealthController.HitType m_hitType = HealthController.HitType.Number;


    public void SetGodMode(bool godMode) {
        m_godMode = godMode;
    }

    public bool GetGodMode() {
        return m_godMode;
    }

    /// <summary>
    /// Lowering the max below current health pulls current health down, which fires
    /// EventHealthChange; raising the max leaves current health as it is.
    /// </summary>
    public void SetMaxHealth(float value) {
        m_maxHealth = value;
        if (m_curHealth > m_maxHealth)
            SetHealth(m_maxHealth);
    }
    public float GetMaxHealth() {
        return m_maxHealth;
    }

    public void Init(Character character, bool faintingPossibility) {
        m_character = character;
        m_bleedingController.Init(character);
        m_regenerateController.Init(character);
        m_faintingPossibility = faintingPossibility;
        IsOverhealthDecrease = false;
    }

    public bool IsSuperHit() {
        return m_hitType == HealthController.HitType.Super;
    }
    public bool IsSuicide() {
        return m_hitType == HealthController.HitType.Suicide;
    }

    /// <summary>
    /// God mode ignores the call. Values above the max are clamped, but values below zero are not.
    /// In MP real-time mode a value at or below zero also builds a death record, with the character
    /// as both victim and enemy and damage equal to the max, and raises both the global and the
    /// character death events.
    /// </summary>
    public virtual void SetCurrentHealth(float value) {
        if (m_godMode)
            return;

        if (value > m_maxHealth) {
            value = m_maxHealth;
        }
        SetHealth(value);

        if (value <= 0.0f && SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode()) {
            Assert.Throw("HACK: receive fake PunchInfo. Delete this when punchInfo will be synchronized", null);
            CharacterDeadInfo info = new CharacterDeadInfo();
            Punchable.PunchInfo punchInfo = new Punchable.PunchInfo();
            punchInfo.m_valid = true;
            punchInfo.m_type = PunchType.PunchNormal;
            punchInfo.m_weapon = m_character.GetHandfight();
            punchInfo.m_enemy = m_character;
            punchInfo.m_damageDone = m_maxHealth;

            info.m_punchInfo = punchInfo;
            info.m_victim = m_character;
            info.m_wasAlreadyDead = false;

            SingletonManual<CharacterManager>.Instance.EventCharacterDeath.SafeInvoke(m_character, info);
            m_character.EventCharacterDead.SafeInvoke(m_character, info);
        }
    }


    /// <summary>
    /// Caps the pool at max health; mpforce is passed on so that a forced call updates the pool
    /// locally even in MP real-time mode.
    /// </summary>
    public virtual void SetCurrentExtraHealth(float value, bool mpforce = false) {
        if (value > m_maxHealth) {
            value = m_maxHealth;
        }
        SetExtraHealth(value, mpforce);
    }

    public bool IsAlive() {
        return (!IsDead());
    }
    /// <summary>
    /// With fainting enabled, zero health counts as a faint rather than death, so IsDead and
    /// IsFaint are never both true, and IsAlive stays true while fainted.
    /// </summary>
    public bool IsDead() {
        bool dead = GetCurrentHealth() <= 0.0f;
        if (dead && m_faintingPossibility)
            return false;
        return dead;
    }

    public bool IsFaint() {
        bool dead = GetCurrentHealth() <= 0.0f;
        if (dead && m_faintingPossibility)
            return true;
        return false;
    }

    /// <summary>
    /// With a max of 100, health of 25 or less counts as wounded.
    /// </summary>
    public bool IsWound() {
        return GetCurrentHealthInPercent() <= 25.0f;
    }

    public float GetCurrentHealth() {
        return m_curHealth;
    }

    public float GetExtraHealth() {
        return m_extraHealth;
    }

    public float GetCurrentHealthInPercent() {
        return m_curHealth / m_maxHealth * 100.0f;
    }

    public bool IsPossibleFaint() {
        return m_faintingPossibility;
    }


    /// <summary>
    /// Returns early in god mode or when health is already zero, and in that case the hit type is
    /// not recorded. Extra health absorbs damage first. For example, with 10 extra and 25 damage,
    /// the pool drops to 0 and 15 reaches health; with 5 damage, the pool drops to 5 and health is
    /// unchanged, so no health event fires.
    /// </summary>
    public virtual void DecreaseHealth(float value, HealthController.HitType type) {
        if (m_godMode)
            return;

        if (m_curHealth <= 0.0f)
            return;

        if (CurrentOverhealth) {
            IsOverhealthDecrease = false;
            if (value > m_extraHealth) {
                value -= m_extraHealth;
                SetExtraHealth(0.0f, true);
            }
            else {
                SetExtraHealth(m_extraHealth - value, true);
                value = 0.0f;
            }
        }

        m_hitType = type;
        float newValue = m_curHealth - value;
        // Reaching zero clears regeneration so pending ticks cannot bring the character back.
        if (newValue <= 0.0f) {
            m_regenerateController.ClearRegeneration();
            newValue = 0.0f;
        }
        SetHealth(newValue);
    }

    /// <summary>
    /// In MP real-time mode an unforced call only raises EventMPIncreaseHealth with the raw amount,
    /// and local health stays the same.
    /// </summary>
    public void IncreaseHealth(float value, bool mpForce = false) {
        if (!mpForce && SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode()) {
            EventMPIncreaseHealth.SafeInvoke(m_character, value);
            return;
        }

        value += m_curHealth;
        if (value > m_maxHealth) {
            value = m_maxHealth;
        }
        SetHealth(value);
    }

    /// <summary>
    /// For example, with max 100, health 90 and a value of 30, health becomes 100 and the excess of
    /// 20 goes to the pool; if the pool already held 90, the added part is cut to 10, so the pool
    /// ends at 100. The pool is set without mpForce, so in MP real-time mode even a forced call
    /// sends the extra part through EventMPExtraHealthChange.
    /// </summary>
    public void OverIncreaseHealth(float value, bool mpForce = false) {
        if (!mpForce && SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode()) {
            EventMPOverIncreaseHealth.SafeInvoke(m_character, value);
            return;
        }

        if ((m_curHealth + value) > m_maxHealth) {
            value = m_curHealth + value - m_maxHealth;
            SetHealth(m_maxHealth);
            if ((m_extraHealth + value) > m_maxHealth) {
                value = m_maxHealth - m_extraHealth;
            }
            IsOverhealthDecrease = false;
            SetExtraHealth(m_extraHealth + value);
        }
        else {
            SetHealth(m_curHealth + value);
        }
    }

    public void ClearBleeding() {
        m_bleedingController.ClearBleeding();
    }

    public void ClearRegenerate() {
        m_regenerateController.ClearRegeneration();
    }

    /// <summary>
    /// Fires EventHealthChange only when the value differs, so repeated identical sets are silent.
    /// </summary>
    void SetHealth(float value) {
        if (value != m_curHealth) {
            m_curHealth = value;
            EventHealthChange.SafeInvoke(m_character, m_curHealth);
        }
    }

    /// <summary>
    /// Returns with no event if the value is unchanged. Otherwise an unforced change in MP
    /// real-time mode is raised as an MP event and the pool keeps its old value.
    /// </summary>
    void SetExtraHealth(float value, bool mpForce = false) {
        if (value == m_extraHealth)
            return;

        if (!mpForce && SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode()) {
            EventMPExtraHealthChange.SafeInvoke(m_character, value);
            return;
        }

        m_extraHealth = value;
        EventExtraHealthChange.SafeInvoke(m_character, m_extraHealth);
    }

    /// <summary>
    /// Restores only current health; extra health, bleeding and regeneration are left as they are.
    /// </summary>
    public void Reset() {
        SetHealth(m_maxHealth);
    }

    public virtual void StartBleeding(float bleedingPower, Character owner) {
        m_bleedingController.AddBleeding(bleedingPower, owner);
    }


    public virtual void StartRegeneration(float regeneratePower) {
        m_regenerateController.AddRegeneration(regeneratePower);
    }

    /// <summary>
    /// Start the regeneration process, specifying tick number and
    /// if the character should regenerate its health to full
    /// </summary>
    /// <param name="regeneratePower"></param>
    /// <param name="tickNumber"></param>
    /// <param name="fullHP"></param>
    public virtual void StartRegeneration(float regeneratePower, int tickNumber, bool fullHP) {
        m_regenerateController.AddRegeneration(regeneratePower, tickNumber, fullHP);
    }

    /// <summary>
    /// Resetting the hit type to Simple means IsSuperHit and IsSuicide hold only from a
    /// DecreaseHealth until the next Tick. Dead characters lose their bleeding and skip
    /// regeneration and overhealth decay, while fainted characters count as not dead and keep
    /// ticking.
    /// </summary>
    public void Tick() {
        m_hitType = HitType.Simple;

        if (IsDead()) {
            m_bleedingController.ClearBleeding();
            return;
        }

        m_regenerateController.Tick();
        m_bleedingController.Tick();
        CheckOverhealth();
    }

    /// <summary>
    /// Unlike the private overload, this one configures decay: time is the interval in seconds, and
    /// health is the fraction of max health removed at each interval.
    /// </summary>
    public void SetExtraHealth(float time, float health) {
        m_interval = time;
        m_healDec = health;
    }

    /// <summary>
    /// Elapsed time builds up only while the pool is nonzero, and each whole interval removes one
    /// step, floored at zero. For example, with interval 1, fraction 0.1, max 100 and 2.5 s
    /// elapsed, two steps of 10 are removed and 0.5 s carries over.
    /// </summary>
    private void CheckOverhealth() {

        if (IsOverhealth)
            return;

        if (!CurrentOverhealth)
            return;

        m_time += Time.deltaTime;
        while (m_time >= m_interval) {
            IsOverhealthDecrease = true;
            SetExtraHealth(Mathf.Max(m_extraHealth - m_healDec * m_maxHealth, 0.0f));
            m_time -= m_interval;
        }
    }
}
