/*
 * Common base for Spiculus's mode controllers. It picks which mode should run, caches the shared
 * locomotion State, input controller and character in Init, and supplies the task classifiers that
 * the locomotion's StateIs* queries call. DetermineCurrentMode checks death first, then the QTE
 * triggers, and falls back to Fight. Subclasses reuse ProcessHit to turn a received punch into a
 * hit-reaction task, and ProcessSteps to play footstep sound and dust in time with the current
 * task's step list.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Базовый класс, для всех конкретных контроллеров режимов передвижения Спикулуса.
/// </summary>
public abstract class CharacterModeControllerSpiculus : CharacterModeController
{
	/// <summary>
	/// Все режимы контроллера.
	/// </summary>
	public enum Type
	{
		/// <summary>
		/// Values double as slot indices into the locomotion's controller array; Number is the slot
		/// count, not a mode.
		/// </summary>
		Fight = 0,
		Dead ,
		QTE ,
		DaggerQTE ,
		Number ,
	};
	
	/// <summary>
	/// The same State instance the locomotion owns, so marker and step data written here are seen
	/// by every controller.
	/// </summary>
	protected CharacterLocomotionSpiculus.State        m_ls;
	protected CharacterStateControllerSpiculus m_input;
	protected CharacterSpiculus				   m_character;

	[SerializeField] protected float m_lightningAmplifier = 2.0f;

	protected int m_idDead = -1;
	protected int m_idInsult = -1;
    protected int m_idWarmUp = -1;
    protected int m_idLightning = -1;
    protected int m_idDeceptiveStrike = -1;

	public CharacterModeControllerSpiculus(Type type):base((int)type){ }

	/// <summary>
	/// Определяет текущий режим.
	/// </summary>
	/// <returns>Тип режима.</returns>
	public override int DetermineCurrentMode()
	{		
		// Order sets priority. A dead character returns Dead even if QTE input is also present;
		// otherwise special input or an existing QTE human selects QTE, then hammer input, then
		// dagger input or a dagger QTE human, and Fight is the fallback.
		if (GetCharacter().GetHealth().IsDead())
		{
			return ((int)Type.Dead);
		}

		if (m_input.StateSpecial() != 0 || GetCharacter().GetQTEHuman())
		{
			// Starts the QTE from the catch only when the mode was chosen by special input with no
			// QTE human attached yet.
			if(GetCharacter().GetQTEHuman() == null)
				GetCharacter().GetLocomotion().GetModeQTE().StartFromCath();

			return (int)Type.QTE;
		}

		if (m_input.StateSpecialHammer() != 0 || GetCharacter().GetQTEHuman())
		{
            return (int)Type.QTE;
		}

        if (m_input.StateSpecialDagger() != 0 || GetCharacter().GetDaggerQTEHuman())
        {
            return (int)Type.DaggerQTE;
        }
		return ((int)Type.Fight);
	}

	public CharacterSpiculus GetCharacter() { return m_character; }
	protected override Character GetCharacterInside() { return GetCharacter(); }

	public override void Init(CharacterLocomotion locomotion)
	{
		CharacterLocomotionSpiculus spiculus = locomotion as CharacterLocomotionSpiculus;

		m_character = spiculus.GetCharacter();
		m_input     = m_character.GetStateController();
		m_ls        = spiculus.GetState();
		
		// Character, input and State are cached before base.Init so they are available to anything
		// it calls; the task IDs are looked up afterwards through the base class's GetTaskID.
		base.Init(spiculus);

		m_idDead = GetTaskID ("Dead");
		m_idInsult = GetTaskID("Insult");
		m_idWarmUp = GetTaskID("WarmUp");
		m_idLightning = GetTaskID("Lightning");
		m_idDeceptiveStrike = GetTaskID("Sword Attack 3");
	}
	
	// attack task is one of next: punch, kick
	public virtual bool IsAttackTask(int taskID) { return (false); }
	
	// hit task is one of next: hit body, hit head, hit right knee, hit left knee, hit butt
	public virtual bool IsHitTask(int taskID)
	{
		// A hit task is any task listed in the punch-to-hit data loaded for this character type,
		// rather than a per-controller override.
		return m_ls.m_punchToHitInfo.GetHitTasks().Contains(taskID);
	}
	
	// move task is one of next: move forward, backward; move left, right; jump forward, backward
	public virtual bool IsMoveTask(int taskID) { return false; }
	
	// standup task is one of next: standup from back, standup from belly
	public virtual bool IsStandTask(int taskID) { return (false); }

	// dead task is one of next: dead back, dead
	public bool IsDeadTask(int taskID) { return (taskID == m_idDead); }

	// insult task is one of next: first phase
	public virtual bool IsInsultTask(int taskID) { return (false); }
	public virtual bool IsWarmingUpTask(int taskID) { return (false); }
	public virtual bool IsDeceptiveStrikeTask(int taskID) { return (false); }
	public virtual bool IsLightningTask(int taskID) { return (false); }
	private void PlayStepSound()
	{
		SoundControllerBoss sound = GetCharacter().GetSounds();

		sound.PlaySound(SoundControllerBoss.SoundType.step);

		int effectID = SingletonGameObject<EffectManager>.Instance.GetEffectId("DustFootstep");
		
		// Dust goes under whichever toe bone is lower in world height, taken as the foot that just
		// landed.
		if (m_ls.m_leftLeg.transform.position.y < m_ls.m_rightLeg.transform.position.y)
		{
			SingletonGameObject<EffectManager>.Instance.PlayEffect (effectID, m_ls.m_leftLeg);
		}
		else
		{
			SingletonGameObject<EffectManager>.Instance.PlayEffect (effectID, m_ls.m_rightLeg);
		}	
	}
	
	/// <summary>
	/// Обработка удара.
	/// </summary>	
	protected virtual bool ProcessHit()
	{
		// Nothing happens without a valid received punch. Bleeding punches return false, so no hit
		// reaction is queued for them.
		if (GetCharacter().GetReceivePunch().m_valid)
		{
			if(GetCharacter().GetReceivePunch().IsBleeding())
			{
				return (false);
			}
			
			float cantTerminateFrame;
			// Past its mrk_cant_terminate marker, an attack can outlast a weapon hit. The
			// character's right, left and hand weapon powers are summed, and if the total beats
			// the incoming weapon's power the hit is ignored. For example, 5 + 3 = 8 against an
			// incoming 6 keeps the attack going.
			if(IsAttackTask(m_curID) && CharacterTaskHelper.GetMarkerFrameTry(m_curTask, "mrk_cant_terminate", out cantTerminateFrame) && m_curTask.GetCurrentTime() > cantTerminateFrame)
			{
				float enemyPower = 0.0f;
				if(GetCharacter().GetWeaponRight() != null)
				{
					enemyPower += GetCharacter().GetWeaponRight().GetAttackPower();
				}
				if(GetCharacter().GetWeaponLeft() != null)
				{
					enemyPower += GetCharacter().GetWeaponLeft().GetAttackPower();
				}
				if(GetCharacter().GetHandfight() != null)
				{
					enemyPower += GetCharacter().GetHandfight().GetAttackPower();
				}
				if(GetCharacter().GetReceivePunch().m_weapon && enemyPower > GetCharacter().GetReceivePunch().m_weapon.GetAttackPower())
				{
					return(false);
				}
			}
			
			int side = 0;
			// Blocked, special and super hits turn the character toward the attacker on the
			// horizontal plane and keep side 0. Weapon-break hits also keep side 0 without
			// turning. Every other hit uses the side the attacker is on.
			if (GetCharacter().GetReceivePunch().m_beBlocked || 
				GetCharacter().GetReceivePunch().IsSpecial() || 
				GetCharacter().GetReceivePunch().IsSuper())
			{
				Vector3 directToEnemy = (GetCharacter().GetReceivePunch().m_enemy.GetPosition() - GetCharacter().GetPosition());
				directToEnemy.y = 0;
				directToEnemy.Normalize();
				GetCharacter().SetDirection(directToEnemy);
			}
			else if (!GetCharacter().GetReceivePunch().IsWeaponBreak())
			{
				side = (int)PunchToHitInfo.GetSide(GetCharacter(), GetCharacter().GetReceivePunch().m_enemy);
			}
			
			// The reaction task is chosen from side, punch type and blocked flag. It is restarted
			// from time 0, made unbreakable and raised above normal priority before being queued.
			int id = m_ls.m_punchToHitInfo.GetTaskToExec(side, GetCharacter().GetReceivePunch().m_type, GetCharacter().GetReceivePunch().m_beBlocked);
			
			m_tasks[id].SetCurrentTime( 0.0f );
			m_tasks[id].SetCanBreak(false);
			m_tasks[id].SetPriority(CharacterTask.Priority.AboveNormal);
			QueueTask(id, true);
			
			return(true);
		}
		return (false);
	}

	protected virtual bool ProcessHitImmune()
	{
		return (false);
	}

	protected void ProcessSteps()
	{
		if (m_curTask == null)
		{
			return;
		}
		
		List<float> steps = CharacterTaskHelper.GetSteps(m_curTask);
		float currentTime = m_curTask.GetCurrentTime();
		
		//	Next loop
		if(currentTime < m_ls.m_mrkLastStep)
		{
			m_ls.m_mrkStepIndex = 0;
		}
		
		// At most one step plays per call. Only the entry at the stored index is tested; once the
		// task time passes it, the sound plays, the index moves on and the loop stops. With steps
		// 0.2 and 0.6, time 0.65 and index 0, this call plays the first step and the next call
		// plays the second.
		for(int i = 0; i < steps.Count; i++)
		{
			if(m_ls.m_mrkStepIndex == i && currentTime >= steps[m_ls.m_mrkStepIndex])
			{
				PlayStepSound();
				
				m_ls.m_mrkStepIndex++;				
				m_ls.m_mrkLastStep = currentTime;
				break;
			}
		}		
	}
}
