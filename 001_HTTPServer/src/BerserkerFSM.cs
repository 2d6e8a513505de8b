/*
 * Defines a two-stage boss state machine for a berserker character. BerserkerFSM extends Common
 * with a neutral state, a transit state and two nested combat machines, BerserkerCombat and
 * BerserkerCombat2, and gives both of them Common's target provider. When the target-exist rule
 * passes, the machine enters the transit state. From there it goes to stage two if m_stageRule is
 * set and to stage one otherwise, and a boss health event sets that rule. Each combat machine
 * moves to the target, waits in a fight state, and branches to block, strafe or attack. Stage two
 * adds a special attack triggered by a run of blocked punches, followed by a limpering state.
 */
using UnityEngine;
using System;








[Serializable]
public class BerserkerCombat : CombatCommon
{
	/// <summary>
	/// Hub of the stage-one graph: the move, strafe, block, hard attack, combo and fury states all
	/// have transitions back here.
	/// </summary>
	private FSMWaitState m_fightState;
	[SerializeField]
	private FSMNavMeshMoveState m_moveToTargetState;
	
	
	//Rules
	[SerializeField]
	private FSMDistanceRule m_combatRule; 
	[SerializeField]
	private FSMDistanceRule m_neutralRule; 
	[SerializeField]
	private FSMReactionRule m_reactionRule; 
	
	[SerializeField]
	private FSMBlockState m_blockState; 
	
	[SerializeField]
	protected FSMStrafeRule m_strafeRule;
	[SerializeField]
	protected FSMStrafeState m_strafeState;
	
	[SerializeField]
	private FSMAggressionRule m_aggressionRule;
	
	//combo
	[SerializeField]
	private FSMBerserkerAttackState m_hardAttackState; 
	
	[SerializeField]
	private FSMRandomRule m_comboRule; 
	[SerializeField]
	private FSMBerserkerComboState m_comboState; 
	
	[SerializeField]
	private FSMFuryState m_furyState; 
	
	
	
	
	
	/// <summary>
	/// Passes string.Empty to the base and builds no states or rules.
	/// </summary>
	public BerserkerCombat()
		:base(string.Empty)
	{
		
	}
	
