/*
 * Keeps the character in place and turned toward a target. It never finishes, and each Tick with a
 * valid target sets the character's direction to the horizontal unit vector toward it. SetTarget
 * must be called before ticking.
 */
using System;
using UnityEngine;

[Serializable]
public class FSMIdleState : FSMState
{
    private PositionProvider m_target = null;

    public FSMIdleState()
    {
    }
    public FSMIdleState(string name) : base(name)
    {

    }
    public override bool IsFinished()
    {
        return false;
    }

    public override bool IsTransit()
    {
        return false;
    }

    public void SetTarget(PositionProvider target)
    {
        m_target = target;
    }

    public override void Tick(float delta)
    {
        base.Tick(delta);

        if (!m_target.IsValid())
        {
            return;
        }

        Vector3 eneryPos = m_target.GetPosition() - GetCallback().GetChar().GetPosition();
        eneryPos.y = 0;
        eneryPos.Normalize();
        GetCallback().GetChar().SetDirection(eneryPos);
    }
};
