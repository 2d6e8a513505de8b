/*
 * Runs a lion's quick-time attack on a human opponent as a state machine over queued animation
 * tasks. OnActivate picks a standing or running attack and enters Waiting, and each Tick then
 * calls ProcessHit, ProcessHitImmune and ProcessAttack in that order. The hit lands only if the
 * opponent is close and in front, which leads to a struggle where the human escapes by taps
 * (player) or after a random time (AI); otherwise the human's stamina drains and then bites cut
 * their health. A miss plays a turn back toward the opponent. Every ending goes through FinishQTE,
 * which releases the lock and resets the state to Number.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CharacterModeControllerLionQTE : CharacterModeControllerLion
{
	/// <summary>
	/// Number marks the controller as inactive: FinishQTE and OnDeactivate set it, and
	/// ProcessAttack raises an assert if it is ticked in that state.
	/// </summary>
	public enum State
	{
		Waiting,
		Attack,
		AttackSuccessful,
		MissAttack,
		Fighting,
		FightingVictory,
		FightingDefeat,
		Departure,
		Hiting,
		Eating,
		Number
	}

	/// <summary>
	/// FitsSector needs both: the lion must be within this distance and the opponent within
	/// m_attackSector degrees of the facing. Vector3.Angle is unsigned, so 45 allows 45 degrees to
	/// either side.
	/// </summary>
	[SerializeField]
	private float m_distToOverturn = 1.8f;

	[SerializeField]
	private float m_attackSector = 45f;

	/// <summary>
	/// Stamina taken from the opponent per second while in Fighting, scaled by Time.deltaTime.
	/// </summary>
	[SerializeField]
	private float m_staminaBurn = 0.2f;

	[SerializeField]
	private float m_healthBurn = 1.5f;

	/// <summary>
	/// Bites per second once stamina is empty: 0.5 gives one bite of m_healthBurn every 1 / 0.5 = 2
	/// seconds.
	/// </summary>
	[SerializeField]
	private float m_rate = 0.5f;

	/// <summary>
	/// Passed to the integer Random.Range, whose upper bound is exclusive, so the defaults give a
	/// required tap count of 5 to 9.
	/// </summary>
	[SerializeField]
	private int m_minTap = 5;

	[SerializeField]
	private int m_maxTap = 10;

	/// <summary>
	/// Seconds an AI opponent has to struggle before it breaks free, drawn with the inclusive float
	/// Random.Range.
	/// </summary>
	[SerializeField]
	private float m_minAITime = 5f;

	[SerializeField]
	private float m_maxAITime = 15f;

	private CharacterHuman m_opponent;

	private Punchable.PunchInfo m_punchInfo = new Punchable.PunchInfo();

	/// <summary>
	/// Opponents who side-dodged during this activation; TryToHit refuses them from then on, and
	/// OnActivate clears the list.
	/// </summary>
	private List<Character> m_successfulDodged = new List<Character>();

	private CharacterModeControllerLionQTE.State m_state = CharacterModeControllerLionQTE.State.Number;

	/// <summary>
	/// Time.time before which no further bite is dealt; OnActivate sets it to 0 so the first bite
	/// can land at once.
	/// </summary>
	private float m_damageEndTime;

	/// <summary>
	/// Marker times read from the attack and turn animations in Init; OnActivate and the miss
	/// branch copy the ones for the chosen variant into the m_mrk fields further down.
	/// </summary>
	private float m_mrkOverturnStand = -1f;

	private float m_mrkOverturnRun = -1f;

	private float m_mrkNohitStartStand = -1f;

	private float m_mrkNohitStartRun = -1f;

	private float m_mrkNohitEndTurnRight = -1f;

	private float m_mrkNohitEndTurnLeft = -1f;

	private int m_idAttackFromStand = -1;

	private int m_idAttackSuccessful = -1;

	private int m_idFighting = -1;

	private int m_idFightingDefeat = -1;

	private int m_idEating = -1;

	private int m_idAttackFromRun = -1;

	private int m_idMissAttackTurnRight = -1;

	private int m_idMissAttackTurnLeft = -1;

	private int m_idFightingVictory = -1;

	private float m_mrkOverturn = -1f;

	private float m_mrkNohitStart = -1f;

	private float m_mrkNohitEndTurn = -1f;

	/// <summary>
	/// Task that was playing or queued when the lion was hit; the Hiting state waits for it to
	/// finish.
	/// </summary>
	private int m_hitTask = -1;

	private int m_attackTask = -1;

	private int m_turnTask = -1;

	private int m_currentTapCount;

	private float m_currentTime;

	private float m_startTime;

	private bool m_missAttack;

	/// <summary>
	/// Last sampled rotation from the turn curve, so each frame can apply only the change since the
	/// previous sample; it is reset to identity when the turn ends.
	/// </summary>
	private Quaternion m_prevRotation = Quaternion.identity;

	public CharacterModeControllerLionQTE() : base(CharacterModeControllerLion.Type.QTE)
	{
	}

	/// <summary>
	/// Reuses the one PunchInfo that Init prepared, only changing its power and type; the first
	/// claw is dealt with 0 power.
	/// </summary>
	private void DoDamage(float power, PunchType ptype)
	{
		this.m_punchInfo.m_damageDone = power;
		this.m_punchInfo.m_type = ptype;
		this.m_opponent.TakeHit(this.m_punchInfo, false);
	}

	/// <summary>
	/// Stops the eating sound and always unlocks the lion. The opponent is unlocked only if it is
	/// alive, is not the player, and its own opponent is a lion.
	/// </summary>
	public void FinishQTE()
	{
		SoundControllerLion sounds = this.GetCharacter().GetSounds();
		sounds.Stop(SoundControllerLion.SoundType.eating);
		if (!this.m_opponent.GetHealth().IsDead())
		{
			Target opponent = this.m_opponent.GetOpponent();
			if (opponent != null && opponent.GetCharacter() != null && opponent.GetCharacter().IsLion() && !this.m_opponent.IsPlayer())
			{
				SingletonManual<LockManager>.Instance.Unlock(this.m_opponent, false);
			}
		}
		SingletonManual<LockManager>.Instance.Unlock(this.GetCharacter(), false);
		this.m_state = CharacterModeControllerLionQTE.State.Number;
	}

	/// <summary>
	/// Tells the opponent which lion has caught it; ProcessAttack calls this right before the first
	/// damage.
	/// </summary>
	public void StartQTE()
	{
		this.m_opponent.SetQTELion(this.GetCharacter());
	}

	/// <summary>
	/// The task IDs must be resolved before the marker reads, because those reads index m_tasks
	/// with the IDs.
	/// </summary>
	public override void Init(CharacterLocomotion locomotion)
	{
		base.Init(locomotion);
		this.m_idAttackFromStand = this.GetTaskID("Attack From Stand");
		this.m_idAttackFromRun = this.GetTaskID("Attack From Run");
		this.m_idAttackSuccessful = this.GetTaskID("Attack Successful");
		this.m_idFighting = this.GetTaskID("Fighting");
		this.m_idEating = this.GetTaskID("Eating");
		this.m_idFightingDefeat = this.GetTaskID("Fighting Defeat");
		this.m_idMissAttackTurnRight = this.GetTaskID("Miss Attack Turn Right");
		this.m_idMissAttackTurnLeft = this.GetTaskID("Miss Attack Turn Left");
		this.m_idFightingVictory = this.GetTaskID("Fighting Victory");
		this.m_mrkOverturnStand = CharacterTaskHelper.GetMarkerFrame(this.m_tasks[this.m_idAttackFromStand], "mrk_can_overturn");
		this.m_mrkOverturnRun = CharacterTaskHelper.GetMarkerFrame(this.m_tasks[this.m_idAttackFromRun], "mrk_can_overturn");
		this.m_mrkNohitStartStand = CharacterTaskHelper.GetMarkerFrame(this.m_tasks[this.m_idAttackFromStand], "mrk_nohit_start");
		this.m_mrkNohitStartRun = CharacterTaskHelper.GetMarkerFrame(this.m_tasks[this.m_idAttackFromRun], "mrk_nohit_start");
		this.m_mrkNohitEndTurnRight = CharacterTaskHelper.GetMarkerFrame(this.m_tasks[this.m_idMissAttackTurnRight], "mrk_nohit_end");
		this.m_mrkNohitEndTurnLeft = CharacterTaskHelper.GetMarkerFrame(this.m_tasks[this.m_idMissAttackTurnLeft], "mrk_nohit_end");
		this.m_punchInfo.m_valid = true;
		this.m_punchInfo.m_enemy = this.GetCharacter();
	}

	/// <summary>
	/// True only in the states where the lion holds or eats its prey.
	/// </summary>
	public override bool IsRequireHitJump()
	{
		switch (this.m_state)
		{
		case CharacterModeControllerLionQTE.State.Fighting:
		case CharacterModeControllerLionQTE.State.FightingVictory:
		case CharacterModeControllerLionQTE.State.Eating:
			return true;
		default:
			return false;
		}
	}

	/// <summary>
	/// Turns the lion to face the opponent on the flat plane and resets the tap count and the dodge
	/// list. It then queues the running or standing attack, using the markers that belong to it.
	/// The struggle limits are drawn again each time the mode starts.
	/// </summary>
	public override void OnActivate()
	{
		base.OnActivate();
		this.m_opponent = (this.GetCharacter().GetOpponent().GetCharacter() as CharacterHuman);
		Vector3 a = this.m_opponent.GetPosition() - this.GetCharacter().GetPosition();
		a.y = 0f;
		a.Normalize();
		this.GetCharacter().SetDirection(a);
		this.m_ls.m_qteTapCount = 0;
		this.m_successfulDodged.Clear();
		if (this.GetCharacter().StateIsRunning())
		{
			this.m_attackTask = this.m_idAttackFromRun;
			this.m_mrkOverturn = this.m_mrkOverturnRun;
			this.m_mrkNohitStart = this.m_mrkNohitStartRun;
			this.QueueTask(this.m_idAttackFromRun, true);
		}
		else
		{
			this.m_attackTask = this.m_idAttackFromStand;
			this.m_mrkOverturn = this.m_mrkOverturnStand;
			this.m_mrkNohitStart = this.m_mrkNohitStartStand;
			this.QueueTask(this.m_idAttackFromStand, true);
		}
		this.m_state = CharacterModeControllerLionQTE.State.Waiting;
		this.m_damageEndTime = 0f;
		this.m_currentTapCount = UnityEngine.Random.Range(this.m_minTap, this.m_maxTap);
		this.m_currentTime = UnityEngine.Random.Range(this.m_minAITime, this.m_maxAITime);
		this.m_startTime = Time.time;
		this.m_missAttack = false;
	}

	/// <summary>
	/// If the lion died while in this mode, the opponent's lion-QTE mode is told of the defeat and
	/// both locks are released. The opponent reference is cleared either way.
	/// </summary>
	public override void OnDeactivate()
	{
		base.OnDeactivate();
		if (this.GetCharacter().GetHealth().IsDead())
		{
			this.m_opponent.GetLocomotion().GetModeQTELion().OnStartLionDefeat();
			SingletonManual<LockManager>.Instance.Unlock(this.m_opponent, false);
			SingletonManual<LockManager>.Instance.Unlock(this.GetCharacter(), false);
			this.m_state = CharacterModeControllerLionQTE.State.Number;
		}
		this.m_opponent = null;
	}

	/// <summary>
	/// The task to watch is the queued one if there is one, because a hit reaction just queued by
	/// the base class may not be current yet. A hit in Fighting frees the opponent through
	/// OnStartLionDefeat before the state changes to Hiting.
	/// </summary>
	protected override bool ProcessHit()
	{
		if (base.ProcessHit())
		{
			this.m_hitTask = ((this.m_nextID != -1) ? this.m_nextID : this.m_curID);
			if (this.m_state == CharacterModeControllerLionQTE.State.Fighting)
			{
				this.m_opponent.GetLocomotion().GetModeQTELion().OnStartLionDefeat();
			}
			this.m_state = CharacterModeControllerLionQTE.State.Hiting;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Works out immunity from the state and the animation time: after the no-hit start marker in
	/// Attack, through all of AttackSuccessful, before the end marker of the miss turn, and inside
	/// the hit task's own no-hit window.
	/// </summary>
	protected override bool ProcessHitImmune()
	{
		bool hitImmune = false;
		switch (this.m_state)
		{
		case CharacterModeControllerLionQTE.State.Attack:
			if (this.m_tasks[this.m_attackTask].GetCurrentTime() > this.m_mrkNohitStart)
			{
				hitImmune = true;
			}
			break;
		case CharacterModeControllerLionQTE.State.AttackSuccessful:
			hitImmune = true;
			break;
		case CharacterModeControllerLionQTE.State.MissAttack:
			if (this.m_tasks[this.m_turnTask].GetCurrentTime() < this.m_mrkNohitEndTurn)
			{
				hitImmune = true;
			}
			break;
		case CharacterModeControllerLionQTE.State.Hiting:
			if (this.m_hitTask == this.m_curID)
			{
				float currentTime = this.m_tasks[this.m_curID].GetCurrentTime();
				// A marker value of 0 or less means the hit task has no immune window.
				if (this.m_ls.m_mrkNohitStart > 0f && currentTime < this.m_ls.m_mrkNohitEnd && this.m_ls.m_mrkNohitStart < currentTime)
				{
					hitImmune = true;
				}
			}
			break;
		}
		// SetHitImmune is called only when the value changes, and the result comes from the
		// character itself.
		if (this.m_ls.m_hitImmune != hitImmune)
		{
			this.m_ls.m_hitImmune = hitImmune;
			this.GetCharacter().SetHitImmune(this.m_ls.m_hitImmune);
		}
		return this.GetCharacter().IsHitImmune();
	}

	/// <summary>
	/// Hits are handled first so that a hit this frame switches the state to Hiting before the
	/// immunity and attack steps run.
	/// </summary>
	public override void Tick()
	{
		this.ProcessHit();
		this.ProcessHitImmune();
		this.ProcessAttack();
	}

	/// <summary>
	/// Advances the state machine by one frame. It returns false only for the Number state and
	/// unknown states, after raising an assert.
	/// </summary>
	private bool ProcessAttack()
	{
		switch (this.m_state)
		{
		case CharacterModeControllerLionQTE.State.Waiting:
			if (this.m_curID == this.m_attackTask)
			{
				this.m_state = CharacterModeControllerLionQTE.State.Attack;
			}
			break;
		case CharacterModeControllerLionQTE.State.Attack:
			// Past the overturn marker, a hit is tried on every frame until one lands or the
			// attack animation ends, and DoAttack is called on each of those frames.
			if (this.m_tasks[this.m_attackTask].GetCurrentTime() > this.m_mrkOverturn)
			{
				if (this.TryToHit())
				{
					this.StartQTE();
					this.DoDamage(0f, PunchType.lion_claw);
					this.QueueTask(this.m_idAttackSuccessful, true);
					this.m_state = CharacterModeControllerLionQTE.State.AttackSuccessful;
				}
				else if (this.m_tasks[this.m_attackTask].IsFinished())
				{
					this.m_attackTask = -1;
					Vector3 direction = this.GetCharacter().GetDirection();
					Vector3 position = this.m_opponent.GetPosition();
					Vector3 lionPosition = this.GetCharacter().GetPosition();
					Vector3 a = position - lionPosition;
					a.y = 0f;
					// A positive Angle360 from the facing to the opponent picks the right turn;
					// zero or negative picks the left.
					if (Helper.Angle360(direction, a) > 0f)
					{
						this.m_turnTask = this.m_idMissAttackTurnRight;
						this.m_mrkNohitEndTurn = this.m_mrkNohitEndTurnRight;
						this.QueueTask(this.m_idMissAttackTurnRight, true);
					}
					else
					{
						this.m_turnTask = this.m_idMissAttackTurnLeft;
						this.m_mrkNohitEndTurn = this.m_mrkNohitEndTurnLeft;
						this.QueueTask(this.m_idMissAttackTurnLeft, true);
					}
					this.m_state = CharacterModeControllerLionQTE.State.MissAttack;
				}
				this.GetCharacter().DoAttack();
			}
			break;
		case CharacterModeControllerLionQTE.State.MissAttack:
			if (this.m_curID == this.m_idMissAttackTurnRight || this.m_curID == this.m_idMissAttackTurnLeft)
			{
				// OnStateMissAttack fires once per activation, as soon as the turn passes its
				// no-hit end marker.
				if (!this.m_missAttack && this.m_curTask.GetCurrentTime() > this.m_mrkNohitEndTurn)
				{
					this.GetCharacter().OnStateMissAttack(this.GetCharacter(), this.m_opponent);
					this.m_missAttack = true;
				}
			}
			if (this.m_curID == this.m_idMissAttackTurnRight)
			{
				Quaternion identity = Quaternion.identity;
				identity.y = this.GetCharacter().GetLocomotion().GetState().m_rotRightY.Evaluate(this.m_curTask.GetCurrentTime());
				identity.w = this.GetCharacter().GetLocomotion().GetState().m_rotRightW.Evaluate(this.m_curTask.GetCurrentTime());
				// The curve quaternion has only y and w set. Negating w therefore gives a rotation
				// equal to the inverse of the previous sample, and multiplying by it leaves just
				// this frame's change. For example, a previous sample equal to the current one
				// produces identity, so the direction stays the same.
				this.m_prevRotation.w *= -1f;
				Quaternion rotation = identity * this.m_prevRotation;
				Vector3 vector = rotation * this.GetCharacter().GetDirection();
				vector.y = 0f;
				vector.Normalize();
				this.GetCharacter().SetDirection(vector);
				this.m_prevRotation = identity;
			}
			if (this.m_curID == this.m_idMissAttackTurnLeft)
			{
				Quaternion leftCurveRotation = Quaternion.identity;
				leftCurveRotation.y = this.GetCharacter().GetLocomotion().GetState().m_rotLeftY.Evaluate(this.m_curTask.GetCurrentTime());
				leftCurveRotation.w = this.GetCharacter().GetLocomotion().GetState().m_rotLeftW.Evaluate(this.m_curTask.GetCurrentTime());
				this.m_prevRotation.w *= -1f;
				Quaternion leftDeltaRotation = leftCurveRotation * this.m_prevRotation;
				Vector3 leftDirection = leftDeltaRotation * this.GetCharacter().GetDirection();
				leftDirection.y = 0f;
				leftDirection.Normalize();
				this.GetCharacter().SetDirection(leftDirection);
				this.m_prevRotation = leftCurveRotation;
			}
			// When the turn ends the stored rotation must go back to identity, or the next turn
			// would start from a stale sample.
			if (this.m_tasks[this.m_turnTask].IsFinished())
			{
				this.m_prevRotation = Quaternion.identity;
				this.m_turnTask = -1;
				this.FinishQTE();
			}
			break;
		case CharacterModeControllerLionQTE.State.AttackSuccessful:
			if (this.m_tasks[this.m_idAttackSuccessful].IsFinished())
			{
				this.QueueTask(this.m_idFighting, true);
				this.m_state = CharacterModeControllerLionQTE.State.Fighting;
				SoundControllerLion sounds = this.GetCharacter().GetSounds();
				sounds.PlaySound(SoundControllerLion.SoundType.eating);
				if (!this.m_opponent.IsPlayer())
				{
					this.m_opponent.PlayVoice(VoiceController.VoiceType.LionAttack);
				}
			}
			break;
		case CharacterModeControllerLionQTE.State.Fighting:
			// The player escapes once the tap count reaches the number drawn in OnActivate; an AI
			// escapes once the drawn time has passed since activation. Either way the lion plays
			// its defeat.
			this.m_opponent.GetStamina().DecreaseStamina(this.m_staminaBurn * Time.deltaTime, false);
			if ((this.m_opponent.IsPlayer() && this.m_ls.m_qteTapCount >= this.m_currentTapCount) || (this.m_opponent.IsAI() && Time.time - this.m_startTime >= this.m_currentTime))
			{
				this.QueueTask(this.m_idFightingDefeat, true);
				this.m_opponent.GetLocomotion().GetModeQTELion().OnStartLionDefeat();
				this.m_state = CharacterModeControllerLionQTE.State.FightingDefeat;
				SoundControllerLion lionSounds = this.GetCharacter().GetSounds();
				lionSounds.Stop(SoundControllerLion.SoundType.eating);
			}
			else if (this.m_opponent.GetStamina().IsEmpty() && Time.time >= this.m_damageEndTime)
			{
				this.DoDamage(this.m_healthBurn, PunchType.lion_bite);
				this.m_damageEndTime = Time.time + 1f / this.m_rate;
				if (this.m_opponent.GetHealth().IsDead())
				{
					this.QueueTask(this.m_idFightingVictory, true);
					this.m_state = CharacterModeControllerLionQTE.State.FightingVictory;
				}
			}
			break;
		case CharacterModeControllerLionQTE.State.FightingDefeat:
			if (this.m_tasks[this.m_idFightingDefeat].IsFinished())
			{
				SingletonManual<LockManager>.Instance.Unlock(this.m_opponent, false);
				this.FinishQTE();
			}
			break;
		case CharacterModeControllerLionQTE.State.FightingVictory:
			if (this.m_tasks[this.m_idFightingVictory].IsFinished())
			{
				this.QueueTask(this.m_idEating, true);
				this.m_state = CharacterModeControllerLionQTE.State.Eating;
			}
			break;
		case CharacterModeControllerLionQTE.State.Eating:
			// Eating continues for as long as the input reports a non-zero eating value.
			if (this.m_input.StateEating() == 0f)
			{
				this.FinishQTE();
			}
			break;
		case CharacterModeControllerLionQTE.State.Hiting:
			if (this.m_tasks[this.m_hitTask].IsFinished())
			{
				this.m_hitTask = -1;
				this.FinishQTE();
			}
			break;
		case CharacterModeControllerLionQTE.State.Number:
			Assert.Throw("Wrong state! You must already deactivate this ModeController!", null);
			return false;
		default:
			Assert.Throw("Unknown state '" + this.m_state + "'!", null);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Queues the defeat animation but ends the QTE at once without waiting for it to finish,
	/// unlike the FightingDefeat state.
	/// </summary>
	public void ForceStopQTE()
	{
		this.QueueTask(this.m_idFightingDefeat, true);
		SoundControllerLion sounds = this.GetCharacter().GetSounds();
		sounds.Stop(SoundControllerLion.SoundType.eating);
		this.FinishQTE();
	}

	/// <summary>
	/// A dodger recorded earlier, or an opponent outside the sector, always means a miss. An
	/// opponent whose friendly list does not contain the lion is hit. Otherwise no hit is dealt,
	/// and a side dodge is reported to the player event and stored so later checks also fail.
	/// </summary>
	public bool TryToHit()
	{
		if (this.m_successfulDodged.Contains(this.m_opponent))
		{
			return false;
		}
		if (!this.FitsSector())
		{
			return false;
		}
		if (!this.m_opponent.InFriendlyList(this.GetCharacter()))
		{
			return true;
		}
		if (this.m_opponent.StateIsDodgeSide())
		{
			if (this.m_opponent.IsPlayer() && this.m_opponent.EventSuccessfulPlayerDodge != null)
			{
				this.m_opponent.EventSuccessfulPlayerDodge(this.GetCharacter(), this.m_opponent);
			}
			this.m_successfulDodged.Add(this.m_opponent);
		}
		return false;
	}

	/// <summary>
	/// Distance comes from CharacterHelper.Distance, and the angle is measured against the opponent
	/// offset with its height removed.
	/// </summary>
	public bool FitsSector()
	{
		Vector3 direction = this.GetCharacter().GetDirection();
		Vector3 position = this.m_opponent.GetPosition();
		Vector3 lionPosition = this.GetCharacter().GetPosition();
		Vector3 a = position - lionPosition;
		a.y = 0f;
		if (CharacterHelper.Distance(this.m_opponent, this.GetCharacter()) <= this.m_distToOverturn && Vector3.Angle(direction, a) <= this.m_attackSector)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Adds this mode's attack and struggle tasks to the base set; the miss turns, victory and
	/// eating are not included.
	/// </summary>
	public override bool IsAttack(int taskID)
	{
		return base.IsAttack(taskID) || taskID == this.m_idAttackFromStand || taskID == this.m_idAttackFromRun || taskID == this.m_idAttackSuccessful || taskID == this.m_idFighting || taskID == this.m_idFightingDefeat;
	}
}
