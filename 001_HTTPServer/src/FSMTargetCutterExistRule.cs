/*
 * Triggers when the controller's target is a cutter that is not broken. A target without a cutter,
 * such as a character target, returns false.
 */
using System;
using UnityEngine;

/// <summary>
/// FSM Таргет на серкуляре?
/// </summary>
[Serializable]
public class FSMTargetCutterExistRule : FSMRule
{
    #region Constructors

    /// <summary>
    /// FSM Цель циркулярка сушествует?
    /// </summary>
    /// <param name="name">Имя</param>
    public FSMTargetCutterExistRule(string name) : base(name) { }

    #endregion

    //##############################################################################################################################

    #region Virtual methods

    protected override bool CheckTriggered(FSMState state)
    {
        Target target = state.GetCallback().GetController().GetTarget();
        if (target == null)
            return false;

        Cutter cutter = target.GetCutter();
        if (cutter == null)
            return false;

        // A broken cutter is treated the same as having no cutter.
        if (cutter.IsBroken())
            return false;

        return true;
    }

    #endregion
}
