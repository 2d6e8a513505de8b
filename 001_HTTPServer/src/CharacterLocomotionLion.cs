/*
 * Lion locomotion that owns the three mode controllers (normal, dead and QTE) and a shared State
 * object holding task IDs, hit-jump counters and no-hit markers. The mode controllers keep a
 * reference to that State and read and write it, so it is where their tuning and per-task data
 * meet. Init resolves the task IDs by name, and the State* queries ask every mode whether it
 * claims the current task. The task start and end hooks refresh the no-hit markers and raise the
 * character's attack events for attack tasks.
 */
using System;
using UnityEngine;

public class CharacterLocomotionLion : CharacterLocomotion
{
  /// <summary>
  /// Serialized fields are tuning values set in the inspector. NonSerialized fields are runtime
  /// data filled by Init, OnTaskStarted and the mode controllers.
  /// </summary>
  [Serializable]
  public class State
  {
    [NonSerialized]
    public float m_endTimeNohitOnJump;
    [NonSerialized]
    public int m_qteTapCount;
    [NonSerialized]
    public bool m_hitImmune;

    public Int32 m_minPunchCountForJump = 3;
    public Int32 m_maxPunchCountForJump = 6;
    public Single m_nohitTimeOnJump = 2.5f;

    public AnimationCurve m_rotRightY;
    public AnimationCurve m_rotRightW;
    public AnimationCurve m_rotLeftY;
    public AnimationCurve m_rotLeftW;

    /// <summary>
    /// Hits left before the next hit plays a jump reaction; ProcessHit counts it down.
    /// </summary>
    [NonSerialized]
    public Int32 m_punchCountForJump = 1;
    [NonSerialized]
    public Int32 m_idDeparture = -1;
    [NonSerialized]
    public Int32 m_idHitJumpLeft = -1;
    [NonSerialized]
    public Int32 m_idHitJumpRight = -1;
    [NonSerialized]
    public Int32 m_idHitLeft = -1;
    [NonSerialized]
    public Int32 m_idHitRight = -1;
    [NonSerialized]
    public Int32 m_idDeadNeutral = -1;
    [NonSerialized]
    public Int32 m_idDeadFight = -1;
    [NonSerialized]
    public Int32 m_idDeadWalk = -1;
    [NonSerialized]
    public Int32 m_idAttackRun = -1;
    [NonSerialized]
    public Int32 m_idAttackStand = -1;

    [NonSerialized]
    public float m_mrkNohitStart = -1.0f;
    [NonSerialized]
    public float m_mrkNohitEnd = -1.0f;

    
  }

