/*
 * Drives a berserker's combat behaviour each frame by picking one task from a priority chain: hit
 * reaction, combo attack, walking, frenzy, warm-up, and otherwise standing. Init resolves the task
 * IDs by name and fetches the combo controller, and it must run before Tick or any of the Is*Task
 * overrides. Tick first turns the character toward its opponent and keeps the value returned by
 * that rotation in m_directionUpdated, which ProcessStandTask later reads to blend stomp
 * animations. ProcessAttack feeds pressed buttons into the combo controller, then queues a
 * randomly chosen task for the next combo step, optionally starting from one of the task's start
 * points. Hit immunity is recomputed last, from markers on the current hit task.
 */
using System;
using UnityEngine;

[Serializable]
public class CharacterModeControllerBerserkerFight : CharacterModeControllerBerserker
{
	private CharacterComboController m_comboController;
	/// <summary>
	/// Holds UpdateDirection's result for the current Tick. It is 0 when there is no opponent,
	/// during a hit task, or while an AI nav agent drives rotation. Above 0.5 it triggers the right
	/// stomp blend, and below -0.5 the left one.
	/// </summary>
	private float m_directionUpdated;

	[SerializeField]
	private float m_rotVelAttack = 0.5f;

	[SerializeField]
	private float m_rotVelStand = 5f;

	/// <summary>
	/// The task IDs stay -1 until Init resolves them by name.
	/// </summary>
	private int m_idStand = -1;

	private int m_idWalkFront = -1;

	private int m_idWalkRight = -1;

	private int m_idWalkLeft = -1;

	private int m_idTrompRight = -1;

	private int m_idTrompLeft = -1;

	public override bool IsAttackTask(int taskID)
	{
		// Any task the combo controller lists counts as an attack, so m_comboController must
		// already be set by Init.
		return base.IsAttackTask(taskID) || m_comboController.GetAttackTasks().Contains(taskID);
	}

	public override bool IsMoveTask(int taskID)
	{
		return base.IsMoveTask(taskID) || taskID == m_idWalkFront || taskID == m_idWalkRight || taskID == m_idWalkLeft;
	}

	public override bool IsStandTask(int taskID)
	{
		return base.IsStandTask(taskID) || taskID == m_idStand;
	}

	public override bool IsFrenzyTask(int taskID)
	{
		return base.IsFrenzyTask(taskID) || taskID == m_idFrenzy;
	}

	public override bool IsWarmingUpTask(int taskID)
	{
		return base.IsWarmingUpTask(taskID) || taskID == m_idWarmUp;
	}

	public CharacterModeControllerBerserkerFight()
		: base(Type.Fight)
	{
	}

	/// <summary>
	/// The checks run in a fixed order, so if several attack buttons are active in one frame, the
	/// earlier one wins (Attack1 over Attack2, and so on). Number means no attack input.
	/// </summary>
	private CharacterStateControllerBerserker.Action GetPressedAttack()
	{
		if (m_input.State(CharacterStateControllerBerserker.Action.Attack1) != 0f)
		{
			return CharacterStateControllerBerserker.Action.Attack1;
		}
		if (m_input.State(CharacterStateControllerBerserker.Action.Attack2) != 0f)
		{
			return CharacterStateControllerBerserker.Action.Attack2;
		}
		if (m_input.State(CharacterStateControllerBerserker.Action.Attack3) != 0f)
		{
			return CharacterStateControllerBerserker.Action.Attack3;
		}
		if (m_input.State(CharacterStateControllerBerserker.Action.AttackCombo1) != 0f)
		{
			return CharacterStateControllerBerserker.Action.AttackCombo1;
		}
		if (m_input.State(CharacterStateControllerBerserker.Action.AttackCombo2) != 0f)
		{
			return CharacterStateControllerBerserker.Action.AttackCombo2;
		}
		if (m_input.State(CharacterStateControllerBerserker.Action.Special) != 0f)
		{
			return CharacterStateControllerBerserker.Action.Special;
		}
		return CharacterStateControllerBerserker.Action.Number;
	}

	public override void Init(CharacterLocomotion locomotion)
	{
		base.Init(locomotion);
		m_idStand = GetTaskID("Stand");
		m_idWalkFront = GetTaskID("Walk Front");
		m_idWalkRight = GetTaskID("Walk Right");
		m_idWalkLeft = GetTaskID("Walk Left");
		m_idTrompLeft = GetTaskID("Tromp Left");
		m_idTrompRight = GetTaskID("Tromp Right");
		m_comboController = GetCharacter().GetComboController();
	}

