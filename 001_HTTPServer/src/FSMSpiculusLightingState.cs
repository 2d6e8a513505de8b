/*
 * Lightning state that asks the controller to cast speed on start and finishes once the character
 * leaves its lightning state.
 */
using UnityEngine;

public class FSMSpiculusLightingState : FSMState
{
    public FSMSpiculusLightingState(string name) : base(name) {}

    public override bool IsFinished()
    {
        return !GetCallback().GetChar().StateIsLightning();
    }

    public override bool IsTransit()
    {
        return false;
    }

    public override void OnStateStarted()
    {
        base.OnStateStarted();

        GetCallback().GetController().CastSpeed();
    }
}
