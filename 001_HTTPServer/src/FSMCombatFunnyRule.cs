/*
 * Fires when the character has stayed, for m_cooldown seconds in a row, both healthy enough and
 * within a distance band of the position given by SetTo. Tick accumulates the time. CheckTriggered
 * resets it whenever health drops below m_minHealth or the distance leaves the range m_minDistance
 * to m_maxDistance, and again after firing.
 */
using UnityEngine;
using System;

[Serializable]
public class FSMCombatFunnyRule : FSMRule
{
    [SerializeField]
    private float m_cooldown;

    [SerializeField]
    private float m_maxDistance;

    [SerializeField]
    private float m_minDistance;

    [SerializeField]
    private float m_minHealth;

    private PositionProvider m_to;

    protected float m_current;

    public FSMCombatFunnyRule()
    {
    }

    public FSMCombatFunnyRule( string name ) : base( name ) 
    {
    }

    public override void SetActive( bool active, FSMState state )
    {
        base.SetActive( active, state );

        m_current = 0.0f;
    }

    public void SetTo( PositionProvider to )
    {
        m_to = to;
    }

    public override void Tick( FSMState state, float delta )
    {
        base.Tick( state, delta );

        m_current += delta;
    }

    protected override bool CheckTriggered( FSMState state )
    {
        float hp = GetState().GetCallback().GetChar().GetHealth().GetCurrentHealthInPercent();
        if ( hp < m_minHealth )
        {
            m_current = 0.0f;
            return false;
        }

        // Distance to target
        Vector3 curPos  = GetState().GetCallback().GetChar().GetPosition();
        // m_to has to be set through SetTo before the first check.
        Vector3 destPos = m_to.GetPosition();
        float   dist    = Vector3.Distance( curPos, destPos );

        if ( dist < m_minDistance || dist > m_maxDistance )
        {
            m_current = 0.0f;
            return false;
        }

        // With a cooldown of 3, the character needs 3 uninterrupted eligible seconds; any
        // ineligible check above starts the count over.
        if ( m_current < m_cooldown )
        {
            return false;
        }

        m_current = 0.0f;
        return true;
    }
}
