/*
 * Collects the distinct characters that one character kills, stuns or gores within a single
 * attack, and when the attack ends reports single, double or triple callbacks to the registered
 * listeners. Init subscribes to the character's events and DeInit unsubscribes them, so DeInit
 * only works once Init has stored the character.
 */
using System.Collections.Generic;

public class MultipleEventController : ListenersContainer<IMultipleEventListener> {
    private Character m_character;

    private List<Character> m_targetsKilled = new List<Character>();
    private List<Character> m_targetsStuned = new List<Character>();
    private List<Character> m_targetsGored = new List<Character>();

    public void Init(Character character) {
        m_character = character;

        m_character.EventAttackEnd          += OnAttackEnd;
        m_character.EventAttackStarted      += OnAttackStarted;

        m_character.EventCharacterPunch     += OnCharacterPunch;
        m_character.EventCharacterMaceStun  += OnCharacterMaceStun;
        m_character.EventCharacterStun      += OnCharacterStun;
        m_character.EventGore               += OnGore;
    }

    public void DeInit() {
        m_character.EventAttackEnd          -= OnAttackEnd;
        m_character.EventAttackStarted      -= OnAttackStarted;

        m_character.EventCharacterPunch     -= OnCharacterPunch;
        m_character.EventCharacterMaceStun  -= OnCharacterMaceStun;
        m_character.EventCharacterStun      -= OnCharacterStun;
        m_character.EventGore               -= OnGore;
    }

    // EventHandlers

    public void OnAttackStarted(Character current, PunchType type) {
        m_targetsKilled.Clear();
        m_targetsStuned.Clear();
        m_targetsGored.Clear();
    }

    public void OnAttackEnd(Character current) {
        // Each category is reported on its own, so one attack can trigger both a kill and a stun
        // callback. Three or more targets all map to the triple callback.
        switch (m_targetsKilled.Count) {
            case 0: break;
            case 1: CallMethod(i => i.OnSingleKill(m_character, m_targetsKilled)); break;
            case 2: CallMethod(i => i.OnDoubleKill(m_character, m_targetsKilled)); break;
            default: CallMethod(i => i.OnTripleKill(m_character, m_targetsKilled)); break;
        }

        switch (m_targetsStuned.Count) {
            case 0: break;
            case 1: CallMethod(i => i.OnSingleStun(m_character, m_targetsStuned)); break;
            case 2: CallMethod(i => i.OnDoubleStun(m_character, m_targetsStuned)); break;
            default: CallMethod(i => i.OnTripleStun(m_character, m_targetsStuned)); break;
        }

        switch (m_targetsGored.Count) {
            case 0: break;
            case 1: CallMethod(i => i.OnSingleGore(m_character, m_targetsGored)); break;
            case 2: CallMethod(i => i.OnDoubleGore(m_character, m_targetsGored)); break;
            default: CallMethod(i => i.OnTripleGore(m_character, m_targetsGored)); break;
        }
    }

    public void OnCharacterPunch(Character current, Character target, Punchable.PunchInfo sendPunchInfo) {
        // A target counts as killed only if IsDead is already true when the punch event fires; a
        // fainted target is not counted, because IsDead returns false for it.
        if (target.GetHealth().IsDead() && !m_targetsKilled.Contains(target)) {
            m_targetsKilled.Add(target);
        }
    }

    /// <summary>
    /// Mace stuns and normal stuns share one list, so a target hit by both is counted once.
    /// </summary>
    public void OnCharacterMaceStun(Character current, Character target, Punchable.PunchInfo sendPunchInfo) {
        if (!m_targetsStuned.Contains(target)) {
            m_targetsStuned.Add(target);
        }
    }

    public void OnCharacterStun(Character current, Character target, Punchable.PunchInfo sendPunchInfo) {
        if (!m_targetsStuned.Contains(target)) {
            m_targetsStuned.Add(target);
        }
    }

    public void OnGore(Character current, Character target, Punchable.PunchInfo punchInfo) {
        if (!m_targetsGored.Contains(target)) {
            m_targetsGored.Add(target);
        }
    }


    public int GetKilledCount() { return m_targetsKilled.Count; }

    public int GetGoredCount() { return m_targetsGored.Count; }

    public int GetStunedCount() { return m_targetsStuned.Count; }

}
