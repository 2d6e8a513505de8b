/*
 * Runs a human character's fight mode once per tick: it turns the character toward the opponent,
 * then picks one task by priority (super attack, combo attack, take-up, triumph, move or dodge,
 * block, stand), and finally handles breathing. Attack input goes into the combo controller, and
 * QueueNextCombo launches its buffered action. Launching charges stamina, picks a random task
 * variant and start point, and gives each weapon its share of hand power. A super attack plays a
 * held start task that burns stamina and grows an amplifier, then an end task whose power is
 * boosted by it. In multiplayer real-time mode, only the server reads combo input, and the EventMP
 * events plus the MP methods let other code mirror the combo state.
 */
using System;
using UnityEngine;

[Serializable]
public class CharacterModeControllerHumanFight : CharacterModeControllerHuman
{
	/// <summary>
	/// Raised with the character and the attack action cast to int, only after the combo controller
	/// accepts that input and no penalty follows; MPSetComboControllerProcess takes the same int.
	/// </summary>
	public System.Action<CharacterHuman, int> EventMPNextComboChanged;
	/// <summary>
	/// Raised whenever combo state is dropped: on deactivation, when idle with a current or next
	/// action still set, and after a chain ends with no next action.
	/// </summary>
	public System.Action<CharacterHuman> EventMPComboReset;
	/// <summary>
	/// Raised only by the server in multiplayer real-time mode, just before an unforced
	/// QueueNextCombo launches the next combo task.
	/// </summary>
	public System.Action<CharacterHuman> EventMPGoToNextAction;

	/// <summary>
	/// Set in Init and used afterwards with no null check, so Init must run before Tick,
	/// OnDeactivate or the MP methods.
	/// </summary>
	private CharacterComboController m_comboController;

	/// <summary>
	/// Reset to 0 when a super attack starts. While the button is held past the break marker, it
	/// grows by staminaBurn * deltaTime * 0.01 each tick; e.g. a burn of 20 held for 1 s gives 0.2.
	/// </summary>
	private float m_superAmplifier;
	/// <summary>
	/// Value returned by RotateToTargetDir this tick, or 0 when rotation is skipped; its sign and
	/// the ±0.5 thresholds choose the tromp side in ProcessStandTask.
	/// </summary>
	private float m_directionUpdated;

	/// <summary>
	/// Opponent that a dodge has passed through; it stays in the character's friendly list until
	/// dodge tracking ends or the mode deactivates.
	/// </summary>
	private Character m_oppDodged;
	/// <summary>
	/// Set to one second after the super attack starts; the end sound plays only if the attack is
	/// released at or after this time.
	/// </summary>
	private float m_superAttsckEndTime;

	/// <summary>
	/// Which tromp blend is active: 1 for right, -1 for left, 0 for none. It lets blends start and
	/// stop once per change instead of every tick.
	/// </summary>
	private int m_tromping = 0;
	/// <summary>
	/// Target weight passed to StartBlending for the tromp tasks.
	/// </summary>
	private float m_trompPower = 0.7f;

	/// <summary>
	/// Task IDs looked up by name in Init; each stays -1 until then.
	/// </summary>
	private int m_idStand = -1;
	private int m_idStandWound = -1;
	private int m_idStandBreathing = -1;
	private int m_idTrompRight = -1;
	private int m_idTrompLeft = -1;
	private int m_idBlock = -1;
	private int m_idBlockBreathing = -1;
	private int m_idWalkBack = -1;
	private int m_idWalkFront = -1;
	private int m_idWalkWoundFront = -1;
	private int m_idWalkLeft = -1;
	private int m_idWalkRight = -1;
	private int m_idDodgeBack = -1;
	private int m_idDodgeFront = -1;
	private int m_idDodgeLeft = -1;
	private int m_idDodgeRight = -1;
	/// <summary>
	/// Index into the super attack list (not a task ID); -1 while no super attack is in progress.
	/// </summary>
	private int m_superAttack = -1;
	/// <summary>
	/// Opponent's current task ID taken when a non-front dodge starts; -1 when not tracking. If the
	/// opponent switches task, tracking stops.
	/// </summary>
	private int m_oppTaskOnStartDodge = -1;
	/// <summary>
	/// Start task ID of the running super attack, or -1; clearing it is paired with the SuperEnd
	/// camera effect for the player.
	/// </summary>
	private int m_superAttackStartId = -1;

	/// <summary>
	/// Rotation speeds passed to RotateToTargetDir: this one while attacking with an active main
	/// weapon, the next while standing or moving, the last while in a trap.
	/// </summary>
	public float m_playerRotVelAttack = 0.5f;
	public float m_playerRotVelStand = 5.0f;
	public float m_playerRotInHandsOfFate = 5.0f;

	public CharacterModeControllerHumanFight()
		:
		base (CharacterModeControllerHuman.Type.Fight)
	{
	}

