/*
 * Triggers when the controller's target still points at something usable: a living character or,
 * when no character is set, a cutter that is not broken.
 */
using System;
using UnityEngine;

/// <summary>
/// FSM Таргет существует
/// </summary>
[Serializable]
public class FSMTargetExistRule : FSMRule
{
    #region Constructors

    /// <summary>
    /// Конструктор
    /// </summary>
    public FSMTargetExistRule(string name) : base(name) { }

    #endregion

    //##############################################################################################################################

    #region Virtual methods

    protected override bool CheckTriggered(FSMState state)
    {
        Target target = state.GetCallback().GetController().GetTarget();
        if (target == null)
            return false;

        Character character = target.GetCharacter();
        Cutter cutter = null;
        // The cutter is looked up only when there is no character, so a target that holds both is
        // judged by its character alone.
        if (character == null)
        {
            cutter = target.GetCutter();
            if (cutter == null)
                return false;
        }

        if (character != null && character.GetHealth().IsDead())
            return false;

        if (cutter != null && cutter.IsBroken())
            return false;

        return true;
    }

    #endregion
}
