/*
 * Rule that fires once after the character's game-over hands-up event. The first check only
 * subscribes; OnHandsUp unsubscribes, stops the negative-crowd rule from firing by making its
 * trigger time infinite, and sets m_active for the next check.
 */
using UnityEngine;

public class FSMCrowdWinRule : FSMRule {

	bool m_registred = false;
	CharacterHuman m_character;
	bool m_active = false;

	public FSMCrowdWinRule() : base("crowd_win_rule")
	{
		SetOnFinish(false);
	}

	protected override bool  CheckTriggered (FSMState state)
	{
		if (!m_registred)
		{
			m_character = state.GetCallback().GetChar() as CharacterHuman;
			m_character.GetLocomotion().GetModeGameOver().OnHandsUpOptions += OnHandsUp;
			m_registred = true;
		}
		else
		{
			if (m_active)
			{
				m_active = false;
				return true;
			}
		}
		return false;
	}

	private void OnHandsUp ()
	{
		var _fsm = SingletonManual<CrowdManager>.Instance.m_crowdFSM;
		_fsm.m_negotiveRule.m_triggerTime = float.PositiveInfinity;
		m_character.GetLocomotion().GetModeGameOver().OnHandsUpOptions -= OnHandsUp;
		m_active = true;
	}
	
}