	public BerserkerCombat(string name)
		:base(name)
	{
		/////////////////////
		//Create states
		/////////////////
		//move state
		m_moveToTargetState = new FSMNavMeshMoveState(GetName()+"_move_to_target_state");
		AddState(m_moveToTargetState);
		//wait for enemy state
		m_fightState = new FSMWaitState(GetName()+"_fight_state");
		AddState(m_fightState);
		//strafe movement
		m_strafeState = new FSMStrafeState(GetName()+"_simple_strafe_state");
		AddState(m_strafeState);
		
		
		m_blockState = new FSMBlockState(GetName()+"_block_state");
		AddState(m_blockState);
		
		//attack state
		FSMWaitState attackState = new FSMWaitState(GetName()+"_attack_state");
		// The attack state is a local object, not a field, so it is reachable only through the
		// transitions added below. It branches to combo under m_comboRule or to the hard attack
		// under m_trueRule.
		attackState.SetTime(-1);
		AddState(attackState);
		
		m_hardAttackState = new FSMBerserkerAttackState(GetName()+"_hard_attack_state");
		AddState(m_hardAttackState);
		
		m_comboState = new FSMBerserkerComboState(GetName()+"_combo_state");
		AddState(m_comboState);
		
		m_furyState = new FSMFuryState(GetName()+"_fury_state");
		AddState(m_furyState);
		
		
		//////////////////
		//Rules
		//////////////////
		//Stand Rule
		FSMStandRule standRule = new FSMStandRule(GetName()+"_stand_rule");
		standRule.SetPriority(-600);
		m_aggressionRule = new FSMAggressionRule(GetName()+"_agression_rule");
		m_aggressionRule.SetPriority(-600);
		// agrRule combines the stand rule with m_aggressionRule and guards the only transition
		// from fight into the attack branch. It takes the bare machine name as its name.
		FSMCompositeRule agrRule= new FSMCompositeRule(GetName());
		agrRule.AddRule(standRule);
		agrRule.AddRule(m_aggressionRule);
		agrRule.SetPriority(-600);
		//neutral distance
		m_neutralRule = new FSMDistanceRule(GetName()+"_to_neutral_distance_rule");
		m_neutralRule.SetPriority(-700);
		
		//reaction rule
		m_reactionRule = new FSMReactionRule(GetName()+"_reaction_rule");
		m_reactionRule.SetPriority(-500);
		
		//combat distance
		m_combatRule = new FSMDistanceRule(GetName()+"_to_combat_distance_rule");
		m_combatRule.SetPriority(-700);
		
		//combo rule
		m_comboRule = new FSMRandomRule(GetName()+"_combo_rule");
		m_comboRule.SetPriority(-500);
		
		FSMTargetFallDownRule furyrule = new FSMTargetFallDownRule(GetName()+"_fury_rule");
		furyrule.SetPriority(-400);
		
		//strafing
		m_strafeRule = new FSMStrafeRule(GetName()+"_simple_strafe_rule");
		m_strafeRule.SetPriority(-100);
		
		///////////////////////////////
		//Rules to states
		//////////////////////////////
		//init state
		
		AddRuleToState(m_init,m_fightState,m_combatRule);
		AddRuleToState(m_init,m_moveToTargetState,m_trueRule);
		
		//move state
		AddRuleToState(m_moveToTargetState,m_fightState,m_combatRule);
		// The move state transitions to itself under m_trueRule, and m_combatRule is its only exit
		// to the fight state.
		AddRuleToState(m_moveToTargetState,m_moveToTargetState,m_trueRule);
		
		//fight state
		AddRuleToState(m_fightState,attackState,agrRule);
		// m_neutralRule sends the fight state back to moving toward the target. Both distance
		// rules measure against the provider passed to SetTarget.
		AddRuleToState(m_fightState,m_moveToTargetState,m_neutralRule);
		AddRuleToState(m_fightState,m_blockState,m_reactionRule);

		AddRuleToState(m_fightState,m_strafeState,m_strafeRule);
		AddRuleToState(m_fightState,m_fightState,m_trueRule);
		
		//strafe
		AddRuleToState(m_strafeState,m_blockState,m_reactionRule);
		
		AddRuleToState(m_strafeState,m_fightState,m_trueRule);
		
		//block state
		AddRuleToState(m_blockState,m_fightState,m_trueRule);
		
			//attack state
		AddRuleToState(attackState,m_comboState,m_comboRule);
		AddRuleToState(attackState,m_hardAttackState,m_trueRule);
		
		
		AddRuleToState(m_hardAttackState,m_fightState,m_trueRule);
		
		
		// In stage one only the combo branch can reach fury; the hard attack returns directly to
		// fight.
		AddRuleToState(m_comboState,m_furyState,furyrule);
		AddRuleToState(m_comboState,m_fightState,m_trueRule);
		
		AddRuleToState(m_furyState,m_fightState,m_trueRule);
	}
	
	
	/// <summary>
	/// Pushes one target provider into the move state and into both distance rules, so they all
	/// track the same target. BerserkerFSM calls this right after constructing the stage.
	/// </summary>
	public override void SetTarget(MoveTargetProvider target)
	{
		base.SetTarget(target);
		m_moveToTargetState.SetTarget(target);
		m_combatRule.SetTo(target);
		m_neutralRule.SetTo(target);
	}
	
	public override void OnStateStarted ()
	{
		// The lock is taken before base.OnStateStarted runs, and OnStateFinished releases it after
		// base.OnStateFinished, so it covers the whole time this stage is active.
		SingletonManual<LockManager>.Instance.Lock(GetCallback().GetChar(),GetCallback().GetController().GetTarget(),false);
		base.OnStateStarted ();
		if(GetCallback().GetController().GetTarget().GetCharacter().IsPlayer())
		{
			SingletonManual<LockManager>.Instance.SetAutoLock(GetCallback().GetChar());
		}
	}
	
	public override void OnStateFinished()
	{
		base.OnStateFinished();
		SingletonManual<LockManager>.Instance.Unlock(GetCallback().GetChar(),false);
	}
	
}


