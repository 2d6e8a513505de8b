/*
 * Fires once the player's punches on our character add up to a set share of its maximum health.
 * While active, the rule listens to the character's EventCharacterPunched. Each punch from the
 * player adds its immediate damage divided by max health. Reaching m_damage makes the punching
 * player the Distributor target and raises the trigger flag, which stays up until SetActive runs
 * again.
 */
using System;
using UnityEngine;

#region Serializable classes and structures

/// <summary>
/// FSM Правило нанессения урона игроком
/// </summary>
[Serializable]
public class FSMPlayerDoDamageRule : FSMRule
{
    /// <summary>
    /// The threshold is a fraction of max health: 1.0 means damage equal to the whole max health.
    /// </summary>
    [SerializeField] private float m_damage = 1.0f;
    private float m_currentDamage = 0.0f;
    private bool m_triggered = false;

    #endregion

    //##############################################################################################################################

    #region Constructors

    public FSMPlayerDoDamageRule() : base() { }
    public FSMPlayerDoDamageRule(string name) : base(name) { }

    #endregion

    //##############################################################################################################################

    #region Virtual methods

    public override void SetActive(bool active, FSMState state)
    {
        base.SetActive(active, state);
        if (active)
        {
            state.GetCallback().GetChar().EventCharacterPunched += OnCharacterPunched;
        }
        else
        {
            state.GetCallback().GetChar().EventCharacterPunched -= OnCharacterPunched;
        }

        m_triggered = false;
    }

    protected override bool CheckTriggered(FSMState state)
    {
        return m_triggered;
    }

    #endregion

    //##############################################################################################################################

    #region Events

    public void OnCharacterPunched(Character current, Character attacker, Punchable.PunchInfo sendPunchInfo)
    {
        if (attacker.IsPlayer() == false)
            return;

        // Example: with max health 200, punches of 50 add 0.25 each, so the fourth punch reaches
        // 1.0 and triggers. The sum carries across activations and is reset only when the
        // threshold is reached.
        m_currentDamage += sendPunchInfo.GetSummaryImmediateDamage() / current.GetHealth().GetMaxHealth();
        if (m_currentDamage >= m_damage)
        {
            m_currentDamage = 0.0f;
            SingletonManual<Distributor>.Instance.SetTarget(GetState().GetCallback().GetChar(), attacker);
            m_triggered = true;
        }
    }

    #endregion
}
