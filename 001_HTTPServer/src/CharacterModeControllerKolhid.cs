/*
 * Abstract base for the Kolhid mode controllers (Fight, Dead, QTE) that share one character, input
 * state controller and locomotion state. DetermineCurrentMode picks which mode should run: Dead
 * first, then QTE, then Fight. Init caches the character objects and resolves task IDs by name,
 * and subclasses call it before their own lookups. The shared helpers ProcessHit, ProcessSteps and
 * ProcessBreath are called from subclass Tick methods. They keep their progress in the locomotion
 * state m_ls rather than in controller fields.
 */
#define MP_CLIENT

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Subclasses override the Is*Task predicates so the shared helpers can classify the current task
/// ID.
/// </summary>
public abstract class CharacterModeControllerKolhid : CharacterModeController
{
	/// <summary>
	/// Locomotion state taken from the locomotion in Init; holds step, breath and combo marker
	/// progress and the punch-to-hit table. It stays null until Init runs.
	/// </summary>
	protected CharacterLocomotionKolhid.State m_ls = null;
	protected CharacterStateControllerKolhid m_input = null;
	protected CharacterKolhid m_character = null;
	/// <summary>
	/// Set by ProcessHit when a hit arrives while CounterAttack input is held, and cleared at the
	/// start of every ProcessHit call, so it only reflects the current tick.
	/// </summary>
	protected bool m_enableContra = false;
	/// <summary>
	/// Task IDs stay -1 until Init resolves them with GetTaskID.
	/// </summary>
	protected int m_idDead = -1;
	protected int m_idFrenzy = -1;
	protected int m_idWarmUp = -1;
	protected int m_idContra1 = -1;
	protected int m_idContra2 = -1;
	
	/// <summary>
	/// Values are passed as int to the base constructor and returned by DetermineCurrentMode;
	/// Number is the count of real modes.
	/// </summary>
	public enum Type
	{
		Fight,
		Dead,
		QTE,
		Number,
	}
	
	public CharacterModeControllerKolhid(Type type) : base((int)type)
	{
	}
	
	/// <summary>
	/// The checks run in priority order, so a dead character holding Special still gets Dead, and
	/// QTE wins over Fight whenever Special is held or a QTE human is attached.
	/// </summary>
	public override int DetermineCurrentMode()
	{
		if (GetCharacter().GetHealth().IsDead())
			return (int)Type.Dead;
		
		if (m_input.State(CharacterStateControllerKolhid.Action.Special) != 0.0f ||
			GetCharacter().GetQTEHuman() != null)
			return (int)Type.QTE;
		
		return (int)Type.Fight;
	}
	
	public CharacterKolhid GetCharacter()
	{
		return m_character;
	}
	
	protected override Character GetCharacterInside()
	{
		return GetCharacter();
	}

	public override void Init(CharacterLocomotion locomotion)
	{
		// The locomotion must be a CharacterLocomotionKolhid; otherwise the as-cast yields null
		// and the next line throws.
		CharacterLocomotionKolhid l = locomotion as CharacterLocomotionKolhid;
		m_character = l.GetCharacter();
		m_input = m_character.GetStateController();
		m_ls = l.GetState();
		
		base.Init(l);
		
		// Task IDs are resolved only after base.Init has run.
		m_idDead = GetTaskID("Dead");
		m_idFrenzy = GetTaskID("Frenzy");
		m_idWarmUp = GetTaskID("WarmUp");
		m_idContra1 = GetTaskID("Club+Shield Counter Attack 1");
		m_idContra2 = GetTaskID("Club+Shield Counter Attack 2");
	}
	
	public virtual bool IsAttackTask(int taskID)
	{
		return false;
	}
	
	public virtual bool IsHitTask(int taskID)
	{
		// Hit-reaction tasks are whatever IDs the punch-to-hit table lists, independent of
		// subclass.
		return (m_ls.m_punchToHitInfo.GetHitTasks().Contains(taskID));
	}
	
	public virtual bool IsMoveTask(int taskID)
	{
		return false;
	}
	
