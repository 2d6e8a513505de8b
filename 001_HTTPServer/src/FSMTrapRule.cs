/*
 * Triggers while our own character is in its trap state, as reported by StateIsTrap on every
 * check.
 */
using System;
using UnityEngine;

/// <summary>
/// FSM Правило ловушки
/// </summary>
[Serializable]
public class FSMTrapRule : FSMRule
{
    #region Constructors

    /// <summary>
    /// Конструктор
    /// </summary>
    public FSMTrapRule(string name) : base(name) { }

    #endregion

    //##############################################################################################################################

    #region Virtual methods

    protected override bool CheckTriggered(FSMState state)
    {
        return state.GetCallback().GetChar().StateIsTrap();
    }

    #endregion
}
