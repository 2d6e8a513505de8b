/*
 * Maintains associations between characters and the 'up' buttons of cutters, and always passes.
 * Each check first clears the associations of every up button on every cutter from CutterManager.
 * It then decides whether slots apply: with exactly two cutters, each needs exactly one opponent
 * and their two up buttons must share a name; otherwise every cutter needs exactly two opponents.
 * When that holds, the character claims the first up button of its opponent's cutter, or is
 * retargeted to the player if another character holds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class FSMCheckCutterSlotRule : FSMRule
{
    private bool m_upButtonEqualsChecked;
    private bool m_upButtonEquality;

    public FSMCheckCutterSlotRule( string name ) : base( name )
    {
    }

    protected override bool CheckTriggered( FSMState state )
    {
        // Check cutter associated
        List< Cutter > cutters = SingletonManual< CutterManager >.Instance.GetCutters();
        Distributor    d       = SingletonManual< Distributor >.Instance;

        AssocButtons( cutters );

        /* Attach to not attached cutter */
        bool check = false;
        if ( cutters.Count == 2 )
        {
            // If player has 2 cutters and 'up' slots are equal, attach
            bool upButtonsEqual = CheckEqualityButtons( cutters );
            check = cutters.TrueForAll( ( Cutter item ) => { return d.GetOpponentsCount( item ) == 1; } ) && upButtonsEqual;

        }
        else
        {
            // TrueForAll returns true for an empty list, so with no cutters at all this check
            // passes.
            check = cutters.TrueForAll( ( Cutter item ) => { return d.GetOpponentsCount( item ) == 2; } );
        }

        if ( check )
        {
            Character character  = state.GetCallback().GetChar();
            Cutter    cutter     = character.GetOpponent().GetCutter();
            List< CutterButton > buttons = GetUpButtons( cutter );

            // Check slot
            CutterButton first = buttons.First();
            if ( d.GetCharacterAssoc( first ) == null )
            {
                d.SetCharacterAssoc( first, character );
            }
            else if ( d.GetCharacterAssoc( first ) != character )
            {
                d.SetTarget( state.GetCallback().GetChar(), SingletonManual<CharacterManager>.Instance.GetPlayer() );
            }
        }

        // The result is constant; the rule's effect lies in the association and targeting calls
        // above.
        return true;
    }

    private void AssocButtons( List< Cutter > cutters )
    {
        Distributor d = SingletonManual<Distributor>.Instance;

        foreach ( Cutter cutter in cutters )
        {
            List< CutterButton > buttons = GetUpButtons( cutter );
            foreach ( CutterButton button in buttons )
            {
                // Every non-null association is reset to null before any claim is made in the same
                // check.
                if ( d.GetCharacterAssoc( button ) != null )
                {
                    d.SetCharacterAssoc( button, null );
                }
            }
        }
    }

    /// <summary>
    /// Keeps only the buttons whose GetUpType is true, in the order ButtonManager returns them.
    /// </summary>
    private List< CutterButton > GetUpButtons( Cutter cutter )
    {
        // Get cutter buttons
        return SingletonManual< ButtonManager >.Instance.GetButtonsByCutter( cutter ).Where( ( item ) => { return item.GetUpType(); } ).ToList(); 
    }

    private bool CheckEqualityButtons( List< Cutter > cutters )
    {
        // The equality is computed once per rule instance and cached, so later changes to the
        // cutters' buttons are not seen.
        if ( !m_upButtonEqualsChecked )
        {
            List< CutterButton > buttons = new List< CutterButton >();
            foreach ( Cutter cutter in cutters )
            {
                buttons.AddRange( SingletonManual< ButtonManager >.Instance.GetButtonsByCutter( cutter ) );
            }

            List< CutterButton > upButtons = buttons.Where( ( item ) => { return item.GetUpType(); } ).ToList();
            // With anything other than exactly two up buttons the cached result stays false, which
            // blocks the two-cutter branch.
            if ( upButtons.Count == 2 )
            {
                m_upButtonEquality = upButtons[0].name.Equals( upButtons[1].name );
            }

            m_upButtonEqualsChecked = true;
        }

        return m_upButtonEquality;
    }
}
