/*
 * Rule that counts hits taken by the owning character and fires on every m_punchToDecrease-th hit,
 * unless the crowd controller reports its second triumph level.
 */
using System;

[Serializable]
public class FSMCrowdNeutralRule : FSMRule
{
	bool m_triggered = false;

	public int m_punchToDecrease = 10;
	public int m_punchDecreaseMood = 1;

	int m_punchCount = 0;

	public FSMCrowdNeutralRule() : base("crowd_neutral_rule")
	{
	}

	public override void SetActive(bool active, FSMState state)
	{
		base.SetActive(active, state);
		if(active)
		{
			state.GetCallback().GetChar().EventCharacterPunched += OnCharacterPunched;
		}
		else
		{
			state.GetCallback().GetChar().EventCharacterPunched -= OnCharacterPunched;
		}
		m_triggered = false;
	}

	public void OnCharacterPunched(Character current, Character attacker, Punchable.PunchInfo sendPunchInfo)
	{
		m_punchCount++;
		// Only an exact match resets the count; with the default 10, the tenth hit sets the flag
		// and starts a new count.
		if (m_punchCount != m_punchToDecrease)
			return;
		m_triggered = true;
		m_punchCount = 0;
	}

	protected override bool CheckTriggered (FSMState state)
	{
		if (m_triggered && !state.GetCallback().GetCrowdController().GetTriumphSecondLevel())// Нельзя вписаться в триумф...
			return true;
		else
			return false;
	}
}
