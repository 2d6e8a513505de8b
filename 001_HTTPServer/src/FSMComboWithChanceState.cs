/*
 * Drives a randomized kick combo. On each Tick where the combo controller has no queued next
 * action, it either queues another kick or ends the combo with a stun attempt. Kicks alternate
 * between left and right, starting from a random side. Whether the nth kick happens is rolled
 * against m_chances[n]. Running out of chances, failing a roll or the character needing breath all
 * lead to TryDoStun. A stun that lands switches to a wind-down phase that waits for the combo
 * controller to empty; no stun finishes the state at once. OnStateStarted resets the counters so
 * the state can be entered again.
 */
using System;
using UnityEngine;

// A State for attack combo with per-kick chances
[Serializable]
public class FSMComboWithChanceState : FSMState
{
    private bool m_finished = false;
    // This params used for attack combo
    private bool m_start = true;
    private bool m_comboEnd = true;
    /// <summary>
    /// Number of kicks queued so far in this run. It indexes m_chances, and the combo ends once it
    /// reaches the array length.
    /// </summary>
    private int m_kickCnt = 0;
    /// <summary>
    /// Side of the next kick. It flips after each kick, and FirstKick redraws it on the first kick
    /// of a run.
    /// </summary>
    private bool m_left = true;

    /// <summary>
    /// Per-kick probabilities in 0..1, where entry n is the chance of kick n+1. For example {1,
    /// 0.5} always throws a first kick, throws a second half of the time, and never throws a third.
    /// </summary>
    [SerializeField] private float[] m_chances = null;

    public FSMComboWithChanceState()
    {
    }

    public FSMComboWithChanceState(string name) : base(name)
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
        m_start = true;
        // Cleared so Tick takes the kicking branch rather than the wind-down branch.
        m_comboEnd = false;
        m_kickCnt = 0;
    }

    private bool TryDoStun()
    {
        // The stun chance equals the controller's aggression. With aggression 0.3, a uniform roll
        // in [0,1] passes about 30% of the time; with aggression 1 or more it always passes.
        float aggression = GetCallback().GetController().GetAggression();
        float rand = UnityEngine.Random.Range(0.0F, 1.0F);
        if (rand <= aggression)
        {
            return DoStun();
        }
        return false;
    }

    private bool DoStun()
    {
        // The integer overload of Random.Range excludes its upper bound, so only 0 or 1 come out
        // and the default branch is not reached.
        int choice = UnityEngine.Random.Range(0, 2);
        switch (choice)
        {
            case 0:
                GetCallback().GetController().AttackU();
                // The stun counts as done only if the controller has not disabled that attack
                // action. Returning false makes the caller finish at once instead of waiting for
                // the wind-down.
                return !GetCallback().GetController().StateIsDisabled(CharacterStateControllerHuman.Action.AttackU);
            case 1:
                GetCallback().GetController().AttackD();
                return !GetCallback().GetController().StateIsDisabled(CharacterStateControllerHuman.Action.AttackD);
            default:
                Assert.Throw("Unknown attack type!");
                return false;
        }
    }

    private void FirstKick()
    {
        // OnStateStarted sets m_start, so the starting side is drawn once per run, on the first
        // kick.
        if (m_start)
        {
            m_start = false;
            m_left = (UnityEngine.Random.Range(0, 2) == 0);
        }
    }

    public override void Tick(float delta)
    {
        base.Tick(delta);

        CharacterHuman character = GetCallback().GetChar() as CharacterHuman;
        if (m_comboEnd)
        {
            // Wind-down: the state finishes only after both the current and the queued combo
            // action are gone, so the stun plays out first.
            if (character.GetComboController().GetCurAction() == null && character.GetComboController().GetNextAction() == null)
            {
                m_finished = true;
            }
            return;
        }
        else if (character.GetComboController().GetNextAction() == null)
        {
            // This branch is reached only when no next action is queued, so kicks are added one at
            // a time. A breathing character throws no more kicks and goes straight to the stun
            // attempt.
            if (character.GetStamina().IsBreathing()) // Giving opponent a time for breath
            {
                if (!TryDoStun())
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
                // All configured chances are used up. With three entries, for example, the fourth
                // pass through here ends the combo.
                if (m_kickCnt >= m_chances.Length)
                {
                    if (!TryDoStun())
                    {
                        m_finished = true;
                    }
                    else
                    {
                        m_comboEnd = true;
                    }
                    return;
                }
                float kickChance = m_chances[m_kickCnt];
                float rand = UnityEngine.Random.Range(0.0F, 1.0F);
                // The roll fails when it exceeds the chance. A chance of 1 always kicks, and a
                // chance of 0 kicks only on an exact zero roll.
                if (rand > kickChance)
                {
                    if (!TryDoStun())
                    {
                        m_finished = true;
                    }
                    else
                    {
                        m_comboEnd = true;
                    }
                }
                else // So we can kick
                {
                    FirstKick();

                    if (m_left)
                    {
                        m_left = false;
                        // Picks the upper, middle or lower left attack with equal odds; the right
                        // branch below mirrors this.
                        int choice = UnityEngine.Random.Range(0, 3);
                        switch (choice)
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
                        int choice = UnityEngine.Random.Range(0, 3);
                        switch (choice)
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
                    m_kickCnt++;
                }
            }
        }
    }
};
