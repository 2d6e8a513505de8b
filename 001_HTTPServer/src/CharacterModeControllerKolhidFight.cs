/*
 * Fight mode turns the character toward its opponent each tick and plays footsteps. It then tries
 * actions in fixed priority: hit reaction, combo attack, walking, frenzy, warm-up and finally
 * stand. The first one that queues a task ends the chain. Hit immunity and breath are updated
 * every tick afterwards, whatever action ran. The combo controller turns pressed inputs into the
 * next attack, and the turn amount from UpdateDirection drives turn-in-place blending while
 * standing.
 */
using UnityEngine;

[System.Serializable]
public class CharacterModeControllerKolhidFight : CharacterModeControllerKolhid
{
	/// <summary>
	/// Rotation speeds handed to RotateToTargetDir; the attack speed is used only while an attack
	/// task runs with an active main weapon.
	/// </summary>
	[SerializeField] private float m_rotVelAttack     = 0.5f;
	[SerializeField] private float m_rotVelStand      = 5.0f;
	
	private CharacterComboController m_comboController = null;
	
	private int m_idStand				= -1;
	private int m_idWalkFront			= -1;
	private int m_idWalkRight			= -1;
	private int m_idWalkLeft			= -1;
	private int m_idTrompRight			= -1;
	private int m_idTrompLeft			= -1;
	
	/// <summary>
	/// Value returned by RotateToTargetDir this tick, or 0 when no turning was done; beyond ±0.5 it
	/// selects a Tromp blend in ProcessStandTask.
	/// </summary>
	private float m_directionUpdated = 0;
		
	public CharacterModeControllerKolhidFight() : base (Type.Fight)
	{
	}
	
	/// <summary>
	/// Inputs are checked in a fixed order and the first non-zero one wins; for example Attack1 and
	/// Special held together give Attack1. Number means nothing was pressed.
	/// </summary>
	private CharacterStateControllerKolhid.Action GetPressedAttack()
	{
		if (m_input.State(CharacterStateControllerKolhid.Action.Attack1) != 0.0f)
			return CharacterStateControllerKolhid.Action.Attack1;
		
		if (m_input.State(CharacterStateControllerKolhid.Action.AttackCombo1) != 0.0f)
			return CharacterStateControllerKolhid.Action.AttackCombo1;
				
		if (m_input.State(CharacterStateControllerKolhid.Action.AttackCombo2) != 0.0f)
			return CharacterStateControllerKolhid.Action.AttackCombo2;
		
		if (m_input.State(CharacterStateControllerKolhid.Action.AttackCombo3) != 0.0f)
			return CharacterStateControllerKolhid.Action.AttackCombo3;
		
		if (m_input.State(CharacterStateControllerKolhid.Action.Special) != 0.0f)
			return CharacterStateControllerKolhid.Action.Special;
		
		if (m_input.State(CharacterStateControllerKolhid.Action.CounterAttack) != 0.0f)
			return CharacterStateControllerKolhid.Action.CounterAttack;
		
		return CharacterStateControllerKolhid.Action.Number;
	}
	
	public override void Init(CharacterLocomotion locomotion)
	{
		base.Init(locomotion);
		
		m_idStand 		= GetTaskID("Stand");		
		m_idWalkFront 	= GetTaskID("Walk Front");
		m_idWalkRight 	= GetTaskID("Walk Right");
		m_idWalkLeft 	= GetTaskID("Walk Left");
		m_idTrompLeft	= GetTaskID("Tromp Left");
		m_idTrompRight 	= GetTaskID("Tromp Right");
		
		m_comboController = GetCharacter().GetComboController();
	}
	
	public override bool IsAttackTask(int taskID)
	{
		return 	(base.IsAttackTask(taskID) ||
				 m_comboController.GetAttackTasks().Contains(taskID));
	}
	
	public override bool IsMoveTask(int taskID)
	{
		return 	(base.IsMoveTask(taskID) ||
				taskID == m_idWalkFront 	||
			    taskID == m_idWalkRight 	||
			    taskID == m_idWalkLeft);
	}
	
	public override bool IsStandTask(int taskID)
	{				
		return 	(base.IsStandTask(taskID) ||
				 taskID == m_idStand);
	}
	
	public override bool IsFrenzyTask(int taskID)
	{				
		return 	(base.IsFrenzyTask(taskID) ||
				taskID == m_idFrenzy);
	}
	
