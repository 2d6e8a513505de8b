/*
 * State that starts the controller's special attack and stays active while the CharacterKolhid
 * still has a QTE human; it finishes when GetQTEHuman returns null.
 */
using UnityEngine;

public class FSMKolhidSpecialAttackState : FSMState
{
    public FSMKolhidSpecialAttackState(string name) : base(name) {}

    public override bool IsFinished()
    {
        CharacterKolhid ki = GetCallback().GetChar() as CharacterKolhid;

        return ki.GetQTEHuman() == null;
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
