/*
 * Random block trigger that, while the character is wounded, rolls against its own m_woundChance
 * instead of using the inherited random check.
 */
using UnityEngine;
using System;

[Serializable]
public class FSMBlockRule : FSMRandomRule
{
    [SerializeField]
    private float m_woundChance = 0.5f;

    public FSMBlockRule()
    {
    }

    public FSMBlockRule( string name ) : base( name ) 
    {
    }

    protected override bool CheckTriggered( FSMState state )
    {
        if ( state.GetCallback().GetChar().GetHealth().IsWound() )
        {
            // A zero chance short-circuits, so a wounded character never blocks.
            if ( m_woundChance == 0.0f )
            {
                return false;
            }

            float randomValue        = UnityEngine.Random.Range( 0.0f, 1.0f );
            // With the default 0.5, a roll of 0.3 succeeds and a roll of 0.7 fails.
            bool  chanceOfSuccessful = ( randomValue <= m_woundChance );

            return chanceOfSuccessful;
        }

        return base.CheckTriggered( state );
    }
}
