/*
 * Plays a short idle action for a human character, chosen by the weapon it is holding. When the
 * state starts, it reads the character's arming type and takes the first configured Action entry
 * for that arming type. It then sends one of that entry's actions to the controller. The state
 * ends when the character leaves its funny state, and it is never a transit state.
 */
using System;
using UnityEngine;

#region Serializable classes and structures

[Serializable]
public class FSMNeutralFunnyState : FSMState
{
    [Serializable]
    public class Action
    {
        public CharacterHuman.ArmingType m_weapon;
        /// <summary>
        /// These are the candidate actions for this arming type. When there is more than one, each
        /// start of the state picks one at random.
        /// </summary>
        public CharacterStateControllerHuman.Action[] m_action;

    }

    [SerializeField] private Action[] m_actions;

    #endregion

    //##############################################################################################################################

    #region Constructors

    public FSMNeutralFunnyState(string name) : base(name)
    {
    }

    #endregion

    //##############################################################################################################################
    //##############################################################################################################################

    #region Checks

    /// <summary>
    /// Is finished?
    /// </summary>
    public override bool IsFinished()
    {
        // The end of the state is driven by the character rather than a timer: the state lasts
        // while StateIsFunny stays true.
        return !GetCallback().GetChar().StateIsFunny();
    }

    /// <summary>
    /// Is transit
    /// </summary>
    public override bool IsTransit()
    {
        return false;
    }

    #endregion

    //##############################################################################################################################

    #region Virtual methods

    /// <summary>
    /// On state started
    /// </summary>
    public override void OnStateStarted()
    {
        base.OnStateStarted();

        CharacterHuman cuurHuman = GetCallback().GetChar() as CharacterHuman;
        // Only humans have an arming type, so any other character starts this state without
        // performing an action.
        if (cuurHuman == null)
            return;

        CharacterHuman.ArmingType currentArming = cuurHuman.GetArmingType();

        foreach (Action pair in m_actions)
        {
            if (pair.m_weapon != currentArming)
                continue;

            if (pair.m_action.Length > 1)
            {
                // Integer Random.Range excludes the upper bound, so with three actions the index
                // is 0, 1 or 2.
                int index = UnityEngine.Random.Range(0, pair.m_action.Length);
                GetCallback().GetController().DoAction(pair.m_action[index]);
            }
            else
            {
                GetCallback().GetController().DoAction(pair.m_action[0]);
            }

            // Only the first entry that matches the arming type is used; later entries with the
            // same arming type are ignored.
            break;
        }
    }

    #endregion
}
