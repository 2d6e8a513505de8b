/*
 * Triggers while our character's state controller reports the status fixed at construction; that
 * status is appended to the rule name, so each status gives its own name.
 */
using UnityEngine;

/// <summary>
/// FSM стуатуса правило
/// </summary>
public class FSMStatusRule : FSMRule
{
    CharacterStateController.Status m_status;

    #region Constructors

    public FSMStatusRule(string name, CharacterStateController.Status status) : base(name + status)
    {
        m_status = status;
    }

    #endregion

    protected override bool CheckTriggered(FSMState state)
    {
        return state.GetCallback().GetChar().GetStateController().GetStatus() == m_status;
    }
}