	/// <summary>
	/// Direction is updated first so ProcessStandTask sees this tick's rotation for tromping.
	/// Traps, hits and steps run every tick. The else-if chain then lets the first processor that
	/// returns true (or the first input that is non-zero) claim the tick, so a super attack
	/// outranks a combo, and block is chosen only when there is no movement.
	/// </summary>
	public override void Tick()
	{
		m_directionUpdated = UpdateDirection();

		base.Tick();

		ProcessTraps();
		ProcessHit();
		ProcessSteps();
		if (ProcessSuperAttack())
		{
		}
		else
		if (ProcessAttack())
		{
		}
		else
		if (ProcessTakeUpTask())
		{
		}
		else
		if (m_input.StateTriumph() != 0.0f)
		{
			ProcessTriumphTask();
		}
		else
		if (ProcessMoveTask())
		{
		}
		else
		if (m_input.StateBlock() != 0.0f)
		{
			ProcessBlock();
		}
		else
		{
			ProcessStandTask();
		}

		ProcessBreath();
	}

	/// <summary>
	/// Returns the first attack held in a fixed order: prioritized down, prioritized up, D, U, then
	/// UR, R, DR, DL, L, UL. Action.Number means none; if several are held, only the first counts.
	/// </summary>
	private CharacterStateControllerHuman.Action GetPressedAttack()
	{
		if (m_input.State(CharacterStateControllerHuman.Action.AttackDPrioritized) != 0.0f)
		{
			return CharacterStateControllerHuman.Action.AttackDPrioritized;
		}
		else
		if (m_input.State(CharacterStateControllerHuman.Action.AttackUPrioritized) != 0.0f)
		{
			return CharacterStateControllerHuman.Action.AttackUPrioritized;
		}
		else
		if (m_input.State(CharacterStateControllerHuman.Action.AttackD) != 0.0f)
		{
			return CharacterStateControllerHuman.Action.AttackD;
		}
		else
		if (m_input.State(CharacterStateControllerHuman.Action.AttackU) != 0.0f)
		{
			return CharacterStateControllerHuman.Action.AttackU;
		}
		else
		if (m_input.State(CharacterStateControllerHuman.Action.AttackUR) != 0.0f)
		{
			return CharacterStateControllerHuman.Action.AttackUR;
		}
		else
		if (m_input.State(CharacterStateControllerHuman.Action.AttackR) != 0.0f)
		{
			return CharacterStateControllerHuman.Action.AttackR;
		}
		else
		if (m_input.State(CharacterStateControllerHuman.Action.AttackDR) != 0.0f)
		{
			return CharacterStateControllerHuman.Action.AttackDR;
		}
		else
		if (m_input.State(CharacterStateControllerHuman.Action.AttackDL) != 0.0f)
		{
			return CharacterStateControllerHuman.Action.AttackDL;
		}
		else
		if (m_input.State(CharacterStateControllerHuman.Action.AttackL) != 0.0f)
		{
			return CharacterStateControllerHuman.Action.AttackL;
		}
		else
		if (m_input.State(CharacterStateControllerHuman.Action.AttackUL) != 0.0f)
		{
			return CharacterStateControllerHuman.Action.AttackUL;
		}
		else
		{
			return CharacterStateControllerHuman.Action.Number;
		}

	}

	public override void Init(CharacterLocomotion locomotion)
	{
		// Base Init runs first so that GetTaskID and m_tasks are ready for the lookups below.
		base.Init(locomotion);

		m_idStand = GetTaskID("Fight Stand");
		m_idStandWound = GetTaskID("Neutral Stand Wound");
		m_idStandBreathing = GetTaskID("Fight Stand Breathing");
		m_idBlock = GetTaskID("Fight Stand Block");
		m_idBlockBreathing = GetTaskID("Fight Stand Block Breathing");
		m_idDodgeBack = GetTaskID("Fight Dodge Back");
		m_idDodgeFront = GetTaskID("Fight Dodge Front");
		m_idDodgeLeft = GetTaskID("Fight Dodge Left");
		m_idDodgeRight = GetTaskID("Fight Dodge Right");
		m_idWalkBack = GetTaskID("Fight Walk Back");
		m_idWalkFront = GetTaskID("Fight Walk Front");
		m_idWalkWoundFront = GetTaskID("Neutral Walk Wound");
		m_idWalkLeft = GetTaskID("Fight Walk Left");
		m_idWalkRight = GetTaskID("Fight Walk Right");

		m_comboController = GetCharacter().GetComboController();

		m_idTrompLeft = GetTaskID("Tromp Left");
		m_idTrompRight = GetTaskID("Tromp Right");

		// Gives both tromp tasks the same mixing transforms, the upper legs with true and the hips
		// with false, so they can blend over the stand pose.
		m_tasks[m_idTrompLeft].AddMixingTransform("RightUpLeg", true);
		m_tasks[m_idTrompLeft].AddMixingTransform("LeftUpLeg", true);
		m_tasks[m_idTrompLeft].AddMixingTransform("Hips", false);
		m_tasks[m_idTrompRight].AddMixingTransform("RightUpLeg", true);
		m_tasks[m_idTrompRight].AddMixingTransform("LeftUpLeg", true);
		m_tasks[m_idTrompRight].AddMixingTransform("Hips", false);
	}

