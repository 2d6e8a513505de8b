/*
 * Roar state that lasts a random time between m_minTime and m_maxTime seconds. It asks the
 * controller to roar on start and on each tick. The first tick that sees the aggressive-growl
 * state plays the roar sound and sets the lion's target to the one the Distributor holds for it.
 * When the time runs out, the state finishes and clears the lion's target.
 */
using System;
using UnityEngine;

[System.Serializable]
public class FSMLionRoarState : FSMState
{
	bool m_started;
    bool m_finished;

    float m_currentTime;

    [SerializeField]
    float m_minTime = 3f;

    [SerializeField]
    float m_maxTime = 5f;

    public FSMLionRoarState() {}
    public FSMLionRoarState(string name) : base(name) {}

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

        // The timer is checked before roaring, so the last tick only finishes the state and clears
        // the target.
        m_currentTime -= delta;
        if (m_currentTime < 0f)
        {
            m_finished = true;
            CharacterLion lion = GetCallback().GetChar() as CharacterLion;
            lion.SetTarget(null);
            return;
        }

        GetCallback().GetController().Roar();

        // m_started makes the sound and the target change happen once per activation.
        if (!m_started)
        {
            bool attackStarted = GetCallback().GetChar().StateIsAgressiveGrowl();
            if (attackStarted)
            {                                  
                CharacterLion lion = GetCallback().GetChar() as CharacterLion;

                lion.GetSounds().PlaySound(SoundControllerLion.SoundType.roar);

                CharacterLion thisLion = GetCallback().GetChar() as CharacterLion;
                thisLion.SetTarget(SingletonManual<Distributor>.Instance.GetTarget(GetCallback().GetChar()));

                m_started = true;
            }
        }
    }

    public override void OnStateStarted()
    {
        base.OnStateStarted();

        m_finished = false;
        m_started = false;

        GetCallback().GetController().Roar();

        m_currentTime = UnityEngine.Random.Range(m_minTime, m_maxTime);
    }
}