	public override bool IsWarmingUpTask(int taskID)
	{				
		return 	(base.IsWarmingUpTask(taskID) ||
				 taskID == m_idWarmUp);
	}
		
	public override void OnActivate()
	{
		base.OnActivate();
	}
	
	public override void OnDeactivate()
	{
		base.OnDeactivate();
	}
	
	/// <summary>
	/// The combo resets whenever neither the current nor the queued task is an attack, flagged true
	/// if a hit reaction is involved. New input is fed only while no next action is pending.
	/// Counter input counts only if ProcessHit set m_enableContra earlier in this tick. During an
	/// attack nothing new starts before m_mrkCanBreakCombo; past it with nothing pending, the combo
	/// resets and false lets lower-priority actions run.
	/// </summary>
	private bool ProcessAttack()
	{
		if (!IsAttackTask(m_curID) && 
			!IsAttackTask(m_nextID))
		{
			m_comboController.Reset(IsHitTask(m_curID) || IsHitTask(m_nextID));
		}

		if (m_comboController.GetNextAction() == null)
		{		
			CharacterStateControllerKolhid.Action pressed = GetPressedAttack();
			if (pressed != CharacterStateControllerKolhid.Action.Number &&
				(pressed != CharacterStateControllerKolhid.Action.CounterAttack || m_enableContra))
			{								
				m_comboController.Process((int)pressed);
			}
		}
		
		if (m_comboController.IsPenalty())
			return false;
		
		if (IsAttackTask(m_curID))
		{
			if (m_curTask.GetCurrentTime() < m_ls.m_mrkCanBreakCombo)
				return false;			
			
			if (m_comboController.GetNextAction() == null)
			{
				m_comboController.Reset(true);
				return false;
			}				
		}
		
		if (m_comboController.GetNextAction() == null)
			return false;
				
		CharacterComboController.Cursor cursor = m_comboController.GoToNextAction();
		
		int count = cursor.m_input.m_tasks.Count;
		// Picks one task variant of the cursor's input at random; Range with ints excludes count,
		// so count must be at least 1.
		int rnd = UnityEngine.Random.Range(0,count);
		int startPoint = cursor.m_input.m_tasks[rnd].m_startPoint;
		int taskID = cursor.m_input.m_tasks[rnd].m_id;
		
		// A start point above 0, or 0 on a task that defines start points, seeks to that point's
		// time when the index is within the list; an index past the end leaves the time unchanged.
		// A task without start points at index 0 restarts from 0.
		if ((startPoint == 0 && CharacterTaskHelper.GetStartPoints(m_tasks[taskID]).Count != 0) ||  
			 startPoint > 0)
		{
			if ( startPoint < CharacterTaskHelper.GetStartPoints(m_tasks[taskID]).Count)
				m_tasks[taskID].SetCurrentTime(CharacterTaskHelper.GetStartPoints(m_tasks[taskID])[startPoint]);
		}
		else
		{
			m_tasks[taskID].SetCurrentTime(0);			
		}			
		
		// Each equipped weapon and the handfight are told the attack started, with the combo
		// action's power.
		if (GetCharacter().GetWeaponLeft())
			GetCharacter().GetWeaponLeft().OnStartAttack(m_tasks[taskID], cursor.m_action.m_power);	
		
		if (GetCharacter().GetWeaponRight())
			GetCharacter().GetWeaponRight().OnStartAttack(m_tasks[taskID], cursor.m_action.m_power);
		
		if (GetCharacter().GetHandfight())
			GetCharacter().GetHandfight().OnStartAttack(m_tasks[taskID], cursor.m_action.m_power);
						
		m_tasks[taskID].SetCanBreak(false);
		QueueTask(taskID, true);
		
		return true;
	}	
	
	/// <summary>
	/// Immune only while a hit-reaction task is current and its time lies strictly between the
	/// no-hit start and end markers. The character is notified only when the value changes, and its
	/// own flag is returned.
	/// </summary>
	protected override bool ProcessHitImmune()
	{
		bool imm = false;
		if (IsHitTask(m_curID))
		{
			float curTime = m_curTask.GetCurrentTime();
			if (curTime < m_ls.m_mrkNohitEnd && m_ls.m_mrkNohitStart < curTime)
				imm = true;
		}
		if (m_ls.m_hitImmune != imm)
		{
			m_ls.m_hitImmune = imm;
			GetCharacter().SetHitImmune(m_ls.m_hitImmune);
		}
		
		return GetCharacter().IsHitImmune();
	}

