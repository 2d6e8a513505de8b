/*
 * Decides whether our character reacts each time the target starts an attack on it, and records
 * that attack for a reaction state. While active, FSMReactionRule listens to the target's
 * EventAttackStarted. The roll uses the controller's reaction scaled by a running factor, which
 * drops when the attacker's combo controller reports variability and rises otherwise. Tick resets
 * that factor to 1 after m_timer seconds without attacks. A successful roll stores the punch type
 * and attack start time in the FSMReaction passed to SetParams, and FSMReactionState reads the
 * attack time from the FSMReaction it is given.
 */
using System;
using UnityEngine;
using System.Diagnostics;

/// <summary>
/// FSM reaction
/// </summary>
public class FSMReaction
{
    #region Parametres

    /// <summary>
    /// Last punch
    /// </summary>
    public PunchType m_punchType = PunchType.None;

    /// <summary>
    /// Attack time
    /// </summary>
    public float m_attackTime = -1.0f;

    #endregion
}

/// <summary>
/// Reaction rule
/// </summary>
[Serializable]
public class FSMReactionRule : FSMRule
{
    #region Parametres

    /// <summary>
    /// Time 
    /// </summary>
    [SerializeField] private float m_timer = 1.0f;

    /// <summary>
    /// Combo increase reaction
    /// </summary>
    public float m_comboIncreaseReaction = 0.1f;

    /// <summary>
    /// Combo decrease reaction
    /// </summary>
    public float m_comboDecreaseReaction = 0.1f;

    /// <summary>
    /// Current timer
    /// </summary>
    private float m_currTimer;

    /// <summary>
    /// Current reaction
    /// </summary>
    private float m_curreaction = 1.0f;

    /// <summary>
    /// Our
    /// </summary>
    private Character m_our;

    /// <summary>
    /// Target
    /// </summary>
    private Character m_target;

    /// <summary>
    /// Reaction params
    /// </summary>
    private FSMReaction m_params;

    /// <summary>
    /// Triggered?
    /// </summary>
    private bool m_triggered;

    #endregion

    //##############################################################################################################################

    #region Constructors

    public FSMReactionRule() : base() { }
    public FSMReactionRule(string name) : base(name) { }

    #endregion

    //##############################################################################################################################

    #region Methods

    /// <summary>
    /// Write log message
    /// </summary>
    /// <param name="message">Message</param>
    [Conditional("DEBUG_REACTION_RULE")]
    private void Log(string message)
    {
    }

    /// <summary>
    /// Set params
    /// </summary>
    /// <param name="param">Parametr</param>
    public void SetParams(FSMReaction param)
    {
        // The same FSMReaction object can be handed to FSMReactionState. Without params, the rule
        // still triggers but records nothing.
        m_params = param;
    }

    #endregion

    //##############################################################################################################################

    #region Virtual methods

    /// <summary>
    /// Check is triggered rule
    /// </summary>
    protected override bool CheckTriggered(FSMState state)
    {
        // The flag reflects the most recent attack roll and is cleared only by SetActive.
        return m_triggered;
    }

    /// <summary>
    /// Set active
    /// </summary>
    public override void SetActive(bool active, FSMState state)
    {
        base.SetActive(active, state);

        if (active)
        {
            m_our = state.GetCallback().GetChar();
            // The target is captured at activation. A change of target while the rule is active is
            // not followed until SetActive runs again.
            m_target = state.GetCallback().GetController().GetTarget().GetCharacter();
            if (m_target != null)
            {
                m_target.EventAttackStarted += OnAttackStarted;
            }
        }
        else
        {
            m_our = null;
            if (m_target != null)
            {
                // Unsubscribes from the same character captured at activation, so the handler is
                // removed from the event it was added to.
                m_target.EventAttackStarted -= OnAttackStarted;
                m_target = null;
            }
        }

        m_triggered = false;
    }

    /// <summary>
    /// Tick
    /// </summary>
    /// <param name="state">State</param>
    /// <param name="delta">Delta*</param>
    public override void Tick(FSMState state, float delta)
    {
        base.Tick(state, delta);

        // m_currTimer starts at 0, so the first Tick already resets the factor to 1.
        m_currTimer -= delta;
        if (m_currTimer < 0.0f)
        {
            m_curreaction = 1.0f;
        }
    }

    #endregion

    //##############################################################################################################################

    #region Events

    /// <summary>
    /// On attack started event
    /// </summary>
    public void OnAttackStarted(Character current, PunchType type)
    {
        // Any attack from the target restarts the timer, even one aimed at someone else, so the
        // factor holds while the target keeps attacking.
        m_currTimer = m_timer;
        if (current.GetOpponent() == null || current.GetOpponent().GetCharacter() != m_our)
            return;

        if (GetState().GetCallback().GetChar().StateIsStunning())
            return;

        float reaction = GetState().GetCallback().GetController().GetReaction();
        // A zero reaction skips the roll and leaves the flag, the factor and the recorded params
        // as they were.
        if (reaction == 0)
            return;

        CharacterComboController combo = current.GetComboController();
        // Example with reaction 0.8 and factor 1.0: a variable combo lowers the factor to 0.9,
        // giving a chance of 0.72. Otherwise the factor would rise, but the clamp keeps it at 1.0,
        // giving a chance of 0.8.
        if (combo.CheckVariability())
        {
            m_curreaction -= m_comboDecreaseReaction;
            m_curreaction = Mathf.Clamp(m_curreaction, 0.0f, 1.0f);
            reaction *= m_curreaction;
        }
        else
        {
            m_curreaction += m_comboIncreaseReaction;
            m_curreaction = Mathf.Clamp(m_curreaction, 0.0f, 1.0f);
            reaction *= m_curreaction;
        }

        // Float Random.Range includes both ends, so a chance of 1.0 always succeeds.
        float rnd = UnityEngine.Random.Range(0.0f, 1.0f);
        m_triggered = rnd <= reaction;
        if (m_params != null)
        {
            if (m_triggered)
            {
                // On success, the attack is recorded for the reaction state. On failure, the
                // params are set to None and -1 so an older attack is not reused.
                m_params.m_punchType = type;
                m_params.m_attackTime = current.GetAttackTimeStart();
            }
            else
            {
                m_params.m_punchType = PunchType.None;
                m_params.m_attackTime = -1.0f;
            }
        }
    }

    #endregion
}
