/*
 * Issues the controller's special attack once on start, then stays active until the berserker no
 * longer has a QTE human.
 */
using UnityEngine;

public class FSMBerserkerSpecialAttackState : FSMState
{
    public FSMBerserkerSpecialAttackState(string name)
        : base(name)
    { }

    public override bool IsFinished()
    {
        CharacterBerserker character = GetCallback().GetChar() as CharacterBerserker;
        return (character.GetQTEHuman() == null);
    }

    public override bool IsTransit()
    {
        return false;
    }

    public override void OnStateStarted()
    {
        base.OnStateStarted();

        GetCallback().GetController().AttackSpecial();
    }
}
