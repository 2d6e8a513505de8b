/*
 * State that tells the controller to win on start and never reports itself as finished or transit.
 */
using UnityEngine;

public class FSMSpiculusStartQTEState : FSMState
{
    public FSMSpiculusStartQTEState(string name) : base(name)
    {}

    public override bool IsTransit()
    {
        return false;
    }

    public override bool IsFinished()
    {
        return false;
    }

    public override void OnStateStarted()
    {
        base.OnStateStarted();
        GetCallback().GetController().Win();
    }
}
