/*
 * Counter-attack state that requests a counter-attack from the controller on every tick. It
 * finishes once an attack has been observed and the character is no longer attacking.
 */
using UnityEngine;

public class FSMKolhitConterAttackState : FSMState
{
    bool m_started;

	public FSMKolhitConterAttackState(string name) : base(name){}

	public override bool IsFinished()
	{
		// Without m_started this would report finished on ticks before the counter-attack begins.
		return m_started && !GetCallback().GetChar().StateIsAttacking();
	}

	public override bool IsTransit()
	{
		return false;
	}

    
    public override void OnStateStarted()
    {
        base.OnStateStarted();

        m_started = false;
    }

    public override void Tick(float delta)
    {
        base.Tick(delta);

        GetCallback().GetController().ConterAttack();

        if (!m_started)
        {
            if (GetCallback().GetChar().StateIsAttacking())
            {
                m_started = true;
            }
        }
    }
}
