/*
 * Triggers when the controller's target is a living character. A missing target, a target that
 * holds no character, or a dead character all return false.
 */
using System;
using UnityEngine;

/// <summary>
/// FSM Таргет на персе?
/// </summary>
[Serializable]
public class FSMTargetCharacterExistRule : FSMRule
{
    #region Constructors

    /// <summary>
    /// FSM Цель сушествует?
    /// </summary>
    /// <param name="name">Имя</param>
    public FSMTargetCharacterExistRule(string name) : base(name) { }

    #endregion

    //##############################################################################################################################

    #region Virtual methods

    protected override bool CheckTriggered(FSMState state)
    {
        Target target = state.GetCallback().GetController().GetTarget();
        if (target == null)
            return false;

        Character character = target.GetCharacter();
        if (character == null)
            return false;

        // Only death is excluded: a fainted target still counts, unless its health also reports
        // dead.
        if (character.GetHealth().IsDead())
            return false;

        return true;
    }

    #endregion
}
