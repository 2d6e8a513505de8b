/*
 * Base for a character's state controller: it stores a status, a move target and an opponent
 * target, and subclasses supply the character. Setting a move point clears the opponent target. In
 * multiplayer real-time mode a target change only raises EventMPChangeTargetOpp, and the field is
 * written only by a call with mpForce set.
 */
using System;
using UnityEngine;

public abstract class CharacterStateController : MonoBehaviour
{
    public event Action<Character, Target> EventMPChangeTargetOpp; 

    public enum Status
    {
        Normal = 0,
        Idle,
        MoveToPoint,
    }

    protected abstract Character GetCharacterInside();

    protected Status m_status;
    // Base
    private Target m_targetOpp;
    // Move to point
    private MoveTargetProvider m_point = new MoveTargetProvider();

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public virtual void DebugDraw()
    {
    }

    public Character GetCharacter()
    {
        return GetCharacterInside();
    }
    public MoveTargetProvider GetMovePoint()
    {
        return m_point;
    }

    public Status GetStatus()
    {
        return m_status;
    }

    public bool IsMoveToPoint
    {
        get { return this.m_status == Status.MoveToPoint; }
    }

    public bool IsRunToTarget
    {
        get { return !(this.TargetOpp == null); }
    }

    public Target TargetOpp
    {
        get { return m_targetOpp; }
        set { SetTargetOpp(value); }
    }

    protected void LookToPoint()
    {
        if (!m_point.IsValid()) return;

        // Get dir
        Vector3 dir = m_point.GetPosition() - GetCharacter().GetPosition();
        dir.y = 0f;
        dir.Normalize();

        // Set dir
        GetCharacter().SetDirection(dir);
    }


    public virtual void SetMovePoint(GameObject point)
    {
        // Clearing the opponent first means a character heading for a point no longer counts as
        // running to a target, except in multiplayer real-time mode, where the clear only raises
        // the event.
        TargetOpp = null;
        m_point.SetTarget(point);
    }

    public virtual void SetMovePoint(GameObject point, bool run)
    {
        TargetOpp = null;
        m_point.SetTarget(point, run);
    }

    public void SetStatus(Status status)
    {
        m_status = status;
    }

    public void SetTargetOpp(Target targetOpp, bool mpForce = false)
    {
        // Setting the same target again does nothing and raises no event.
        if (ReferenceEquals(m_targetOpp, targetOpp))
            return;

        if (!mpForce && SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
        {
            EventMPChangeTargetOpp.SafeInvoke(GetCharacter(), targetOpp);
            return;
        }

        m_targetOpp = targetOpp;
    }

    public virtual float StateBlock()
    {
        return 0.0f;
    }
}
