using System;
using UnityEngine;

#region Serializable classes and structures

/// <summary>
/// FSM Нажать кнопку выключения ловушек
/// </summary>
[Serializable]
public class FSMPressTrapButtonState : FSMState
{
    /// <summary>
    /// Seconds the state is held after the trap button is pressed.
    /// </summary>
    [SerializeField] private float m_pressTime = 0.5f;

    #endregion

    //##############################################################################################################################

    #region Constructors

    public FSMPressTrapButtonState(string name) : base(name) { }

    #endregion

    //##############################################################################################################################

    #region Virtual methods

    /// <summary>
    /// On state is finished?
    /// </summary>
    public override bool IsFinished()
    {
        // Held for m_pressTime after the single press on start.
        return GetActiveTime() >= m_pressTime;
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
        GetCallback().GetController().PressTrapButton();
    }

    #endregion
}
