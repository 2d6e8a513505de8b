/*
 * Hammer state that issues the controller's AttackD on start and finishes once the
 * CharacterSpiculus no longer has a QTE human.
 */
using UnityEngine;

public class FSMSpiculusHammerState : FSMState
{
    public FSMSpiculusHammerState(string name) : base(name) {}

    public override bool IsFinished()
    {
        CharacterSpiculus spiculus = GetCallback().GetChar() as CharacterSpiculus;

        return spiculus.GetQTEHuman() == null;
    }

    public override bool IsTransit()
    {
        return false;
    }

    public override void OnStateStarted()
    {
        base.OnStateStarted();

        GetCallback().GetController().AttackD();
    }

    public override void OnStateFinished()
    {
        base.OnStateFinished();
    }
}
