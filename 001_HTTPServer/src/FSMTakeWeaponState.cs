using System;
using UnityEngine;

#region Serializable classes and structures

/// <summary>
/// FSM Берем оружие
/// </summary>
[Serializable]
public class FSMTakeWeaponState : FSMState
{
    /// <summary>
    /// Seconds to hold after the take-weapon command.
    /// </summary>
    public float m_takeTime = 0.5f;

    #endregion

    //##############################################################################################################################

    #region Constructors

    public FSMTakeWeaponState(string name) : base(name) { }

    #endregion

    //##############################################################################################################################

    #region Virtual methods

    /// <summary>
    /// On state is finished?
    /// </summary>
    public override bool IsFinished()
    {
        // The command is sent once on start. The state then holds for m_takeTime.
        return GetActiveTime() >= m_takeTime;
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

        GetCallback().GetController().TakeWeapon();
    }

    #endregion
}
