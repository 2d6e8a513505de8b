/*
 * Serves as the base for the druid's mode controllers, linking each one to the druid, its state
 * controller and the locomotion's shared State. DetermineCurrentMode returns Dead when health
 * reports death and Fight otherwise, matching the mode ids passed to the constructor. ProcessHit
 * turns a valid received punch into a queued hit-reaction task unless one of its guards absorbs
 * the punch. ProcessSteps plays step sounds and dust as the current task passes its step markers.
 * The task classifiers return false by default so that subclasses can claim tasks.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class CharacterModeControllerDruid : CharacterModeController
{
  public enum Type
  {
    Fight,
    Dead,
    Number
  };

  /// <summary>
  /// This is the same State object the locomotion owns, so the step index and markers written here
  /// are seen by both controllers.
  /// </summary>
  protected CharacterLocomotionDruid.State m_ls = default(CharacterLocomotionDruid.State);
  protected CharacterStateControllerDruid m_input = null;
  protected CharacterDruid m_character = null;

	protected int m_idDead = -1;

	public CharacterModeControllerDruid(Type type) : base((int)type)
	{
	}

  public override int DetermineCurrentMode()
  {
    if (GetCharacter().GetHealth().IsDead())
      return (int)CharacterModeControllerDruid.Type.Dead;
    return (int)CharacterModeControllerDruid.Type.Fight;
  }

  public CharacterDruid GetCharacter()
  {
    return m_character;
  }

  protected override Character GetCharacterInside()
  {
    return GetCharacter();
  }

  public override void Init(CharacterLocomotion locomotion)
  {
    // The fields are filled before base.Init so they are ready during the base setup. The cast
    // assumes a druid locomotion.
    CharacterLocomotionDruid localla = locomotion as CharacterLocomotionDruid;

    m_character = localla.GetCharacter();
    m_input = m_character.GetStateController();
    m_ls = localla.GetState();

    base.Init(localla);

    m_idDead = GetTaskID("Dead");
  }

  public virtual bool IsAttackTask(int taskID)
  {
    return false;
  }

  /// <summary>
  /// A task counts as a hit reaction when it appears in the hit task list of the punch-to-hit table
  /// for this character type.
  /// </summary>
  public virtual bool IsHitTask(int taskID)
  {
		PunchToHitInfo info = m_ls.m_punchToHitInfo;
		return info.GetHitTasks().Contains(taskID);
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

  void PlayStepSound()
  {
    SoundControllerBoss sound = GetCharacter().GetSounds();
    sound.PlaySound(SoundControllerBoss.SoundType.step);

    int effectId = SingletonGameObject<EffectManager>.Instance.GetEffectId("DustFootstep");
    // The dust goes on whichever toe is lower in world Y, and the right toe gets it when both are
    // at equal height.
    if (m_ls.m_leftLeg.transform.position.y < m_ls.m_rightLeg.transform.position.y)
    {
      SingletonGameObject<EffectManager>.Instance.PlayEffect(effectId, m_ls.m_leftLeg);
    }
    else
    {
      SingletonGameObject<EffectManager>.Instance.PlayEffect(effectId, m_ls.m_rightLeg);
    }
  }

  protected virtual bool ProcessHit()
  {
    if (GetCharacter().GetReceivePunch().m_valid)
    {
      // A bleeding punch never interrupts the current task.
      if (GetCharacter().GetReceivePunch().IsBleeding())
        return false;

      float cantTerminate;
      // Past its mrk_cant_terminate marker, an attack is interrupted only if the incoming weapon's
      // power is at least the summed power of the druid's right, left and handfight weapons. For
      // example, with 30 + 20 against 40, 50 > 40, so the hit is ignored.
      if (IsAttackTask(m_curID) && CharacterTaskHelper.GetMarkerFrameTry(m_curTask, "mrk_cant_terminate", out cantTerminate) && (m_curTask.GetCurrentTime() > cantTerminate))
      {
        float attackPower = 0f;
        if (GetCharacter().GetWeaponRight())
        {
          attackPower += GetCharacter().GetWeaponRight().GetAttackPower();
        }
        if (GetCharacter().GetWeaponLeft())
        {
          attackPower += GetCharacter().GetWeaponLeft().GetAttackPower();
        }
        if (GetCharacter().GetHandfight())
        {
          attackPower += GetCharacter().GetHandfight().GetAttackPower();
        }

        if (GetCharacter().GetReceivePunch().m_weapon && (attackPower > GetCharacter().GetReceivePunch().m_weapon.GetAttackPower()))
          return false;
      }

      // While the druid is casting a heal, a hit lands only if the attacker's combo counter is
      // above 3, or if it is a super punch whose weapon super-stamina start minus end, divided by
      // the attacker's max stamina, exceeds 0.3. For example, (80 - 40) / 100 = 0.4, so that hit
      // lands.
      if (GetCharacter().StateIsCastHealing())
      {
				Character attacker = GetCharacter().GetReceivePunch().m_enemy;
				Weapon attackWeapon = GetCharacter().GetReceivePunch().m_weapon;

				bool isCorrectCombo = (attacker.GetComboController().GetComboCounter() > 3);

				float stpaff = attackWeapon ? attackWeapon.GetSuperStaminaStart() : 0f;
				float spfall = attackWeapon ? attackWeapon.GetSuperStaminaEnd() : 0f;
				float staminamax = attacker.GetStamina().GetMaxStamina();
				
				float staminadiff = (stpaff - spfall) / staminamax;

				bool super = GetCharacter().GetReceivePunch().IsSuper();
				bool goodsper = (super && (staminadiff > 0.3f));

				if (!isCorrectCombo && !goodsper)
				{
					return false;
				}
      }

      // A speed cast makes the druid ignore the hit.
      if (GetCharacter().StateIsCastSpeed())
      {
        return false;
      }

			// Side 0 is used for blocked, special, super and weapon-break punches. The first three
			// also turn the druid to face the attacker on the horizontal plane.
			int procHitSide = 0;

      if (GetCharacter().GetReceivePunch().m_beBlocked || GetCharacter().GetReceivePunch().IsSpecial() || GetCharacter().GetReceivePunch().IsSuper())
      {
        Vector3 dir = GetCharacter().GetReceivePunch().m_enemy.GetPosition() - GetCharacter().GetPosition();
        dir.y = 0f;
        dir.Normalize();
        GetCharacter().SetDirection(dir);
			}
      else if (!GetCharacter().GetReceivePunch().IsWeaponBreak())
      {
        procHitSide = (int)PunchToHitInfo.GetSide(GetCharacter(), GetCharacter().GetReceivePunch().m_enemy);
      }

      int taskID = m_ls.m_punchToHitInfo.GetTaskToExec(procHitSide, GetCharacter().GetReceivePunch().m_type, GetCharacter().GetReceivePunch().m_beBlocked);
      // The chosen hit task is restarted from zero, made unbreakable and raised to AboveNormal
      // before it is queued.
      m_tasks[taskID].SetCurrentTime(0f);
      m_tasks[taskID].SetCanBreak(false);
      m_tasks[taskID].SetPriority(CharacterTask.Priority.AboveNormal);

      QueueTask(taskID, true);
      return true;
    }
    return false;
  }

	protected virtual bool ProcessHitImmune()
	{
		return false;
	}

  protected void ProcessSteps()
  {
    if (m_curTask == null)
    {
      return;
    }

    List<float> steps = CharacterTaskHelper.GetSteps(m_curTask);
    float m_currentTime = m_curTask.GetCurrentTime();

    // m_mrkStepIndex is the next step marker to fire. If the task time drops below the last fired
    // step, as when a task restarts, the index resets so the steps play again.
    if (m_currentTime < m_ls.m_mrkLastStep)
    {
      m_ls.m_mrkStepIndex = 0;
    }

    // At most one step fires per call. With steps at 0.2 and 0.6 and a time of 0.65, step one
    // plays now and step two plays on the next call.
    for (int i = 0; i < steps.Count; ++i)
    {
      if (m_ls.m_mrkStepIndex == i && m_currentTime >= steps[m_ls.m_mrkStepIndex])
      {
        PlayStepSound();
        ++m_ls.m_mrkStepIndex;
        m_ls.m_mrkLastStep = m_currentTime;
        break;
      }
    }
  }
}