	public virtual bool IsStandTask(int taskID)
	{
		return false;
	}

	public bool IsDeadTask(int taskID)
	{
		return (taskID == m_idDead);
	}	
	
	public virtual bool IsFrenzyTask(int taskID)
	{
		return false;
	}
	
	public virtual bool IsWarmingUpTask(int taskID)
	{
		return false;
	}
	
	private void PlayStepSound()
	{
		SoundControllerBoss sounds = GetCharacter().GetSounds();
		sounds.PlaySound(SoundControllerBoss.SoundType.step);
		
		int effect_id = SingletonGameObject<EffectManager>.Instance.GetEffectId("DustFootstep");
		// The lower foot in world y is taken as the planted one for the dust effect; on a tie the
		// right leg is used.
		if (m_ls.m_leftLeg.transform.position.y < m_ls.m_rightLeg.transform.position.y)
			SingletonGameObject<EffectManager>.Instance.PlayEffect(effect_id, m_ls.m_leftLeg);
		else
			SingletonGameObject<EffectManager>.Instance.PlayEffect(effect_id, m_ls.m_rightLeg);
	}
	
	/// <summary>
	/// Fades the breath sound in over 0.7 s while the current task has breath markers and out over
	/// 0.3 s once it has none. m_startFade = -1 means the fade start time is not yet recorded, so
	/// the first fading call stamps Time.time. Example: fade-in stamped at t=10, at t=10.35 volume
	/// = 0.35/0.7 = 0.5.
	/// </summary>
	protected virtual void ProcessBreath()
	{
		if (m_curTask == null)
			return;
		
		List<float> breath_markers = CharacterTaskHelper.GetBreath(m_curTask);
		SoundControllerBoss sounds = GetCharacter().GetSounds();
		float fadeIn = 0.7f;
		float fadeOut = 0.3f;
		
		// The sound is started and the fade flags flipped only when marker presence changes, so
		// the clip starts once per breathing span, not every tick.
		if (breath_markers.Count > 0 && !m_ls.m_breath)
		{
			sounds.PlaySound(SoundControllerBoss.SoundType.breath);
			m_ls.m_breath = true;
			
			m_ls.m_fadeInBreath = true;
			m_ls.m_startFade = -1.0f;
			m_ls.m_fadeOutBreath = false;
			sounds.m_breath.m_audioSource.volume = 0.0f;
		}
		else if (breath_markers.Count == 0 && m_ls.m_breath)
		{
			m_ls.m_fadeOutBreath = true;
			m_ls.m_breath = false;
			
			m_ls.m_startFade = -1.0f;
			m_ls.m_fadeInBreath = false;
			sounds.m_breath.m_audioSource.volume = 1.0f;
		}
		
		if (m_ls.m_fadeInBreath)
		{	
			if (m_ls.m_startFade == -1.0f)
				m_ls.m_startFade = Time.time;
			
			// Adjustment stops once volume reaches 1; the fade-in flag stays set until the
			// fade-out branch clears it.
			if (sounds.m_breath.m_audioSource.volume < 1)
			{
				float percent = ((Time.time-m_ls.m_startFade) / fadeIn);				
				sounds.m_breath.m_audioSource.volume = percent;
			}
		}
		
		if (m_ls.m_fadeOutBreath)
		{
			if (m_ls.m_startFade == -1.0f)
				m_ls.m_startFade = Time.time;
			
			if (sounds.m_breath.m_audioSource.volume > 0)
			{
				float percent = ((Time.time-m_ls.m_startFade) / fadeOut);			
				sounds.m_breath.m_audioSource.volume = 1.0f-percent;
			}
		}
	}

