/*
 * Gesture state whose kind is chosen through SetType: Insult drives a frenzy with a rage voice
 * line, and Warmup drives a warm-up. The request is repeated each tick until the matching
 * character state appears. The state then finishes on the first tick after that character state
 * ends.
 */
using System;
using UnityEngine;

[System.Serializable]
public class FSMSpiculusGestState : FSMState
{
    public enum Gest
    {
        Insult,
        Warmup,
    }

    bool m_finished;
    bool m_started;
    /// <summary>
    /// Defaults to Insult, the first enum member, when SetType is not called.
    /// </summary>
    Gest m_gest;

    public FSMSpiculusGestState() {}
    public FSMSpiculusGestState(string name) : base(name) {}

    public void SetType(Gest gest)
    {
        m_gest = gest;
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

        if (!m_started)
        {
            // The rage voice is played on every tick until the frenzy state is seen.
            if (m_gest == Gest.Insult)
            {
                GetCallback().GetController().Frenzy();
                GetCallback().GetChar().PlayVoice(VoiceController.VoiceType.Rage);
            }
            else
            {
                GetCallback().GetController().WarmUp();
            }
        }

        bool attackStarted = false;

        if (m_gest == Gest.Insult)
        {
            attackStarted = GetCallback().GetChar().StateIsFrenzy();
        }
        else
        {
            attackStarted = GetCallback().GetChar().StateIsWarmUp();
        }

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
