/*
 * Shared base for the lion's mode controllers. It picks the active mode, sorts task IDs into hit,
 * death and attack groups using the IDs stored in the locomotion's shared State, and turns a
 * received punch into a hit-reaction task. Init must run before any of these checks, because the
 * State reference is unset until then. Subclasses override IsRun, IsStand, IsAttack and
 * IsRequireHitJump to widen the groups.
 */
using System;
using UnityEngine;
public abstract class CharacterModeControllerLion : CharacterModeController
{
  public enum Type
  {
    Normal,
    Dead,
    QTE,
    Number
  }
  protected CharacterLocomotionLion.State m_ls;
  protected CharacterStateControllerLion m_input;
  protected CharacterLion m_character;

  public CharacterModeControllerLion(Type type) : base((int)type) { }
  /// <summary>
  /// Death wins over having an opponent, and having an opponent wins over normal mode.
  /// </summary>
  public override int DetermineCurrentMode()
  {
    if (GetCharacter().GetHealth().IsDead())
      return (int)CharacterModeControllerLion.Type.Dead;
    if (GetCharacter().GetOpponent() != null)
      return (int)CharacterModeControllerLion.Type.QTE;
    return (int)CharacterModeControllerLion.Type.Normal;
  }
  public CharacterLion GetCharacter()
  {
    return m_character;
  }
  protected override Character GetCharacterInside()
  {
    return GetCharacter();
  }
  public override void Init(CharacterLocomotion locomotion)
  {
    CharacterLocomotionLion castLocomotion = locomotion as CharacterLocomotionLion;
    m_character = castLocomotion.GetCharacter();
    m_input = m_character.GetStateController();
    m_ls = castLocomotion.GetState();
    base.Init(castLocomotion);
  }
  public bool IsDeadTask(int taskID)
  {
    return taskID == m_ls.m_idDeadNeutral || taskID == m_ls.m_idDeadFight || taskID == m_ls.m_idDeadWalk;
  }
  public bool IsHit(int taskID)
  {
    return taskID == m_ls.m_idHitJumpLeft || taskID == m_ls.m_idHitJumpRight || taskID == m_ls.m_idHitLeft || taskID == m_ls.m_idHitRight || taskID == m_ls.m_idDeparture;
  }
  public virtual bool IsRun(int taskID)
  {
    return false;
  }
  public virtual bool IsAttack(int taskID)
  {
    return taskID == m_ls.m_idAttackRun || taskID == m_ls.m_idAttackStand;
  }
  public virtual bool IsRequireHitJump()
  {
    return false;
  }
  public virtual bool IsStand(int taskID)
  {
    return false;
  }
  /// <summary>
  /// A trap hit picks a jump hit toward the side the trap lies on and skips the bleeding, no-hit
  /// window and counter checks. Other hits are ignored while bleeding or inside the no-hit window;
  /// otherwise they count down m_punchCountForJump. Reaching zero, or a forced jump, plays a jump
  /// reaction, rerolls the counter and opens a no-hit window of m_nohitTimeOnJump seconds.
  /// </summary>
  protected virtual bool ProcessHit()
  {
    if (GetCharacter().GetReceivePunch().m_valid)
    {
      Int32 id = -1;

      Vector3 myDir = GetCharacter().GetDirection();

      if (GetCharacter().GetReceivePunch().IsTrap())
      {
        Vector3 q1 = GetCharacter().GetReceivePunch().m_trap.transform.position - GetCharacter().GetPosition();
        q1.y = 0.0f;

        float a = Helper.Angle360(myDir, q1);
        if (a > 0) //если ватрушка с права
          id = m_ls.m_idHitJumpRight;
        else //если слева
          id = m_ls.m_idHitJumpLeft;
      }
      else
      {
        if (GetCharacter().GetReceivePunch().IsBleeding())//если кровотечение
        {
          return false;
        }

        if (Time.time < m_ls.m_endTimeNohitOnJump)
        {
          return false;
        }

        // For example, with the counter at 1 this hit brings it to 0, so it becomes a jump, and
        // non-trap hits in the next 2.5 s are ignored.
        --m_ls.m_punchCountForJump;

        Boolean jump = m_ls.m_punchCountForJump == 0 || IsRequireHitJump();
        if (jump == true)
        {
          m_ls.m_punchCountForJump = UnityEngine.Random.Range(m_ls.m_minPunchCountForJump, m_ls.m_maxPunchCountForJump);
          m_ls.m_endTimeNohitOnJump = Time.time + m_ls.m_nohitTimeOnJump;
        }

        Vector3 q3 = -GetCharacter().GetReceivePunch().m_enemy.GetDirection(); //направление к противнику
        float angle = Helper.Angle360(myDir, q3); //угол между этим направлени и направленим льва

        // The angle is measured to the reverse of the enemy's facing. From 45 to 135 degrees is
        // the right side, -45 to -135 is the left, within ±45 is the front and the rest is the
        // back. For example, 90 picks a right hit.
        if (angle > 45.0f && angle < 135.0f) //попали справа
          id = jump ? m_ls.m_idHitJumpRight : m_ls.m_idHitRight;
        else if (angle < -45.0f && angle > -135.0f) //попали слева
          id = jump ? m_ls.m_idHitJumpLeft : m_ls.m_idHitLeft;
        else if (angle <= 45.0f && angle >= -45.0f) //попали спереди
        {
          if (GetCharacter().GetReceivePunch().IsLeft()) //удар левой
            id = jump ? m_ls.m_idDeparture : m_ls.m_idHitRight;//отскакиваем вправо
          else //удар правой
            id = jump ? m_ls.m_idDeparture : m_ls.m_idHitLeft;//отскакиваем влево
        }
        else //попали сзади
        {
          if (GetCharacter().GetReceivePunch().IsLeft()) //удар левой
            id = jump ? m_ls.m_idHitJumpLeft : m_ls.m_idHitLeft;
          else //удар правой
            id = jump ? m_ls.m_idHitJumpRight : m_ls.m_idHitRight;
        }
      }

      // The chosen task restarts from zero, cannot be interrupted and outranks normal tasks, so
      // the reaction plays through even if it was already running.
      m_tasks[id].SetCurrentTime(0.0f);

      //когда меняем анимацию на полностью активный мод, то смотрим, может ли она быть прервана
      //или ее необходимо доиграть
      m_tasks[id].SetCanBreak(false);
      m_tasks[id].SetPriority(CharacterTask.Priority.AboveNormal);

      QueueTask(id, true);
      return true;
    }

    return false;
  }

  /// <summary>
  /// Immunity holds only while a hit task, departure included, is strictly between its no-hit
  /// markers. The character is updated only when the flag changes, and the returned value is the
  /// character's own flag.
  /// </summary>
  protected virtual bool ProcessHitImmune()
  {
    Boolean newHitImmune = false;
    if (IsHit(m_curID) == true)
    {
      Single curTime = m_curTask.GetCurrentTime();
      if (m_ls.m_mrkNohitStart > 0.0f && curTime < m_ls.m_mrkNohitEnd && m_ls.m_mrkNohitStart < curTime)
      {
        newHitImmune = true;
      }
    }

    if (m_ls.m_hitImmune != newHitImmune)
    {
      m_ls.m_hitImmune = newHitImmune;
      GetCharacter().SetHitImmune(m_ls.m_hitImmune);
    }
    return GetCharacter().IsHitImmune();
  }
}
