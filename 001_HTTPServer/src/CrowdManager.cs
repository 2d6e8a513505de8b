/*
 * Tracks crowd mood, triumph and glory awards for the local player and for other multiplayer
 * characters, and drives a crowd state machine and crossfaded crowd audio. Init must run before
 * Tick or DeInit. It takes the player from CharacterManager, builds the player's mood store and
 * award, creates per-character awards and mood collectors, subscribes to character registration,
 * and picks one CrowdMoodConfig from the game state. Tick then advances the glory effect manager,
 * the awards, the collectors and the FSM in that order. On triumph, glory points are the mood plus
 * a 15 bonus for the first triumph level and a 30 bonus for the second.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;


[RequireComponent(typeof (AudioSource))]
[Serializable]
public class CrowdManager : SingletonManual<CrowdManager>, ICrowdManager, FSMCallback
{
  /// <summary>
  /// Mood amounts for one game mode; Init picks one of the four serialized instances as the active
  /// config. Public fields are read directly, and private ones through GetMootForType and
  /// GetComboMood.
  /// </summary>
  [Serializable]
  public class CrowdMoodConfig
  {
    public int m_cutterBrokenMood = 1;
    public int m_cutterPartBrokenMood = 1;
    public int m_knockdownMood = 1;
    public int m_killMood = 1;
    public int m_cruelkillMood = 1;
    public int multikillMood = 1;

    /// <summary>
    /// Returned by GetNegotiveTimeForMessage for the active config.
    /// </summary>
    public float m_decreaseTime = 10f;

    public int m_inNeutralDecreaseMood = 1;
    public int m_inNeutralPunchDecreaseMood = 1;
    public int m_knockdownDecreaseMood = 1;

    [SerializeField]
    private int m_moodHandsOfFate = 1;
    [SerializeField]
    private int m_moodFireflame = 1;
    [SerializeField]
    private int m_moodFoothold = 1;
    [SerializeField]
    private int m_moodStakeOfVengence = 1;
    [SerializeField]
    private int m_moodVortex = 1;

    [SerializeField]
    private int m_moodMasterCombo4 = 1;
    [SerializeField]
    private int m_moodMasterComboFin4 = 1;
    [SerializeField]
    private int m_moodMasterCombo4Kill = 1;

    [SerializeField]
    private int m_moodMasterCombo6 = 1;
    [SerializeField]
    private int m_moodMasterComboFin6 = 1;
    [SerializeField]
    private int m_moodMasterCombo6Kill = 1;

    [SerializeField]
    private int m_moodGrandmasterCombo9 = 1;
    [SerializeField]
    private int m_moodGrandmasterComboFin9 = 1;
    [SerializeField]
    private int m_moodGrandMasterComboKill = 1;

    /// <summary>
    /// Maps a trap type to its mood amount. Any type not listed reaches Assert.Throw and, if that
    /// returns, yields 0.
    /// </summary>
    public int GetMootForType(Trap.Type trapType)
    {
      switch (trapType)
      {
        case Trap.Type.HandsOfFate:
          return m_moodHandsOfFate;
        case Trap.Type.Fireflame:
          return m_moodFireflame;
        case Trap.Type.Foothold:
          return m_moodFoothold;
        case Trap.Type.StakeOfVengence:
          return m_moodStakeOfVengence;
        case Trap.Type.Vortex:
          return m_moodVortex;
        default:
          Assert.Throw("INVALID TRAP!(", null);
          return 0;
      }
    }

    /// <summary>
    /// With a kill, a base action and its Fin action share one amount, so Combo and ComboFin both
    /// give m_moodMasterCombo4Kill. Without a kill, each action has its own amount. A type missing
    /// from the kill switch falls through to the second switch, and if it is missing there too it
    /// asserts and yields 0.
    /// </summary>
    public int GetComboMood(bool withKill, CharacterComboControllerDesc.ActionType triggerType)
    {
      if (withKill)
      {
        switch (triggerType)
        {
          case CharacterComboControllerDesc.ActionType.Combo:
          case CharacterComboControllerDesc.ActionType.ComboFin:
            return m_moodMasterCombo4Kill;
          case CharacterComboControllerDesc.ActionType.Master:
          case CharacterComboControllerDesc.ActionType.MasterFin:
            return m_moodMasterCombo6Kill;
          case CharacterComboControllerDesc.ActionType.GrandMaster:
          case CharacterComboControllerDesc.ActionType.GrandMasterFin:
            return m_moodGrandMasterComboKill;
        }
      }

      switch (triggerType)
      {
        case CharacterComboControllerDesc.ActionType.Combo:
          return m_moodMasterCombo4;
        case CharacterComboControllerDesc.ActionType.ComboFin:
          return m_moodMasterComboFin4;
        case CharacterComboControllerDesc.ActionType.Master:
          return m_moodMasterCombo6;
        case CharacterComboControllerDesc.ActionType.MasterFin:
          return m_moodMasterComboFin6;
        case CharacterComboControllerDesc.ActionType.GrandMaster:
          return m_moodGrandmasterCombo9;
        case CharacterComboControllerDesc.ActionType.GrandMasterFin:
          return m_moodGrandmasterComboFin9;
      }

      Assert.Throw("Unsupported ActionType!(", null);
      return 0;
    }
  }

  /// <summary>
  /// Init gives this FSM this manager as its callback. Tick casts its active state to
  /// FSMCrowdMoodState, so every state must be of that type.
  /// </summary>
  public FSMCrowd m_crowdFSM = new FSMCrowd();
  /// <summary>
  /// Used by GetNegotiveGloryPoints. For example, at 0.5 per second and 7.9 accumulated seconds,
  /// (int)3.95 gives 3.
  /// </summary>
  public float m_negotiveMoodPerSecond = 0.5f;

  public CrowdAward m_crowdAward = new CrowdAward();

  public Action EventOnTriumphRealTime;
  public Action<int, CharacterHuman> EventOnCharacterMoodChanged;

  /// <summary>
  /// Ring of sources that Play steps through using m_currentAudioSource.
  /// </summary>
  public AudioSource[] m_fadeSources;

  /// <summary>
  /// The local player's store, created in Init. The player's collector gets this same store, so
  /// GetMood and the triumph getters read from it.
  /// </summary>
  public CrowdMoodStore m_moodStore;

  [SerializeField] 
  private CrowdMoodConfig m_moodConfigForRealTimeMode = new CrowdMoodConfig();
  [SerializeField] 
  private CrowdMoodConfig m_moodConfigTSSurvival = new CrowdMoodConfig();
  [SerializeField] 
  private CrowdMoodConfig m_moodConfigTSGlory = new CrowdMoodConfig();
  [SerializeField] 
  private CrowdMoodConfig m_moodConfigSingle = new CrowdMoodConfig();
  /// <summary>
  /// Returned by GetMaxMood. The bounds are only reported here; this class does no clamping itself.
  /// </summary>
  [SerializeField] 
  private int m_maxMood = 15;
  [SerializeField] 
  private int m_minMood;

  /// <summary>
  /// When false, Tick still ticks the glory effect manager but skips the negative-time count,
  /// awards, collectors and FSM.
  /// </summary>
  private bool m_enableFsmCrowd = true;

  private CrowdMoodConfig m_currentMoodConfig;

  private int m_currentAudioSource;
  private GameObject m_soundPlayer;
  private CrowdSoundPlayer m_soundPlayerComponent;

  /// <summary>
  /// Seconds spent in the Negotive FSM state. It is set to zero only in Init.
  /// </summary>
  private float m_negotiveTime;
  /// <summary>
  /// The last computed glory total. SetGloryPointsRealTime compares incoming points with it.
  /// </summary>
  private int m_gloryPoints;
  private bool m_triumph;

  /// <summary>
  /// Awards for multiplayer characters other than the local player, whose award is m_crowdAward.
  /// </summary>
  private Dictionary<Character, CrowdAwardBase> m_characterAwards = new Dictionary<Character, CrowdAwardBase>();

  private CharacterHuman m_character;

  /// <summary>
  /// Mood collectors keyed by character, including the local player. This stays empty on real-time
  /// multiplayer clients.
  /// </summary>
  private Dictionary<Character, CrowdMoodCollectorRealtime> m_characterCollectors =
    new Dictionary<Character, CrowdMoodCollectorRealtime>();

  public GloryCrowdEffectManager m_gloryCrowdEffectManager;

  /// <summary>
  /// With the Conditional attribute, calls to Log are dropped unless DEBUG_CROWD_MANAGER is
  /// defined.
  /// </summary>
  [Conditional("DEBUG_CROWD_MANAGER")]
  private void Log(string msg)
  {
  }

  public Action<int> EventOnMoodChanged { get; set; }
  public Action EventOnResetRulesNeed { get; set; }

  /// <summary>
  /// The order matters. The player is fetched first because the award and collectors need it. The
  /// FSM callback is set before OnStateStarted. m_moodStore must exist before InitCharacters hands
  /// it to the player's collector.
  /// </summary>
  public void Init()
  {
    m_character = SingletonManual<CharacterManager>.Instance.GetPlayer();

    m_soundPlayer = new GameObject("FSMCrowd Sound Player");
    m_soundPlayerComponent = m_soundPlayer.AddComponent<CrowdSoundPlayer>();

    // If MainManager exists, the sound player object is parented under it; otherwise it stays at
    // the scene root.
    var mainManager = GameObject.Find("MainManager");
    if (mainManager) m_soundPlayer.transform.parent = mainManager.transform;

    m_crowdFSM.SetCallback(this);
    m_crowdFSM.OnStateStarted();

    m_crowdAward.Init(m_character);
    m_moodStore = new CrowdMoodStore(this);
    m_moodStore.EventOnResetRulesNeed += OnResetRules;

    InitCharacters();

    m_negotiveTime = 0;

    // The GloryCrowdEffectManager singleton is installed only when m_disableGooseLiver is false.
    // Tick and DeInit test the same flag, so they touch the singleton only in that case.
    if (!SingletonGameObject<QualityManager>.Instance.GetQuality().m_disableGooseLiver)
    {
      // init GooseLiver manager, if needed
      SingletonManual<GloryCrowdEffectManager>.Instance = m_gloryCrowdEffectManager;
      SingletonManual<GloryCrowdEffectManager>.Instance.Init();
    }

    // Tutorial uses the single-mode config. An unknown TimeShift mode asserts and leaves
    // m_currentMoodConfig unset if the assert returns. Any other unlisted state asserts, then
    // falls back to the single-mode config.
    switch (SingletonGameObject<GameManager>.Instance.GetState())
    {
      case GameManager.State.SingleMode:
        case GameManager.State.Tutorial:
        m_currentMoodConfig = m_moodConfigSingle;
        break;
      case GameManager.State.MPTimeShiftMode:
        switch (SingletonGameObject<TimeShiftManager>.Instance.GetGameMode())
        {
          case TimeShiftManager.GameMode.Survival:
            m_currentMoodConfig = m_moodConfigTSSurvival;
            break;
          case TimeShiftManager.GameMode.Glory:
            m_currentMoodConfig = m_moodConfigTSGlory;
            break;
          default:
          Assert.Throw("Unknown TimeShift game mode : " + SingletonGameObject<TimeShiftManager>.Instance.GetGameMode(),
            null);
            break;
        }
        break;
      case GameManager.State.MPRealTimeMode:
        m_currentMoodConfig = m_moodConfigForRealTimeMode;
        break;
      default:
        Assert.Throw(
          "Not implemented game mode for CrowdManager: " + SingletonGameObject<GameManager>.Instance.GetState() +
          ". Settings from Single mode was used", null);
        m_currentMoodConfig = m_moodConfigSingle;
        break;
    }
  }

  /// <summary>
  /// Awards are made for every other multiplayer player in every mode. The registration events are
  /// subscribed before the early return, so that holds for clients too. Collectors are skipped only
  /// on real-time clients. Dictionary.Add throws if a character already has an entry.
  /// </summary>
  void InitCharacters()
  {
    List<Character> characters = SingletonManual<CharacterManager>.Instance.GetCharacters()
      .FindAll(i => i.IsMPPlayer() && !i.IsPlayer());

    if (characters != null)
    {
      foreach (var npcCharacter in characters)
      {
        var charAward = new CrowdAwardBase();
        charAward.CopyConfigsFrom(m_crowdAward);
        charAward.Init(npcCharacter);
        m_characterAwards.Add(npcCharacter, charAward);
      }
    }

    SingletonManual<CharacterManager>.Instance.EventCharacterRegistered += OnCharacterRegistered;
    SingletonManual<CharacterManager>.Instance.EventCharacterDeregistered += OnCharacterDeRegistered;

    if (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode() &&
        SingletonGameObject<MultiPlayerManager>.Instance.IsClient())
    {
      return;
    }

    // Each non-player collector gets its own CrowdMoodStore, while the player's collector shares
    // m_moodStore.
    var charCollector = new CrowdMoodCollectorRealtime();
    charCollector.Init(m_character, m_moodStore);
    charCollector.EventOnCharacterMoodChanged += OnCharacterMoodChanged;
    m_characterCollectors.Add(m_character, charCollector);

    if (characters != null)
    {
      foreach (var npcCharacter in characters)
      {
        charCollector = new CrowdMoodCollectorRealtime();
        charCollector.Init(npcCharacter as CharacterHuman, new CrowdMoodStore(this));
        charCollector.EventOnCharacterMoodChanged += OnCharacterMoodChanged;
        m_characterCollectors.Add(npcCharacter, charCollector);
      }
    }
  }
  
  void OnResetRules()
  {
    m_crowdFSM.ResetRules();
  }

  /// <summary>
  /// In real-time mode, mood changes are forwarded to EventOnCharacterMoodChanged. In any other
  /// mode, only the local player should report, so any other character asserts.
  /// </summary>
  void OnCharacterMoodChanged(int points, CharacterHuman character)
  {
    if (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
    {
      EventOnCharacterMoodChanged.SafeInvoke(points, character);
    }
    else
    {
      if (character != m_character)
      {
        Assert.Throw("Something wrong in CrowdManager...", null);
      }
    }
  }

  /// <summary>
  /// Undoes Init: the glory effect manager is released under the same quality check, then the store
  /// and character subscriptions are removed.
  /// </summary>
  public void DeInit()
  {
    if (!SingletonGameObject<QualityManager>.Instance.GetQuality().m_disableGooseLiver)
    {
      SingletonManual<GloryCrowdEffectManager>.Instance.DeInit();
      SingletonManual<GloryCrowdEffectManager>.FreeInstance();
    }

    m_moodStore.EventOnResetRulesNeed -= OnResetRules;
    DeInitCharacters();
  }

  void DeInitCharacters()
  {
    SingletonManual<CharacterManager>.Instance.EventCharacterDeregistered -= OnCharacterDeRegistered;
    SingletonManual<CharacterManager>.Instance.EventCharacterRegistered -= OnCharacterRegistered;
    foreach (var charAwards in m_characterAwards)
    {
      charAwards.Value.DeInit();
    }
    m_characterAwards.Clear();

    // Uses the same condition that skipped collector creation, so collectors are only torn down
    // where they were built.
    if (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode() &&
        SingletonGameObject<MultiPlayerManager>.Instance.IsClient())
    {
      return;
    }

    foreach (var charCollect in m_characterCollectors)
    {
      charCollect.Value.EventOnCharacterMoodChanged -= OnCharacterMoodChanged;
      charCollect.Value.DeInit();
    }
    m_characterCollectors.Clear();
  }

  /// <summary>
  /// Needs a collector for the character; otherwise the indexer throws KeyNotFoundException, which
  /// happens for every character on a real-time client. The multiplier is computed from that
  /// store's mood, max mood and triumph levels, and only then is its glory reset, so a second call
  /// sees the reset store.
  /// </summary>
  public sbyte CalcChanceForDropForCharacter(CharacterHuman character)
  {
    ICrowdManager crowdMoodStore = m_characterCollectors[character].GetMoodStore();
    var glory = m_crowdAward.CalcAwardMultiplayer(crowdMoodStore.GetMood(),
      crowdMoodStore.GetMaxMood(),
      crowdMoodStore.GetTriumphFirstLevel(),
      crowdMoodStore.GetTriumphSecondLevel());
    crowdMoodStore.ResetGlory();
    return glory;
  }

  /// <summary>
  /// Non-multiplayer characters are ignored. The client check here uses IsClient alone, without the
  /// real-time mode test that InitCharacters applies.
  /// </summary>
  void OnCharacterRegistered(Character newCharacter)
  {
    if (!newCharacter.IsMPPlayer())
      return;

    var charAward = new CrowdAwardBase();
    charAward.CopyConfigsFrom(m_crowdAward);
    charAward.Init(newCharacter);
    m_characterAwards.Add(newCharacter, charAward);

    if (SingletonGameObject<MultiPlayerManager>.Instance.IsClient())
    {
      return;
    }

    var charCollector = new CrowdMoodCollectorRealtime();
    charCollector.Init(newCharacter as CharacterHuman, new CrowdMoodStore(this));
    charCollector.EventOnCharacterMoodChanged += OnCharacterMoodChanged;
    m_characterCollectors.Add(newCharacter, charCollector);
  }

  /// <summary>
  /// Each dictionary is checked first, so deregistering a character that was never added does
  /// nothing.
  /// </summary>
  void OnCharacterDeRegistered(Character oldCharacter)
  {
    if (m_characterAwards.ContainsKey(oldCharacter))
    {
      m_characterAwards[oldCharacter].DeInit();
      m_characterAwards.Remove(oldCharacter);
    }
    if (m_characterCollectors.ContainsKey(oldCharacter))
    {
      m_characterCollectors[oldCharacter].EventOnCharacterMoodChanged -= OnCharacterMoodChanged;
      m_characterCollectors[oldCharacter].DeInit();
      m_characterCollectors.Remove(oldCharacter);
    }
  }

  public void Tick()
  {
    if (!SingletonGameObject<QualityManager>.Instance.GetQuality().m_disableGooseLiver)
    {
      SingletonManual<GloryCrowdEffectManager>.Instance.Tick();
    }

    if (!m_enableFsmCrowd)
      return;

    if (((FSMCrowdMoodState) m_crowdFSM.GetActive()).GetStateType() == FSMCrowdMoodState.StateType.Negotive)
    {
      // Listeners are told once per whole second crossed. For example, going from 2.8 to 3.1
      // changes the floor from 2 to 3 and fires one call.
      var prevSeconds = Mathf.Floor(m_negotiveTime);

      m_negotiveTime += Time.deltaTime;
      if (Mathf.Floor(m_negotiveTime) != prevSeconds)
        m_character.GetCrowdListeners().CallMethod(i => i.OnNegotiveCrowdSecondLeft());
    }

    m_crowdAward.Tick();

    foreach (var charAward in m_characterAwards)
    {
      charAward.Value.Tick();
    }

    foreach (var charCollect in m_characterCollectors)
    {
      charCollect.Value.Tick();
    }

    // The FSM advances last, after awards and collectors have ticked this frame.
    m_crowdFSM.Tick(Time.deltaTime);
  }

  /// <summary>
  /// True when mood is positive or either triumph level is set.
  /// </summary>
  public bool CanActivate()
  {
    return GetMood() > 0 || GetTriumphFirstLevel() || GetTriumphSecondLevel();
  }

  public void EnableFSMCrowd(bool enable)
  {
    m_enableFsmCrowd = enable;
  }

  public CrowdManager GetCrowdController()
  {
    return this;
  }

  public void ResetGlory()
  {
    m_moodStore.ResetGlory();
  }

  public Character GetChar()
  {
    return m_character;
  }

  public IController GetController()
  {
    return null;
  }

  /// <summary>
  /// The cast truncates toward zero.
  /// </summary>
  public int GetNegotiveGloryPoints()
  {
	return (int)(m_negotiveTime*m_negotiveMoodPerSecond);
  }

  /// <summary>
  /// Rules are reset only when the points rise above the previous total. Equal or lower points keep
  /// the current rules, but the mood is still forced to the new value.
  /// </summary>
  public void SetGloryPointsRealTime(int points)
  {
    if (m_gloryPoints < points)
    {
      m_crowdFSM.ResetRules();
    }
    m_gloryPoints = points;
    SetMoodForce(points);
  }

  public void SetMoodForce(int mood)
  {
    m_moodStore.SetMoodForce(mood);
  }

  /// <summary>
  /// Mood changes go through CrowdMoodStore. This method and the Decrease/Increase variants only
  /// raise an assertion.
  /// </summary>
  public void SetMood(int mood)
  {
    Assert.Throw("Do not call this method. Use CrowdMoodStore.SetMood() instead", null);
  }

  public void SetFirstLevelTriumph()
  {
    m_moodStore.SetFirstLevelTriumph();
  }

  public void SetSecondLevelTriumph()
  {
    m_moodStore.SetSecondLevelTriumph();
  }

  /// <summary>
  /// For example, a mood of 10 with both triumph levels gives 10 + 15 + 30 = 55.
  /// </summary>
  public int GetGloryPoints()
  {
    return GetMood() +
           (GetTriumphFirstLevel() ? 15 : 0) +
           (GetTriumphSecondLevel() ? 30 : 0);
  }

  public int GetMood()
  {
    return m_moodStore.GetMood();
  }

  public int GetMinMood()
  {
    return m_minMood;
  }

  public int GetMaxMood()
  {
    return m_maxMood;
  }

  public void DecreaseMood(int delta)
  {
    Assert.Throw("Do not call this method. Use CrowdMoodStore.DecreaseMood() instead", null);
  }

  public void IncreaseMood(int delta)
  {
    Assert.Throw("Do not call this method. Use CrowdMoodStore.IncreaseMood() instead", null);
  }

  /// <summary>
  /// For the local player, the HUD wreath is reset and the points are computed before ResetGlory,
  /// so listeners and EventTriumph see the values from before the reset. For another character,
  /// that character's award drops; this needs an entry in m_characterAwards, or the indexer throws.
  /// </summary>
  public void DropAward(Character triumphator, sbyte dropType)
  {
    if (triumphator == m_character)
    {
      SingletonManual<HudManager>.Instance.m_wreath.Reset();
      m_gloryPoints = GetMood() +
                      (GetTriumphFirstLevel() ? 15 : 0) +
                      (GetTriumphSecondLevel() ? 30 : 0);
      m_character.GetCrowdListeners().CallMethod(i => i.OnTriumph(GetTriumphFirstLevel(), GetTriumphSecondLevel(), m_gloryPoints));
      m_character.EventTriumph.SafeInvoke(GetTriumphFirstLevel(), GetTriumphSecondLevel(), m_gloryPoints);
      m_crowdAward.DropAward(dropType);
      ResetGlory();
    }
    else
    {
      m_characterAwards[triumphator].DropAward(dropType);
    }
  }

  /// <summary>
  /// In real-time mode this only records the points and the flag and raises EventOnTriumphRealTime,
  /// with no award drop or glory reset. In other modes a true value runs the full local triumph
  /// path and drops the award from the triumph levels and mood.
  /// </summary>
  public void SetTriumph(bool triumph)
  {
    if (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
    {
      if (triumph)
      {
        m_gloryPoints = GetMood() +
                        (GetTriumphFirstLevel() ? 15 : 0) +
                        (GetTriumphSecondLevel() ? 30 : 0);
        EventOnTriumphRealTime.SafeInvoke();
      }
      m_triumph = triumph;
      return;
    }

    if (triumph)
    {
      SingletonManual<HudManager>.Instance.m_wreath.Reset();
      m_gloryPoints = GetMood() +
                      (GetTriumphFirstLevel() ? 15 : 0) +
                      (GetTriumphSecondLevel() ? 30 : 0);
      m_character.GetCrowdListeners().CallMethod(i => i.OnTriumph(GetTriumphFirstLevel(), GetTriumphSecondLevel(), m_gloryPoints));
      m_character.EventTriumph.SafeInvoke(GetTriumphFirstLevel(), GetTriumphSecondLevel(), m_gloryPoints);
      m_crowdAward.DropAward(GetTriumphFirstLevel(), GetTriumphSecondLevel(), GetMood(), GetMaxMood());
      ResetGlory();
    }

    m_triumph = triumph;
  }

  public bool GetTriumph()
  {
    return m_triumph;
  }

  public bool GetTriumphFirstLevel()
  {
    return m_moodStore.GetTriumphFirstLevel();
  }

  public bool GetTriumphSecondLevel()
  {
    return m_moodStore.GetTriumphSecondLevel();
  }

  /// <summary>
  /// Needs at least one source. The index wraps, so with three sources successive calls use 0, 1, 2
  /// and then 0 again.
  /// </summary>
  public void Play(AudioClip audio, float crossfadeTime)
  {
    m_soundPlayerComponent.Play(ref m_fadeSources, m_currentAudioSource, audio, crossfadeTime);
    m_currentAudioSource++;
    if (m_currentAudioSource == m_fadeSources.Length)
      m_currentAudioSource = 0;
  }

  /// <summary>
  /// Uses the current index, which after Play already points to the next source in the ring.
  /// </summary>
  public void PlayAudioWithFade(float crossfadeTime)
  {
    m_soundPlayerComponent.PlayWithFade(ref m_fadeSources, m_currentAudioSource, crossfadeTime);
  }

  public void StopAudioWithFade(float crossfadeTime)
  {
    m_soundPlayerComponent.StopWithFade(ref m_fadeSources, m_currentAudioSource, crossfadeTime);
  }

  public float GetNegotiveTime()
  {
    return m_negotiveTime;
  }

  /// <summary>
  /// Reads the active config, so it is only valid after Init has chosen one.
  /// </summary>
  public float GetNegotiveTimeForMessage()
  {
    return m_currentMoodConfig.m_decreaseTime;
  }

  public CrowdMoodConfig GetMoodsConfig()
  {
    return m_currentMoodConfig;
  }

  /// <summary>
  /// Returns the live dictionary, so changes made by callers affect this manager.
  /// </summary>
  public Dictionary<Character, CrowdAwardBase> GetCharacterAwards()
  {
    return m_characterAwards;
  }

  public CrowdMoodStore GetMoodStore()
  {
    return m_moodStore;
  }
  
  /// <summary>
  /// Empty handlers with no effect here.
  /// </summary>
  public void OnPlayerNeutralStep() {}

  public void OnPlayerStaminaUse(float percent) {}
}
