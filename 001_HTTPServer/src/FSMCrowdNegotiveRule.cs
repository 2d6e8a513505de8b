/*
 * Rule that fires once crowd mood has stayed at or below zero for m_triggerTime seconds outside
 * any triumph, notifying crowd listeners when it fires.
 */
using System;

[Serializable]
public class FSMCrowdNegotiveRule : FSMRule
{
	public float m_triggerTime = 20.0f;

	float m_time = 0.0f;
	

	public FSMCrowdNegotiveRule() : base("crowd_negotive_rule")
	{
		SetOnFinish(false);
	}

	public override void Tick (FSMState state, float delta)
	{
		base.Tick (state, delta);
		m_time += delta;
	}

	protected override bool CheckTriggered (FSMState state)
	{
		// During either triumph level the timer keeps running but is neither checked nor reset.
		if (state.GetCallback().GetCrowdController().GetTriumphFirstLevel() || state.GetCallback().GetCrowdController().GetTriumphSecondLevel())
			return false;
		if (state.GetCallback().GetCrowdController().GetMood() > 0)
		{
			m_time = 0.0f;
			return false;
		}
		if (m_time < m_triggerTime)
			return false;
		state.GetCallback().GetChar().GetCrowdListeners().CallMethod((ICrowdListener i) => i.OnNegotiveCrowd ());
		return true;
	}

	public override void ResetRule()
	{
		m_time = 0.0f;
	}
}
