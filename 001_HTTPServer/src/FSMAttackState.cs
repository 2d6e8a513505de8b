/*
 * Launches one random directional attack when the state starts and stays in the state until the
 * character stops attacking.
 */
using UnityEngine;
using System;

[Serializable]
public class FSMAttackState : FSMState
{
    public FSMAttackState()
    {

    }

    public FSMAttackState( string name ) : base( name )
    {
    }

    public override bool IsFinished()
    {
        // Finished as soon as the character no longer reports an attacking state.
        return ( !GetCallback().GetChar().StateIsAttacking() );
    }

    public override bool IsTransit()
    {
        return false;
    }

    public override void OnStateStarted()
    {
        base.OnStateStarted();

        // Integer Random.Range excludes the upper bound, so the value is 0 to 5, each of the six
        // attacks is equally likely, and the default case is not reached.
        switch ( UnityEngine.Random.Range( 0, 6 ) )
        {
            case 0:
                GetCallback().GetController().AttackR();
                break;
            case 1:
                GetCallback().GetController().AttackDR();
                break;
            case 2:
                GetCallback().GetController().AttackUR();
                break;
            case 3:
                GetCallback().GetController().AttackL();
                break;
            case 4:
                GetCallback().GetController().AttackDL();
                break;
            case 5:
                GetCallback().GetController().AttackUL();
                break;
            default:
                break;
        }
    }

    public override void OnStateFinished()
    {
        base.OnStateFinished();
    }
}
