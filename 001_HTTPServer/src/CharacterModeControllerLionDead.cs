/*
 * Death mode. On activation it picks a death animation from the lion's posture. Tick then steps
 * through waiting for that task, playing it, lying for m_deadTime seconds and sinking, and finally
 * deactivates the object.
 */
using System;
using UnityEngine;
[Serializable]
public class CharacterModeControllerLionDead : CharacterModeControllerLion
{
  public enum DeadState
  {
    Wait,
    Playing,
    Lying,
    MovingDown,
    Number
  }

  Vector3 m_startPos = Vector3.zero;
  public float m_deadTime;
  Int32 m_idDead = -1;
  DeadState m_state;
  float m_onGroundTime;
  public CharacterModeControllerLionDead(): base(Type.Dead) { }

  public override void Init(CharacterLocomotion locomotion)
  {
    base.Init(locomotion);
  }
  public override void OnActivate()
  {
    base.OnActivate();

    // Standing uses the neutral death, running or walking uses the walk death, and anything else
    // uses the fight death.
    if (GetCharacter().StateIsStanding())
    {
      m_idDead = m_ls.m_idDeadNeutral;
    }
    else if (GetCharacter().StateIsRunning())
    {
      m_idDead = m_ls.m_idDeadWalk;
    }
    else
    {
      m_idDead = m_ls.m_idDeadFight;
    }

    QueueTask(m_idDead, true);
  }
  public override void Tick()
  {
    switch (m_state)
    {
      // Waits until the queued death task has actually become the current one.
      case DeadState.Wait://просто ждем проигрывания анимации смерти
        {
          if (m_curID == m_idDead)
          {
            m_state = DeadState.Playing;
          }
          break;
        }
      case DeadState.Playing://проиграли основную анимацию смерти
        {
          if (m_curTask.IsFinished() == true)
          {
            m_startPos = GetCharacter().GetPosition();
            m_onGroundTime = Time.time;
            m_state = DeadState.Lying;
          }
          break;
        }
      case DeadState.Lying:// лежим на земле
        {
          if (Time.time - m_onGroundTime > m_deadTime)
          {
            m_state = DeadState.MovingDown;
          }
          break;
        }
      case DeadState.MovingDown:
        {
          // Sinks 0.5 units per second, so passing 1 unit below the resting position takes just
          // over 2 seconds. Number then acts as a final state in which nothing happens.
          GetCharacter().SetPosition(GetCharacter().GetPosition() - new Vector3(0, 0.5f * Time.deltaTime, 0));
          if (m_startPos.y - GetCharacter().GetPosition().y > 1.0f)
          {
            GetCharacter().gameObject.SetActive(false);
            m_state = DeadState.Number;
          }
          break;
        }
      case DeadState.Number:
        {
          break;
        }
    }
  }
}
