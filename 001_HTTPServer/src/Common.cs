/*
 * Builds the base state machine shared by the character AIs: a target provider, a move-point
 * provider, an init state, and death, trap, lion-attack and dialogue move and idle states with
 * their rules. The trap and lion states return to m_init when their condition ends, while the
 * dialogue move and idle states switch between each other and return to m_init when their own
 * status no longer holds. Common adds no transitions out of m_init, and subclasses add them.
 * SetTarget and SetMovePoint feed the providers that the states hold.
 */
using UnityEngine;
using System;

[Serializable]
public class Common : FSM
{
	//target
	protected MoveTargetProvider m_targetProvider;
	/// <summary>
	/// Shared by m_moveToPointState and m_idleState, so one SetMovePoint call steers both.
	/// </summary>
	protected MoveTargetProvider m_movePointProvider;

	#region ######RULES######


	//rules
	protected FSMTrueRule m_trueRule;

	#endregion

	#region ######STATES######

	protected FSMWaitState m_init;

	//dead
	protected FSMWaitState m_deadState;
	protected FSMDeadRule m_deadRule;

	//trap
	protected FSMWaitState m_trapState;
	protected FSMWaitState m_lionAttackedState;

	//rules
	protected FSMTrapRule m_trapRule;
	protected FSMLionRule m_lionRule;
	[SerializeField]
	protected FSMTrapFootholdState m_trapFootholdState;
	protected FSMTrapTypeRule m_trapFootholdRule;

	//move to target (dialogue)
	protected FSMIdleState m_idleState;
	protected FSMStatusRule m_idleRule;
	[SerializeField]
	protected FSMMoveState m_moveToPointState;
	protected FSMStatusRule m_moveToPointRule;

	#endregion


	public Common()
	{
	}