	public override bool IsBlock(int taskID)
	{
		// Adds the two fight block tasks to the base set, so ProcessAttack and ProcessSuperAttack
		// refuse to start while blocking.
		return base.IsBlock(taskID) || taskID == m_idBlock || taskID == m_idBlockBreathing;
	}

	public bool IsDodge()
	{
		return IsDodge(m_curID);
	}

	public bool IsDodge(int taskID)
	{
		// Counts all four dodges; IsDodgeSide below covers only left and right, the ones that
		// start unbreakable and later become breakable in ProcessMoveTask.
		return taskID == m_idDodgeBack || taskID == m_idDodgeFront || taskID == m_idDodgeRight || taskID == m_idDodgeLeft;
	}

	public bool IsDodgeBack(int taskID)
	{
		return taskID == m_idDodgeBack;
	}

	public bool IsDodgeSide(int taskID)
	{
		return taskID == m_idDodgeRight || taskID == m_idDodgeLeft;
	}

	public override bool IsMoveTask(int taskID)
	{
		// Only the four fight walk tasks count as move tasks here.
		return taskID == m_idWalkFront || taskID == m_idWalkLeft || taskID == m_idWalkBack || taskID == m_idWalkRight;
	}

	public override bool IsStandTask(int taskID)
	{
		// Includes the wound and breathing stands, so tromping also runs while in those poses.
		return taskID == m_idStand || taskID == m_idStandBreathing || taskID == m_idStandWound;
	}

	public override void OnDeactivate()
	{
		// Clears every piece of per-activation state so none of it carries into the next
		// activation: super attack camera, friendly-listed opponent, dodge tracking and the combo.
		base.OnDeactivate();

		if (m_superAttackStartId != -1)
		{
			if (GetCharacter().IsPlayer())
			{
				SingletonManual<CameraManager>.Instance.PlayCameraEffect(CameraEffect.Type.SuperEnd);

			}

			m_superAttackStartId = -1;
		}

		if (m_oppDodged)
		{
			GetCharacter().RemoveFromFriendlyList(m_oppDodged);
			m_oppDodged = null;
		}

		m_oppTaskOnStartDodge = -1;

		m_comboController.Reset();

		ActionExt.SafeInvoke(EventMPComboReset, GetCharacter());
	}

	private bool ProcessAttack()
	{
		// When neither attacking nor queued to attack, the combo is reset, with aCan telling Reset
		// whether a hit is playing or queued. The event fires only if there was something to
		// reset, so an idle character does not raise it every tick.
		if (!IsAttack() && !IsAttackNext())
		{
			bool aResetNeeded = m_comboController.GetNextAction() != null;
			aResetNeeded |= m_comboController.GetCurAction() != null;

			bool aCan = IsHit() || IsHitNext();
			m_comboController.Reset(aCan);

			if (aResetNeeded)
			{
				ActionExt.SafeInvoke(EventMPComboReset, GetCharacter());
			}
		}

		// Blocking or dodging stops any attack from starting; false passes the tick to later
		// processors.
		if (IsBlock(m_curID) || IsDodge(m_curID))
		{
			return false;
		}

		// Input is read only outside multiplayer real-time mode or on the server; clients receive
		// combo changes through MPSetComboControllerProcess.
		if (!SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode() || SingletonGameObject<MultiPlayerManager>.Instance.IsServer())
		{
			CharacterStateControllerHuman.Action pressedAttack = GetPressedAttack();
			if (pressedAttack != CharacterStateControllerHuman.Action.Number)
			{
				// New input is taken only when no next action is buffered, except prioritized
				// attacks, which are processed even when one is.
				if (m_comboController.GetNextAction() == null ||
					pressedAttack == CharacterStateControllerHuman.Action.AttackUPrioritized ||
					pressedAttack == CharacterStateControllerHuman.Action.AttackDPrioritized)
				{
					// prioritized actions are processed as their regular counterparts
					if (pressedAttack == CharacterStateControllerHuman.Action.AttackUPrioritized)
					{
						pressedAttack = CharacterStateControllerHuman.Action.AttackU;
					}
					else if (pressedAttack == CharacterStateControllerHuman.Action.AttackDPrioritized)
					{
						pressedAttack = CharacterStateControllerHuman.Action.AttackD;
					}

					bool bResult = m_comboController.Process((int)pressedAttack);
					// The input counts only if Process accepts it and it does not cause a penalty;
					// only then are other peers notified.
					bResult = bResult && !m_comboController.IsPenalty();
					if (bResult)
					{
						ActionExt.SafeInvoke(EventMPNextComboChanged, GetCharacter(), (int)pressedAttack);
					}
				}
			}
		}

		// While a penalty is active, no attack runs and lower-priority tasks take over.
		if (m_comboController.IsPenalty())
		{
			return false;
		}

		if (IsAttack())
		{
			// check the conditions to break combo
			if (m_curTask.GetCurrentTime() < m_ls.m_mrkCanBreakCombo)
			{
				// Before the can-break-combo marker, the current attack keeps the tick.
				return true;
			}

			// we cant break combo in critical place, so we may got to next combo(or repeat last hits, if thats last combo)
			// processing NextCombo (or repeat combo) routine
			if (m_comboController.GetNextAction() == null)
			{
				// With no next action queued, the chain ends here. At a combo counter of 5 or
				// more, a voice line plays. If the player hits a non-animal opponent, the opponent
				// says MakeComboHit, without the character argument when it is a boss. Otherwise a
				// non-animal character says GetComboHit.
				int comboCounter = m_comboController.GetComboCounter();

				if (comboCounter >= 5)
				{
					if (GetCharacter().GetOpponent() != null && GetCharacter().GetOpponent().GetCharacter() != null)
					{
						if (GetCharacter().IsPlayer() && !GetCharacter().GetOpponent().GetCharacter().IsAnimal())
						{
							if (GetCharacter().GetOpponent().GetCharacter().IsBoss())
								GetCharacter().GetOpponent().GetCharacter().PlayVoice(VoiceController.VoiceType.MakeComboHit);
							else
								GetCharacter().GetOpponent().GetCharacter().PlayVoice(VoiceController.VoiceType.MakeComboHit, GetCharacter());
						}
						else if (!GetCharacter().IsAnimal())
						{
							GetCharacter().PlayVoice(VoiceController.VoiceType.GetComboHit, GetCharacter().GetOpponent().GetCharacter());
						}
					}
				}

				// The counter is read above before this reset clears it.
				ActionExt.SafeInvoke(EventMPComboReset, GetCharacter());
				
				m_comboController.Reset();
			}
		}


		// we havent got next task, we need to return false in order to orient to stand/move task(choose from logic)
		if (m_comboController.GetNextAction() == null)
		{
			// if we havent got next combo yet and not started attack(in general) yet, we wait for it until
			if (IsAttackNext())
			{
				return true;
			}

			return false;
		}

		// Here we are if there's next attack task that is to do, so we should launch asap
		if (GetCharacter().GetStamina().GetCurrentStamina() == 0.0f)
		{
			return false;
		}

		QueueNextCombo();

		return true;
	}