	/// <summary>
	/// Returns true only when it queued a hit-reaction task. An incoming punch is ignored when it
	/// is bleeding, when attacking without a right weapon, when attacking past mrk_cant_terminate
	/// with more own attack power than the incoming weapon, or when counter input is held. Example:
	/// right 20 + left 10 = 30 against an incoming weapon of 25 keeps the attack going.
	/// </summary>
	protected virtual bool ProcessHit()
	{
		m_enableContra = false;
			
		if (GetCharacter().GetReceivePunch().m_valid)
		{
			if (GetCharacter().GetReceivePunch().IsBleeding())
				return false;
			
			if (IsAttackTask(m_curID) && GetCharacter().GetWeaponRight() == null)
				return false;
			
			float lastValidHitF = 0f;
			if (IsAttackTask(m_curID)
				&& CharacterTaskHelper.GetMarkerFrameTry(m_curTask , "mrk_cant_terminate", out lastValidHitF) 
				&& m_curTask.GetCurrentTime() > lastValidHitF)
			{
				float atkPower = 0;
				if (GetCharacter().GetWeaponRight())
					atkPower += GetCharacter().GetWeaponRight().GetAttackPower();
				if (GetCharacter().GetWeaponLeft())
					atkPower += GetCharacter().GetWeaponLeft().GetAttackPower();	
				if (GetCharacter().GetHandfight())
					atkPower += GetCharacter().GetHandfight().GetAttackPower();
				
				if (GetCharacter().GetReceivePunch().m_weapon && atkPower > GetCharacter().GetReceivePunch().m_weapon.GetAttackPower())
					return false;
			}
			
			if (m_input.State(CharacterStateControllerKolhid.Action.CounterAttack) != 0.0f)
			{
				m_enableContra = true;
				return false;
			}
			
			// Blocked, special and super punches turn the character to face the attacker on the
			// flat plane and use side 0; weapon-break punches also use side 0 but without turning.
			int side = 0;
			if (GetCharacter().GetReceivePunch().m_beBlocked || 
				GetCharacter().GetReceivePunch().IsSpecial() || 
				GetCharacter().GetReceivePunch().IsSuper())
			{
				Vector3 dir = GetCharacter().GetReceivePunch().m_enemy.GetPosition() - GetCharacter().GetPosition();
				dir.y = 0;
				dir.Normalize();
				
				GetCharacter().SetDirection(dir);
			}
			else if (!GetCharacter().GetReceivePunch().IsWeaponBreak())
				side = (int)PunchToHitInfo.GetSide(GetCharacter(), GetCharacter().GetReceivePunch().m_enemy);
			
			// The reaction task is picked from side, punch type and blocked flag, then restarted
			// from time 0, made unbreakable and raised to AboveNormal before being queued.
			int newID = m_ls.m_punchToHitInfo.GetTaskToExec(side, 
				GetCharacter().GetReceivePunch().m_type, 
				GetCharacter().GetReceivePunch().m_beBlocked);
			
			m_tasks[newID].SetCurrentTime(0.0f);
			m_tasks[newID].SetCanBreak(false);
			m_tasks[newID].SetPriority( CharacterTask.Priority.AboveNormal);
			QueueTask(newID, true);
			return true;
		}		
		
		return false;
	}
	
	protected virtual bool ProcessHitImmune()
	{
		return false;
	}
	
	/// <summary>
	/// Plays one footstep per step marker of the current task, tracking the next marker in
	/// m_mrkStepIndex. When the task time drops below the last step time, the task has restarted
	/// and the index goes back to 0. The break limits it to one step per call. Example: markers
	/// [0.2, 0.6], index 0, time 0.65 plays marker 0 now and marker 1 on the next call.
	/// </summary>
	protected void ProcessSteps()
	{
		if (m_curTask == null)
			return;
		
		List<float> markers = CharacterTaskHelper.GetSteps(m_curTask);
		float currentTime = m_curTask.GetCurrentTime();
		if (currentTime < m_ls.m_mrkLastStep)
			m_ls.m_mrkStepIndex = 0;
		
		for (int i = 0; i < markers.Count; i++)
		{
			if (m_ls.m_mrkStepIndex == i && currentTime >= markers[m_ls.m_mrkStepIndex])
			{
				PlayStepSound();
				++m_ls.m_mrkStepIndex;
				m_ls.m_mrkLastStep = currentTime;
				break;
			}
		}
	}
}
