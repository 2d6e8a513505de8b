/*
 * Rule that fires when the owning character lands a combo-family hit (combo, master, grand master
 * or their finishers) and the target's death state matches the mode: dead when built with the kill
 * flag, still alive otherwise. While active it listens to the character's punch and attack-end
 * events. The punch handler marks the action type in m_triggerTypes and sets the trigger flag,
 * which CheckTriggered reports. In non-kill mode CheckTriggered moves marked types into
 * m_triggerAdded, and OnAttackEnd empties that list when the attack ends.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class FSMCrowdKillWithMasterComboRule : FSMRule
{
	bool m_triggered = false;

	bool m_withKill = false;

	public FSMCrowdKillWithMasterComboRule() : base("crowd_combo_kill_rule")
	{
		SetOnFinish(false);
		// Seeds one false entry for each action type from Regular up to, but not including,
		// Number, so CheckTriggered can index every type without a missing-key exception.
		for (CharacterComboControllerDesc.ActionType _type = CharacterComboControllerDesc.ActionType.Regular; _type < CharacterComboControllerDesc.ActionType.Number; _type++)
			m_triggerTypes.Add(_type, false);
	}

	public FSMCrowdKillWithMasterComboRule(bool isRuleWithKill) : base("crowd_combo_kill_rule")
	{
		m_withKill = isRuleWithKill;
		SetOnFinish(false);
		for (CharacterComboControllerDesc.ActionType _type = CharacterComboControllerDesc.ActionType.Regular; _type < CharacterComboControllerDesc.ActionType.Number; _type++)
			m_triggerTypes.Add(_type, false);
	}

	public override void SetActive(bool active, FSMState state)
	{
		base.SetActive(active, state);
		var current = state.GetCallback().GetChar();
		if (active)
		{
			current.EventCharacterPunch += OnCharacterPunch;
			current.EventAttackEnd += OnAttackEnd;
		}
		else
		{
			current.EventCharacterPunch -= OnCharacterPunch;
			current.EventAttackEnd -= OnAttackEnd;
		}
		m_triggered = false;
	}

	Dictionary<CharacterComboControllerDesc.ActionType, bool> m_triggerTypes = new Dictionary<CharacterComboControllerDesc.ActionType, bool>();
	List<CharacterComboControllerDesc.ActionType> m_triggerAdded = new List<CharacterComboControllerDesc.ActionType>();

	public void OnAttackEnd(Character current)
	{
		m_triggerAdded.Clear();
	}

	public void OnCharacterPunch(Character current, Character target, Punchable.PunchInfo sendPunchInfo)
	{
		CharacterComboControllerDesc.ActionType _type = current.GetComboController().GetLastActionType();
		if(_type == CharacterComboControllerDesc.ActionType.Combo ||
			_type == CharacterComboControllerDesc.ActionType.Master ||
			_type == CharacterComboControllerDesc.ActionType.GrandMaster ||
			_type == CharacterComboControllerDesc.ActionType.ComboFin ||
			_type == CharacterComboControllerDesc.ActionType.MasterFin ||
			_type == CharacterComboControllerDesc.ActionType.GrandMasterFin)
		{
			m_triggerTypes[_type] = true;
			// && binds before ||, so a dead target in kill mode or a living one in non-kill mode
			// sets the flag, and any other combo hit clears it.
			if (target.GetHealth().IsDead() && m_withKill || !target.GetHealth().IsDead() && !m_withKill)
				m_triggered = true;
			else
				m_triggered = false;
		}
	}

	protected override bool CheckTriggered (FSMState state)
	{
		if (m_triggered)
		{
			if (!m_withKill)
			{
				for (CharacterComboControllerDesc.ActionType _type = CharacterComboControllerDesc.ActionType.Regular; _type < CharacterComboControllerDesc.ActionType.Number; _type++)
				{
					if (m_triggerTypes[_type])
					{
						m_triggerTypes[_type] = false;
						if (m_triggerAdded.Contains(_type))
							continue;
						m_triggerAdded.Add(_type);
					}
				}
			}
			// m_triggered is not cleared here, so the rule keeps returning true until SetActive or
			// a non-matching combo hit resets it.
			return true;
		}
		else
			return false;
	}
}
