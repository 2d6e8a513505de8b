/*
 * Warm-up state that asks the controller to warm up on every tick. It finishes only after the
 * character has entered the warm-up state and then left it.
 */
using UnityEngine;

public class FSMKolhidWarmUpState : FSMState
{
    bool m_finished;
    bool m_started;

    public FSMKolhidWarmUpState(string name) : base(name) {}

    public override bool IsFinished()
    {
        return m_finished;
    }

    public override bool IsTransit()
    {
        return false;
    }

    public override void Tick(float delta)
    {
        base.Tick(delta);

        GetCallback().GetController().WarmUp();

        bool attackStarted = GetCallback().GetChar().StateIsWarmUp();
        // m_started keeps the state from finishing on the ticks before the warm-up state begins.
        if (attackStarted)
        {
            m_started = true;
        }
        else if (m_started)
        {
            m_finished = true;
        }
    }

    public override void OnStateStarted()
    {
        base.OnStateStarted();

        m_finished = false;
        m_started = false;
    }
}
