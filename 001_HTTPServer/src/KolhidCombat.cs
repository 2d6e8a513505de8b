/*
 * Builds the Kolhid's combat sub-machine. It extends the druid-style fight loop with a warm-up
 * while approaching, a fury follow-up after a combo, and two block-triggered answers: a
 * counter-attack or a special attack. OnStateStarted subscribes OnCharacterPunched to the
 * character's punch event and seeds a block counter. The handler counts consecutive blocked hits
 * and, once a random threshold is reached, switches on m_conterAttackRule or m_specialRule
 * depending on the character's arming. Tick ages the block window and clears the special rule
 * while the character holds a QTE human, and OnStateFinished removes the subscription and releases
 * the LockManager lock.
 */
using UnityEngine;
using System;

[Serializable]
public class KolhidCombat : CombatCommon{

	public KolhidCombat() {}

	public KolhidCombat(string name) : base(name)
	{
		m_moveToTargetState = new FSMNavMeshMoveState(GetName()+"_move_to_target_state");
		AddState(m_moveToTargetState);
		m_fightState = new FSMWaitState(GetName()+"_fight_state");
		AddState(m_fightState);
		m_strafeState = new FSMStrafeState(GetName()+"_simple_strafe_state");
		AddState(m_strafeState);
		m_blockState = new FSMBlockState(GetName()+"_block_state");
		AddState(m_blockState);

		FSMWaitState attackState = new FSMWaitState (GetName () + "_attack_state"); attackState.SetTime (-1);
		AddState(attackState);
		
		m_hardAttackState = new FSMKolhidAttackState(GetName()+"_hard_attack_state");
		AddState(m_hardAttackState);
		m_comboState = new FSMKolhidComboState(GetName() + "_combo_state");
		AddState(m_comboState);
		m_furyState = new FSMFuryState(GetName() + "_fury_state");
		AddState(m_furyState);
		FSMKolhidWarmUpState warmUpState = new FSMKolhidWarmUpState(GetName()+"_warm_up_state");
		AddState(warmUpState);
		m_conterAttackState = new FSMKolhitConterAttackState(GetName()+"_conter_attack_state");
		AddState(m_conterAttackState);
		FSMKolhidSpecialAttackState specialAttackState = new FSMKolhidSpecialAttackState(GetName()+"_special_attack_state");
		AddState(specialAttackState);

		m_neutralRule = new FSMDistanceRule(GetName()+"_to_neutral_distance_rule");
		m_neutralRule.SetPriority(-700);
		m_combatRule = new FSMDistanceRule(GetName()+"_to_combat_distance_rule");
		m_combatRule.SetPriority(-700);
		m_reactionRule = new FSMReactionRule(GetName()+"_reaction_rule"); m_reactionRule.SetPriority(-500);
		m_strafeRule = new FSMStrafeRule(GetName()+"_simple_strafe_rule"); m_strafeRule.SetPriority(-100);
		FSMStandRule standRule = new FSMStandRule(GetName()+"_stand_rule"); standRule.SetPriority(-600);
		m_aggressionRule = new FSMAggressionRule(GetName()+"_agression_rule"); m_aggressionRule.SetPriority(-600);
		FSMCompositeRule aggroCompositeRule = new FSMCompositeRule(GetName()); aggroCompositeRule.AddRule(standRule); aggroCompositeRule.AddRule(m_aggressionRule); 
		aggroCompositeRule.SetPriority(-600);
		m_comboRule = new FSMRandomRule(GetName()+"_combo_rule"); m_comboRule.SetPriority(-500);
		// Leads from the combo into fury; it is flagged to act on finish, whereas the special rule
		// is explicitly set not to.
		FSMTargetFallDownRule furyRule= new FSMTargetFallDownRule(GetName()+"_fury_rule");
		furyRule.SetOnFinish(true);
		furyRule.SetPriority(-400);

		m_warmUpDistanceRule = new FSMDistanceRule(GetName()+"_warm_up_distance_rule");
		m_warmUpDistanceRule.SetPriority(-600);
		m_warmUpTimerRule = new FSMTimerRule(GetName()+"_warm_up_timer_rule");
		m_warmUpTimerRule.SetPriority(-600);
		// The approach is interrupted for a warm-up only through this pair of timer and distance
		// checks, and the warm-up's single edge returns to moving.
		FSMCompositeRule warmRule = new FSMCompositeRule(GetName());
		warmRule.AddRule(m_warmUpTimerRule);
		warmRule.AddRule(m_warmUpDistanceRule);
		warmRule.SetPriority(-600);

		// Starts false and is switched on only by OnCharacterPunched once enough blocks pile up.
		m_conterAttackRule = new FSMKolhidConterAttackRule(GetName()+"_conter_attack_rule");
		m_conterAttackRule.SetResult(false);
		m_conterAttackRule.SetPriority(-800);

		// Starts false; OnCharacterPunched turns it on for non-ClubShield arming, and Tick turns
		// it off while a QTE human is held.
		m_specialRule = new FSMSimpleRule(GetName()+"_special_rule");
		m_specialRule.SetResult(false);
		m_specialRule.SetOnFinish(false);
		m_specialRule.SetPriority(-900);

		AddRuleToState(m_init, m_fightState, m_combatRule);
		AddRuleToState(m_init, m_moveToTargetState,m_trueRule);
		AddRuleToState(m_moveToTargetState, m_fightState, m_combatRule);
		AddRuleToState(m_moveToTargetState, warmUpState, warmRule);
		AddRuleToState(m_moveToTargetState, m_moveToTargetState,m_trueRule);
		
		AddRuleToState(m_fightState, m_moveToTargetState, m_neutralRule);
		AddRuleToState(m_fightState, attackState, aggroCompositeRule);
		AddRuleToState(m_fightState, m_blockState, m_reactionRule);
		AddRuleToState(m_fightState, m_strafeState, m_strafeRule);
		// The counter and special edges leave from fight and strafe, and the special edge also
		// from block, so a triggered answer can start from whichever of these states is active.
		AddRuleToState(m_fightState, m_conterAttackState, m_conterAttackRule);
		AddRuleToState(m_fightState, specialAttackState, m_specialRule);
		AddRuleToState(m_fightState, m_fightState,m_trueRule);

		AddRuleToState(m_blockState, specialAttackState, m_specialRule);
		AddRuleToState(m_blockState, m_fightState, m_trueRule);
		AddRuleToState(m_strafeState, m_blockState, m_reactionRule);
		AddRuleToState(m_strafeState, m_conterAttackState, m_conterAttackRule);
		AddRuleToState(m_strafeState, specialAttackState, m_specialRule);
		AddRuleToState(m_strafeState, m_fightState, m_trueRule);
		
		AddRuleToState(attackState, m_comboState, m_comboRule);
		AddRuleToState(attackState, m_hardAttackState,m_trueRule);
		
		AddRuleToState(m_hardAttackState, m_fightState, m_trueRule);
		
		// After a combo, fury follows only when the target-fall-down rule fires; otherwise control
		// returns to fight.
		AddRuleToState(m_comboState, m_furyState, furyRule);
		AddRuleToState(m_comboState, m_fightState, m_trueRule);

		AddRuleToState(m_furyState, m_fightState, m_trueRule);

		AddRuleToState(warmUpState, m_moveToTargetState, m_trueRule);
		AddRuleToState(m_conterAttackState, m_fightState, m_trueRule);
		AddRuleToState(specialAttackState, m_fightState, m_trueRule);
	}