	public Common(string name) : base (name)
	{

		//target
		m_targetProvider = new MoveTargetProvider();
		m_movePointProvider = new MoveTargetProvider();

		//init
		m_init = new FSMWaitState(GetName()+"_init_state");
		m_init.SetTime(-1);
		AddState(m_init);

		//dead
		m_deadState = new FSMWaitState(GetName()+"_dead_state");
		// The dead state's only transition is a self transition under m_trueRule, so once entered
		// it stays there.
		AddState(m_deadState);


		//Trap states
		m_trapState = new FSMWaitState(GetName()+"_trap_state");
		AddState(m_trapState);

		//lion states
		m_lionAttackedState = new FSMWaitState(GetName()+"_lion_attacked_state");
		AddState(m_lionAttackedState);

		//trap foothold
		m_trapFootholdState = new FSMTrapFootholdState(GetName()+"_trap_foothold_state");
		AddState(m_trapFootholdState);

		//move to target(dialogue)
		m_moveToPointState = new FSMMoveState(GetName()+"_move_to_point_state");
		m_moveToPointState.SetTarget(m_movePointProvider);
		AddState(m_moveToPointState);

		m_idleState = new FSMIdleState(GetName()+"_idle_state");
		m_idleState.SetTarget(m_movePointProvider);
		AddState(m_idleState);

		FSMWaitState afterLion = new FSMWaitState(GetName()+"_after_lion_wait");
		// afterLion is local and is entered only from m_lionAttackedState. It leaves to
		// m_deadState under m_deadRule or to m_init under m_trueRule.
		afterLion.SetTime(1);
		AddState(afterLion);

		#region ######RULES######
		//params rules
		m_trueRule = new FSMTrueRule(GetName()+"_true_rule");
		m_trueRule.SetPriority(0);

		//dead
		m_deadRule = new FSMDeadRule(GetName()+"_dead_rule");
		m_deadRule.SetPriority(-10000);
		//trap rules
		m_lionRule = new FSMLionRule(GetName()+"_lion_rule");
		m_lionRule.SetPriority(-9600);
		
		// Inverse of the lion rule. The lion-attacked state loops on itself until this passes,
		// then moves to afterLion.
		FSMInvertRule invIonRule = new FSMInvertRule(m_lionRule);
		invIonRule.SetPriority(-9600);

		m_trapRule = new FSMTrapRule(GetName()+"_trap_rule");
		m_trapRule.SetPriority(-9500);

		FSMInvertRule invTrapRule = new FSMInvertRule(m_trapRule);
		invTrapRule.SetPriority(-9000);

		m_trapFootholdRule = new FSMTrapTypeRule(GetName()+"_trap_foothold_rule");
		// Only foothold traps lead from the trap state to m_trapFootholdState. The trap state
		// returns to m_init when invTrapRule passes.
		m_trapFootholdRule.SetType(Trap.Type.Foothold);
		m_trapFootholdRule.SetPriority(-9300);

		//dialogue rule
		m_moveToPointRule = new FSMStatusRule(GetName()+"_status_rule: ",CharacterStateController.Status.MoveToPoint);
		m_moveToPointRule.SetPriority(-8500);
		
		FSMInvertRule invMove = new FSMInvertRule(m_moveToPointRule);
		invMove.SetPriority(-7500);


		m_idleRule = new FSMStatusRule(GetName()+"_status_rule: ",CharacterStateController.Status.Idle);
		m_idleRule.SetPriority(-8000);

		FSMInvertRule invIdle = new FSMInvertRule(m_idleRule);
		invIdle.SetPriority(-7500);

		#endregion
		#region ######TRANSITIONS######
		//dead
		AddRuleToState(m_deadState,m_deadState,m_trueRule);

		//common rules
		AddRuleToState(m_lionAttackedState,m_deadState,m_deadRule);
		AddRuleToState(m_lionAttackedState,afterLion,invIonRule);
		AddRuleToState(m_lionAttackedState,m_lionAttackedState,m_trueRule);

		AddRuleToState(afterLion,m_deadState,m_deadRule);
		AddRuleToState(afterLion,m_init,m_trueRule);


		//traps
		AddRuleToState(m_trapState,m_deadState,m_deadRule);
		AddRuleToState(m_trapState,m_trapFootholdState,m_trapFootholdRule);
		AddRuleToState(m_trapState,m_init,invTrapRule);
		AddRuleToState(m_trapState,m_trapState,m_trueRule);


		//trap foothold
		AddRuleToState(m_trapFootholdState,m_deadState,m_deadRule);
		AddRuleToState(m_trapFootholdState,m_init,m_trueRule);


		//transition to move to target(from dialogue)
		AddRuleToState(m_moveToPointState,m_deadState,m_deadRule);
		AddRuleToState(m_moveToPointState,m_trapState,m_trapRule);
		AddRuleToState(m_moveToPointState,m_lionAttackedState,m_lionRule);
		AddRuleToState(m_moveToPointState,m_idleState,m_idleRule);
		AddRuleToState(m_moveToPointState,m_init,invMove);
		AddRuleToState(m_moveToPointState,m_moveToPointState,m_trueRule);


		//transitions from idle (from dialogue)
		AddRuleToState(m_idleState,m_deadState,m_deadRule);
		AddRuleToState(m_idleState,m_trapState,m_trapRule);
		AddRuleToState(m_idleState,m_lionAttackedState,m_lionRule);
		AddRuleToState(m_idleState,m_moveToPointState,m_moveToPointRule);
		AddRuleToState(m_idleState,m_init,invIdle);
		AddRuleToState(m_idleState,m_idleState,m_trueRule);
		#endregion
	}

	public void SetTarget(GameObject target)
	{
		m_targetProvider.SetTarget(target);
	}

	public void SetMovePoint(GameObject point)
	{
		m_movePointProvider.SetTarget(point);
	}

	public void SetMovePoint(GameObject point,bool run)
	{
		m_movePointProvider.SetTarget(point,run);
	}

	protected override bool Init()
	{
		// The machine starts in m_idleState, not in m_init.
		SetInitial(m_idleState);

		return true;
	}

}
