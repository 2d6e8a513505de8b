/*
 * Holds a block by re-issuing the Block command on every tick until the state has been active for
 * m_blockTime seconds (2 by default).
 */
using UnityEngine;
using System;

[Serializable]
public class FSMBlockState : FSMState
{
    public float m_blockTime = 2.0f;

    public FSMBlockState()
    {
    }

    public FSMBlockState( string name ) : base( name ) 
    {
    }

    public override bool IsFinished()
    {
        return ( GetActiveTime() >= m_blockTime );
    }

    public override bool IsTransit()
    {
        return false;
    }

    public override void Tick( float delta )
    {
        base.Tick( delta );

        GetCallback().GetController().Block();
    }
}