	public override void OnActivate()
	{
		base.OnActivate();
	}

	public override void OnDeactivate()
	{
		base.OnDeactivate();
	}

	private bool ProcessAttack()
	{
		// When neither the current nor the queued task is an attack, the combo chain is reset. The
		// flag passed says whether either of them is a hit task.
		if (!IsAttackTask(m_curID) && !IsAttackTask(m_nextID))
		{
			m_comboController.Reset(IsHitTask(m_curID) || IsHitTask(m_nextID));
		}
		// Input reaches the combo controller only while no next action is pending, so a press
		// during a pending step does not replace that step.
		if (m_comboController.GetNextAction() == null)
		{
			CharacterStateControllerBerserker.Action pressedAttack = GetPressedAttack();
			if (pressedAttack != CharacterStateControllerBerserker.Action.Number)
			{
				m_comboController.Process((int)pressedAttack);
			}
		}
		// While the controller reports a penalty, no attack starts and the lower-priority branches
		// in Tick get a chance to run.
		if (m_comboController.IsPenalty())
		{
			return false;
		}
		if (IsAttackTask(m_curID))
		{
			// During an attack, the next step cannot start before the break-combo marker. Past
			// that marker, if no follow-up was entered, the chain resets and control falls through
			// to movement and the other branches.
			if (m_curTask.GetCurrentTime() < m_ls.m_mrkCanBreakCombo)
			{
				return false;
			}
			if (m_comboController.GetNextAction() == null)
			{
				m_comboController.Reset(true);
				return false;
			}
		}
		if (m_comboController.GetNextAction() == null)
		{
			return false;
		}
		CharacterComboController.Cursor cursor = m_comboController.GoToNextAction(false);
		int count = cursor.m_input.m_tasks.Count;
		// With int arguments, Random.Range excludes the upper bound, so a count of 3 picks 0, 1 or
		// 2.
		int index = UnityEngine.Random.Range(0, count);
		int startPoint = cursor.m_input.m_tasks[index].m_startPoint;
		// index is reused here: it changes from a position in the input's task list to a task ID
		// that indexes m_tasks.
		index = cursor.m_input.m_tasks[index].m_id;
		// A start point of 0 on a task with no start points sets the time to 0. Otherwise the time
		// is set to that start point when it is in range. For example, with two start points, a
		// value of 1 uses the second one, while a value of 2 leaves the task's current time
		// unchanged.
		if ((startPoint == 0 && CharacterTaskHelper.GetStartPoints(m_tasks[index]).Count != 0) || startPoint > 0)
		{
			if (startPoint < CharacterTaskHelper.GetStartPoints(m_tasks[index]).Count)
			{
				m_tasks[index].SetCurrentTime(CharacterTaskHelper.GetStartPoints(m_tasks[index])[startPoint]);
			}
		}
		else
		{
			m_tasks[index].SetCurrentTime(0f);
		}
		// Each weapon present, and the hand-fight component, receives the attack task and the
		// combo action's power.
		if ((bool)GetCharacter().GetWeaponLeft())
		{
			GetCharacter().GetWeaponLeft().OnStartAttack(m_tasks[index], cursor.m_action.m_power);
		}
		if ((bool)GetCharacter().GetWeaponRight())
		{
			GetCharacter().GetWeaponRight().OnStartAttack(m_tasks[index], cursor.m_action.m_power);
		}
		if ((bool)GetCharacter().GetHandfight())
		{
			GetCharacter().GetHandfight().OnStartAttack(m_tasks[index], cursor.m_action.m_power);
		}
		// The attack task is made unbreakable before it is queued, so ending it early relies on
		// the break-combo marker check above.
		m_tasks[index].SetCanBreak(false);
		QueueTask(index, true);
		return true;
	}

	protected override bool ProcessHitImmune()
	{
		bool hitImmune = false;
		if (IsHitTask(m_curID))
		{
			float currentTime = m_curTask.GetCurrentTime();
			// Both bounds are strict. With a start marker of 0.2 and an end marker of 0.6, time
			// 0.4 is immune but time 0.2 is not.
			if (currentTime < m_ls.m_mrkNohitEnd && m_ls.m_mrkNohitStart < currentTime)
			{
				hitImmune = true;
			}
		}
		// SetHitImmune is called only when the locally tracked value changes, and the result is
		// read back from the character.
		if (m_ls.m_hitImmune != hitImmune)
		{
			m_ls.m_hitImmune = hitImmune;
			GetCharacter().SetHitImmune(m_ls.m_hitImmune);
		}
		return GetCharacter().IsHitImmune();
	}