/// <summary>
/// Stage-two variant of BerserkerCombat with the same move, fight, block, strafe and attack graph.
/// It adds a special attack reached through m_specialRule and a limpering state that follows it.
/// </summary>
[Serializable]
public class BerserkerCombat2 : CombatCommon
{
	private FSMWaitState m_fightState;
	[SerializeField]
	private FSMNavMeshMoveState m_moveToTargetState;
	
	
	//Rules
	[SerializeField]
	private FSMDistanceRule m_combatRule; 
	[SerializeField]
	private FSMDistanceRule m_neutralRule; 
	[SerializeField]
	private FSMReactionRule m_reactionRule; 
	
	[SerializeField]
	private FSMBlockState m_blockState; 
	
	[SerializeField]
	protected FSMStrafeRule m_strafeRule;
	[SerializeField]
	protected FSMStrafeState m_strafeState;
	
	[SerializeField]
	private FSMAggressionRule m_aggressionRule;
	
	//combo
	[SerializeField]
	private FSMBerserkerAttackState m_hardAttackState; 
	
	[SerializeField]
	private FSMRandomRule m_comboRule; 
	[SerializeField]
	private FSMBerserkerComboState m_comboState; 
	
	[SerializeField]
	private FSMFuryState m_furyState; 
	
	
	/// <summary>
	/// These two distance rules are combined with OR in limperingRule, the only way out of the
	/// limpering state. SetTarget gives both of them the target.
	/// </summary>
	[SerializeField]
	private FSMDistanceRule m_minLimperingDistance;
	[SerializeField]
	private FSMDistanceRule m_maxLimperingDistance;

	
	
	
	
	
	/// <summary>
	/// Calls no base constructor explicitly and builds no states or rules.
	/// </summary>
	public BerserkerCombat2()
	{
		
	}
	
