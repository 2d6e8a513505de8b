/*
 * Decides at randomized intervals whether the character should go on the offensive. Tick counts
 * down an idle timer. When it runs out, the timer is re-armed from the current aggression. Then,
 * unless the character is attacking, out of breath, at zero aggression, or its opponent's own
 * target is stunned, a random roll against that aggression sets the flag that CheckTriggered
 * reports. SetActive re-arms the timer and clears the flag.
 */
using UnityEngine;
using System;

[Serializable]
public class FSMAggressionRule : FSMRule
{
    [SerializeField]
    private float m_baseIdle;

    public float m_idle = 1.0f;
    private float m_idleTime;
    private bool m_triggered;

    public FSMAggressionRule()
    {

    }

    public FSMAggressionRule( string name ) : base( name )
    {
    }

    public override void SetActive( bool active, FSMState state )
    {
        base.SetActive( active, state );

        ResetIdle();

        m_triggered = false;
    }

    public override void Tick( FSMState state, float delta )
    {
        base.Tick( state, delta );

        m_idleTime -= delta;

        if ( m_idleTime > 0.0f )
        {
            return;
        }

        ResetIdle();

        Character character = GetState().GetCallback().GetChar();
        if ( character.StateIsAttacking() )
        {
            return;
        }

        // These early returns, and the ones below, leave m_triggered at its previous value; only
        // SetActive or a completed roll changes it.
        if ( character.GetStamina().IsBreathing() || character.StateIsBreathing() )
        {
            return;
        }

        float aggression = GetAggression();
        if ( aggression == 0.0f )
        {
            return;
        }

        Character opp = character.GetOpponent().GetCharacter();
        if ( opp != null && opp.GetOpponent() != null && opp.GetOpponent().GetCharacter() && opp.GetOpponent().GetCharacter().StateIsStunning() )
        {
            return;
        }

        float rand = UnityEngine.Random.Range( 0.0f, 1.0f );
        m_triggered = ( rand <= aggression );
    }

    private float GetAggression()
    {
        Character character = GetState().GetCallback().GetChar();

        float baseAggression = GetState().GetCallback().GetController().GetAggression();
        // Aggression scales with the stamina fraction: controller aggression 0.8 at 50 of 100
        // stamina gives 0.4.
        float staminaCoeff = character.GetStamina().GetCurrentStamina() / character.GetStamina().GetMaxStamina();
        return baseAggression * staminaCoeff;
    }

    protected override bool CheckTriggered( FSMState state )
    {
        return m_triggered;
    }

    private void ResetIdle()
    {
        // Higher aggression shortens the wait: base 0.5, m_idle 1 and aggression 0.25 give 0.5 +
        // (1 - 0.25) = 1.25 seconds.
        m_idleTime = m_baseIdle + ( m_idle - m_idle * GetAggression() );
    }
}
