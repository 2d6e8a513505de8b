/*
 * Retargets an AI to whoever has hurt it most in a short window. On activation it subscribes to
 * its character's punch event and snapshots the current target. Punches from non-player attackers
 * open a window of m_time seconds, during which each attacker's damage is summed as a fraction of
 * max health. When the window closes, the living attacker with the largest share is chosen if that
 * share reaches m_damage. The rule also triggers whenever the controller's target no longer
 * matches the snapshot.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Правило смены цели при дружеском расладе
/// </summary>
[Serializable]
public class FSMFriendlyChangeTargetRule : FSMRule
{
    [SerializeField] private float m_time = 2.0f;
    /// <summary>
    /// Threshold as a fraction of max health. 0.15 means hits adding up to 15%, for example 30
    /// damage against 200 max health.
    /// </summary>
    [SerializeField] private float m_damage = 0.15f;

    private bool m_running = false;
    private bool m_triggered = false;
    private float m_checkTime = 0.0f;

    private Character m_ourCharacter = null;
    private Character m_targetCharacter = null;
    private Cutter m_targetCutter = null;

    private Dictionary<Character, float> m_targets = new Dictionary<Character, float>();

    public FSMFriendlyChangeTargetRule()
    {
    }

    public FSMFriendlyChangeTargetRule(string name) : base(name)
    {
    }

    public override void SetActive(bool active, FSMState state)
    {
        base.SetActive(active, state);
        if (active)
        {
            m_ourCharacter = state.GetCallback().GetChar();
            m_ourCharacter.EventCharacterPunched += OnCharacterPunched;
            Target target = state.GetCallback().GetController().GetTarget();
            if (target != null)
            {
                m_targetCharacter = target.GetCharacter();
                m_targetCutter = target.GetCutter();
            }
        }
        else
        {
            // Uses m_ourCharacter from the preceding SetActive(true), so activation and
            // deactivation must alternate.
            m_ourCharacter.EventCharacterPunched -= OnCharacterPunched;
            m_ourCharacter = null;
            m_targetCharacter = null;
            m_targetCutter = null;
        }

        m_running = false;
        m_triggered = false;
        m_checkTime = 0.0f;
        m_targets.Clear();
    }

    public override void Tick(FSMState state, float delta)
    {
        base.Tick(state, delta);

        Target target = state.GetCallback().GetController().GetTarget();
        if (target != null)
        {
            // Any change of target made elsewhere counts as a trigger; both the character part and
            // the cutter part are compared.
            if (m_targetCharacter != target.GetCharacter() || m_targetCutter != target.GetCutter())
            {
                m_triggered = true;
                return;
            }
        }

        if (!m_running)
        {
            return;
        }

        m_checkTime += delta;
        if (m_checkTime < m_time)
        {
            return;
        }

        Character maxDamageTarget = null;
        float currentMaxDamage = -1.0f;
        foreach (KeyValuePair<Character, float> item in m_targets)
        {
            float currentDamage = item.Value;
            // Because the start value is -1, the first living attacker with any share is taken.
            // Dead attackers are skipped.
            if (currentDamage > currentMaxDamage && !item.Key.GetHealth().IsDead())
            {
                currentMaxDamage = currentDamage;
                maxDamageTarget = item.Key;
            }
        }
        // If no living attacker was found, currentMaxDamage stays -1, so the threshold check fails
        // for any non-negative m_damage.
        if (maxDamageTarget != m_ourCharacter && currentMaxDamage >= m_damage)
        {
            SingletonManual<Distributor>.Instance.SetTarget(state.GetCallback().GetChar(), maxDamageTarget);
            m_triggered = true;
        }

        // The window closes whether or not a target was chosen, and the next counted punch opens a
        // fresh one.
        m_running = false;
        m_checkTime = 0.0f;
        m_targets.Clear();
    }

    protected override bool CheckTriggered(FSMState state)
    {
        return m_triggered;
    }

    public void OnCharacterPunched(Character current, Character attacker, Punchable.PunchInfo sendPunchInfo)
    {
        // Punches from the current target do not open a window, but they are counted once another
        // attacker has opened one.
        if (!m_running && m_targetCharacter == attacker)
        {
            return;
        }
        if (attacker.IsPlayer())
        {
            return;
        }
        m_running = true;
        float damage = current.GetReceivePunch().GetSummaryImmediateDamage();
        if (!m_targets.ContainsKey(attacker))
        {
            m_targets.Add(attacker, 0.0f);
        }
        m_targets[attacker] += damage / current.GetHealth().GetMaxHealth();
    }
}