	public BerserkerCombat2(string name)
		:base(name)
	{
		/////////////////////
		//Create states
		/////////////////
		//move state
		m_moveToTargetState = new FSMNavMeshMoveState(GetName()+"_move_to_target_state");
		AddState(m_moveToTargetState);
		//wait for enemy state
		m_fightState = new FSMWaitState(GetName()+"_fight_state");
		AddState(m_fightState);
		//strafe movement
		m_strafeState = new FSMStrafeState(GetName()+"_simple_strafe_state");
		AddState(m_strafeState);


		m_blockState = new FSMBlockState(GetName()+"_block_state");
		AddState(m_blockState);
		
		//attack state
		FSMWaitState attackState = new FSMWaitState(GetName()+"_attack_state");
		attackState.SetTime(-1);
		AddState(attackState);
		
		m_hardAttackState = new FSMBerserkerAttackState(GetName()+"_hard_attack_state");
		
		AddState(m_hardAttackState);
		
		m_comboState =new FSMBerserkerComboState(GetName()+"_combo_state");
		AddState(m_comboState);
		
		m_furyState = new FSMFuryState(GetName()+"_fury_state");
		AddState(m_furyState);
		
		
		FSMBerserkerSpecialAttackState specialAttackState = new FSMBerserkerSpecialAttackState(GetName()+"_special_attack_state");
		AddState(specialAttackState);
		
		FSMBerserkerLimperingState limperingAttackState = new FSMBerserkerLimperingState(GetName()+"_limpering_state");
		AddState(limperingAttackState);
		
		//////////////////
		//Rules
		//////////////////
		//Stand Rule
		FSMStandRule standRule = new FSMStandRule(GetName()+"_stand_rule");
		standRule.SetPriority(-600);
		
		
		m_aggressionRule = new FSMAggressionRule(GetName()+"_agression_rule");
		m_aggressionRule.SetPriority(-600);
		
		
		FSMCompositeRule agrRule= new FSMCompositeRule(GetName());
		agrRule.AddRule(standRule);
		agrRule.AddRule(m_aggressionRule);
		agrRule.SetPriority(-600);
		
		
		//neutral distance
		m_neutralRule = new FSMDistanceRule(GetName()+"_to_neutral_distance_rule");
		m_neutralRule.SetPriority(-700);
		
		//reaction rule
		m_reactionRule = new FSMReactionRule(GetName()+"_reaction_rule");
		m_reactionRule.SetPriority(-500);
		
		//combat distance
		m_combatRule = new FSMDistanceRule(GetName()+"_to_combat_distance_rule");
		m_combatRule.SetPriority(-700);
		
		
		FSMTargetFallDownRule furyrule = new FSMTargetFallDownRule(GetName()+"_fury_rule");
		// furyrule is shared by the hard attack, combo and special attack states. From the special
		// attack it leads to the limpering state instead of to fury.
		furyrule.SetOnFinish(true);

		furyrule.SetPriority(-400);
		
		//strafing
		m_strafeRule = new FSMStrafeRule(GetName()+"_simple_strafe_rule");
		m_strafeRule.SetPriority(-100);	
		
		
		//special attack
		m_specialRule = new FSMSimpleRule(GetName()+"_special_rule");
		// Starts false. OnCharacterPunched sets it true, and Tick sets it false while the
		// berserker has a QTE human.
		m_specialRule.SetResult(false);
		m_specialRule.SetOnFinish(false);
		
		m_specialRule.SetPriority(-900);
		
		//limpering
		m_minLimperingDistance = new FSMDistanceRule(GetName()+"_min_limpering_distance");
		m_minLimperingDistance.SetPriority(-500);
		
		m_maxLimperingDistance = new FSMDistanceRule(GetName()+"_max_limpering_distance");
		m_maxLimperingDistance.SetPriority(-500);
		
		
		FSMCompositeRule limperingRule  = new FSMCompositeRule(GetName());
		// With OR, the limpering state ends as soon as either distance rule passes.
		limperingRule.SetOperation(FSMCompositeRule.Operation.Operation_OR);
		
		limperingRule.AddRule(m_minLimperingDistance);
		limperingRule.AddRule(m_maxLimperingDistance);
		
		limperingRule.SetPriority(-500);
		
		
		//combo rule
		m_comboRule = new FSMRandomRule(GetName()+"_combo_rule");
		m_comboRule.SetPriority(-500);
		
		
		///////////////////////////////
		//Rules to states
		//////////////////////////////
		//init state
		
		AddRuleToState(m_init,m_fightState,m_combatRule);
		AddRuleToState(m_init,m_moveToTargetState,m_trueRule);
		
		//move state
		AddRuleToState(m_moveToTargetState,m_fightState,m_combatRule);
		AddRuleToState(m_moveToTargetState,m_moveToTargetState,m_trueRule);
		
		//fight state
		AddRuleToState(m_fightState,attackState,agrRule);
		AddRuleToState(m_fightState,m_moveToTargetState,m_neutralRule);
		AddRuleToState(m_fightState,m_blockState,m_reactionRule);
		
		AddRuleToState(m_fightState,m_strafeState,m_strafeRule);
		
		
		// The special rule is attached to fight, strafe and block, so a pending special attack can
		// start from any of those three states.
		AddRuleToState(m_fightState,specialAttackState,m_specialRule);
		
		
		AddRuleToState(m_fightState,m_fightState,m_trueRule);
		
		//strafe
		AddRuleToState(m_strafeState,specialAttackState,m_specialRule);
		
		AddRuleToState(m_strafeState,m_blockState,m_reactionRule);
		
		AddRuleToState(m_strafeState,m_fightState,m_trueRule);
		
		//block state
		AddRuleToState(m_blockState,specialAttackState,m_specialRule);
		
		AddRuleToState(m_blockState,m_fightState,m_trueRule);

		
				//attack state
		AddRuleToState(attackState,m_comboState,m_comboRule);
		AddRuleToState(attackState,m_hardAttackState,m_trueRule);
		
		AddRuleToState(m_hardAttackState,m_furyState,furyrule);
		AddRuleToState(m_hardAttackState,m_fightState,m_trueRule);
		AddRuleToState(m_comboState,m_furyState,furyrule);
		AddRuleToState(m_comboState,m_fightState,m_trueRule);
		
		AddRuleToState(m_furyState,m_fightState,m_trueRule);
		
		AddRuleToState(specialAttackState,limperingAttackState,furyrule);
		// The special attack exits either to the limpering state under furyrule or to fight under
		// m_trueRule.
		AddRuleToState(specialAttackState,m_fightState,m_trueRule);
		
		// There is no m_trueRule transition here; limperingRule is the limpering state's only
		// transition.
		AddRuleToState(limperingAttackState,m_fightState,limperingRule);

	}
	
	
	public override void SetTarget(MoveTargetProvider target)
	{
		base.SetTarget(target);
		m_moveToTargetState.SetTarget(target);
		m_combatRule.SetTo(target);
		m_neutralRule.SetTo(target);
		m_minLimperingDistance.SetTo(target);
		m_maxLimperingDistance.SetTo(target);
	}
	