	public override void OnStateStarted()
	{
		SingletonManual<LockManager>.Instance.Lock(GetCallback().GetChar(),GetCallback().GetController().GetTarget(), false);
		base.OnStateStarted();
		if(GetCallback().GetController().GetTarget().GetCharacter().IsPlayer())
		{
			SingletonManual<LockManager>.Instance.SetAutoLock(GetCallback().GetChar());
		}
		// Removed again in OnStateFinished; without that, each re-entry would add another
		// subscription and every punch would be counted more than once.
		GetCallback().GetChar().EventCharacterPunched += OnCharacterPunched;
		m_blockCount = 0;
		// Unity's integer Random.Range excludes the maximum, so with the defaults 3 and 5 the
		// threshold is 3 or 4 blocks.
		m_blocksToConterAttack = UnityEngine.Random.Range(m_minConterBlock, m_maxConterBlock);
		m_currentBlockResetTime = m_blockResetTime;
	}

	public override void OnStateFinished()
	{
		base.OnStateFinished();
		SingletonManual<LockManager>.Instance.Unlock(GetCallback().GetChar(), false);
		GetCallback().GetChar().EventCharacterPunched -= OnCharacterPunched;
	}

	public override void SetTarget(MoveTargetProvider target)
	{
		base.SetTarget(target);
		m_moveToTargetState.SetTarget(target);
		m_combatRule.SetTo(target);
		m_neutralRule.SetTo(target);
		m_warmUpDistanceRule.SetTo(target);
	}

