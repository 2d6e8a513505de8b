/*
 * Moves with a NavMesh agent. UpdateDirection gives the agent the target as its destination. The
 * agent may rotate the transform but not move it, and the transform's forward vector becomes the
 * character's direction. Tick clears any incomplete path before the base logic runs.
 * OnStateStarted must run first, since it fetches the agent.
 */
using System;
using UnityEngine;

[Serializable]
public class FSMNavMeshMoveState : FSMMoveState
{
    private NavMeshAgent m_agnet = null;

    public FSMNavMeshMoveState()
    {
    }
    public FSMNavMeshMoveState(string name) : base(name)
    {

    }

    public override void Tick(float delta)
    {
        if (m_agnet.pathStatus != NavMeshPathStatus.PathComplete)
        {
            m_agnet.ResetPath();
        }
        base.Tick(delta);
    }

    protected override void UpdateDirection()
    {
        m_agnet.SetDestination(m_target.GetPosition());
        GetCallback().GetChar().SetDirection(GetCallback().GetChar().GetTransform().forward);
    }

    public override void OnStateStarted()
    {
        base.OnStateStarted();
        m_agnet = GetCallback().GetController().GetNavMeshAgent();
        m_agnet.updatePosition = false;
        m_agnet.updateRotation = true;
    }

    public override void OnStateFinished()
    {
        m_agnet.updatePosition = false;
        m_agnet.updateRotation = false;

        m_agnet = null;

        base.OnStateFinished();
    }
};
