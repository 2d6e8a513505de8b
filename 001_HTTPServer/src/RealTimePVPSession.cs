/*
 * Tracks PvP statistics for one character during a real-time multiplayer session. Init subscribes
 * to the current PvP session's game controller, and the handlers copy wins and score into the
 * statistic when they concern this character. DeInit must later remove those handlers. Death
 * events update the kill streak, the trap-kill counters and kills of stronger opponents.
 */
using LORROTEC.MultiplayerCommands;
using PlayerInfo = LORROTEC.MultiplayerCommands.PlayerInfo;

public class RealTimePVPSession : RealTimeBaseSession
{
  /// <summary>
  /// Kills since this character last died; the best streak is stored in the statistic.
  /// </summary>
  private int m_killInRow;

  /// <summary>
  /// Cached player info for this character, filled on the first read of CharacterInfo.
  /// </summary>
  private PlayerInfo m_characterPlayerInfo;

  private MultiPlayerSessionServerPvPController m_gameController;

  public RealTimePVPSession(Character character, StRealTime statistic)
    : base(character, statistic)
  {
  }

  public override void Init()
  {
    base.Init();
    // The as-cast yields null unless the current session is a PvP session.
    MultiPlayerSessionServerPvP multiPlayerSessionServerPvP = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession() as MultiPlayerSessionServerPvP;
    m_gameController = multiPlayerSessionServerPvP.GetGameController();
    // These events fire for every player, so each handler filters by character.
    m_gameController.EventPlayerWinsChanged += new System.Action<PlayerInfo, int>(OnPlayerWinsChanged);
    m_gameController.EventPlayerScoreChanged += new System.Action<PlayerInfo, int>(OnPlayerScoreChanged);
  }

  public override void DeInit()
  {
    // Removal with a new delegate works because delegates compare equal by target and method.
    m_gameController.EventPlayerScoreChanged -= new System.Action<PlayerInfo, int>(OnPlayerScoreChanged);
    m_gameController.EventPlayerWinsChanged -= new System.Action<PlayerInfo, int>(OnPlayerWinsChanged);
    base.DeInit();
  }

  private void OnPlayerWinsChanged(PlayerInfo player, int wins)
  {
    // Maps the player id back to a character and ignores changes for other players.
    if (MultiplayerHelper.GetCharacter(player.Id) != this.Character)
      return;
    this.Statistic[StRealTime.Key.sc_wins] = wins;
  }

  private void OnPlayerScoreChanged(PlayerInfo player, int scores)
  {
    if (MultiplayerHelper.GetCharacter(player.Id) != this.Character)
      return;
    this.Statistic[StRealTime.Key.sc_score] = scores;
  }

  protected override void OnCharacterDeath(Character character, CharacterDeadInfo deadInfo)
  {
    base.OnCharacterDeath(character, deadInfo);
    // The streak is reset before the validity check, so it is cleared on this character's death
    // even if that death is not counted as a kill.
    if (character == this.Character)
      m_killInRow = 0;
    // Only deaths that CheckIsValid accepts count as kills by this character.
    if (!this.CheckIsValid(character, deadInfo))
      return;
    ++m_killInRow;
    // Keeps the highest streak: with a streak of 3 and a stored 2, the stored value becomes 3.
    if (m_killInRow > this.Statistic[StRealTime.Key.sc_kills_in_a_row])
      this.Statistic[StRealTime.Key.sc_kills_in_a_row] = m_killInRow;
    // Trap kills are also counted per trap type, on top of the streak.
    if (deadInfo.IsCharKillEnemyByTrap(this.Character))
    {
      switch (deadInfo.m_trap.GetTrapType())
      {
        case Trap.Type.Fireflame:
          this.IncStatistic(StRealTime.Key.sc_kills_trap_fire_flame);
          break;
        case Trap.Type.StakeOfVengence:
          this.IncStatistic(StRealTime.Key.sc_kills_trap_stake_of_vengence);
          break;
        case Trap.Type.Foothold:
          this.IncStatistic(StRealTime.Key.sc_kills_trap_foothold);
          break;
        case Trap.Type.Vortex:
          this.IncStatistic(StRealTime.Key.sc_kills_trap_vortex);
          break;
        default:
          Assert.Throw("Unsupported trap type " + deadInfo.m_trap.GetTrapType(), null);
          break;
      }
    }
    // Looks up the victim's player info to compare their strength with this character's.
    PlayerInfo playerInfo = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().GetPlayerInfo(character as CharacterHuman);
    // The victim counts as stronger with a higher AOF level, or with an equal level and more fame
    // points: levels 5 and 5 with fame 100 against 200 counts.
    if (this.CharacterInfo.AOFLevel < playerInfo.AOFLevel)
      this.IncStatistic(StRealTime.Key.sc_kills_higher_level);
    else if (this.CharacterInfo.AOFLevel == playerInfo.AOFLevel && this.CharacterInfo.FamePoints < playerInfo.FamePoints)
      this.IncStatistic(StRealTime.Key.sc_kills_higher_level);
  }

  private PlayerInfo CharacterInfo
  {
    get
    {
      // Filled once and then reused for the life of the session.
      if (m_characterPlayerInfo == null)
        m_characterPlayerInfo = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().GetPlayerInfo(this.Character as CharacterHuman);
      return m_characterPlayerInfo;
    }
  }
}
