/*
 * Triggers while our character's position lies inside the bounds of the collider given through
 * SetCollider. SetCollider must be called before the first check.
 */
using System;
using UnityEngine;

/// <summary>
/// FSM Троггер указанный rule
/// </summary>
public class FSMTriggerRule : FSMRule
{
    private Collider m_collider;
    //--------------------------------------------------------------------------------------------------------------------------

    #region Constructors

    /// <summary>
    /// FSM Троггер
    /// </summary>
    /// <param name="name">Имя</param>
    public FSMTriggerRule(string name) : base(name) { }

    #endregion

    //--------------------------------------------------------------------------------------------------------------------------
    public void SetCollider(Collider collider)
    {
        m_collider = collider;
    }

    protected override bool CheckTriggered(FSMState state)
    {
        Vector3 pos = GetState().GetCallback().GetChar().GetPosition();
        // Bounds is the collider's world-space axis-aligned box, so for a rotated or round
        // collider some points outside its shape still count as inside.
        return m_collider.bounds.Contains(pos);
    }
}
