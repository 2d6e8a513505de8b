/*
 * Attack state for CharacterSpiculus. On start it picks an attack by arming type and plays the
 * powerful-hit voice, then stays active until the character is no longer attacking.
 */
using UnityEngine;
using System;

[System.Serializable]
public class FSMSpiculusAttackState : FSMState
{
    public FSMSpiculusAttackState(string name) : base(name) {}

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

        CharacterSpiculus character = GetCallback().GetChar() as CharacterSpiculus;

        // Spear, and any arming other than Sword, chooses Attack1 or Attack2 at random; Sword
        // always uses Attack2.
        if (character.GetArmingType() == CharacterSpiculus.ArmingType.Spear)
        {
            Stage1Attack();
        }
        else if (character.GetArmingType() == CharacterSpiculus.ArmingType.Sword)
        {
            Stage2Attack();
        }
        else
        {
            Stage3Attack();
        }


        character.PlayVoice(VoiceController.VoiceType.AIGetPowerfullHit);
    }

    void Stage1Attack()
    {
        // Integer Random.Range excludes its upper bound, so the result is 0 or 1, each about half
        // the time.
        switch (UnityEngine.Random.Range(0, 2))
        {
            case 0:
            GetCallback().GetController().Attack1();
            break;

            case 1:
            GetCallback().GetController().Attack2();
            break;
        }
    }

    void Stage2Attack()
    {
		GetCallback().GetController().Attack2();
    }

    void Stage3Attack()
    {
        switch (UnityEngine.Random.Range(0, 2))
        {
            case 0:
            GetCallback().GetController().Attack1();
            break;

            case 1:
            GetCallback().GetController().Attack2();
            break;
        }
    }
}
