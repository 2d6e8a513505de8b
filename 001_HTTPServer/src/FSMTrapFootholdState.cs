/*
 * Holds an AI character caught in a foothold trap and, after a delay, advances the trap out of its
 * shivering state. On start, the state takes the character's last trap as a TrapFoothold and
 * schedules a free time. Tick advances the trap once that time is reached. The state finishes when
 * the trap reports TrapFoothold.State.Number.
 */
using System;
using UnityEngine;

/// <summary>
/// FSM Стадия капкана.
/// </summary>
[Serializable]
public class FSMTrapFootholdState : FSMState
{
    #region Params

    [SerializeField] private float m_freeAITimeMin = 2.0f;
    [SerializeField] private float m_freeAITimeMax = 5.0f;
    private float m_freeEventTime;
    private TrapFoothold m_trapFoothold;

    #endregion

    //##############################################################################################################################

    #region Constructors

    public FSMTrapFootholdState() : base() { }
    public FSMTrapFootholdState(string name) : base(name) { }

    #endregion

    //##############################################################################################################################

    #region Virtual methods

    /// <summary>
    /// Is finished?
    /// </summary>
    public override bool IsFinished()
    {
        return m_trapFoothold.GetState() == TrapFoothold.State.Number;
    }

    /// <summary>
    /// Is transit method
    /// </summary>
    public override bool IsTransit()
    {
        return false;
    }

    /// <summary>
    /// Called when state is started
    /// </summary>
    public override void OnStateStarted()
    {
        base.OnStateStarted();
        m_trapFoothold = GetCallback().GetChar().GetLastTrap() as TrapFoothold;

        // A higher reaction shortens the delay. With the defaults of 2 and 5 seconds, reaction 1
        // gives 2, reaction 0.5 gives 3.5 and reaction 0 gives 5.
        float timeAI = m_freeAITimeMin + (m_freeAITimeMax - m_freeAITimeMin) * (1.0f - GetCallback().GetController().GetReaction());
        m_freeEventTime = Time.time + timeAI;
    }

    /// <summary>
    /// Tick
    /// </summary>
    public override void Tick(float delta)
    {
        if (m_trapFoothold == true && Time.time >= m_freeEventTime)
        {
            // Only a shivering trap is advanced, so ticks after it has moved on leave it alone.
            if (m_trapFoothold.GetState() == TrapFoothold.State.Shivering)
                m_trapFoothold.IncreaseState();
        }
    }

    #endregion
}
