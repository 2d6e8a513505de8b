/*
 * Holds the character in warm-up: every tick calls the controller's WarmUp, and the state never
 * finishes or transits by itself.
 */
using UnityEngine;

public class FSMBerserkerLimperingState : FSMState
{
    public FSMBerserkerLimperingState(string name)
        : base(name)
    { }

    public override bool IsFinished()
    {
        return false;
    }

    public override bool IsTransit()
    {
        return false;
    }

    public override void Tick(float delta)
    {
        base.Tick(delta);

        GetCallback().GetController().WarmUp();
    }
}