	public override void Tick(float delta)
	{
		base.Tick(delta);
		// The owning character must be a CharacterKolhid for this cast to give a usable value.
		CharacterKolhid character = GetCallback().GetChar() as CharacterKolhid;
		if(character.GetQTEHuman() != null)
		{
			m_specialRule.SetResult(false);
		}
		// The window counts down every tick and is refilled by each blocked hit; with the default
		// 2 seconds, a gap of more than 2 seconds between blocks drops the count back to 0.
		m_currentBlockResetTime-=delta;
		if(m_currentBlockResetTime<0f)
		{
			m_blockCount = 0;
			m_currentBlockResetTime = m_blockResetTime;
		}
	}

	public void OnCharacterPunched(Character current, Character attacker, Punchable.PunchInfo sendPunchInfo)
	{
		// A counter-attack flag left over from the previous trigger is dropped on the first punch
		// after the count has returned to 0.
		if(m_blockCount<=0)
		{
			m_conterAttackRule.SetResult(false);
		}
		// Only blocked hits extend the streak; an unblocked hit ends it at once.
		if(sendPunchInfo.m_beBlocked)
		{	
			m_currentBlockResetTime = m_blockResetTime;
			m_blockCount++;
		}
		else
		{
			m_blockCount = 0;
		}
		// Example: with a threshold of 3, three blocked hits each less than 2 seconds apart bring
		// m_blockCount to 3, so one answer rule is switched on, the count returns to 0 and a new
		// threshold of 3 or 4 is drawn.
		if(m_blockCount>=m_blocksToConterAttack)
		{
			CharacterKolhid character = GetCallback().GetChar() as CharacterKolhid;
			if(character.GetArmingType() == CharacterKolhid.ArmingType.ClubShield)
			{
				m_conterAttackRule.SetResult(true);
			}
			else
			{
				m_specialRule.SetResult(true);
			}
			m_blockCount = 0;
			m_blocksToConterAttack = UnityEngine.Random.Range(m_minConterBlock, m_maxConterBlock);
		}	
	}

	[SerializeField]private int m_minConterBlock = 3;
	[SerializeField]private int m_maxConterBlock = 5;
	/// <summary>
	/// Used only until OnStateStarted draws a random threshold.
	/// </summary>
	private int m_blocksToConterAttack = 3;
	/// <summary>
	/// Seconds allowed between blocked hits before Tick clears m_blockCount.
	/// </summary>
	[SerializeField]private float m_blockResetTime = 2f;
	
	private FSMWaitState m_fightState;
	[SerializeField]private FSMNavMeshMoveState m_moveToTargetState;
	
	[SerializeField]private FSMDistanceRule m_combatRule;
	[SerializeField]private FSMDistanceRule m_neutralRule;
	[SerializeField]private FSMReactionRule m_reactionRule;
	[SerializeField]private FSMBlockState m_blockState;
	private int m_blockCount;
	private float m_currentBlockResetTime;
	[SerializeField]protected FSMStrafeRule m_strafeRule;
	[SerializeField]protected FSMStrafeState m_strafeState;

	[SerializeField]private FSMAggressionRule m_aggressionRule;
	[SerializeField]private FSMKolhidAttackState m_hardAttackState;
	[SerializeField]private FSMRandomRule m_comboRule;
	[SerializeField]private FSMKolhidComboState m_comboState;
	[SerializeField]private FSMTimerRule m_warmUpTimerRule;
	[SerializeField]private FSMDistanceRule m_warmUpDistanceRule;
	[SerializeField]private FSMFuryState m_furyState;
	[SerializeField]private FSMKolhidConterAttackRule m_conterAttackRule;
	[SerializeField]private FSMKolhitConterAttackState m_conterAttackState;
	private FSMSimpleRule m_specialRule;
}