  [SerializeField]
  CharacterModeControllerLionDead m_modeDead;
  [SerializeField]
  CharacterModeControllerLionNormal m_modeNormal;
  [SerializeField]
  CharacterModeControllerLionQTE m_modeQTE;
  CharacterLion m_character;
  [SerializeField]
  State m_state;
  protected override void CreateModeControllers()
  {
    // The array is indexed by the mode Type values, so its size comes from Type.Number and each
    // mode sits at its own enum index. Each mode is then given this locomotion through Init.
    m_modeControllers = new CharacterModeController[(int)CharacterModeControllerLion.Type.Number];
    m_modeControllers[(Int32)CharacterModeControllerLion.Type.Normal] = m_modeNormal;
    m_modeControllers[(Int32)CharacterModeControllerLion.Type.Dead] = m_modeDead;
    m_modeControllers[(Int32)CharacterModeControllerLion.Type.QTE] = m_modeQTE;

    foreach (CharacterModeControllerLion ctrl in m_modeControllers)
    {
      ctrl.Init(this);
    }
  }
  public CharacterLion GetCharacter()
  {
    return m_character;
  }
  protected override Character GetCharacterInside()
  {
    return GetCharacter();
  }
  public new CharacterModeControllerLion GetActiveModeController()
  {
    return base.GetActiveModeController() as CharacterModeControllerLion;
  }
  public CharacterModeControllerLionDead GetModeDead()
  {
    return m_modeDead;
  }
  public CharacterModeControllerLionNormal GetModeNormal()
  {
    return m_modeNormal;
  }
  public State GetState()
  {
    return m_state;
  }
  public void IncreaseQTETapCount()
  {
    ++m_state.m_qteTapCount;
  }
  public override void Init()
  {
    // The character is set first because the mode controllers' Init reads it through
    // GetCharacter().
    m_character = GetComponent<CharacterLion>();
    
    base.Init();

    //ищем айди по имени
    m_state.m_idDeparture = GetTaskIDByName("Departure");
    m_state.m_idHitJumpLeft = GetTaskIDByName("Hit Jump Left");
    m_state.m_idHitJumpRight = GetTaskIDByName("Hit Jump Right");
    m_state.m_idHitLeft = GetTaskIDByName("Hit Left");
    m_state.m_idHitRight = GetTaskIDByName("Hit Right");
    m_state.m_idDeadNeutral = GetTaskIDByName("Dead Neutral");
    m_state.m_idDeadFight = GetTaskIDByName("Dead Fight");
    m_state.m_idDeadWalk = GetTaskIDByName("Dead Walk");
    m_state.m_idAttackRun = GetTaskIDByName("Attack From Run");
    m_state.m_idAttackStand = GetTaskIDByName("Attack From Stand");

    // Unity's integer Random.Range excludes the maximum, so with 3 and 6 the first jump reaction
    // comes after 3, 4 or 5 hits.
    m_state.m_punchCountForJump = UnityEngine.Random.Range(m_state.m_minPunchCountForJump, m_state.m_maxPunchCountForJump);
  }

  /// <summary>
  /// True if any mode controller claims the current task as a run; StateIsAttacking and
  /// StateIsStanding below ask all modes in the same way.
  /// </summary>
  public Boolean StateIsRunning()
  {
    foreach (CharacterModeControllerLion curModeController in m_modeControllers)
    {
      if (curModeController.IsRun(m_dispather.GetCurrentTaskID()))
      {
        return true;
      }
    }
    return false;
  }

  public Boolean StateIsAttacking()
  {
    foreach (CharacterModeControllerLion curModeController in m_modeControllers)
    {
      if (curModeController.IsAttack(m_dispather.GetCurrentTaskID()))
      {
        return true;
      }
    }
    return false;
  }

  public Boolean StateIsStanding()
  {
    foreach (CharacterModeControllerLion curModeController in m_modeControllers)
    {
      if (curModeController.IsStand(m_dispather.GetCurrentTaskID()))
      {
        return true;
      }
    }
    return false;
  }

  public override void OnTaskStarted(CharacterTask current)
  {
    base.OnTaskStarted(current);
    // The markers are re-read for each new task; ProcessHitImmune treats a start marker as present
    // only when it is above zero.
    m_state.m_mrkNohitStart = CharacterTaskHelper.GetMarkerFrameTry(current, "mrk_nohit_start");
    m_state.m_mrkNohitEnd = CharacterTaskHelper.GetMarkerFrameTry(current, "mrk_nohit_end");

    // Only tasks that the QTE mode counts as attacks raise the attack events, passing the
    // character's current outgoing punch type.
    if (m_modeQTE.IsAttack(CharacterTaskHelper.GetID(current)) && GetCharacter().EventAttackStarted != null)
    {
      GetCharacter().EventAttackStarted(GetCharacter(), GetCharacter().GetSendPunch().m_type);
    }
  }
  public override void OnTaskEnd(CharacterTask current)
  {
    base.OnTaskEnd(current);

    if (m_modeQTE.IsAttack(CharacterTaskHelper.GetID(current)) && GetCharacter().EventAttackEnd != null)
    {
      GetCharacter().EventAttackEnd(GetCharacter());
    }
  }
}
