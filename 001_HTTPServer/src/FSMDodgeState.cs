/*
 * A one-shot dodge: IsFinished returns true, and Tick picks a dodge side from the punch type in
 * the parameters passed to SetParams.
 */
using System;
using UnityEngine;

[Serializable]
public class FSMDodgeState : FSMState
{
    private FSMReaction m_params; // This is used to select the dodge direction

    public FSMDodgeState()
    {
    }
    public FSMDodgeState(string name) : base(name)
    {

    }

    public void SetParams(FSMReaction param)
    {
        m_params = param;
    }

    public override bool IsFinished()
    {
        return true;
    }

    public override bool IsTransit()
    {
        return false;
    }

    // Performs a dodge from a list of available options
    public override void Tick(float delta)
    {
        base.Tick(delta);
        // Punches from the left or upper left are dodged to the left, and punches from the right
        // or upper right to the right. Any other punch type gets either side with even odds.
        // m_params must be set before the first Tick.
        switch (m_params.m_punchType)
        {
            case PunchType.MIDDLE_LEFT:
            case PunchType.UP_LEFT:
                GetCallback().GetController().DodgeLeft();
                break;
            case PunchType.MIDDLE_RIGHT:
            case PunchType.UP_RIGHT:
                GetCallback().GetController().DodgeRight();
                break;
            default:
                if (UnityEngine.Random.Range(0.0f, 1.0f) <= 0.5f)
                {
                    GetCallback().GetController().DodgeLeft();
                } 
                else
                {
                    GetCallback().GetController().DodgeRight();
                }
                break;
        }
    }
};