	/// <summary>
	/// Forward input takes precedence over strafing: X=1, Y=1 gives Walk Front. Pure backward input
	/// (X=0, Y&lt;0) is not treated as movement and returns false.
	/// </summary>
	private bool ProcessMoveTask()
	{
		if (m_input.StateMoveX() == 0 && m_input.StateMoveY() <= 0)
			return false;
		
		if (m_input.StateMoveY() > 0)
			QueueTask(m_idWalkFront);
		else if (m_input.StateMoveX() > 0)
			QueueTask(m_idWalkRight);		
		else if (m_input.StateMoveX() < 0)
			QueueTask(m_idWalkLeft);
		else
		{
			Assert.Throw("logic error!");
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Frenzy is made unbreakable before queuing so lower-priority actions cannot interrupt it.
	/// </summary>
	private bool ProcessFrenzyTask()
	{
		if (m_input.State(CharacterStateControllerKolhid.Action.Frenzy) != 0.0f)
		{			
			m_tasks[m_idFrenzy].SetCanBreak(false);
			QueueTask(m_idFrenzy, true);
			return true;
		}
		return false;
	}
	
	private bool ProcessWarmingUp()
	{
		// Once the warm-up task has finished while current, this returns false even with
		// LimperingUp still held, letting stand take over.
		if (m_curID == m_idWarmUp && m_curTask.IsFinished())
			return false;	
		
		if (m_input.State(CharacterStateControllerKolhid.Action.LimperingUp) != 0.0f)
		{
			QueueTask(m_idWarmUp);
			return true;
		}
		
		return false;
	}
		
	/// <summary>
	/// The fallback: it always queues Stand and returns true. Turn blending runs only while stand
	/// is already current: above 0.5 blends Tromp Right, below -0.5 Tromp Left, otherwise both fade
	/// out over 0.2.
	/// </summary>
	private bool ProcessStandTask()
	{
		QueueTask(m_idStand);
		
		if (IsStandTask(m_curID) && m_directionUpdated > 0.5f)
			m_tasks[m_idTrompRight].StartBlending(0.7f, 0.3f);
		else if (IsStandTask(m_curID) && m_directionUpdated < -0.5f)
			m_tasks[m_idTrompLeft].StartBlending(0.7f, 0.3f);
		else
		{
			m_tasks[m_idTrompLeft].StopBlending(0.2f);
			m_tasks[m_idTrompRight].StopBlending(0.2f);
		}
		
		return true;
	}
		
	public override void Tick()
	{
		// Direction is updated first so the stand blends use this tick's turn amount.
		m_directionUpdated = UpdateDirection();
		
		ProcessSteps();
		
		// ProcessHit must run before ProcessAttack because it sets m_enableContra, which gates
		// counter attacks.
		if (ProcessHit())
			;
		else if (ProcessAttack())
			;
		else if (ProcessMoveTask())
			;	
		else if (ProcessFrenzyTask()) 
			;
		else if (ProcessWarmingUp()) 
			;	
		else if (ProcessStandTask())
			;
		
		ProcessHitImmune();	
		ProcessBreath();
	}
	
	/// <summary>
	/// Returns 0 without turning when there is no opponent, during a base-listed hit reaction, or
	/// when an AI's nav agent controls rotation. Otherwise it aims at the opponent on the flat
	/// plane and returns RotateToTargetDir's result.
	/// </summary>
	private float UpdateDirection()
	{
		if (GetCharacter().GetOpponent() == null)
			return 0.0f;
		
		if (base.IsHitTask(m_curID))
			return 0.0f;
		
		if (GetCharacter().IsAI() && GetCharacter().GetLocomotion().GetNavMeshAgent().updateRotation)
			return 0.0f;

		Vector3 dir = GetCharacter().GetOpponent().GetPosition() - GetCharacter().GetPosition();
		dir.y = 0;
		dir.Normalize();
	
		GetCharacter().SetTargetDir(dir, false);
		
		Weapon mw = GetCharacter().GetWeaponMain();
        // The main weapon is dereferenced here, so one must be equipped whenever an attack task is
        // current.
        if (IsAttackTask(m_curID) && !mw.IsAlreadyDeactivated())
        {
            return GetCharacter().RotateToTargetDir(m_rotVelAttack);            
		}
		else
		{
			return GetCharacter().RotateToTargetDir(m_rotVelStand);
		}
	}
}
