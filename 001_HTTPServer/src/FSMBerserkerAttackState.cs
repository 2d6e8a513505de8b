/*
 * Runs a single attack for a berserker when the state starts. The arming type selects the pool of
 * attacks, one attack is picked at random and issued through the controller, and then a voice line
 * plays. The state finishes as soon as the character leaves its attacking state, and it never
 * requests a transit.
 */
using UnityEngine;

[System.Serializable]
public class FSMBerserkerAttackState : FSMState
{
    public FSMBerserkerAttackState(string name)
        : base(name)
    { }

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

        CharacterBerserker character = GetCallback().GetChar() as CharacterBerserker;
        // With the axe the pool holds Attack1 and Attack2; any other arming type also allows
        // Attack3.
        if (character.GetArmingType() == CharacterBerserker.ArmingType.Axe)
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
        switch (Random.Range(0, 2))
        {
            case 0:
                GetCallback().GetController().Attack1();
                break;
            case 1:
                GetCallback().GetController().Attack2();
                break;
        }
    }

    private void Stage2Attack()
    {
        switch (Random.Range(0, 3))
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
        }
    }
}
