/*
 * Passes only when several conditions all hold. The inherited random check must succeed. The
 * character must be at or above m_winHealth percent health (50 by default). It must be in a
 * one-on-one fight whose controller target is the player. The Distributor must confirm that the
 * player targets this character back.
 */
using UnityEngine;
using System;

[Serializable]
public class FSMBubbleWinRule : FSMRandomRule
{
    [SerializeField]
    private float m_winHealth = 50.0f;

    public FSMBubbleWinRule()
    {
    }

    public FSMBubbleWinRule( string name ) : base( name )
    {
    }

    protected override bool CheckTriggered( FSMState state )
    {
        // The random gate runs first, so a failed roll skips the remaining checks.
        if ( !base.CheckTriggered( state ) )
        {
            return false;
        }

        // Check our hp
        if ( GetState().GetCallback().GetChar().GetHealth().GetCurrentHealthInPercent() < m_winHealth )
        {
            return false;
        }

        // Health at or above the threshold passes: with the default 50, a character at 50 percent
        // continues while one at 49 has returned false above.
        Distributor dist = SingletonManual<Distributor>.Instance;

        // Check #1: One opponent?
        if ( dist.GetOpponentsCount( GetState().GetCallback().GetChar() ) > 1 )
        {
            return false;
        }

        // Check #2: Player involved?
        Target playerOpp = GetState().GetCallback().GetController().GetTarget();
        // A target with no character ends the check.
        if ( playerOpp.GetCharacter() == null )
        {
            return false;
        }
        if ( !playerOpp.GetCharacter().IsPlayer() )
        {
            return false;
        }

        // Check #3: We are player's opponent
        Character playerTarget = dist.GetTarget( playerOpp.GetCharacter() );
        // Reference comparison with our own character.
        if ( playerTarget != GetState().GetCallback().GetChar() )
        {
            return false;
        }

        return true;
    }
}
