/*
 * Turns one character's combat events into changes of crowd mood on a shared ICrowdManager. Init
 * subscribes handlers to the character, the crowd store and the CharacterManager death event, and
 * it seeds one flag per combo action type; DeInit removes those subscriptions, so the two calls
 * must be paired. Punch, death and cutter handlers change mood at once. Combo hits only set flags,
 * and Tick, called each frame, turns those flags into mood gains. OnAttackEnd clears the flags so
 * that each combo type pays out once per attack, and mood changes in the store are passed on
 * through EventOnCharacterMoodChanged with the character attached.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CrowdMoodCollectorRealtime : ICharacterDiverseListener
{
    /// <summary>
    /// Raised with the store's glory points and this collector's character each time the store
    /// reports a mood change.
    /// </summary>
    public Action<int, CharacterHuman> EventOnCharacterMoodChanged;

    /// <summary>
    /// Phase that Tick reads to decide whether decay may apply; decay logic runs only in Neutral
    /// and Down.
    /// </summary>
    enum State
    {
        Neutral,
        Up,
        Other,
        Down,
        Number
    }

    CharacterHuman m_character;
    ICrowdManager m_crowdMoodStore;
    State m_currentsState = State.Neutral;

    /// <summary>
    /// Punches taken while Neutral or Down; reset to zero once it equals the configured threshold.
    /// </summary>
    int m_punchCount;
    /// <summary>
    /// Set by OnCharacterPunched when the punch threshold is hit; Tick then applies
    /// m_inNeutralPunchDecreaseMood instead of waiting for the idle timer.
    /// </summary>
    bool m_triggeredForDecrease;
    /// <summary>
    /// Seconds counted toward the idle decay in Tick; SwitchState clears it whenever Neutral is
    /// involved.
    /// </summary>
    float m_timeForDecrease;

    /// <summary>
    /// Set when a combo hit kills its target; Tick pays the kill combo bonus for m_triggerTypeDead
    /// and clears this flag.
    /// </summary>
    bool m_masterComboTriggeredWithKill;

    /// <summary>
    /// Set when a combo hit lands without a kill; Tick then pays each type flagged in
    /// m_triggerTypes.
    /// </summary>
    bool m_masterComboTriggered;

    /// <summary>
    /// Combo type of the killing hit; Number means none is recorded, and it is restored at each
    /// attack start.
    /// </summary>
    CharacterComboControllerDesc.ActionType m_triggerTypeDead = CharacterComboControllerDesc.ActionType.Number;
    /// <summary>
    /// One flag per action type from Regular up to Number, filled in Init; OnCharacterPunch sets a
    /// flag and Tick clears it.
    /// </summary>
    Dictionary<CharacterComboControllerDesc.ActionType, bool> m_triggerTypes = new Dictionary<CharacterComboControllerDesc.ActionType, bool>();

    /// <summary>
    /// Types already paid during the current attack, so repeated hits of one combo type add mood
    /// once until OnAttackEnd clears the list.
    /// </summary>
    List<CharacterComboControllerDesc.ActionType> m_triggerAdded = new List<CharacterComboControllerDesc.ActionType>();
    
    [System.Diagnostics.Conditional("DEBUG_MOOD_COLLECTOR")]
    void Log(string msg)
    {
    }

    /// <summary>
    /// Must run before any other member, because every handler dereferences m_character and
    /// m_crowdMoodStore. Calling it twice without DeInit makes Dictionary.Add throw on a duplicate
    /// key.
    /// </summary>
    public void Init(CharacterHuman character, ICrowdManager crowdController)
    {
        m_character = character;
        m_crowdMoodStore = crowdController;

        m_crowdMoodStore.EventOnMoodChanged += OnMoodChanged;

        m_character.EventCharacterPunch += OnCharacterPunch;
        m_character.EventCharacterPunched += OnCharacterPunched;

        m_character.GetDiverseListeners().AddListener(this);

        m_character.EventAttackStarted += OnAttackStarted;
        m_character.EventAttackEnd += OnAttackEnd;

        CharacterManager characterManager = SingletonManual<CharacterManager>.Instance;
        characterManager.EventCharacterDeath += OnCharacterDeath;

        // Incrementing the enum walks every action type below Number; Tick indexes the dictionary
        // over the same range and relies on these keys.
        for (CharacterComboControllerDesc.ActionType i = CharacterComboControllerDesc.ActionType.Regular; i < CharacterComboControllerDesc.ActionType.Number; i++)
        {
            m_triggerTypes.Add(i, false);
        }
    }

    /// <summary>
    /// Undoes Init; afterwards both references are null, so no handler and no Tick may run until
    /// Init is called again.
    /// </summary>
    public void DeInit()
    {
        m_triggerTypes.Clear();
        CharacterManager characterManager = SingletonManual<CharacterManager>.Instance;
        characterManager.EventCharacterDeath -= OnCharacterDeath;

        m_character.EventAttackEnd -= OnAttackEnd;
        m_character.EventAttackStarted -= OnAttackStarted;
        
        m_character.GetDiverseListeners().RemoveListener(this);

        m_crowdMoodStore.EventOnMoodChanged -= OnMoodChanged;

        m_character.EventCharacterPunched -= OnCharacterPunched;
        m_character.EventCharacterPunch -= OnCharacterPunch;
        m_character = null;
        m_crowdMoodStore = null;
    }

    public void Tick()
    {
        // The kill bonus is paid before the normal combo bonuses; passing true selects the kill
        // variant of GetComboMood.
        if (m_masterComboTriggeredWithKill)
        {
            m_masterComboTriggeredWithKill = false;
            m_crowdMoodStore.IncreaseMood(m_crowdMoodStore.GetMoodsConfig().GetComboMood(true, m_triggerTypeDead));
            SwitchState(State.Up);
        }

        // Example: a Master hit without a kill sets m_triggerTypes[Master]. This pass clears the
        // flag, adds Master to m_triggerAdded and pays GetComboMood(false, Master). A second
        // Master hit in the same attack sets the flag again but is skipped.
        if (m_masterComboTriggered)
        {
            for (CharacterComboControllerDesc.ActionType i = CharacterComboControllerDesc.ActionType.Regular; i < CharacterComboControllerDesc.ActionType.Number; i++)
            {
                if (m_triggerTypes[i])
                {
                    bool value = m_triggerTypes[i];
                    value = false;
                    m_triggerTypes[i] = value;

                    if (!m_triggerAdded.Contains(i))
                    {
                        m_triggerAdded.Add(i);
                        m_crowdMoodStore.IncreaseMood(m_crowdMoodStore.GetMoodsConfig().GetComboMood(false, i));
                        SwitchState(State.Up);
                    }
                }
            }
        }

        // Up steps to Other and Other steps to Down; only Neutral and Down reach the decay logic.
        switch (m_currentsState)
        {
            case State.Up:
                SwitchState(State.Other);
                break;
            case State.Other:
                SwitchState(State.Down);
                break;
            case State.Neutral:
            case State.Down:
                // No decay of either kind while the second triumph level is active.
                if (!m_crowdMoodStore.GetTriumphSecondLevel())
                {
                    if (m_triggeredForDecrease)
                    {
                        m_crowdMoodStore.DecreaseMood(m_crowdMoodStore.GetMoodsConfig().m_inNeutralPunchDecreaseMood);
                        SwitchState(State.Neutral);
                    }
                    else
                    {
                        // Idle decay: with m_decreaseTime of 3 at 60 fps, about 180 frames pass
                        // before m_inNeutralDecreaseMood is taken and the timer restarts.
                        m_timeForDecrease += Time.deltaTime;
                        if (m_timeForDecrease >= m_crowdMoodStore.GetMoodsConfig().m_decreaseTime)
                        {
                            m_crowdMoodStore.DecreaseMood(m_crowdMoodStore.GetMoodsConfig().m_inNeutralDecreaseMood);
                            m_timeForDecrease = 0;
                            SwitchState(State.Neutral);
                        }
                    }
                }
                // Down settles back to Neutral after the decay check, whether or not decay
                // applied.
                if (m_currentsState == State.Down)
                    SwitchState(State.Neutral);
                break;
        }
    }

    private void OnMoodChanged(int gloryPoints)
    {
        EventOnCharacterMoodChanged.SafeInvoke(gloryPoints, m_character);
    }

    /// <summary>
    /// Clears the punch trigger and the idle timer whenever Neutral is the current or the target
    /// state, so a mood gain made from Neutral restarts the wait for decay.
    /// </summary>
    void SwitchState(State stateTo)
    {
        if (m_currentsState == State.Neutral || stateTo == State.Neutral)
        {
            m_triggeredForDecrease = false;
            m_timeForDecrease = 0;
        }
    }

    /// <summary>
    /// A new attack forgets the kill combo type recorded in the previous one.
    /// </summary>
    public void OnAttackStarted(Character current, PunchType type)
    {
        m_triggerTypeDead = CharacterComboControllerDesc.ActionType.Number;
    }

    /// <summary>
    /// Drops combo payouts that Tick has not handled yet and lets each combo type pay again in the
    /// next attack.
    /// </summary>
    public void OnAttackEnd(Character current)
    {
        m_masterComboTriggeredWithKill = false;
        m_masterComboTriggered = false;
        m_triggerAdded.Clear();
    }

    /// <summary>
    /// Unblocked special, super or final hits against this character cost m_knockdownDecreaseMood,
    /// except during the second triumph level.
    /// </summary>
    public void OnCharacterPunched(Character current, Character attacker, Punchable.PunchInfo sendPunchInfo)
    {
        if (sendPunchInfo.IsSpecial() || sendPunchInfo.IsSuper() || sendPunchInfo.IsFinal())
        {
            if (!sendPunchInfo.m_beBlocked)
            {
                if (!m_crowdMoodStore.GetTriumphSecondLevel())
                {
                    m_crowdMoodStore.DecreaseMood(m_crowdMoodStore.GetMoodsConfig().m_knockdownDecreaseMood);
                }
            }
        }

        switch (m_currentsState)
        {

            case State.Neutral:
            case State.Down:
                // The count is compared with m_inNeutralPunchDecreaseMood from the config; on
                // equality it arms the punch decay for Tick and starts counting again.
                m_punchCount++;
                if (m_punchCount == m_crowdMoodStore.GetMoodsConfig().m_inNeutralPunchDecreaseMood)
                {
                    m_triggeredForDecrease = true;
                    m_punchCount = 0;
                }
                break;
        }
    }

    public void OnCharacterPunch(Character current, Character target, Punchable.PunchInfo sendPunchInfo)
    {
        // Only the combo family (Combo, Master, GrandMaster and their Fin variants) sets a
        // trigger; other types fall through to the kill and knockdown checks.
        CharacterComboControllerDesc.ActionType type = current.GetComboController().GetLastActionType();
        if (type == CharacterComboControllerDesc.ActionType.Combo || type == CharacterComboControllerDesc.ActionType.Master || type == CharacterComboControllerDesc.ActionType.GrandMaster ||
            type == CharacterComboControllerDesc.ActionType.ComboFin || type == CharacterComboControllerDesc.ActionType.MasterFin || type == CharacterComboControllerDesc.ActionType.GrandMasterFin)
        {
            m_triggerTypes[type] = true;
            // Target health is read after the hit, so a lethal combo hit goes to the kill bonus
            // instead of the normal one.
            if (target.GetHealth().IsDead())
            {
                m_masterComboTriggeredWithKill = true;
                m_triggerTypeDead = type;
            }
            else
            {
                m_masterComboTriggered = true;
            }
        }

        bool killEffect = false;
        // Multi-kill needs the weapon to have hit more than one character and more than one of
        // them to be dead. Example: three hit with two dead gives true; three hit with one dead
        // gives false.
        if (sendPunchInfo.m_weapon.GetPunchedCount() > 1)
        {
            int deadCount = 0;
            List<Character> punched = sendPunchInfo.m_weapon.GetPunched();
            foreach (Character ch in punched)
            {
                if (ch.GetHealth().IsDead())
                {
                    ++deadCount;
                }
            }

            killEffect = deadCount > 1;
        }

        // Only the first matching branch pays: a multi-kill pays m_killMood, then a lethal super
        // pays m_cruelkillMood, then an unblocked special, super or final pays m_knockdownMood.
        if (killEffect)
        {
            m_crowdMoodStore.IncreaseMood(m_crowdMoodStore.GetMoodsConfig().m_killMood);
            SwitchState(State.Up);
        }
        else if (sendPunchInfo.IsSuper() && target.GetHealth().IsDead())
        {
            m_crowdMoodStore.IncreaseMood(m_crowdMoodStore.GetMoodsConfig().m_cruelkillMood);
            SwitchState(State.Up);
        }
        else if (sendPunchInfo.IsSpecial() || sendPunchInfo.IsSuper() || sendPunchInfo.IsFinal())
        {
            if (!sendPunchInfo.m_beBlocked)
            {
                m_crowdMoodStore.IncreaseMood(m_crowdMoodStore.GetMoodsConfig().m_knockdownMood);
                SwitchState(State.Up);
            }
        }
    }

    /// <summary>
    /// Receives every character death from CharacterManager. Only deaths credited to m_character
    /// raise mood: the trap case is checked first and paid by trap type, otherwise a direct kill
    /// pays m_killMood.
    /// </summary>
    private void OnCharacterDeath(Character target, CharacterDeadInfo deadInfo)
    {
        if (deadInfo.IsCharKillEnemyByTrap(m_character))
        {
            m_crowdMoodStore.IncreaseMood(m_crowdMoodStore.GetMoodsConfig().GetMootForType(deadInfo.m_trap.GetTrapType()));
            SwitchState(State.Up);
        }
        else if (deadInfo.IsCharKillEnemy(m_character))
        {            
            m_crowdMoodStore.IncreaseMood(m_crowdMoodStore.GetMoodsConfig().m_killMood);
            SwitchState(State.Up);
        }
    }
    
    /// <summary>
    /// This and OnCutterBroken arrive through the diverse-listener registration made in Init.
    /// </summary>
    public void OnCutterBrokenPart(Character character, Cutter cutter)
    {
        m_crowdMoodStore.IncreaseMood(m_crowdMoodStore.GetMoodsConfig().m_cutterPartBrokenMood);
        SwitchState(State.Up);
    }

    public void OnCutterBroken(Character character, Cutter cutter)
    {
        m_crowdMoodStore.IncreaseMood(m_crowdMoodStore.GetMoodsConfig().m_cutterBrokenMood);
        SwitchState(State.Up);
    }

    public void OnPlayerNeutralStep()
    {
    }

    public void OnPlayerStaminaUse(float percent)
    {
    }


    public ICrowdManager GetMoodStore()
    {
        return m_crowdMoodStore;
    }

    /// <summary>
    /// Reads through to the store, so it needs Init to have run.
    /// </summary>
    public CrowdManager.CrowdMoodConfig GetMoodsConfig()
    {
        return m_crowdMoodStore.GetMoodsConfig();
    }
}
