/*
 * Drives a human character through a combo of alternating left and right strikes and decides when
 * to end it with an up or down kick. Each Tick acts only when the combo controller has no next
 * action queued. It then either requests the next strike or tries the kick, with a chance equal to
 * the controller's aggression. A kick that goes through switches to waiting until the combo
 * controller is idle; one that does not finishes at once. OnStateStarted resets the flags for each
 * run.
 */
using UnityEngine;
using System;

[Serializable]
public class FSMComboState : FSMState
{
    private bool m_finished;
    private bool m_start   = true;
    private bool m_comboEnd = true;
    /// <summary>
    /// Side of the next strike; it keeps its value between runs, but FirstKick re-randomizes it at
    /// the first strike of each run.
    /// </summary>
    private bool m_left   = true;

    public FSMComboState()
    {
    }

    public FSMComboState( string name ) : base( name )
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

    public override void OnStateStarted()
    {
        base.OnStateStarted();

        m_finished = false;
        m_start    = true;
        m_comboEnd = false;
    }

    private bool TryDoStun()
    {
        float aggression = GetCallback().GetController().GetAggression();
        float r          = UnityEngine.Random.Range( 0.0f, 1.0f );
        // Aggression 0.3 gives a 30 percent chance to attempt the kick; a failed roll returns
        // false just like a disabled kick.
        if ( r <= aggression )
        {
            return DoStun();
        }

        return false;
    }

    bool DoStun()
    {
        int kickType = UnityEngine.Random.Range( 0, 2 );
        switch ( kickType )
        {
            case 0:
                {
                    GetCallback().GetController().AttackU();
                    // Success means the controller does not report the requested action as
                    // disabled.
                    return !GetCallback().GetController().StateIsDisabled( CharacterStateControllerHuman.Action.AttackU );
                }

            case 1:
                {
                    GetCallback().GetController().AttackD();
                    return !GetCallback().GetController().StateIsDisabled( CharacterStateControllerHuman.Action.AttackD );
                }

            default:
                {
                    // Integer Random.Range(0, 2) yields only 0 or 1, so this branch is not
                    // reached.
                    Assert.Throw( "Unknown attack type!", null );
                    break;
                }
        }

        return false;
    }

    void FirstKick()
    {
        if ( m_start )
        {
            m_start = false;
            // 0 or 1 with equal odds picks the opening side.
            m_left  = ( UnityEngine.Random.Range( 0, 2 ) == 0 ? true : false );
        }
    }

    public override void Tick( float delta )
    {
        base.Tick( delta );

        CharacterHuman human = GetCallback().GetChar() as CharacterHuman;

        // After a kick goes through, the state only waits for both the current and next actions to
        // clear before finishing.
        if ( m_comboEnd )
        {
            if ( human.GetComboController().GetCurAction() == null && human.GetComboController().GetNextAction() == null )
            {
                m_finished = true;
            }

            return;
        }

        // A queued next action means the controller is still busy, so nothing new is requested.
        if ( human.GetComboController().GetNextAction() == null )
        {
            // Out of breath, the combo can only close with a kick attempt or finish.
            if ( human.GetStamina().IsBreathing() )
            {
                if ( !TryDoStun() )
                {
                    m_finished = true;
                }
                else
                {
                    m_comboEnd = true;
                }
            }
            else
            {
                int comboCounter = human.GetComboController().GetComboCounter();
                float comboRnd  = UnityEngine.Random.Range( 0.0f, 1.0f );
                float comboWait = 1.0f - GetCallback().GetController().GetAggression();

                // The end chance grows by 0.1 per strike beyond three: aggression 0.6 with counter
                // 5 gives 0.4 + 0.2 = 0.6, so 60 percent of checks try to end; below three strikes
                // the combo always continues.
                int diff = comboCounter - 3;
                comboWait += diff * 0.1f;
                if ( comboCounter >= 3 && comboRnd < comboWait )
                {
                    if ( !TryDoStun() )
                    {
                        m_finished = true;
                    }
                    else
                    {
                        m_comboEnd = true;
                    }
                }
                else
                {
                    FirstKick();

                    // Sides alternate every strike, while the height among up, middle and down is
                    // random.
                    if ( m_left )
                    {
                        m_left = false;

                        int kickType = UnityEngine.Random.Range( 0, 3 );
                        switch ( kickType )
                        {
                            case 0:
                                GetCallback().GetController().AttackUL();
                                break;
                            case 1:
                                GetCallback().GetController().AttackL();
                                break;
                            case 2:
                                GetCallback().GetController().AttackDL();
                                break;
                        }
                    }
                    else
                    {
                        m_left = true;

                        int kickType = UnityEngine.Random.Range( 0, 3 );
                        switch ( kickType )
                        {
                            case 0:
                                GetCallback().GetController().AttackUR();
                                break;
                            case 1:
                                GetCallback().GetController().AttackR();
                                break;
                            case 2:
                                GetCallback().GetController().AttackDR();
                                break;
                        }
                    }
                }
            }
        }
        else
        {
        }
    }
}