	public override void OnStateStarted ()
	{
		SingletonManual<LockManager>.Instance.Lock(GetCallback().GetChar(),GetCallback().GetController().GetTarget(),false);
		base.OnStateStarted ();
		if(GetCallback().GetController().GetTarget().GetCharacter().IsPlayer())
		{
			SingletonManual<LockManager>.Instance.SetAutoLock(GetCallback().GetChar());
		}
		// Paired with the removal in OnStateFinished, so punches are counted only while stage two
		// is active. Each start also resets the count and draws a new threshold.
		GetCallback().GetChar().EventCharacterPunched += OnCharacterPunched;
		m_blockCount = 0;
		// Unity's integer Random.Range excludes the upper bound, so with the defaults 3 and 5 the
		// threshold is 3 or 4.
		m_blocksToSpecialAttack = UnityEngine.Random.Range(m_minSpecialBlock,m_maxSpecialBlock);
	}
	
	public override void OnStateFinished()
	{
		base.OnStateFinished();
		SingletonManual<LockManager>.Instance.Unlock(GetCallback().GetChar(),false);
		GetCallback().GetChar().EventCharacterPunched -= OnCharacterPunched;
	}
	/// <summary>
	/// Number of consecutive blocked punches since the last unblocked punch or the last triggered
	/// special attack.
	/// </summary>
	private int m_blockCount = 0;
	
	[SerializeField]
	private int m_minSpecialBlock = 3;
	[SerializeField]
	private int m_maxSpecialBlock = 5;
	
	private int m_blocksToSpecialAttack = 3;
	
	private FSMSimpleRule m_specialRule;
	/// <summary>
	/// Counts blocked punches in a row, and an unblocked punch resets the count to 0. With a
	/// threshold of 3, three blocked punches give counts 1, 2 and 3. If the attacker's main weapon
	/// is not Handfight, the special rule becomes true, the count returns to 0 and a new threshold
	/// of 3 or 4 is drawn. With a Handfight weapon the count keeps growing, and the check repeats
	/// on each later blocked punch.
	/// </summary>
	public void OnCharacterPunched(Character current, Character attacker, Punchable.PunchInfo sendPunchInfo)
	{
		if(sendPunchInfo.m_beBlocked)
		{
			m_blockCount++;
		}
		else
		{
			m_blockCount = 0;	
		}
		
		if(m_blockCount >=m_blocksToSpecialAttack && attacker.GetWeaponMain().GetWeaponType()!= Weapon.Type.Handfight)
		{
			m_specialRule.SetResult(true);
			m_blockCount = 0;
			m_blocksToSpecialAttack = UnityEngine.Random.Range(m_minSpecialBlock,m_maxSpecialBlock);
		}

	}
	
	public override void Tick (float delta)
	{
		base.Tick (delta);
		
		// The character must be a CharacterBerserker; otherwise the as cast yields null and the
		// next line throws.
		CharacterBerserker c = GetCallback().GetChar() as CharacterBerserker;
		
		// While a QTE human is present, this clears the special rule on each tick, which cancels
		// any pending special attack.
		if(c.GetQTEHuman()!= null)
		{
			m_specialRule.SetResult(false);
		}
	}
}



[Serializable]
public class BerserkerFSM : Common
{
	/// <summary>
	/// OnNewStage sets it true once, and nothing in this class sets it back. Both the transit state
	/// and stage one read it to move into stage two.
	/// </summary>
	private FSMSimpleRule m_stageRule;
	
	private FSMWaitState m_combat;
	
	[SerializeField]
	private BerserkerCombat m_combatStageOne;
	[SerializeField]
	private BerserkerCombat2 m_combatStageTwo;

