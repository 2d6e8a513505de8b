/*
 * Shows one speech bubble effect above the character, picked at random from the m_bubbles effect
 * names, and finishes right away. After SetPlayerOnly(true), the bubble appears only if the
 * controller's current target is the player.
 */
using System;
using UnityEngine;

[Serializable]
public class FSMBubbleState : FSMState
{
    [SerializeField]
    private string[] m_bubbles;

    /// <summary>
    /// Effect offset from the character's transform, 2 units up by default.
    /// </summary>
    [SerializeField]
    private Vector3 m_offset = new Vector3( 0.0f, 2.0f, 0.0f );

    private bool m_playerOnly = false;

    public FSMBubbleState()
    {
    }

    public FSMBubbleState( string name ) :  base( name ) 
    {
    }

    public override bool IsFinished()
    {
        // Always finished, so the state ends right after OnStateStarted has played the effect.
        return true;
    }

    public override bool IsTransit()
    {
        return true;
    }

    public void SetPlayerOnly( bool only )
    {
        m_playerOnly = only;
    }

    public override void OnStateStarted()
    {
        base.OnStateStarted();

        if ( m_playerOnly )
        {
            Target opp = GetCallback().GetController().GetTarget();
            if ( opp.GetCharacter() == null )
            {
                return;
            }
            if ( !opp.GetCharacter().IsPlayer() )
            {
                return;
            }
        }

        // Integer Random.Range excludes the upper bound, so every index in the array can be
        // picked.
        int index  = UnityEngine.Random.Range( 0, m_bubbles.Length );
        // The name is resolved to an effect id through the EffectManager singleton before playing.
        int effect = SingletonGameObject<EffectManager>.Instance.GetEffectId( m_bubbles[ index ] );
        SingletonGameObject<EffectManager>.Instance.PlayEffect( effect, GetCallback().GetChar().GetTransform(), m_offset, Quaternion.identity, false, false, 0 );
    }
}
