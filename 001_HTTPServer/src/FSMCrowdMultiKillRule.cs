/*
 * Rule that fires when one weapon hit by the owning character leaves more than one punched
 * character dead.
 */
using System;

[Serializable]
public class FSMCrowdMultiKillRule : FSMRule
{
	bool m_triggered = false;

	public FSMCrowdMultiKillRule() : base("crowd_multi_kill_rule")
	{
		SetOnFinish(false);
	}

	public override void SetActive(bool active, FSMState state)
	{
		base.SetActive(active, state);
		if(active)
		{
			state.GetCallback().GetChar().EventCharacterPunch += OnCharacterPunch;
		}
		else
		{
			state.GetCallback().GetChar().EventCharacterPunch -= OnCharacterPunch;
		}
		m_triggered = false;
	}

	public void OnCharacterPunch(Character current, Character target, Punchable.PunchInfo sendPunchInfo)
	{
		int _deadCount = 0;
		// Counts the dead among everyone the weapon has punched; two dead gives 2 and triggers,
		// and each new punch overwrites the flag.
		var _list = sendPunchInfo.m_weapon.GetPunched();
		foreach (var _char in _list)
		{
			if (_char.GetHealth().IsDead())
				_deadCount++;
		}
		m_triggered = _deadCount > 1;
	}

	protected override bool CheckTriggered (FSMState state)
	{
		if (m_triggered)
			return true;
		else
			return false;
	}
}
