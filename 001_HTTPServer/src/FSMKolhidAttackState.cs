/*
 * Attack state for a CharacterKolhid: on start it issues an attack through the controller and
 * plays the powerful-hit voice, then stays active until the character leaves its attacking state.
 */
using System;
using UnityEngine;

[System.Serializable]
public class FSMKolhidAttackState : FSMState
{
    public FSMKolhidAttackState(string name) : base(name) {}

    public override bool IsFinished()
    {
        return !GetCallback().GetChar().StateIsAttacking();
    }

    public override bool IsTransit()
    {
        return false;
    }

    public override void OnStateStarted()
    {
        base.OnStateStarted();

        CharacterKolhid character = GetCallback().GetChar() as CharacterKolhid;

        // The arming type only selects which helper runs; both helpers issue the controller's
        // Attack1.
        if (character.GetArmingType() == CharacterKolhid.ArmingType.ClubShield)
        {
            Stage1Attack();
        }
        else
        {
            Stage2Attack();
        }


        character.PlayVoice(VoiceController.VoiceType.AIGetPowerfullHit);
    }

    void Stage1Attack()
    {
        GetCallback().GetController().Attack1();
    }

    void Stage2Attack()
    {
        GetCallback().GetController().Attack1();
    }
}
