/*
 * Waits before reacting to a recorded attack, timing the wait from the attack's start time minus a
 * randomized lead. On start, the state reads the FSMReaction given through SetParams, computes the
 * wait and hands it to the base wait state.
 */
using System;
using UnityEngine;

/// <summary>
/// FSM Реакция reaction
/// </summary>
[Serializable]
public class FSMReactionState : FSMWaitState
{
    #region Parametres

    [SerializeField] private float m_niceTime = 0.2f;
    [SerializeField] private float m_errorDelta = 0.1f;
    private FSMReaction m_params;

    #endregion

    //##############################################################################################################

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    public FSMReactionState() : base() { }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="name">Имя</param>
    public FSMReactionState(string name) : base(name) { }

    #endregion

    //##############################################################################################################################

    #region Set methods

    /// <summary>
    /// Set params
    /// </summary>
    /// <param name="param">Paramrtres</param>
    public void SetParams(FSMReaction param)
    {
        m_params = param;
    }

    #endregion

    //##############################################################################################################################

    #region Virtual methods

    /// <summary>
    /// On state start
    /// </summary>
    public override void OnStateStarted()
    {
        float reaction = GetCallback().GetController().GetReaction();
        // The window around m_niceTime narrows as reaction rises. With 0.2, 0.1 and reaction 0.5
        // it runs from 0.15 to 0.25; with reaction 1 it is exactly 0.2.
        float minNice = m_niceTime - m_errorDelta * (1.0f - reaction);
        float maxNice = m_niceTime + m_errorDelta * (1.0f - reaction);

        float timeAfter = UnityEngine.Random.Range(minNice, maxNice);
        // SetParams must have been called first. For example, an m_attackTime of 0.6 and a lead of
        // 0.2 give a 0.4 wait, and a lead larger than the attack time clamps the wait to 0.
        float waitTime = m_params.m_attackTime - timeAfter;
        if (waitTime < 0.0f)
            waitTime = 0.0f;

        SetTime(waitTime);
        base.OnStateStarted();
    }

    #endregion
}
