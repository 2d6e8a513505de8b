using System;
using UnityEngine;

#region Serializable classes and structures

/// <summary>
/// FSM Нажать кнопку включения циркулярки
/// </summary>
[Serializable]
public class FSMPressCutterButtonState : FSMState
{
    /// <summary>
    /// Seconds the state is held after the button is pressed.
    /// </summary>
    [SerializeField] private float m_pressTime = 0.5f;

    #endregion

    //##############################################################################################################################

    #region Constructors

    public FSMPressCutterButtonState(string name) : base(name) { }

    #endregion

    //##############################################################################################################################

    #region Virtual methods

    /// <summary>
    /// On state is finished?
    /// </summary>
    public override bool IsFinished()
    {
        // The press happens once on start. The state then simply holds for m_pressTime.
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

        // press cutter button
        GetCallback().GetController().PressCutterButton();
    }

    #endregion
}
