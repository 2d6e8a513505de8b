/*
 * Rule that fires after an unblocked special, super or final hit, whether the owning character
 * deals it or takes it, with both punch events subscribed only while active. A hit taken also sets
 * m_playerKnockdown, which CheckTriggered clears unless the crowd controller reports its second
 * triumph level.
 */
using System;

[Serializable]
public class FSMCrowdKnockdownRule : FSMRule
{
	bool m_triggered = false;
	bool m_playerKnockdown = false;

	public FSMCrowdKnockdownRule() : base("crowd_knockdown_rule") {}

	public override void SetActive(bool active, FSMState state)
	{
		base.SetActive(active, state);
		if(active)
		{
			state.GetCallback().GetChar().EventCharacterPunch += OnCharacterPunch;
			state.GetCallback().GetChar().EventCharacterPunched += OnCharacterPunched;
		}
		else
		{
			state.GetCallback().GetChar().EventCharacterPunch -= OnCharacterPunch;
			state.GetCallback().GetChar().EventCharacterPunched -= OnCharacterPunched;
		}
		m_triggered = false;
	}

	public void OnCharacterPunch(Character current, Character target, Punchable.PunchInfo sendPunchInfo)
	{
		// The && group binds first: plain hits return, and any blocked hit also returns even when
		// it is special.
		if (!sendPunchInfo.IsSpecial () && !sendPunchInfo.IsSuper () && !sendPunchInfo.IsFinal () || sendPunchInfo.m_beBlocked)//only via final attack or special attack
			return;

		m_triggered = true;
	}

	public void OnCharacterPunched(Character current, Character attacker, Punchable.PunchInfo sendPunchInfo)
	{
		if (!sendPunchInfo.IsSpecial () && !sendPunchInfo.IsSuper () && !sendPunchInfo.IsFinal () || sendPunchInfo.m_beBlocked)//only via final attack or special attack
			return;

		m_triggered = true;
		m_playerKnockdown = true;
	}

	protected override bool CheckTriggered (FSMState state)
	{
		if (m_triggered)
		{
			if (m_playerKnockdown && !state.GetCallback().GetCrowdController().GetTriumphSecondLevel())
				m_playerKnockdown = false;
			return true;
		}
		else
			return false;
	}
}
