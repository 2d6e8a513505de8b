/*
 * Lion character that wires its locomotion, input state controller, stamina and sound components
 * together and answers state queries by asking the locomotion's current task. Init fetches the
 * sibling components and initialises locomotion before the state controller and sounds. Tick then
 * advances health, input, locomotion and sounds each frame. Attacks and hits only add a sound on
 * top of the base behaviour, and a missed attack is passed on to OnMissAttack subscribers.
 */
using System;
using UnityEngine;

public class CharacterLion : Character
{
  public event System.Action<Character, Character> OnMissAttack;

  [SerializeField]
  SoundControllerLion m_sounds = new SoundControllerLion();
  Character m_target;
  CharacterLocomotionLion m_locomotion;
  CharacterStateControllerLion m_stateController;
  StaminaController m_staminaController;

  public override void DeInit()
  {
    base.DeInit();
    m_stateController.DeInit();
    m_stateController = null;
    m_sounds.DeInit();
  }
  public CharacterLocomotionLion GetLocomotion()
  {
    return m_locomotion;
  }
  protected override CharacterLocomotion GetLocomotionInside()
  {
    return GetLocomotion();
  }
  /// <summary>
  /// Returns the time left until the current task reaches its "mrk_can_overturn" marker: the gap
  /// between the marker and the current time, scaled by the animation length. For example, marker
  /// 0.6, time 0.4 and length 2 give 0.4. Returns -1 when there is no task or no such marker, and a
  /// negative value once the marker has passed.
  /// </summary>
  public override float GetAttackTimeStart()
  {
    CharacterTask curTask = GetLocomotion().GetTaskDispather().GetCurrentTask();
    Single marker;
    if (curTask != null && CharacterTaskHelper.GetMarkerFrameTry(curTask, "mrk_can_overturn", out marker))
    {
      return (marker - curTask.GetCurrentTime()) * curTask.GetAnimationLength();
    }
    return -1;
  }
  public SoundControllerLion GetSounds()
  {
    return m_sounds;
  }
  protected override StaminaController GetStaminaInside()
  {
    return m_staminaController;
  }
  public CharacterStateControllerLion GetStateController()
  {
    return m_stateController;
  }
  protected override CharacterStateController GetStateControllerInside()
  {
    return GetStateController();
  }
  public override void Init()
  {
    base.Init();
    m_locomotion = GetComponent<CharacterLocomotionLion>();
    m_staminaController = GetComponent<StaminaController>();
    m_stateController = GetComponent<CharacterStateControllerLion>();
    m_locomotion.Init();
    m_stateController.Init();
    m_sounds.Init(this);
  }
  protected override void OnDoAttack()
  {
    base.OnDoAttack();
    m_sounds.PlaySound(SoundControllerLion.SoundType.attack);
  }
  protected override void OnTakeHit()
  {
    base.OnTakeHit();
    m_sounds.PlaySound(SoundControllerLion.SoundType.hit);
  }
  public virtual Boolean StateIsRunning()
  {
    return GetLocomotion().StateIsRunning();
  }

  public override bool StateIsAttacking()
  {
    return GetLocomotion().StateIsAttacking();
  }

  public override bool StateIsStanding()
  {
    return GetLocomotion().StateIsStanding();
  }

  public override bool StateIsAgressiveGrowl()
  {
    return GetLocomotion().GetModeNormal().IsAggressiveGrowl();
  }

  /// <summary>
  /// The lion counts as dead only once a death task is playing and its time is past the "mrk_death"
  /// marker, so it still counts as alive during the first part of the death animation.
  /// </summary>
  public override bool StateIsDead()
  {
    int curTaskID = GetLocomotion().GetTaskDispather().GetCurrentTaskID();//получаем текущое задание
    if (GetLocomotion().GetActiveModeController().IsDeadTask(curTaskID))//если текущее задание - это смерть
    {
      Single curTime = GetLocomotion().GetTaskDispather().GetCurrentTask().GetCurrentTime();
      Single marker = CharacterTaskHelper.GetMarkerFrame(GetLocomotion().GetTaskDispather().GetCurrentTask(), "mrk_death");

      if (curTime > marker)
      {
        return true;
      }
    }
    return false;
  }

  public Boolean StateIsQTE()
  {
    return GetLocomotion().GetActiveMode() == (int)CharacterModeControllerLion.Type.QTE;
  }
  /// <summary>
  /// Input is ticked before locomotion so that locomotion works from this frame's input. The
  /// received punch is invalidated afterwards, so a hit stays visible for only one tick.
  /// </summary>
  public override void Tick()
  {
    base.Tick();
    GetHealth().Tick();
    m_stateController.Tick();
    m_locomotion.Tick();
    GetReceivePunch().m_valid = false;
    m_sounds.Tick();
  }

  public void OnStateMissAttack(Character current, Character target)
  {
    if (OnMissAttack != null)
      OnMissAttack(current, target);
  }
  public void SetTarget(Character target)
  {
    m_target = target;
  }
  public Character GetTarget()
  {
    return m_target;
  }
}
