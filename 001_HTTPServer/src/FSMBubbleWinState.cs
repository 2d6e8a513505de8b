/*
 * Plays a win taunt. On start it plays a voice line and clears its flags. Each tick then issues
 * the Win command until the character's win state has been seen to start and then end.
 */
using System;
using UnityEngine;

[Serializable]
public class FSMBubbleWinState : FSMBubbleState
{
    private bool m_started;
    private bool m_finished;

    public FSMBubbleWinState()
    {
    }

    public FSMBubbleWinState( string name ) :  base( name ) 
    {
    }

    public override bool IsFinished()
    {
        return m_finished;
    }

    public override bool IsTransit()
    {
        return false;
    }

    public override void Tick( float delta )
    {
        base.Tick( delta );

        bool win = GetCallback().GetChar().StateIsWin();
        if ( win )
        {
            m_started = true;
        }
        else if ( m_started )
        {
            m_finished = true;
        }
        
        if ( !m_finished )
        {
            GetCallback().GetController().Win();
        }
    }

    public override void OnStateStarted()
    {
        base.OnStateStarted();

        GetCallback().GetChar().PlayVoice( VoiceController.VoiceType.TargetRunAway );

        m_finished = false;
        m_started  = false;
    }

}
