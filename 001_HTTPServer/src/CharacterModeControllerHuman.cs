/*
 * Drives a human character's animation tasks for one behaviour mode, picked from the Type enum by
 * the character's current state. After Init binds the character, its input and its locomotion
 * state, DetermineCurrentMode chooses a mode and the protected Process steps turn hits, traps,
 * stun, button presses, pick-ups, footsteps and breathing into queued tasks, effects, sounds and
 * camera effects. The locomotion state object m_ls carries task ids, markers and effect handles
 * between these steps and across ticks. Pick-ups run in two phases: an item is chosen and a
 * take-up task queued, then TakeUpItem applies it later or when the mode deactivates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for the concrete human modes; the virtual Is*Task checks return false here and are meant to
/// be overridden.
/// </summary>
public abstract class CharacterModeControllerHuman : CharacterModeController
{
	/// <summary>
	/// Each member's position is the int passed to the base class and returned by
	/// DetermineCurrentMode, for example GameOver is 9.
	/// </summary>
	public enum Type
	{
		Normal,
		Fight,
		Dead,
		Faint,
		QTELion,
		QTEKolhid,
		QTEBerserker,
		QTESpiculus,
		QTESpiculusDagger,
		GameOver,
		/// <summary>
		/// Its value, 10, equals the number of members before it.
		/// </summary>
		Number
	}

	/// <summary>
	/// Locomotion state taken from the locomotion in Init; holds the task ids, marker times and
	/// effect handles used by the Process steps.
	/// </summary>
	protected CharacterLocomotionHuman.State m_ls;

	private CharacterHuman m_character;

	/// <summary>
	/// Task ids stay -1 until Init looks them up by name.
	/// </summary>
	private int m_idTakeUpArms = -1;

	protected CharacterStateControllerHuman m_input;

	private int m_idTriumph = -1;

	/// <summary>
	/// Static, so every human mode controller shares this counter; it cycles 0, 1, 2, 3 to vary the
	/// fall-down hit animation.
	/// </summary>
	private static int m_fallDownHitType = 0;

	/// <summary>
	/// Action injected into the input when the trap tip button is pressed near certain traps.
	/// </summary>
	public CharacterStateControllerHuman.Action m_pushOnTrapAction = CharacterStateControllerHuman.Action.AttackD;

	/// <summary>
	/// Stays -1 until a trap tip press sets it to 1.
	/// </summary>
	protected int m_pushOnTrapStartPoint = -1;

	/// <summary>
	/// Double-wield flag and the chosen items wait here between choosing a pick-up and TakeUpItem
	/// applying it.
	/// </summary>
	private bool m_doubleWeapon;

	private Weapon m_wishfulWeapon;

	private Potion m_wishfulPotion;

	private MoneyPack m_wishfulMoneyPack;

	public CharacterModeControllerHuman(CharacterModeControllerHuman.Type type) : base((int)type)
	{
	}

	/// <summary>
	/// Checks run in a fixed priority: game over, faint, dead, each QTE, then fight if there is an
	/// opponent, else Normal (0). A character that is both faint and dead therefore gets Faint (3),
	/// because faint is tested first.
	/// </summary>
	public override int DetermineCurrentMode()
	{
		if (this.GetCharacter().GetGameOver())
		{
			return 9;
		}
		if (this.GetCharacter().GetHealth().IsFaint())
		{
			return 3;
		}
		if (this.GetCharacter().GetHealth().IsDead())
		{
			return 2;
		}
		if (this.GetCharacter().GetQTELion())
		{
			return 4;
		}
		if (this.GetCharacter().GetQTEKolhid())
		{
			return 5;
		}
		if (this.GetCharacter().GetQTEBerserker())
		{
			return 6;
		}
		if (this.GetCharacter().GetQTESpiculus())
		{
			return 7;
		}
		if (this.GetCharacter().GetQTESpiculusDagger())
		{
			return 8;
		}
		if (this.GetCharacter().GetOpponent() != null)
		{
			return 1;
		}
		return 0;
	}

	public CharacterHuman GetCharacter()
	{
		return this.m_character;
	}

	protected override Character GetCharacterInside()
	{
		return this.GetCharacter();
	}

	public CharacterModeControllerHuman.Type GetModeType()
	{
		return (CharacterModeControllerHuman.Type)this.m_type;
	}

	/// <summary>
	/// Must run before any other method here; locomotion has to be a CharacterLocomotionHuman,
	/// since the cast result is used without a null check. Task ids are resolved before base.Init
	/// receives the locomotion.
	/// </summary>
	public override void Init(CharacterLocomotion locomotion)
	{
		CharacterLocomotionHuman characterLocomotionHuman = locomotion as CharacterLocomotionHuman;
		this.m_character = characterLocomotionHuman.GetCharacter();
		this.m_input = this.m_character.GetStateController();
		this.m_ls = characterLocomotionHuman.GetState();
		this.m_idTakeUpArms = base.GetTaskID("Take Up Arms");
		this.m_idTriumph = base.GetTaskID("Triumph");
		base.Init(characterLocomotionHuman);
	}

	public bool IsAttack()
	{
		return this.m_ls.m_isAttackTask;
	}

	public bool IsAttackNext()
	{
		return this.m_ls.m_isAttackTaskNext;
	}

	public virtual bool IsBlock(int taskID)
	{
		return false;
	}

	/// <summary>
	/// True if the derived IsBlock accepts the task or the hit info lists it among hit-block tasks.
	/// </summary>
	public virtual bool IsBlocking(int taskID)
	{
		return this.IsBlock(taskID) || this.m_ls.m_punchToHitInfo.GetHitBlockTasks().Contains(taskID);
	}

	/// <summary>
	/// Matches any of the three end tasks: flame off, foothold end or stunning end.
	/// </summary>
	public virtual bool IsEndTask(int taskID)
	{
		return taskID == this.m_ls.m_idFlameOfHadesOff || taskID == this.m_ls.m_idFootholdEnd || taskID == this.m_ls.m_idStunningEnd;
	}

	public virtual bool IsEndFootholdTask(int taskID)
	{
		return taskID == this.m_ls.m_idFootholdEnd;
	}

	public virtual bool IsEndHandsOfFateTask(int taskID)
	{
		return taskID == this.m_ls.m_idTrapHandsEnd || taskID == this.m_ls.m_idTrapHandsIdle;
	}

	public bool IsHit()
	{
		return this.m_ls.m_isHitTask;
	}

	public bool IsHitNext()
	{
		return this.m_ls.m_isHitTaskNext;
	}

	public bool IsFootholdEnd()
	{
		return this.m_curID == this.m_ls.m_idFootholdEnd;
	}

	public virtual bool IsFunnyTask(int taskID)
	{
		return false;
	}

	public virtual bool IsMoveTask(int taskID)
	{
		return false;
	}

	public virtual bool IsRunTask(int taskID)
	{
		return false;
	}

	public virtual bool IsStandTask(int taskID)
	{
		return false;
	}

	public virtual bool IsTurnTask(int taskID)
	{
		return false;
	}

	public virtual bool IsTriumphTask(int taskID)
	{
		return taskID == this.m_idTriumph;
	}

	public virtual bool IsWinTask(int taskID)
	{
		return false;
	}

	public bool IsDeadTask(int taskID)
	{
		return this.m_ls.m_punchToHitInfo.GetDeadTasks().Contains(taskID);
	}

	/// <summary>
	/// Any pick-up still pending is applied here, so a chosen item is not left waiting after the
	/// mode changes.
	/// </summary>
	public override void OnDeactivate()
	{
		base.OnDeactivate();
		this.TakeUpItem();
	}

	/// <summary>
	/// Lion hits always use side 0 and an unblocked hit; the task restarts from time 0, cannot be
	/// broken, runs at realtime priority and is queued with true.
	/// </summary>
	private void ProcessLionHit()
	{
		int taskToExec = this.m_ls.m_punchToHitInfo.GetTaskToExec(0, this.GetCharacter().GetReceivePunch().m_type, false);
		this.m_tasks[taskToExec].SetCurrentTime(0f);
		this.m_tasks[taskToExec].SetCanBreak(false);
		this.m_tasks[taskToExec].SetPriority(CharacterTask.Priority.Realtime);
		// Stores the dust fall-down marker time in shared state so ProcessHit can fire the fall
		// effects when playback passes it.
		CharacterTaskHelper.GetMarkerFrameTry(this.m_tasks[taskToExec], "mrk_dust_fall_down", out this.m_ls.m_mrkDustFallDown);
		this.QueueTask(taskToExec, true);
		// Camera shake from the hits info applies only to the player; a task missing from that
		// table raises an assert.
		if (!this.GetCharacter().IsPlayer())
		{
			return;
		}
		HitsInfo.Info info = this.GetCharacter().GetHitsInfo().GetInfo(taskToExec);
		if (info != null)
		{
			SingletonManual<CameraManager>.Instance.PlayCameraEffect(info.m_cameraEffect);
		}
		else
		{
			Assert.Throw(string.Format("Task '{0}' is not found in HitsInfo.XML'!", CharacterTaskHelper.GetName(this.m_tasks[taskToExec])), null);
		}
	}

	/// <summary>
	/// Same setup as a lion hit but without the priority change or any camera effect.
	/// </summary>
	private void ProcessWeaponBreakHit()
	{
		int taskToExec = this.m_ls.m_punchToHitInfo.GetTaskToExec(0, this.GetCharacter().GetReceivePunch().m_type, false);
		this.m_tasks[taskToExec].SetCurrentTime(0f);
		this.m_tasks[taskToExec].SetCanBreak(false);
		CharacterTaskHelper.GetMarkerFrameTry(this.m_tasks[taskToExec], "mrk_dust_fall_down", out this.m_ls.m_mrkDustFallDown);
		this.QueueTask(taskToExec, true);
		return;
	}

	/// <summary>
	/// Two paths: a punch with stunning time starts the stun task, otherwise a hit task is picked
	/// from the punch type and side. Both paths end in the shared restart-and-queue steps at the
	/// bottom.
	/// </summary>
	private void ProcessEnemyHit()
	{
		Punchable.PunchInfo receivePunch = this.GetCharacter().GetReceivePunch();
		int taskToExec = -1;
		// Stunning path: sets the stun duration, plays a splash effect matched to the attacker's
		// weapon type and, unless the character is immune to stunning, shows a stun star.
		if (receivePunch.m_stunningTime > 0f)
		{
			this.GetCharacter().SetStunningTime(receivePunch.m_stunningTime);
			taskToExec = this.m_ls.m_idStunningStart;
			if (this.GetCharacter().IsPlayer())
			{
				SingletonManual<CameraManager>.Instance.PlayCameraEffect(CameraEffect.Type.Stun);
			}
			Weapon weapon = receivePunch.m_weapon;
			string name;
			switch (weapon.GetWeaponType())
			{
			case Weapon.Type.Handfight:
				name = "SplashHitHand";
				break;
			case Weapon.Type.Sword:
				name = "SplashHitBlade";
				break;
			case Weapon.Type.Mace:
				name = "SplashHitClub";
				break;
			case Weapon.Type.Spear:
				name = "SplashHitPike";
				break;
			case Weapon.Type.Shield:
				name = "SplashHitClub";
				break;
			default:
				Assert.Throw("Unknown weapon type " + weapon.GetType(), null);
				name = string.Empty;
				break;
			}
			EffectManager instance = SingletonGameObject<EffectManager>.Instance;
			int effectId = instance.GetEffectId(name);
			// The splash goes to the effect point chosen from the weapon's active collider and the
			// character's own effect points.
			Transform bestEffectPoint = Utils.GetBestEffectPoint(weapon.GetActiveCollider(), this.GetCharacter().GetEffectPoints());
			instance.PlayEffect(effectId, bestEffectPoint);
			// Any previous stun star is hidden and dropped first, so at most one stays attached.
			if (this.m_ls.m_stunStarEffect != null)
			{
				this.m_ls.m_stunStarEffect.SetActive(false);
				this.m_ls.m_stunStarEffect = null;
			}
			if ((this.GetCharacter().ArmsImmune & ArmsImmune.Stunning) == 0)
			{
				effectId = instance.GetEffectId("StunStar_6");
				this.m_ls.m_stunStarEffect = instance.PlayEffect(effectId, this.m_ls.m_stunStarPoint, new Vector3(0f, 0f, 0.375f), Quaternion.AngleAxis(90f, new Vector3(1f, 0f, 0f)), false, false, 0);
				if (this.m_ls.m_stunStarEffect != null)
				{
					// The star's time limit is set to the stun duration, so a 2.5 s stun keeps the
					// star for 2.5 s.
					EffectTimeLimiter component = this.m_ls.m_stunStarEffect.GetComponent<EffectTimeLimiter>();
					if (component != null)
					{
						component.m_maxTime = receivePunch.m_stunningTime;
					}
				}
			}
		}
		else
		{
			// Special and super punches cancel any running stun and remove its star.
			if (receivePunch.IsSpecial() || receivePunch.IsSuper())
			{
				if (this.m_ls.m_stunStarEffect != null)
				{
					this.m_ls.m_stunStarEffect.SetActive(false);
					this.m_ls.m_stunStarEffect = null;
				}
				this.GetCharacter().SetStunningTime(0f);
			}
			// Inside a Hands of Fate trap only a left or right trap hit task plays, chosen by the
			// punch side.
			if (this.GetCharacter().StateIsTrap() && this.GetCharacter().GetLastTrap().GetTrapType() == Trap.Type.HandsOfFate)
			{
				if (receivePunch.IsLeft())
				{
					taskToExec = this.m_ls.m_idTrapHandsHitL;
				}
				else
				{
					taskToExec = this.m_ls.m_idTrapHandsHitR;
				}
			}
			else
			{
				int type = -1;
				// Special and master hits set the character's direction to the negation of the
				// enemy's direction, and pick a fall-down variant.
				if (receivePunch.IsSpecial() || receivePunch.IsMasterHit())
				{
					this.GetCharacter().SetDirection(-receivePunch.m_enemy.GetDirection());
					// Outside real-time multiplayer the shared counter gives 0, 1, 2, 3, 0 on
					// successive hits; in real-time multiplayer the variant is always 0,
					// independent of that counter.
					if (!SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
					{
						type = CharacterModeControllerHuman.m_fallDownHitType++;
						CharacterModeControllerHuman.m_fallDownHitType %= 4;
					}
					else
					{
						type = 0;
					}
				}
				else
				{
					// Ordinary hits pick the animation by which side the enemy is on.
					type = (int)PunchToHitInfo.GetSide(this.GetCharacter(), receivePunch.m_enemy);
				}
				taskToExec = this.m_ls.m_punchToHitInfo.GetTaskToExec(type, receivePunch.m_type, receivePunch.m_beBlocked);
			}
			// Notice star for non-player targets: once the enemy's combo has landed at least
			// m_minStunPunchCount - 1 punches on this character, for example 2 when the minimum is
			// 3, a blank star is shown, unless the target is immune to stunning or a real stun
			// star is active.
			int punchCount = receivePunch.m_enemy.GetComboController().GetPunchCount(this.GetCharacter());
			if (punchCount >= this.m_ls.m_minStunPunchCount - 1 && !this.GetCharacter().IsPlayer() && (this.GetCharacter().ArmsImmune & ArmsImmune.Stunning) == 0 && (this.m_ls.m_stunStarEffect == null || (this.m_ls.m_stunStarEffect != null && !Helper.activeInHierarchy(this.m_ls.m_stunStarEffect))))
			{
				// A notice star whose time limiter has finished is hidden and released so a fresh
				// one can be played; an unfinished one is kept.
				if (this.m_ls.m_noticeStunStarEffect != null)
				{
					EffectTimeLimiter noticeTimeLimiter = this.m_ls.m_noticeStunStarEffect.GetComponent<EffectTimeLimiter>();
					if (noticeTimeLimiter != null && noticeTimeLimiter.IsFinished())
					{
						this.m_ls.m_noticeStunStarEffect.SetActive(false);
						this.m_ls.m_noticeStunStarEffect = null;
					}
				}
				if (this.m_ls.m_noticeStunStarEffect == null)
				{
					EffectManager effectManager = SingletonGameObject<EffectManager>.Instance;
					int noticeEffectId = effectManager.GetEffectId("StunStar_6Blank");
					this.m_ls.m_noticeStunStarEffect = effectManager.PlayEffect(noticeEffectId, this.m_ls.m_stunStarPoint, new Vector3(0f, 0f, 0.375f), Quaternion.AngleAxis(90f, new Vector3(1f, 0f, 0f)), false, false, 0);
				}
			}
		}
		if (this.GetCharacter().IsPlayer())
		{
			HitsInfo.Info info = this.GetCharacter().GetHitsInfo().GetInfo(taskToExec);
			if (info != null)
			{
				SingletonManual<CameraManager>.Instance.PlayCameraEffect(info.m_cameraEffect);
			}
			else
			{
				Assert.Throw(string.Format("Task '{0}' is not found in HitsInfo.XML'!", CharacterTaskHelper.GetName(this.m_tasks[taskToExec])), null);
			}
		}
		// Runs for every enemy hit path. If a branch above leaves taskToExec at -1, this indexing fails.
		this.m_tasks[taskToExec].SetCurrentTime(0f);
		this.m_tasks[taskToExec].SetCanBreak(false);
		CharacterTaskHelper.GetMarkerFrameTry(this.m_tasks[taskToExec], "mrk_dust_fall_down", out this.m_ls.m_mrkDustFallDown);
		this.QueueTask(taskToExec, true);
	}

	/// <summary>
	/// Routes a new valid punch to the matching hit handler; bleeding punches and punches with no
	/// animation request queue nothing here. Without a valid punch it instead keeps trap and stun
	/// loops running, updates hit immunity and fires the fall-down effects.
	/// </summary>
	protected virtual void ProcessHit()
	{
		Punchable.PunchInfo receivePunch = this.GetCharacter().GetReceivePunch();
		if (receivePunch.m_valid)
		{
			if (receivePunch.m_needPlayAnimation)
			{
				if (receivePunch.IsTrap())
				{
					this.ProcessTrapHit();
				}
				else if (receivePunch.IsWeaponBreak())
				{
					this.ProcessWeaponBreakHit();
				}
				else if (!receivePunch.IsBleeding())
				{
					if (receivePunch.m_enemy.IsLion())
					{
						this.ProcessLionHit();
					}
					else
					{
						this.ProcessEnemyHit();
					}
				}
			}
		}
		else
		{
			// Recomputed every call without a valid punch, so immunity follows the current hit
			// task's no-hit window.
			this.ProcessHitImmune();
			if (this.GetCharacter().StateIsTrap())
			{
				if (this.GetCharacter().GetLastTrap() == null)
				{
					Debug.LogError("LastTrap null when StateIsTrap " + this.GetCharacter().GetTrapTime(), null);
					return;
				}
				switch (this.GetCharacter().GetLastTrap().GetTrapType())
				{
				case Trap.Type.HandsOfFate:
					// The second argument is true only while no hit task is playing; foothold, by
					// contrast, always passes true at realtime priority.
					this.QueueTask(this.m_ls.m_idTrapHandsIdle, !this.IsHit());
					break;
				case Trap.Type.Foothold:
					this.m_tasks[this.m_ls.m_idFoothold].SetPriority(CharacterTask.Priority.Realtime);
					this.m_tasks[this.m_ls.m_idFoothold].SetCanBreak(false);
					this.QueueTask(this.m_ls.m_idFoothold, true);
					break;
				case Trap.Type.Fireflame:
					this.m_tasks[this.m_ls.m_idFlameOfHades].SetCanBreak(true);
					this.m_tasks[this.m_ls.m_idFlameOfHades].SetPriority(CharacterTask.Priority.Normal);
					this.QueueTask(this.m_ls.m_idFlameOfHades, !this.IsHit());
					break;
				}
			}
			else if (this.GetCharacter().StateIsStunning())
			{
				// A faint while stunned ends the stun at once by zeroing its time and queueing the
				// stunning end task.
				if (this.GetCharacter().GetHealth().IsFaint())
				{
					this.GetCharacter().SetStunningTime(0f);
					this.QueueTask(this.m_ls.m_idStunningEnd, true);
				}
				else
				{
					this.QueueTask(this.m_ls.m_idStunning, !this.IsHit());
				}
			}
			else if (this.GetCharacter().StateIsStunningEnd())
			{
				this.QueueTask(this.m_ls.m_idStunningEnd, true);
			}
			// A marker value of 0 or more means a fall-down is pending; it fires once when the hit
			// task's time passes the marker, then resets to -1 so it cannot fire again for the
			// same hit.
			if (this.IsHit() && this.m_ls.m_mrkDustFallDown >= 0f && this.m_curTask.GetCurrentTime() > this.m_ls.m_mrkDustFallDown)
			{
				this.m_ls.m_mrkDustFallDown = -1f;
				this.GetCharacter().OnFallDown();
				if (this.GetCharacter().IsPlayer())
				{
					SingletonManual<CameraManager>.Instance.PlayCameraEffect(CameraEffect.Type.FallDown);
				}
				SingletonGameObject<EffectManager>.Instance.PlayEffect(this.m_ls.m_fallEffectId, this.GetCharacter().GetTransform());
				SoundController sounds = this.GetCharacter().GetSounds();
				sounds.PlaySound(SoundController.SoundType.fallOnGround);
				// The attacker's voice lines: a fall taunt from non-animals, plus a knock-down
				// line when the attacker is the player.
				if (receivePunch.m_enemy != null)
				{
					if (!receivePunch.m_enemy.IsAnimal())
					{
						receivePunch.m_enemy.PlayVoice(VoiceController.VoiceType.TargetFallAfterHit, this.GetCharacter());
					}
					if (receivePunch.m_enemy.IsPlayer())
					{
						receivePunch.m_enemy.PlayVoice(VoiceController.VoiceType.KnockDown);
					}
				}
				SingletonManual<LockManager>.Instance.SomeBodyFallDown(this.GetCharacter());
			}
		}
		// Runs whether or not a punch arrived; trap end tasks are skipped while a QTE lion is
		// attached. Fireflame off is not queued for multiplayer players; ProcessMoveTask lets them
		// walk out instead.
		if (this.GetCharacter().StateIsTrapEnd() && this.GetCharacter().GetQTELion() == null)
		{
			switch (this.GetCharacter().GetLastTrap().GetTrapType())
			{
			case Trap.Type.HandsOfFate:
				this.m_tasks[this.m_ls.m_idTrapHandsEnd].SetPriority(CharacterTask.Priority.Realtime);
				this.m_tasks[this.m_ls.m_idTrapHandsEnd].SetCanBreak(false);
				this.QueueTask(this.m_ls.m_idTrapHandsEnd, true);
				break;
			case Trap.Type.Foothold:
				this.m_tasks[this.m_ls.m_idFootholdEnd].SetPriority(CharacterTask.Priority.Realtime);
				this.m_tasks[this.m_ls.m_idFootholdEnd].SetCanBreak(false);
				this.QueueTask(this.m_ls.m_idFootholdEnd, true);
				break;
			case Trap.Type.Fireflame:
				if (!this.GetCharacter().IsMPPlayer())
				{
					this.QueueTask(this.m_ls.m_idFlameOfHadesOff, !this.IsHit());
				}
				break;
			}
		}
	}

	/// <summary>
	/// Immune only while a hit task plays and its time lies within the no-hit markers, inclusive at
	/// both ends; the character is told only when the value changes. The return value is the
	/// character's own flag.
	/// </summary>
	protected bool ProcessHitImmune()
	{
		bool hitImmune = false;
		if (this.IsHit())
		{
			float currentTime = this.m_curTask.GetCurrentTime();
			if (currentTime <= this.m_ls.m_mrkNohitEnd && this.m_ls.m_mrkNohitStart <= currentTime)
			{
				hitImmune = true;
			}
		}
		if (this.m_ls.m_hitImmune != hitImmune)
		{
			this.m_ls.m_hitImmune = hitImmune;
			this.GetCharacter().SetHitImmune(this.m_ls.m_hitImmune);
		}
		return this.GetCharacter().IsHitImmune();
	}

	/// <summary>
	/// In a Fireflame trap or its end phase, movement is queued only for a multiplayer player at
	/// the end phase, passing true; other characters get no move task there.
	/// </summary>
	protected virtual void ProcessMoveTask(int idMove)
	{
		if ((this.GetCharacter().StateIsTrapEnd() || this.GetCharacter().StateIsTrap()) && this.GetCharacter().GetLastTrap() && this.GetCharacter().GetLastTrap().GetTrapType() == Trap.Type.Fireflame)
		{
			if (this.GetCharacter().IsMPPlayer() && this.GetCharacter().StateIsTrapEnd())
			{
				this.QueueTask(idMove, true);
			}
		}
		else
		{
			this.QueueTask(idMove);
		}
	}

	/// <summary>
	/// Always returns false. Only one press is handled per call, in the order tap, cutter button,
	/// trap tip button; a stunned character ignores all of them.
	/// </summary>
	protected bool ProcessPressButton()
	{
		if (this.GetCharacter().StateIsStunning())
		{
			return false;
		}
		if (this.m_input.State(CharacterStateControllerHuman.Action.PressTap) != 0f)
		{
			Trap lastTrap = this.GetCharacter().GetLastTrap();
			if (lastTrap && lastTrap.GetTrapType() == Trap.Type.Foothold)
			{
				((this.GetCharacter().GetLastTrap() as TrapFoothold)).IncreaseTapCount();
			}
			// A lion QTE counts taps on the lion's locomotion, while berserk and dagger QTEs count
			// on this character's own locomotion.
			if (this.GetCharacter().GetLocomotion().GetModeQTELion().NeedShowTapButton())
			{
				this.GetCharacter().GetQTELion().GetLocomotion().IncreaseQTETapCount();
			}
			if (this.GetCharacter().GetLocomotion().GetModeQTEBerserk().NeedShowTapButton() || this.GetCharacter().GetLocomotion().GetModeQTESpiculusDagger().NeedShowTapButton())
			{
				this.GetCharacter().GetLocomotion().IncreaseQTETapCount();
			}
		}
		else if (this.m_input.State(CharacterStateControllerHuman.Action.PressCutterButton) != 0f)
		{
			Button nearestButton = SingletonManual<ButtonManager>.Instance.GetNearestButton(this.GetCharacter());
			if (nearestButton)
			{
				nearestButton.SetActive(this.GetCharacter(), false);
			}
		}
		else if (this.m_input.State(CharacterStateControllerHuman.Action.PressTrapTipButton) != 0f)
		{
			Button trapTipButton = SingletonManual<ButtonManager>.Instance.GetNearestButton(this.GetCharacter());
			if (trapTipButton)
			{
				trapTipButton.SetActive(this.GetCharacter(), false);
			}
			// Near a Stake of Vengence or Hands of Fate trap, the press is turned into
			// m_pushOnTrapAction at full strength in the input, with start point 1.
			Trap activeTrap = SingletonManual<TrapManager>.Instance.GetActiveTrap();
			if (activeTrap)
			{
				if (activeTrap.GetTrapType() == Trap.Type.StakeOfVengence)
				{
					this.m_pushOnTrapStartPoint = 1;
					this.m_input.SetState(this.m_pushOnTrapAction, 1f);
				}
				else if (activeTrap.GetTrapType() == Trap.Type.HandsOfFate)
				{
					this.m_pushOnTrapStartPoint = 1;
					this.m_input.SetState(this.m_pushOnTrapAction, 1f);
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns false without queueing while a Fireflame, Foothold or Hands of Fate trap holds the
	/// character, true after queueing the stand task otherwise.
	/// </summary>
	protected bool ProcessStandTask(int idStand)
	{
		if (this.GetCharacter().StateIsTrap() && this.GetCharacter().GetLastTrap())
		{
			if (this.GetCharacter().GetLastTrap().GetTrapType() == Trap.Type.Fireflame)
			{
				return false;
			}
			if (this.GetCharacter().GetLastTrap().GetTrapType() == Trap.Type.Foothold)
			{
				return false;
			}
			if (this.GetCharacter().GetLastTrap().GetTrapType() == Trap.Type.HandsOfFate)
			{
				return false;
			}
		}
		this.QueueTask(idStand);
		return true;
	}

	/// <summary>
	/// Plays at most one footstep per call when the current task's time reaches the next step
	/// marker. Example: steps 0.2 and 0.6; at 0.25 the first plays and the index becomes 1, at 0.65
	/// the second plays. If the time then drops to 0.1, below the last step time, the task has
	/// restarted and the index resets to 0.
	/// </summary>
	protected void ProcessSteps()
	{
		if (this.m_curTask == null)
		{
			return;
		}
		List<float> steps = CharacterTaskHelper.GetSteps(this.m_curTask);
		if (steps.Count == 0)
		{
			return;
		}
		float currentTime = this.m_curTask.GetCurrentTime();
		if (currentTime < this.m_ls.m_mrkLastStep)
		{
			this.m_ls.m_mrkStepIndex = 0;
			this.m_ls.m_mrkLastStep = 0f;
		}
		if (this.m_ls.m_mrkStepIndex < steps.Count && currentTime >= steps[this.m_ls.m_mrkStepIndex])
		{
			this.PlayStepSound();
			this.m_ls.m_mrkStepIndex++;
			this.m_ls.m_mrkLastStep = currentTime;
		}
	}

	/// <summary>
	/// Queued for every character; the crowd triumph, the analytics event and the glory effect
	/// above the head apply only to the player. The triumph sound plays for all.
	/// </summary>
	protected void ProcessTriumphTask()
	{
		this.QueueTask(this.m_idTriumph);
		if (this.GetCharacter().IsPlayer())
		{
			SingletonManual<CrowdManager>.Instance.SetTriumph(true);
			Flurry.LogEvent("Glory used");
			EffectManager instance = SingletonGameObject<EffectManager>.Instance;
			Transform tagHead = this.GetCharacter().TagHead;
			int effectId = instance.GetEffectId("GloryArea");
			instance.PlayEffect(effectId, tagHead, new Vector3(0f, 0f, 0.7f), Quaternion.AngleAxis(90f, new Vector3(1f, 0f, 0f)), false, false, 0);
		}
		SoundController sounds = this.GetCharacter().GetSounds();
		sounds.PlaySound(SoundController.SoundType.triumph);
	}

	private void PlayStepSound()
	{
		SoundController sounds = this.GetCharacter().GetSounds();
		sounds.PlaySound(SoundController.SoundType.step);
		// Dust appears at whichever leg is lower in world height; equal heights use the right leg.
		if (this.m_ls.m_leftLeg.position.y < this.m_ls.m_rightLeg.position.y)
		{
			SingletonGameObject<EffectManager>.Instance.PlayEffect(this.m_ls.m_effectIdDustFootstep, this.m_ls.m_leftLeg);
		}
		else
		{
			SingletonGameObject<EffectManager>.Instance.PlayEffect(this.m_ls.m_effectIdDustFootstep, this.m_ls.m_rightLeg);
		}
		if (this.GetCharacter().IsPlayer())
		{
			this.GetCharacter().GetDiverseListeners().CallMethod(delegate(ICharacterDiverseListener i)
			{
				i.OnPlayerNeutralStep();
			});
		}
	}

	/// <summary>
	/// Breath sound follows the current task's breath markers: it starts at volume 0 and fades in
	/// over 0.7 s when markers appear, and fades out from 1 over 0.3 s when they disappear. Dead
	/// and GameOver modes mute it at once.
	/// </summary>
	protected virtual void ProcessBreath()
	{
		if (this.m_curTask == null)
		{
			return;
		}
		SoundController sounds = this.GetCharacter().GetSounds();
		if (this.GetModeType() == CharacterModeControllerHuman.Type.Dead || this.GetModeType() == CharacterModeControllerHuman.Type.GameOver)
		{
			sounds.m_breath.m_audioSource.volume = 0f;
			return;
		}
		List<float> breath = CharacterTaskHelper.GetBreath(this.m_curTask);
		if (breath.Count > 0 && !this.m_ls.m_breath)
		{
			sounds.PlaySound(SoundController.SoundType.breath);
			this.m_ls.m_breath = true;
			this.m_ls.m_fadeInBreath = true;
			this.m_ls.m_startFade = -1f;
			this.m_ls.m_fadeOutBreath = false;
			sounds.m_breath.m_audioSource.volume = 0f;
		}
		else if (breath.Count == 0 && this.m_ls.m_breath)
		{
			this.m_ls.m_fadeOutBreath = true;
			this.m_ls.m_breath = false;
			this.m_ls.m_startFade = -1f;
			this.m_ls.m_fadeInBreath = false;
			sounds.m_breath.m_audioSource.volume = 1f;
		}
		if (this.m_ls.m_fadeInBreath)
		{
			// A start time of -1 means the fade has not begun; the first call records Time.time.
			if (this.m_ls.m_startFade == -1f)
			{
				this.m_ls.m_startFade = Time.time;
			}
			if (sounds.m_breath.m_audioSource.volume < 1f)
			{
				// Linear ramp: 0.35 s after the fade starts, the volume is 0.35 / 0.7 = 0.5.
				// Updating stops once the volume reaches 1.
				float volume = (Time.time - this.m_ls.m_startFade) / 0.7f;
				sounds.m_breath.m_audioSource.volume = volume;
			}
		}
		if (this.m_ls.m_fadeOutBreath)
		{
			if (this.m_ls.m_startFade == -1f)
			{
				this.m_ls.m_startFade = Time.time;
			}
			if (sounds.m_breath.m_audioSource.volume > 0f)
			{
				// Example: 0.15 s into the fade-out the volume is 1 - 0.5 = 0.5.
				float fadeOutProgress = (Time.time - this.m_ls.m_startFade) / 0.3f;
				sounds.m_breath.m_audioSource.volume = 1f - fadeOutProgress;
			}
		}
	}

	/// <summary>
	/// Phase one, on any of the four take-up actions outside a trap, chooses the items and queues
	/// the take-up task, returning true. Phase two, on later calls, applies the pending pick-up.
	/// </summary>
	protected bool ProcessTakeUpTask()
	{
		if (this.GetCharacter().StateIsStunning())
		{
			return false;
		}
		float takeUpArmsState = 0f;
		if ((takeUpArmsState = this.m_input.State(CharacterStateControllerHuman.Action.TakeUpArms)) != 0f || this.m_input.State(CharacterStateControllerHuman.Action.TakeUpDblArms) != 0f || this.m_input.State(CharacterStateControllerHuman.Action.TakeUpPotion) != 0f || this.m_input.State(CharacterStateControllerHuman.Action.TakeUpMoneyPack) != 0f)
		{
			if (!this.GetCharacter().StateIsTrap())
			{
				// AI characters consider only the nearest weapon; others get the nearest of
				// weapon, potion or money pack.
				if (this.GetCharacter().IsAI())
				{
					this.m_wishfulMoneyPack = null;
					this.m_wishfulPotion = null;
					this.m_wishfulWeapon = SingletonManual<WeaponManager>.Instance.GetNearestWeapon(this.GetCharacter());
				}
				else
				{
					CharacterHelper.GetMoreNearestItem(out this.m_wishfulWeapon, out this.m_wishfulPotion, out this.m_wishfulMoneyPack, this.GetCharacter());
				}
				this.m_doubleWeapon = (this.m_input.State(CharacterStateControllerHuman.Action.TakeUpDblArms) != 0f);
				// TakeUpArms also means double-wield when the right hand holds a sword, unless the
				// character is fat or a multiplayer player.
				this.m_doubleWeapon |= (this.GetCharacter().GetWeaponRight() != null && this.GetCharacter().GetWeaponRight().IsSword() && takeUpArmsState != 0f && !this.GetCharacter().IsFat() && !this.GetCharacter().IsMPPlayer());
				if (this.m_wishfulWeapon || this.m_wishfulPotion || this.m_wishfulMoneyPack)
				{
					this.QueueTask(this.m_idTakeUpArms);
					return true;
				}
			}
		}
		if (this.m_wishfulWeapon || this.m_wishfulMoneyPack || this.m_wishfulPotion)
		{
			// Applied when outside the take-up task and not attacking, or once the take-up task
			// has passed its mrk_take_up marker.
			if ((this.m_curID != this.m_idTakeUpArms && !this.GetCharacter().StateIsAttacking()) || (this.m_curID == this.m_idTakeUpArms && CharacterTaskHelper.GetMarkerFrame(this.m_curTask, "mrk_take_up") < this.m_curTask.GetCurrentTime()))
			{
				this.TakeUpItem();
			}
		}
		return false;
	}

	private void ProcessTrapHit()
	{
		Punchable.PunchInfo receivePunch = this.GetCharacter().GetReceivePunch();
		// The side is measured against the trap rather than an enemy.
		int type = (int)PunchToHitInfo.GetSide(this.GetCharacter(), receivePunch.m_trap);
		int taskToExec = this.m_ls.m_punchToHitInfo.GetTaskToExec(type, receivePunch.m_type, receivePunch.m_beBlocked);
		this.m_tasks[taskToExec].SetPriority(CharacterTask.Priority.Realtime);
		this.m_tasks[taskToExec].SetCurrentTime(0f);
		this.m_tasks[taskToExec].SetCanBreak(false);
		CharacterTaskHelper.GetMarkerFrameTry(this.m_tasks[taskToExec], "mrk_dust_fall_down", out this.m_ls.m_mrkDustFallDown);
		this.QueueTask(taskToExec, true);
	}

	/// <summary>
	/// While trapped, each call with TakeUpArms held takes an extra frame's delta time off the trap
	/// time and returns true.
	/// </summary>
	protected bool ProcessTraps()
	{
		if (this.GetCharacter().StateIsTrap() && this.m_input.State(CharacterStateControllerHuman.Action.TakeUpArms) != 0f)
		{
			this.GetCharacter().SetTrapTime(null, this.GetCharacter().GetTrapTime() - Time.deltaTime);
			return true;
		}
		return false;
	}

	/// <summary>
	/// A weapon attaches only if still registered and ownerless, and the double-wield flag is reset
	/// only then. Money packs and potions go to their managers if still registered. Every pending
	/// choice is cleared either way.
	/// </summary>
	private void TakeUpItem()
	{
		if (this.m_wishfulWeapon != null)
		{
			if (this.m_wishfulWeapon.IsRegistered() && this.m_wishfulWeapon.GetOwner() == null)
			{
				this.GetCharacter().AttachWeapon(this.m_wishfulWeapon, this.m_doubleWeapon, false);
				this.m_wishfulWeapon.OnPickUp();
				this.m_wishfulWeapon = null;
				this.m_doubleWeapon = false;
			}
			else
			{
				this.m_wishfulWeapon = null;
			}
		}
		if (this.m_wishfulMoneyPack != null)
		{
			if (this.m_wishfulMoneyPack.IsRegistered())
			{
				SingletonManual<MoneyPackManager>.Instance.PickUp(this.m_wishfulMoneyPack);
			}
			this.m_wishfulMoneyPack = null;
		}
		if (this.m_wishfulPotion != null)
		{
			if (this.m_wishfulPotion.IsRegistered())
			{
				SingletonManual<PotionManager>.Instance.PickUp(this.GetCharacter(), this.m_wishfulPotion);
			}
			this.m_wishfulPotion = null;
		}
	}

	/// <summary>
	/// Only button presses are handled here; the other protected Process steps are not called by
	/// this base Tick.
	/// </summary>
	public override void Tick()
	{
		this.ProcessPressButton();
	}
}
