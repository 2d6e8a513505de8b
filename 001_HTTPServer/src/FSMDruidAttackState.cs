/*
 * On start, issues one attack chosen by the druid's arming type and plays a voice line. The state
 * counts as finished as soon as the character is no longer in an attacking state.
 */
using System;
using UnityEngine;

///<summary> Состояние атаки друидом </summary>
[Serializable]
public class FSMDruidAttackState : FSMState
{
    public FSMDruidAttackState(string name) : base(name)
    {
    }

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
        CharacterDruid character = GetCallback().GetChar() as CharacterDruid;
        // The sword-staff arming uses only Attack1; any other arming type picks among three
        // attacks.
        if (character.GetArmingType() == CharacterDruid.ArmingType.SwordStaff)
        {
            Stage1Attack();
        }
        else
        {
            Stage2Attack();
        }
        character.PlayVoice(VoiceController.VoiceType.AIGetPowerfullHit);
    }

    private void Stage1Attack()
    {
        GetCallback().GetController().Attack1();
    }

    private void Stage2Attack()
    {
        // The integer Random.Range excludes 3, giving 0, 1 or 2 with equal odds, so the default
        // case is not taken.
        switch (UnityEngine.Random.Range(0, 3))
        {
            case 0:
                GetCallback().GetController().Attack1();
                break;

            case 1:
                GetCallback().GetController().Attack2();
                break;

            case 2:
                GetCallback().GetController().Attack3();
                break;

            default:
                break;
        }
    }
};
