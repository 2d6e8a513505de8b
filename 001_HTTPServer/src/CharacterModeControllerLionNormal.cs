/*
 * Normal mode. Each Tick tries a hit reaction, a button departure, movement, growl and standing in
 * that order, and stops at the first that returns true, so standing is the fallback. Hit immunity
 * is then updated every tick, whichever branch ran. Init looks up task IDs by name, and these feed
 * the run, stand and turn checks that the locomotion and character queries rely on.
 */
using System;
using UnityEngine;
[Serializable]
public class CharacterModeControllerLionNormal : CharacterModeControllerLion
{
  [SerializeField]
  float m_angleForTurn = 125.0f;
  [SerializeField]
  float m_rotateSpeed = 2.5f;
  [SerializeField]
  float m_growlRotateSpeed = 1.0f;
  Int32 m_idNeutralStand = -1;
  Int32 m_idNeutralTurnRight = -1;
  Int32 m_idNeutralTurnLeft = -1;
  Int32 m_idStandWound = -1;
  Int32 m_idAggressiveGrowl = -1;
  Int32 m_idWalk = -1;
  Int32 m_idRun = -1;
  public CharacterModeControllerLionNormal() : base(Type.Normal) { }
  public override void Init(CharacterLocomotion locomotion)
  {
    base.Init(locomotion);

    //Нахождение id для управления тасками
    m_idNeutralStand = GetTaskID("Neutral Stand");
    m_idStandWound = GetTaskID("Stand Wound");
    m_idAggressiveGrowl = GetTaskID("Aggressive Growl");
    m_idNeutralTurnRight = GetTaskID("Neutral Turn Right");
    m_idNeutralTurnLeft = GetTaskID("Neutral Turn Left");
    m_idWalk = GetTaskID("Walk");
    m_idRun = GetTaskID("Run");
  }

  public override bool IsRun(int taskID)
  {
    return base.IsRun(taskID) || taskID == m_idRun || taskID == m_idWalk;
  }
  public override bool IsStand(int taskID)
  {
    return base.IsStand(taskID) || taskID == m_idNeutralStand || taskID == m_idStandWound || taskID == m_idAggressiveGrowl;
  }
  public bool IsTurn(int taskID)
  {
    return taskID == m_idNeutralTurnLeft || taskID == m_idNeutralTurnRight;
  }

  /// <summary>
  /// Turning toward the target counts as growling, since those turns are started only from
  /// ProcessGrowl.
  /// </summary>
  public Boolean IsAggressiveGrowl()
  {
    return m_idAggressiveGrowl == m_curID || IsTurn(m_curID);
  }

  /// <summary>
  /// Запуск задачи отскока
  /// </summary>
  Boolean ProcessDeparture()
  {
    if (m_curID == m_ls.m_idDeparture) //если уже отскакиваем, то отскок еще раз запускать не надо
      return false;

    if (m_input.StateDeparture() != 0.0f) //если отскок кнопочный
    {
      QueueTask(m_ls.m_idDeparture, true);
      return true;
    }
    return false;
  }

  /// <summary>
  /// Обработка задачи движения
  /// </summary>
  /// <returns>Если задание движения не запущено, то метод возвращает false</returns>
  Boolean ProcessMoveTask()
  {
    // With no movement input at all, the chain falls through to growl or stand.
    if (m_input.StateMoveY() == 0.0f && m_input.StateMoveX() == 0.0f)
      return false;

    Vector3 v = Vector3.zero;
    v.Set(m_input.StateMoveX(), 0, m_input.StateMoveY());
    GetCharacter().SetTargetDir(GetCharacter().GetTransform().TransformDirection(v.normalized), false);

    UpdateDirection();

    // The raw input decides the speed, while the normalized input sets the direction. For example,
    // (0.3, 0.3) has a magnitude of about 0.42 and walks, while (1, 0) runs.
    if (v.magnitude > 0.5f)//если магнитуда больше половины, то бежим
    {
      QueueTask(m_idRun);
    }
    else//если маленткая - то идем
    {
      QueueTask(m_idWalk);
    }
    return true;
  }

  Boolean ProcessGrowl()
  {
    if (m_input.StateGrowl() != 0.0f)
    {
      if (GetCharacter().GetTarget())
      {
        Vector3 dir = GetCharacter().GetTarget().GetPosition() - GetCharacter().GetPosition();
        dir.y = 0.0f;
        dir.Normalize();

        float angle = Helper.Angle360(GetCharacter().GetDirection(), dir);
        // A target more than m_angleForTurn degrees to one side starts an unbreakable realtime
        // turn, unless a turn is already current. The body still rotates toward the target every
        // tick at the slower growl speed.
        if (angle > m_angleForTurn && IsTurn(m_curID) == false)
        {
          m_tasks[m_idNeutralTurnRight].SetPriority(CharacterTask.Priority.Realtime);
          m_tasks[m_idNeutralTurnRight].SetCanBreak(false);
          QueueTask(m_idNeutralTurnRight, true);
        }
        else if (angle < -m_angleForTurn && IsTurn(m_curID) == false)
        {
          m_tasks[m_idNeutralTurnLeft].SetPriority(CharacterTask.Priority.Realtime);
          m_tasks[m_idNeutralTurnLeft].SetCanBreak(false);
          QueueTask(m_idNeutralTurnLeft, true);
        }
        GetCharacter().SetTargetDir(dir, false);
        GetCharacter().RotateToTargetDir(m_growlRotateSpeed);
      }

      // The growl is queued only when no turn is current or next, or when the current turn has
      // finished, so it never cuts a turn short. Growl input returns true even when there is no
      // target.
      if ((IsTurn(m_curID) == false && IsTurn(m_nextID) == false) ||//если мы не поворачиваемся сейчас и не собираемся
      (IsTurn(m_curID) == true && m_curTask.IsFinished() == true))//или поворачиваемся, но задача завершена, то
      {
        QueueTask(m_idAggressiveGrowl, true);
      }
      return true;
    }
    return false;
  }
  Boolean ProcessStandTask()
  {
    //Если мы ранены и имеем поврежденную задачу стояния
    if (GetCharacter().GetHealth().IsWound())
    {
      QueueTask(m_idStandWound);
    }
    else
    {
      QueueTask(m_idNeutralStand);
    }
    return true;
  }
  public override void Tick()
  {
    if (ProcessHit())
    {

    }
    else if (ProcessDeparture())
    {
    }
    else if (ProcessMoveTask())
    {
    }
    else if (ProcessGrowl())
    {
    }
    else if (ProcessStandTask())
    {
    }
    ProcessHitImmune();
  }
  void UpdateDirection()//устанавливаем направление по направлению ввода
  {
    GetCharacter().RotateToTargetDir(m_rotateSpeed);
  }
}
