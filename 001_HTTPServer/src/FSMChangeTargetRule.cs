/*
 * Switches the character's target to whoever has been hurting it most. While active, the rule
 * listens for punches on its own character. The first qualifying punch opens a window of m_time
 * seconds, during which each attacker's damage is summed as a fraction of max health. When the
 * window closes, the living attacker with the largest share becomes the target through the
 * Distributor, if that share reaches m_damage. The flag is also set at once if the controller's
 * target character or cutter changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FSMChangeTargetRule : FSMRule
{
    [SerializeField]
    private float m_time = 2.0f;

    [SerializeField]
    private float m_damage = 0.15f;

    private bool           m_running;
    private bool           m_triggered;
    private float          m_checkTime;
    private Character      m_ourCharacter;
    private Character      m_targetCharacter;
    private Cutter         m_targetCutter;
    /// <summary>
    /// Attacker mapped to summed damage as a fraction of our max health; cleared after each window
    /// and on SetActive.
    /// </summary>
    private Dictionary< Character, float > m_targets = new Dictionary< Character, float >();

    public FSMChangeTargetRule()
    {
    }

    public FSMChangeTargetRule( string name ) : base( name )
    {
    }

    public override void SetActive( bool active, FSMState state )
    {
        base.SetActive( active, state );

        if ( active )
        {
            m_ourCharacter = state.GetCallback().GetChar();
            // The handler is subscribed on activation and removed on deactivation through the
            // stored character, so the same instance is unsubscribed.
            m_ourCharacter.EventCharacterPunched += OnCharacterPunched;

            Target opponent = state.GetCallback().GetController().GetTarget();
            if ( opponent != null )
            {
                m_targetCharacter = opponent.GetCharacter();
                m_targetCutter    = opponent.GetCutter();
            }
        }
        else
        {
            m_ourCharacter.EventCharacterPunched -= OnCharacterPunched;
            m_ourCharacter     = null;
            m_targetCharacter  = null;
            m_targetCutter     = null;
        }

        m_running     = false;
        m_triggered   = false;
        m_checkTime   = 0.0f;
        m_targets.Clear();
    }

    public override void Tick( FSMState state, float delta )
    {
        base.Tick( state, delta );

        // Check if target changed
        {
            Target opponent = state.GetCallback().GetController().GetTarget();
            if ( opponent != null )
            {
                // Any change of target since activation triggers immediately and skips the damage
                // window.
                if ( m_targetCharacter != opponent.GetCharacter() ||
                     m_targetCutter    != opponent.GetCutter() )
                {
                    m_triggered = true;
                    return;
                }
            }
        }

        if ( !m_running )
        {
            return;
        }

        // The window's clock advances only while running, that is from the first qualifying punch
        // on.
        m_checkTime += delta;
        if ( m_checkTime < m_time )
        {
            return;
        }

        // Check opponents
        Character minCharacter       = null;
        float     minCharacterDamage = -1.0f;
        // Despite the variable names, the loop keeps the largest share: starting from -1, any
        // living attacker with a strictly higher value replaces the pick, so on a tie the first
        // one found stays.
        foreach ( var pair in m_targets )
        {
            float dmg  = pair.Value;
            if ( dmg > minCharacterDamage )
            {
                if ( !pair.Key.GetHealth().IsDead() )
                {
                    minCharacterDamage = dmg;
                    minCharacter       = pair.Key;
                }
            }
        }

        // Our own character is never chosen; with the default threshold, an attacker at 0.2
        // becomes the target and one at 0.1 does not.
        if ( minCharacter != m_ourCharacter )
        {
            if ( minCharacterDamage >= m_damage )
            {
                SingletonManual<Distributor>.Instance.SetTarget( state.GetCallback().GetChar(), minCharacter );
                m_triggered = true;
            }
        }

        // The window resets whether or not a switch happened.
        m_running   = false;
        m_checkTime = 0.0f;
        m_targets.Clear();
    }

    protected override bool CheckTriggered( FSMState state )
    {
        return m_triggered;
    }

    /* Event handlers */
    public void OnCharacterPunched( Character current, Character attacker, Punchable.PunchInfo sendPunchInfo )
    {
        // Before a window is open, punches from the current target are ignored, so only another
        // character's hit can start one; once running, the current target's hits count too.
        if ( !m_running && m_targetCharacter == attacker )
        {
            return;
        }

        // Not opponent
        if ( attacker.GetOpponent() != null && attacker.GetOpponent().GetCharacter() != current )
        {
            return;
        }

        m_running = true;

        float damage = current.GetReceivePunch().GetSummaryImmediateDamage();
        if ( !m_targets.ContainsKey( attacker ) )
        {
            m_targets.Add( attacker, 0.0f );
        }
        // For example, 30 immediate damage against 200 max health adds 0.15, exactly the default
        // m_damage.
        m_targets[ attacker ] += ( damage / current.GetHealth().GetMaxHealth() );
    }
}