	public void QueueNextCombo(bool force = false)
	{
		// force skips the multiplayer gate. Otherwise, in real-time mode clients return without
		// launching, and the server raises the event and then launches.
		if (!force && SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
		{
			if (SingletonGameObject<MultiPlayerManager>.Instance.IsClient())
			{
				return;
			}

			if (SingletonGameObject<MultiPlayerManager>.Instance.IsServer())
			{
				ActionExt.SafeInvoke(EventMPGoToNextAction, GetCharacter());
			}
		}

		if (m_comboController.GetNextAction() == null)
		{
			return;
		}

		// Advances the combo to its buffered action and charges that action's stamina cost.
		CharacterComboController.Cursor curComboCursor = m_comboController.GoToNextAction(force);
		
		GetCharacter().GetStamina().DecreaseStamina(curComboCursor.m_action.m_stamina, false);

		int cnt = curComboCursor.m_input.m_tasks.Count;
		// Random.Range with ints excludes the maximum, so one of cnt variants is chosen; the
		// input's task list must not be empty.
		int rnd = UnityEngine.Random.Range(0, cnt);
		int tmCurSP = curComboCursor.m_input.m_tasks[rnd].m_startPoint;

		int aTaskId = curComboCursor.m_input.m_tasks[rnd].m_id;
		// A start point left by a trap push overrides the variant's own and is used once.
		if (m_pushOnTrapStartPoint != -1)
		{
			tmCurSP = m_pushOnTrapStartPoint;
			m_pushOnTrapStartPoint = -1;
		}
		// Start time is set only when the index is within the task's start points. For example,
		// index 2 with 3 start points starts at startPoints[2]; index 3 or a negative index leaves
		// the task's time unchanged.
		if ((tmCurSP == 0 && CharacterTaskHelper.GetStartPoints(m_tasks[aTaskId]).Count > 0 || tmCurSP > 0))
		{
			if (tmCurSP < CharacterTaskHelper.GetStartPoints(m_tasks[aTaskId]).Count)
				m_tasks[aTaskId].SetCurrentTime(CharacterTaskHelper.GetStartPoints(m_tasks[aTaskId])[tmCurSP]);
		}

		// Power split between hands. Shield: the right hand uses handfight power and leftPower is
		// 0. Two swords that both have this attack: each weapon gets its own share. For example,
		// left 30 and right 10 give leftPower 0.25, which goes to the right weapon, and rightPower
		// 0.75, which goes to the left weapon. Otherwise both shares stay 1.
		float leftPower = 1.0f;
		float rightPower = 1.0f;

		float leftHandPower = 0.0f;
		float rightHandPower = 0.0f;
		if (GetCharacter().GetWeaponLeft())
		{
			leftHandPower = GetCharacter().GetWeaponLeft().GetPower();
		}

		if (GetCharacter().GetWeaponRight())
		{
			rightHandPower = GetCharacter().GetWeaponRight().GetPower();
		}

		if (GetCharacter().GetArmingType() == CharacterHuman.ArmingType.Shield)
		{
			rightHandPower = GetCharacter().GetHandfight().GetPower();
			leftPower = 0.0f;

		}
		else if (GetCharacter().GetArmingType() == CharacterHuman.ArmingType.SwordSword &&
			GetCharacter().GetWeaponLeft().HasAttack(m_tasks[aTaskId]) &&
			GetCharacter().GetWeaponRight().HasAttack(m_tasks[aTaskId]))
		{
			leftPower = rightHandPower / (rightHandPower + leftHandPower);
			rightPower = 1.0f - leftPower;
		}


		// Gore group is chosen by the combo counter after GoToNextAction has advanced it.
		CharacterComboControllerDesc.GoreGroup deadGore = null;
		if (curComboCursor.m_input.m_deadGore != null)
		{
			deadGore = curComboCursor.m_input.m_deadGore.FindGoreGroup(GetCharacter().GetComboController().GetComboCounter());
		}

		if (GetCharacter().GetWeaponLeft())
		{
			GetCharacter().GetWeaponLeft().OnStartAttack(m_tasks[aTaskId], curComboCursor.m_action.m_power, rightPower, rightHandPower, deadGore);
		}
		if (GetCharacter().GetWeaponRight())
		{
			GetCharacter().GetWeaponRight().OnStartAttack(m_tasks[aTaskId], curComboCursor.m_action.m_power, leftPower, leftHandPower, deadGore);
		}

		GetCharacter().GetHandfight().OnStartAttack(m_tasks[aTaskId], curComboCursor.m_action.m_power);

		// The attack is made unbreakable before it is queued, so it cannot be cut off until
		// something clears the flag.
		m_tasks[aTaskId].SetCanBreak(false);

		QueueTask(aTaskId, true);
	}

	private bool ProcessBlock()
	{
		// Breathing, from stamina or from character state, chooses the breathing block pose; this
		// always claims the tick.
		if (GetCharacter().GetStamina().IsBreathing() || GetCharacter().StateIsBreathing())
		{
			QueueTask(m_idBlockBreathing);
		}
		else
		{
			QueueTask(m_idBlock);
		}
		return true;
	}

	private bool ProcessMoveTask()
	{
		// Dodge-through tracking. While the dodge lasts and the opponent is still in the task it
		// was in when the dodge started, the opponent is friendly-listed once the dodge passes its
		// "mrk_ignore_hits" marker (0.2 if the marker is absent). If the opponent changes task or
		// the dodge ends, tracking is cleared.
		if (m_oppTaskOnStartDodge != -1)
		{
			if (IsDodge(m_curID) && GetCharacter().GetOpponent().GetCharacter() != null)
			{
				int curOppTaskId = GetCharacter().GetOpponent().GetCharacter().GetLocomotion().GetTaskDispather().GetCurrentTaskID();
				if (m_oppTaskOnStartDodge != curOppTaskId)
				{
					m_oppTaskOnStartDodge = -1;
				}
				else if (!m_oppDodged)
				{
					float ignFrmPos = CharacterTaskHelper.GetMarkerFrame(m_curTask, "mrk_ignore_hits", 0.2f);
					if (m_curTask.GetCurrentTime() > ignFrmPos)
					{
						m_oppDodged = GetCharacter().GetOpponent().GetCharacter();
						GetCharacter().AddToFriendlyList(m_oppDodged);
					}
				}
			}
			else
			{
				m_oppTaskOnStartDodge = -1;
			}
		}

		// Once tracking is cleared, the opponent is taken off the friendly list.
		if (m_oppTaskOnStartDodge == -1 && m_oppDodged)
		{
			GetCharacter().RemoveFromFriendlyList(m_oppDodged);
			m_oppDodged = null;
		}

		Vector2 vAxis = Vector2.zero;

		// Run-to-target pushes full forward input until the opponent is within the lock distance;
		// after that, normal stick input is used.
		if (m_input.IsRunToTarget && CharacterHelper.Distance(GetCharacter(), m_input.TargetOpp) >= SingletonManual<LockManager>.Instance.LockDistance)
		{
			vAxis.Set(0.0f, 1.0f);
		}
		else
		{
			vAxis.Set(m_input.StateMoveX(), m_input.StateMoveY());
		}

		// can break dodging
		if (vAxis.x == 0.0f && IsDodgeSide(m_curID) && m_curTask.GetCurrentTime() > CharacterTaskHelper.GetMarkerFrame(m_curTask, "mrk_can_terminate"))
		{
			m_curTask.SetCanBreak(true);
		}

		// Below the 0.01 dead zone, this returns false so that block or stand can run.
		if (vAxis.magnitude < 0.01f)
		{
			return false;
		}

		int aWalkTask = -1;
		int aDodgeTask = -1;
		// The dominant axis picks the direction, and ties go to the vertical axis; e.g. (0.6,
		// -0.8) picks walk and dodge back. Wounded non-MP characters walk forward with the wound
		// walk, but the front dodge is unchanged.
		if (Mathf.Abs(vAxis.x) > Mathf.Abs(vAxis.y))
		{
			if (vAxis.x > 0.0f)
			{
				aWalkTask = m_idWalkRight;
				aDodgeTask = m_idDodgeRight;
			}
			else
			if (vAxis.x < 0.0f)
			{
				aWalkTask = m_idWalkLeft;
				aDodgeTask = m_idDodgeLeft;
			}
		}
		else
		{
			if (vAxis.y > 0.0f)
			{
				if (GetCharacter().GetHealth().IsWound() && !GetCharacter().IsMPPlayer())
				{
					aWalkTask = m_idWalkWoundFront;
				}
				else
				{
					aWalkTask = m_idWalkFront;
				}
				aDodgeTask = m_idDodgeFront;
			}
			else
			if (vAxis.y < 0.0f)
			{
				aWalkTask = m_idWalkBack;
				aDodgeTask = m_idDodgeBack;
			}
		}

		// A dodge fires when input magnitude exceeds 0.5 and the character is not already in that
		// walk or dodge. Pushing hard from another task dodges, while holding the stick during the
		// walk keeps walking; e.g. (0.3, 0.3) has magnitude 0.42 and only walks.
		if (m_curID != aWalkTask && m_curID != aDodgeTask && vAxis.magnitude > 0.5f)
		{
			if (GetCharacter().IsPlayer())
			{
				if (aDodgeTask == m_idDodgeLeft)
				{
					SingletonManual<CameraManager>.Instance.PlayCameraEffect(CameraEffect.Type.DodgeLeft);
				}
				else if (aDodgeTask == m_idDodgeRight)
				{
					SingletonManual<CameraManager>.Instance.PlayCameraEffect(CameraEffect.Type.DodgeRight);
				}
			}

			// dodge could be activated
			if (aDodgeTask != m_idDodgeFront)
			{
				if (GetCharacter().GetOpponent().GetCharacter() == null)
				{
					m_oppTaskOnStartDodge = -1;
				}
				else
				{
					m_oppTaskOnStartDodge = GetCharacter().GetOpponent().GetCharacter().GetLocomotion().GetTaskDispather().GetCurrentTaskID();
				}
				SoundController snd = GetCharacter().GetSounds();

				if (!snd.IsDodgePlaying() && !GetCharacter().StateIsStunning() && !GetCharacter().StateIsFlying()
					&& !GetCharacter().StateIsTrap() && GetCharacter().GetLocomotion().GetTaskDispather().GetCurrentTaskID() != m_ls.m_idStunningEnd)
				{
					snd.PlaySound(SoundController.SoundType.dodge);
				}
			}

			if (IsDodgeSide(aDodgeTask))
			{
				// Side dodges start unbreakable; the marker check above makes them breakable
				// again.
				m_tasks[aDodgeTask].SetCanBreak(false);
			}

			// The dodge is rewound so it always plays from its start, even if played earlier.
			m_tasks[aDodgeTask].SetCurrentTime(0.0f);
			QueueTask(aDodgeTask);
			return true;
		}

		ProcessMoveTask(aWalkTask);

		return true;
	}

	void ProcessStandTask()
	{
		// Pose priority: breathing first, then wound, then normal stand.
		if (GetCharacter().GetStamina().IsBreathing() || GetCharacter().StateIsBreathing())
		{
			ProcessStandTask(m_idStandBreathing);
		}
		else if (GetCharacter().GetHealth().IsWound())
		{
			ProcessStandTask(m_idStandWound);
		}
		else
		{
			ProcessStandTask(m_idStand);
		}


		// Trompping
		if ((m_directionUpdated > 0.5f) && IsStandTask(m_curID))
		{
			if (m_tromping != 1)
			{
				if (m_tromping == -1)
				{
					m_tasks[m_idTrompLeft].StopBlending(0.2f);
				}

				m_tasks[m_idTrompRight].StartBlending(m_trompPower, 0.3f);
				m_tromping = 1;
			}
		}
		else if ((m_directionUpdated < -0.5f) && IsStandTask(m_curID))
		{
			if (m_tromping != -1)
			{
				if (m_tromping == 1)
				{
					m_tasks[m_idTrompRight].StopBlending(0.2f);
				}

				m_tasks[m_idTrompLeft].StartBlending(m_trompPower, 0.3f);
				m_tromping = -1;
			}
		}
		else
		{
			if (m_tromping != 0)
			{
				m_tasks[m_idTrompLeft].StopBlending(0.2f);
				m_tasks[m_idTrompRight].StopBlending(0.2f);
				m_tromping = 0;
			}
		}
	}

	private bool ProcessSuperAttack()
	{
		// Once the character is no longer attacking or in the start task, the super attack is
		// treated as over for the camera.
		if (!IsAttack() && m_superAttackStartId != m_curID && m_superAttackStartId != -1)
		{
			if (GetCharacter().IsPlayer())
			{
				SingletonManual<CameraManager>.Instance.PlayCameraEffect(CameraEffect.Type.SuperEnd);
			}

			m_superAttackStartId = -1;
		}


		// Same idle combo reset as in ProcessAttack; it runs here first because this processor is
		// checked first in Tick.
		if (!IsAttack() && !IsAttackNext())
		{
			bool aResetNeeded = m_comboController.GetNextAction() != null;
			aResetNeeded |= m_comboController.GetCurAction() != null;

			bool aCan = IsHit() || IsHitNext();
			m_comboController.Reset(aCan);

			if (aResetNeeded)
			{
				ActionExt.SafeInvoke(EventMPComboReset, GetCharacter());
			}
		}

		if (IsBlock(m_curID) || IsDodge(m_curID))
		{
			return false;
		}

		if (m_comboController.IsPenalty())
		{
			return false;
		}

		// Start phase: allowed only when not attacking and AttackHold is pressed; the super attack
		// list must not be empty.
		if (m_superAttack == -1 )
		{
			// if we are in attack, we could not launch super attack
			if (IsAttack())
			{
				return false;
			}
			if (m_input.State(CharacterStateControllerHuman.Action.AttackHold) != 0 )
			{
				CharacterComboControllerDesc.SuperAttacks supAtts = m_comboController.GetSuperAttacks();

				// shoot!
				int cnt = supAtts.m_attacks.Count;
				m_superAttack = UnityEngine.Random.Range(0, cnt);

				int aTaskId = supAtts.m_attacks[m_superAttack].m_startTaskID;
				m_superAmplifier = 0.0f;
				m_superAttackStartId = aTaskId;

				if (GetCharacter().IsPlayer())
				{
					// Logs a "SuperAttack" analytics event and starts the super camera effect, for
					// the player only.
					Flurry.LogEvent("SuperAttack");
		
					SingletonManual<CameraManager>.Instance.PlayCameraEffect(CameraEffect.Type.SuperStart);
				}

				if (supAtts.m_stamina > 0.0f)
				{
					GetCharacter().GetStamina().DecreaseStamina(supAtts.m_stamina, true);
				}

				m_tasks[aTaskId].SetCurrentTime(0.0f);
				QueueTask(aTaskId);

				if (GetCharacter().GetWeaponLeft())
				{
					// Weapons and handfight are told about the start task with power -1.
					GetCharacter().GetWeaponLeft().OnStartAttack(m_tasks[aTaskId], -1.0f);
				}
				if (GetCharacter().GetWeaponRight())
				{
					GetCharacter().GetWeaponRight().OnStartAttack(m_tasks[aTaskId], -1.0f);
				}

				GetCharacter().GetHandfight().OnStartAttack(m_tasks[aTaskId], -1.0f);

				// Drops the combo so that normal combo input cannot continue during the super
				// attack.
				m_comboController.ForceReset(false);

				SoundController snd = GetCharacter().GetSounds();
				snd.PlaySound(SoundController.SoundType.superAttackStart);
				m_superAttsckEndTime = Time.time + 1.0f;

				Weapon wpn = GetCharacter().GetWeaponMain();
				// Two swords play the double start sound; any other main weapon that is not
				// handfight plays the single one; handfight plays neither.
				if (GetCharacter().GetWeaponLeft() != null && GetCharacter().GetWeaponLeft().IsSword()
					&& GetCharacter().GetWeaponRight() != null && GetCharacter().GetWeaponRight().IsSword())
				{
					wpn.GetSounds().PlaySound(WeaponSoundController.SoundType.superHitStartDouble);

				}
				else if (!GetCharacter().GetWeaponMain().IsHandfight())
				{
					wpn.GetSounds().PlaySound(WeaponSoundController.SoundType.superHitStart);
				}


				return true;
			}
		}
		else
		if (m_superAttack != -1 )
		{
			// Running phase of a super attack already chosen.
			CharacterComboControllerDesc.SuperAttacks supAtts = m_comboController.GetSuperAttacks();

			CharacterComboControllerDesc.SuperAttack supAtt = supAtts.m_attacks[m_superAttack];

			if (m_curID == supAtt.m_startTaskID)
			{
				// After the break marker, each tick burns stamina and grows the amplifier.
				// Releasing the button, the start task finishing or running out of stamina
				// launches the end task.
				if (m_curTask.GetCurrentTime() > m_ls.m_mrkCanBreakCombo)
				{
					m_superAmplifier += supAtts.m_staminaBurn * Time.deltaTime * 0.01f;
					GetCharacter().GetStamina().DecreaseStamina(supAtts.m_staminaBurn * Time.deltaTime, true);
					if (m_input.State(CharacterStateControllerHuman.Action.AttackHold) == 0.0f ||
						m_curTask.IsFinished() || GetCharacter().GetStamina().IsEmpty())
					{
						int aTaskId = supAtt.m_endTaskID;

						// power = base * (1 + amplifier * m_superAmplifier); e.g. base 100,
						// amplifier 2 and m_superAmplifier 0.2 give 140.
						float power = supAtts.m_power + supAtts.m_power * (supAtts.m_amplifier * m_superAmplifier);

						float leftPower = 1.0f;
						float rightPower = 1.0f;

						float leftHandPower = 0.0f;
						float rightHandPower = 0.0f;
						if (GetCharacter().GetWeaponLeft())
						{
							leftHandPower = GetCharacter().GetWeaponLeft().GetPower();
						}

						if (GetCharacter().GetWeaponRight())
						{
							rightHandPower = GetCharacter().GetWeaponRight().GetPower();
						}

						if (GetCharacter().GetArmingType() == CharacterHuman.ArmingType.Shield)
						{
							rightHandPower = GetCharacter().GetHandfight().GetPower();
							leftPower = 0.0f;
						}
						else if (GetCharacter().GetArmingType() == CharacterHuman.ArmingType.SwordSword &&
							GetCharacter().GetWeaponLeft().HasAttack(m_tasks[aTaskId]) &&
							GetCharacter().GetWeaponRight().HasAttack(m_tasks[aTaskId]))
						{
							leftPower = rightHandPower / (rightHandPower + leftHandPower);
							rightPower = 1.0f - leftPower;
						}

						CharacterComboControllerDesc.GoreGroup deadGore = null;
						if (supAtt.m_deadGore != null)
						{
							// Super attack gore is chosen by final power, whereas combos choose it
							// by combo counter.
							deadGore = supAtt.m_deadGore.FindGoreGroup(power);
						}

						if (GetCharacter().GetWeaponLeft())
						{
							GetCharacter().GetWeaponLeft().OnStartAttack(m_tasks[aTaskId], power, rightPower, rightHandPower, deadGore);
						}

						if (GetCharacter().GetWeaponRight())
						{
							GetCharacter().GetWeaponRight().OnStartAttack(m_tasks[aTaskId], power, leftPower, leftHandPower, deadGore);
						}

						GetCharacter().GetHandfight().OnStartAttack(m_tasks[aTaskId], power);
						m_tasks[aTaskId].SetCurrentTime(0.0f);
						m_tasks[aTaskId].SetCanBreak(false);

						QueueTask(aTaskId, true);

						// A super attack released within its first second skips the end sound.
						if (Time.time >= m_superAttsckEndTime)
						{
							SoundController snd = GetCharacter().GetSounds();
							snd.PlaySound(SoundController.SoundType.superAttackEnd);
						}

						Weapon wpn = GetCharacter().GetWeaponMain();
						if (!GetCharacter().GetWeaponMain().IsHandfight())
						{
							wpn.GetSounds().PlaySound(WeaponSoundController.SoundType.superHitEnd);
						}
					}
				}
				// The start task keeps the tick every frame, whether or not it is still charging.
				return true;
			}

			// While the end task plays, the camera ends and the start ID is cleared, but
			// m_superAttack is kept until the end task finishes.
			if (m_curID == supAtt.m_endTaskID && !m_curTask.IsFinished())
			{
				if (GetCharacter().IsPlayer())
				{
					SingletonManual<CameraManager>.Instance.PlayCameraEffect(CameraEffect.Type.SuperEnd);
				}

				m_superAttackStartId = -1;
				return true;
			}

			// Neither phase is playing any more, so the super attack is cleared and the tick
			// passes to other processors.
			m_superAttack = -1;

			return false;
		}

		return false;
	}

	float UpdateDirection()
	{
		// Returns 0, which means no rotation and no tromp, while an AI's NavMeshAgent controls
		// rotation, while stunned, or while being hit.
		if (GetCharacter().IsAI() && GetCharacter().GetLocomotion().GetNavMeshAgent().updateRotation)
		{
			return 0.0f;
		}

		if (GetCharacter().StateIsStunning())
		{
			return 0.0f;
		}

		if (IsHit())
		{
			return 0.0f;
		}

		// Expects GetOpponent() to return an object. The y component is zeroed before normalizing,
		// so only yaw toward the opponent is set.
		Vector3 vTarget = GetCharacter().GetOpponent().GetPosition() - GetCharacter().GetPosition();
		vTarget.y = 0.0f;
		vTarget.Normalize();

		GetCharacter().SetTargetDir(vTarget);

		float ret;

		Weapon aWpn = GetCharacter().GetWeaponMain();

		// Speed priority: trap first, then attacking with the main weapon not yet deactivated,
		// then stand.
		if (GetCharacter().StateIsTrap())
		{
			ret = GetCharacter().RotateToTargetDir(m_playerRotInHandsOfFate);
		}
		else if (IsAttack() && !aWpn.IsAlreadyDeactivated())
		{
			ret = GetCharacter().RotateToTargetDir(m_playerRotVelAttack);
		}
		else
		{
			ret = GetCharacter().RotateToTargetDir(m_playerRotVelStand);
		}
		return ret;


	}

	public void MPSetComboControllerProcess(int attack)
	{
		// Applies an attack received from another peer without the penalty check or the event that
		// ProcessAttack adds.
		m_comboController.Process(attack);
	}

	public void MPResetCombo()
	{
		// Mirrors a remote combo reset using ForceReset's default argument.
		m_comboController.ForceReset();
	}

	public float GetSuperAmplifier()
	{
		// Keeps its last value after a super attack ends, until the next one starts.
		return m_superAmplifier;
	}
}
