/*
 * Runs one of the druid's scripted combos per visit to the state. OnStateStarted advances m_combo,
 * which persists between runs: it cycles through 1, 2, 3 with the SwordStaff arming type and
 * through 1, 2 otherwise. Tick requests that combo whenever the combo controller has nothing
 * queued next. The state finishes once the combo controller reports a penalty.
 */
using UnityEngine;

public class FSMDruidComboState : FSMState
{
    private enum Combo
    {
        Unknown = 0,
        Combo1 = 1,
        Combo2 = 2,
        Combo3 = 3,
    }

    /// <summary>
    /// Starts at Unknown, so the first run uses Combo1.
    /// </summary>
    private Combo m_combo = Combo.Unknown;

    public FSMDruidComboState( string name ) : base( name ) 
    {
    }

    public override bool IsFinished()
    {
        return GetCallback().GetChar().GetComboController().IsPenalty();
    }

    public override bool IsTransit()
    {
        return false;
    }

    public override void OnStateStarted()
    {
        base.OnStateStarted();

        CharacterDruid character = GetCallback().GetChar() as CharacterDruid;
        if ( character.GetArmingType() == CharacterDruid.ArmingType.SwordStaff )
        {
            m_combo++;
            if ( m_combo > Combo.Combo3 )
            {
                m_combo = Combo.Combo1;
            }

        }
        else
        {
            // Passing Combo2 wraps to Combo1, which also covers a previous SwordStaff run that
            // ended on Combo3.
            m_combo++;
            if ( m_combo > Combo.Combo2 )
            {
                m_combo = Combo.Combo1;
            }
        }

    }

    public override void Tick( float delta )
    {
        base.Tick( delta );

        if ( GetCallback().GetChar().GetComboController().GetNextAction() == null )
        {
            switch ( m_combo )
            {
                case Combo.Combo1:
                    {
                        GetCallback().GetController().AttackCombo1();
                    }
                    break;

                case Combo.Combo2:
                    {
                        GetCallback().GetController().AttackCombo2();
                    }
                    break;

                case Combo.Combo3:
                    {
                        GetCallback().GetController().AttackCombo3();
                    }
                    break;

                // Unknown cannot reach here once OnStateStarted has run, since it always leaves
                // Combo1 to Combo3.
                default:
                    {
                    }
                    break;
            }
        }
    }
}
