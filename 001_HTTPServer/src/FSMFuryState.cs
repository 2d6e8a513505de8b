/*
 * Starts a frenzy and then follows it. The state waits until the character enters frenzy, plays
 * the rage voice on that first frenzy tick, and finishes on the first tick after the frenzy ends.
 * If the frenzy never begins, the state does not finish by itself.
 */
using System;
using UnityEngine;

// Run to fury state
[Serializable]
public class FSMFuryState : FSMState
{
    private bool m_finished;    // Is attack finished
    private bool m_started;

    public FSMFuryState()
    {
    }
    public FSMFuryState(string name) : base(name)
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

    public override void Tick(float delta)
    {
        base.Tick(delta);
        bool isFrenzy = GetCallback().GetChar().StateIsFrenzy();
        if (isFrenzy)
        {
            if (!m_started)
            {
                GetCallback().GetChar().PlayVoice(VoiceController.VoiceType.Rage);
            }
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
        GetCallback().GetController().Frenzy();
        m_finished = false;
        m_started = false;
    }
};