	private bool ProcessMoveTask()
	{
		// Backward input with no sideways input counts as no movement. Forward input takes
		// precedence over sideways, so forward-right queues Walk Front.
		if (m_input.StateMoveX() == 0f && m_input.StateMoveY() <= 0f)
		{
			return false;
		}
		if (m_input.StateMoveY() > 0f)
		{
			QueueTask(m_idWalkFront);
		}
		else if (m_input.StateMoveX() > 0f)
		{
			QueueTask(m_idWalkRight);
		}
		else if (m_input.StateMoveX() < 0f)
		{
			QueueTask(m_idWalkLeft);
		}
		else
		{
			// Unreachable, because the early return already excludes zero sideways input without forward input.
			Assert.Throw("logic error!", null);
			return false;
		}
		return true;
	}

	private bool ProcessFrenzyTask()
	{
		if (m_input.State(CharacterStateControllerBerserker.Action.Frenzy) != 0f)
		{
			// Frenzy is made unbreakable and raised to realtime priority before it is queued.
			m_tasks[m_idFrenzy].SetCanBreak(false);
			m_tasks[m_idFrenzy].SetPriority(CharacterTask.Priority.Realtime);
			QueueTask(m_idFrenzy);
			return true;
		}
		return false;
	}

	private bool ProcessWarmingUp()
	{
		// Once the warm-up task finishes, the button is ignored and this returns false, so the
		// stand task takes over.
		if (m_curID == m_idWarmUp && m_curTask.IsFinished())
		{
			return false;
		}
		if (m_input.State(CharacterStateControllerBerserker.Action.LimperingUp) != 0f)
		{
			QueueTask(m_idWarmUp);
			return true;
		}
		return false;
	}

	private bool ProcessStandTask()
	{
		// Stand is always queued. Stomp blends are layered on top only while standing and turning
		// past ±0.5, and otherwise both fade out over 0.2.
		QueueTask(m_idStand);
		if (IsStandTask(m_curID) && m_directionUpdated > 0.5)
		{
			m_tasks[m_idTrompRight].StartBlending(0.7f, 0.3f);
		}
		else if (IsStandTask(m_curID) && m_directionUpdated < -0.5)
		{
			m_tasks[m_idTrompLeft].StartBlending(0.7f, 0.3f);
		}
		else
		{
			m_tasks[m_idTrompLeft].StopBlending(0.2f);
			m_tasks[m_idTrompRight].StopBlending(0.2f);
		}
		return true;
	}

	public override void Tick()
	{
		m_directionUpdated = UpdateDirection();
		ProcessSteps();
		// Short-circuit evaluation stops at the first branch that returns true, so this order is
		// the priority. ProcessSteps before the chain and ProcessHitImmune after it run every
		// frame.
		if (!ProcessHit() && !ProcessAttack() && !ProcessMoveTask() && !ProcessFrenzyTask() && !ProcessWarmingUp())
		{
			ProcessStandTask();
		}
		ProcessHitImmune();
	}

	private float UpdateDirection()
	{
		// Each of these three cases returns 0 without setting a target direction or rotating.
		if (GetCharacter().GetOpponent() == null)
		{
			return 0f;
		}
		if (IsHitTask(m_curID))
		{
			return 0f;
		}
		if (GetCharacter().IsAI() && GetCharacter().GetLocomotion().GetNavMeshAgent().updateRotation)
		{
			return 0f;
		}
		Vector3 position = GetCharacter().GetOpponent().GetPosition();
		Vector3 ownPosition = GetCharacter().GetPosition();
		Vector3 vector = position - ownPosition;
		// Flattening y before normalizing keeps the target direction horizontal, even when the
		// opponent stands higher or lower.
		vector.y = 0f;
		vector.Normalize();
		GetCharacter().SetTargetDir(vector, false);
		Weapon weaponMain = GetCharacter().GetWeaponMain();
		if (IsAttackTask(m_curID) && !weaponMain.IsAlreadyDeactivated())
		{
			return GetCharacter().RotateToTargetDir(m_rotVelAttack);
		}
		return GetCharacter().RotateToTargetDir(m_rotVelStand);
	}
}