	public BerserkerFSM()
		:base("Berserker")
	{
		
		
		FSMWaitState neutralState = new FSMWaitState(GetName()+"_neutral_state");
		
		AddState(neutralState);
		
		
		// Transit state with no behaviour of its own here. It chooses stage two when m_stageRule
		// is set and stage one otherwise.
		m_combat = new FSMWaitState(GetName()+"_combat_transit_state");
		
		m_combat.SetTime(-1);
		
		AddState(m_combat);
		
		
		m_combatStageOne = new BerserkerCombat(GetName()+"_combat_stage_one");
		m_combatStageOne.SetTarget(m_targetProvider);
		AddState(m_combatStageOne);
		
		m_combatStageTwo = new BerserkerCombat2(GetName()+"_combat_stage_two");
		m_combatStageTwo.SetTarget(m_targetProvider);
		AddState(m_combatStageTwo);
		
		// Despite its name, this is the plain target-exist rule: it starts combat from m_init or
		// the neutral state. Its inverse, toDie, sends either stage back to m_init.
		FSMTargetExistRule targetInvert = new FSMTargetExistRule(GetName()+"_has_target_rule");
		targetInvert.SetPriority(-600);
		
		FSMInvertRule toDie = new FSMInvertRule(targetInvert);
		toDie.SetPriority(-600);
		
		m_stageRule = new FSMSimpleRule(GetName()+"_stage_2_rule");
		m_stageRule.SetOnFinish(false);
		
		m_stageRule.SetPriority(-9000);
		
		AddRuleToState(m_init,m_combat,targetInvert);
		
		AddRuleToState(m_init,neutralState,m_trueRule);
		
		AddRuleToState(neutralState,m_idleState,m_idleRule);
		
		AddRuleToState(neutralState,m_moveToPointState,m_moveToPointRule);
		
		AddRuleToState(neutralState,m_deadState,m_deadRule);
		
		AddRuleToState(neutralState,m_combat,targetInvert);
		AddRuleToState(neutralState,neutralState,m_trueRule);
		
		
		AddRuleToState(m_combat,m_combatStageTwo,m_stageRule);
		AddRuleToState(m_combat,m_combatStageOne,m_trueRule);
		
		
		AddRuleToState(m_combatStageOne,m_deadState,m_deadRule);
		AddRuleToState(m_combatStageOne,m_idleState,m_idleRule);
		AddRuleToState(m_combatStageOne,m_moveToPointState,m_moveToPointRule);
		AddRuleToState(m_combatStageOne,m_init,toDie);
		AddRuleToState(m_combatStageOne,m_combatStageTwo,m_stageRule);
		AddRuleToState(m_combatStageOne,m_combatStageOne,m_trueRule);

		
		AddRuleToState(m_combatStageTwo,m_deadState,m_deadRule);
		AddRuleToState(m_combatStageTwo,m_idleState,m_idleRule);
		AddRuleToState(m_combatStageTwo,m_moveToPointState,m_moveToPointRule);
		AddRuleToState(m_combatStageTwo,m_init,toDie);
		AddRuleToState(m_combatStageTwo,m_combatStageTwo,m_trueRule);
		
		
	}
	
	public override void OnStateStarted ()
	{
		base.OnStateStarted ();
		HealthControllerBoss boss = GetCallback().GetChar().GetHealth() as HealthControllerBoss;
		// The health controller must be a HealthControllerBoss; otherwise the as cast yields null
		// and the subscription throws. OnStateFinished removes the handler again.
		boss.EventBorderLock+=OnNewStage;
	}
	
	public override void OnStateFinished()
	{
		base.OnStateFinished();
		HealthControllerBoss boss = GetCallback().GetChar().GetHealth() as HealthControllerBoss;
		boss.EventBorderLock-=OnNewStage;
	}
	
	/// <summary>
	/// Ignores stage and health. The first border-lock event sets m_stageRule, and later events
	/// return early because the result is already true.
	/// </summary>
	private void OnNewStage(HealthControllerBoss hc, int stage, float health)
	{
		if(m_stageRule.GetResult())
		{
			return;
		}
		
		m_stageRule.SetResult(true);
	}
}
