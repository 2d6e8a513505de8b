/*
 * Owns the multiplayer network connection, the current session and a manager-level list of async
 * controllers, and ticks them from Update in a fixed order. StartUnityNetworking,
 * StartChordNetworking, Connect and CreateLobby build the connection and the server or client
 * session for the chosen game mode, and StopConnection tears everything down again. Received
 * commands are dispatched through OnCmdReceived. SendCmd turns a send mode into target player ids
 * through GetPlayers. After a match, GameEnd can schedule a Hall of Fame request, and the trophy
 * results are shown from Update.
 */
using SM_NetworkCore;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;
using LORROTEC.MultiplayerCommands;
using MultiPlayerAsync;
using SM_MasterServer;

public class MultiPlayerManager : SingletonGameObject<MultiPlayerManager>, SM_MasterServer.MasterServerClient.IAdapter, NetworkConnection.INetworkAdapter
{
  public enum PeerType
  {
    Client, Server, Number
  }

  public enum ConectionType
  {
    Unity, Chord, None
  }

  public enum GameMode
  {
    Survival, Glory,PvP, Number
  }

  public enum GameType
  {
    Ranked, 
    Friends,
    Number
  }
  

  /// <summary>
  /// Per-mode session settings, passed to the session constructors in CreateLobby and Connect.
  /// </summary>
  [SerializeField] private MultiPlayerSessionPvPDesc m_pvpDesc = new MultiPlayerSessionPvPDesc();
  [SerializeField] private MultiPlayerSessionGloryDesc m_gloryDesc = new MultiPlayerSessionGloryDesc();
  [SerializeField] private MultiPlayerSessionSurvivalDesc m_survivalDesc = new MultiPlayerSessionSurvivalDesc();
  [SerializeField] private MasterServerDesc m_globalMasterServer = new MasterServerDesc();
  [SerializeField] float m_updateHostDataTime = 5.0f;
  /// <summary>
  /// Kick delay used by GetMaxDelayForPlayer once a player is past the connecting states;
  /// m_timeToKickInBeforeGame covers those states.
  /// </summary>
  [SerializeField] float m_timeToKickInGame = 10.0f;
  [SerializeField] float m_timeToKickInBeforeGame = 30.0f;
  /// <summary>
  /// Passed to each FindGameController as PingTime and returned by GetTimeToPing.
  /// </summary>
  [SerializeField] float m_timeToSendPing = 3.0f;
  [SerializeField] float m_timeForConnecting = 10.0f;
  [SerializeField] float m_timeToUpdateHallOfFame = 5.0f;
  [SerializeField] float m_timeToWaitInApp = 120f;
  [SerializeField] List<string> m_defaultNames = new List<string>();
  
  private int m_stackLevel = 0;
  /// <summary>
  /// Number serves as the "not chosen" value; SetGameMode replaces it.
  /// </summary>
  private GameMode m_gameMode = GameMode.Number;
  private GameType m_gameType = GameType.Number;
  private ConectionType m_conectionType = ConectionType.None;
  public NetworkConnection Connection { get; set; }

  /// <summary>
  /// Set by CreateLobby (server) or Connect (client), and cleared by GameEnd and StopConnection.
  /// </summary>
  private MultiPlayerSessionBase m_curSession;
  /// <summary>
  /// Ticked in Update before the connection checks, so controllers added here run even without a
  /// connection.
  /// </summary>
  private AsyncControllerContainer m_asyncContainer = new AsyncControllerContainer();

  private List<Trophy> m_curTrophies;
  private bool m_updatingHOF;
  private ChordHostFinder m_hostFinder;

  int m_nexId = 2;   // не начинаем с 0, потому что 0 - это часть Host-PeerID (который используется и в PlayerID). 
  // 1 - какой-то резервный, но не намерены им пользоваться 

  public MultiPlayerManager()
  {
  }

  public bool IsServer()
  {
    if (Connection == null)
      return false;
    return Connection.IsServer();
  }

  public bool IsClient()
  {
    if (Connection == null)
      return false;
    return Connection.IsClient();
  }

  public bool IsChordConnection()
  {
    return m_conectionType == ConectionType.Chord;
  }

  public bool IsUnityConnection()
  {
    return m_conectionType == ConectionType.Unity;
  }

  public bool IsChordConnectionAvailable()
  {
    // Always false, whatever the state of the connection.
    return false; //По умолчанию не доступен
  }

  public MultiPlayerSessionBase GetCurSession()
  {
    return m_curSession;
  }

  public GameMode GetGameMode()
  {
    return m_gameMode;
  }

  public GameType GetGameType()
  {
    return m_gameType;
  }

  public void StartUnityNetworking()
  {
    // Tears down any previous connection and session before the new socket connection is built.
    StopConnection();
    m_conectionType = ConectionType.Unity;

    Connection = new SocketNetworkConnection(this);
    Connection.Init();
    Connection.EventPlayerDisconnected += OnPlayerDisconnected;
    Connection.EventCmdReceived += OnCmdReceived;

    // Commands check network state through whichever connection was started last.
    CmdDesc.NetworkChecker = Connection;
  }

  public bool StartChordNetworking()
  {
    StopConnection();
    m_conectionType = ConectionType.Chord;

    Connection = new ChordNetworkConnection(this);
    Connection.Init();
    Connection.EventServerInitialized += OnChordChannelJoined;
    Connection.EventPlayerDisconnected += OnPlayerDisconnected;
    Connection.EventCmdReceived += OnCmdReceived;
   
    CmdDesc.NetworkChecker = Connection;
    // Always returns true.
    return true;
  }

  /// <summary>
  /// The host finder listens on the channel once the connection has joined it (StartHost raises
  /// the event again).
  /// </summary>
  private void OnChordChannelJoined()
  {
    // The null check keeps the first finder when the event is raised again.
    if (m_hostFinder == null)
      m_hostFinder = new ChordHostFinder((ChordNetworkConnection)Connection);
  }

  public void RestartConnection()
  {
    // Relies on m_conectionType surviving until the Start call, which runs StopConnection, resets
    // the type to None and then sets it again.
    switch (m_conectionType)
    {
      case ConectionType.Unity:
        StartUnityNetworking();
        break;
      case ConectionType.Chord:
        StartChordNetworking();
        break;
      case ConectionType.None:
        // Reached after StopConnection, which leaves the type as None.
        Assert.Throw("Can't restart connection. Connection not runned.");
        break;
    }
  }

  public void StopConnection()
  {
    // The session goes with its connection: left behind, a client's would show its own leaving
    // as a kick once a later connection ticks it.
    if (m_curSession != null)
    {
      m_curSession.DeInit();
      m_curSession = null;
    }
    if (m_hostFinder != null)
    {
      m_hostFinder.DeInit();
      m_hostFinder = null;
    }
    if (Connection != null)
    {
      Connection.EventServerInitialized -= OnChordChannelJoined;
      Connection.Disconnect();
      Connection.EventPlayerDisconnected -= OnPlayerDisconnected;
      Connection.EventCmdReceived -= OnCmdReceived;
      Connection.DeInit();
      Connection = null;
    }
    // After this, RestartConnection throws until a connection is started again.
    m_conectionType = ConectionType.None;
  }

  public void SendCmd(CmdDesc cmd, CmdSendMode mode)
  {
    // ToHost on the host sends to its own LocalId, so it loops back to itself. A client sends to
    // its server. With neither role, nothing is sent.
    if (mode == CmdSendMode.ToHost)
    {
      if (IsServer())
      {
          Connection.Send(cmd, Connection.LocalId);
      }
      else if (IsClient())
      {
        Connection.Send(cmd);
      }
    }
    else
    {
        // Every other mode is resolved to an explicit id list by GetPlayers and sent as ToSpecial.
        Connection.Send(cmd, GetPlayers(mode), CmdSendMode.ToSpecial);
    }
  }

  /// <summary>
  /// A client's command goes to the host, a host's to its clients.
  /// </summary>
  public void SendCmd(CmdDesc cmd)
  {
    SendCmd(cmd, IsServer() ? CmdSendMode.ToClients : CmdSendMode.ToHost);
  }

  public void SendCmd(CmdDesc cmd, int playerId)
  {
      Connection.Send(cmd, playerId);
  }

  public void CreateLobby(int arenaType)
  {
    // Ids restart for each lobby, so the first GenNewId call after this returns 2.
    m_nexId = 2;
    switch (m_gameMode)
    {
      case GameMode.Survival:
        m_curSession = new MultiPlayerSessionServerSurvival(m_survivalDesc, arenaType);
        break;
      case GameMode.Glory:
        m_curSession = new MultiPlayerSessionServerGlory(m_gloryDesc, arenaType);
        break;
      case GameMode.PvP:
        m_curSession = new MultiPlayerSessionServerPvP(m_pvpDesc, arenaType);
        break;
      case GameMode.Number:
        break;
      default:
        Assert.Throw("Unexpected game mode.");
        break;
    }
    // Called on m_curSession whatever branch ran, including Number, which assigns nothing.
    m_curSession.Init();
  }

  public void Connect(IGHostInfo to, bool isChord)
  {

      // A Chord client keeps the Connection already started by StartChordNetworking. A socket
      // client gets a new one here, without StopConnection running first.
      if (!isChord)
      {
          Connection = new SocketNetworkConnection(this);
          Connection.Init();
          CmdDesc.NetworkChecker = Connection;

          Connection.EventPlayerDisconnected += OnPlayerDisconnected;
          Connection.EventCmdReceived += OnCmdReceived;
      }

    switch (m_gameMode)
    {
      case GameMode.Survival:
        m_curSession = new MultiPlayerSessionClientSurvival(m_survivalDesc, to);
        break;
      case GameMode.Glory:
        m_curSession = new MultiPlayerSessionClientGlory(m_gloryDesc, to);
        break;
      case GameMode.PvP:
        m_curSession = new MultiPlayerSessionClientPvP(m_pvpDesc, to);
        break;
      case GameMode.Number:
        break;
    }
    m_curSession.Init();
    MultiPlayerAsync.ConnectingController cc = new ConnectingController();

    // Placed on the session's own async container rather than the manager's m_asyncContainer.
    m_curSession.AsyncContainer.AddAsyncController(cc);
  }

  public FindGameController FindGame()
  {
    FindGameController fgc = new FindGameController();
    fgc.PingTime = m_timeToSendPing;
    m_asyncContainer.AddAsyncController(fgc);
    return fgc;
  }

  public void GameEnd()
  {
    // Outside the main menu, the session end and Hall of Fame update run only if the local player
    // is still Playing. This keeps repeated end calls from sending extra messages.
    if (false == SingletonGameObject<GameManager>.Instance.IsMainMenu())
    {
      PlayerInfo cmdSender = m_curSession.GetLobby().GetLocalPlayer();
      if (cmdSender.CurrentState == PlayerInfo.State.Playing) // remove extra messages in multiplay
      {
        m_curSession.GameEnd();
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
          SingletonGameObject<WaitingManager>.Instance.SetActive(true);
          // The request waits m_timeToUpdateHallOfFame seconds. m_updatingHOF then keeps the
          // waiting screen up from Update until OnGetHallOfFameProgress clears it.
          SingletonGameObject<SceneHelper>.Instance.ScheduleAction(UpdateHallOfFame, m_timeToUpdateHallOfFame, SceneHelper.ActionType.Simple);
          m_updatingHOF = true;
        }
      }
      
      SingletonGameObject<GameManager>.Instance.PlayMainMenu(FrontendManager.Panels.RealtimeScreen);
    }
    else
    {
      FrontendManager.Instance().OnButtonPressed(FrontendManager.Panels.RealtimeScreen, FrontendManager.SoundType.MoveBack);
      FrontendManager.Instance().OnButtonsShow();
    }

    // The session is cleared here, so the StopConnection that follows skips DeInit on it and only
    // tears down the finder and connection.
    m_curSession.DeInit();
    m_curSession = null;
    StopConnection();
  }

  public void GameBegin()
  {
    Connection.GameBegin();
    m_curSession.GameBegin();
  }

  protected override void Init()
  {
    base.Init();
    LoggerOutputUnity.Init();
    CmdDesc.LoadDescs(new MultiplayerCommands());

    // Command handlers are gathered by reflection from this assembly.
    CmdDesc.LoadHandlers(typeof(MultiPlayerManager).Assembly);
    HostInfo.HostInfoType = typeof(IGHostInfo);
    MPLogger.Filter = SingletonGameObject<MPLogFilter>.Instance;

    // A non-empty address in the profile's online settings replaces the master server IP.
    if (SingletonGameObject<Profile>.Instance.GetOnlineSetting().GlobalMSAddress != string.Empty)
    {
        GlobalMasterServerDesc.MasterServerIp = SingletonGameObject<Profile>.Instance.GetOnlineSetting().GlobalMSAddress;
    }
  }

  protected override void DeInit()
  {
    StopConnection();
  }

  void Update()
  {
    // While the Hall of Fame request is pending, the waiting screen is shown again whenever
    // neither it nor the message board is active.
    if(m_updatingHOF && !SingletonGameObject<MessageBoardManager>.Instance.IsActive() && !SingletonGameObject<WaitingManager>.Instance.IsActive() )
    {
        SingletonGameObject<WaitingManager>.Instance.SetActive(true);
    }
    // Trophy results are shown only when no message board is active. Until then, m_curTrophies
    // stays set and the check repeats each frame.
    if (m_curTrophies != null && !SingletonGameObject<MessageBoardManager>.Instance.IsActive())
    {
      if(m_curTrophies.Count > 0)
      {
        string bulkupgradetext = string.Empty;
        string upgradelabel = StringExt.Translate("TrophyUpgradeLabel");
        foreach (Trophy trophy in m_curTrophies)
        {
          bulkupgradetext += string.Format(upgradelabel, EnumHelpers.GetLabel(trophy.Type).Translate(), trophy.CurrentLevel) + ", ";
        }

        if(bulkupgradetext.Length >= 2)
        {
          // Drops the trailing ", ": entries "A, B, " become "A, B", and then ". " and the
          // decorate label follow. For an empty list, no message is shown, but the screen still
          // starts.
          bulkupgradetext = bulkupgradetext.Remove(bulkupgradetext.Length - 2);
        }
        bulkupgradetext += ". ";
        bulkupgradetext += StringExt.Translate("TrophyDecorateLabel");

        SingletonGameObject<MessageBoardManager>.Instance.SetActiveWithArgs(MessageBoardManager.Messages.TrophyUpgradedMessage, null, bulkupgradetext);
      }
      FrontendManager.Instance().GetRealTimeScreen().OnStart();
      m_curTrophies = null;
    } 

    // Order per frame: manager controllers, connection, host finder, then session.
    m_asyncContainer.Tick();

    if (Connection == null)
      return;

    Connection.Tick(Time.deltaTime);

    // Checked again: if Connection is null after its Tick, the host finder and session are not
    // ticked this frame.
    if (Connection == null)
      return;

    if (m_hostFinder != null)
      m_hostFinder.Tick();

    if (m_curSession != null)
    {
      m_curSession.Tick();
    }
  }

  void OnDestroy()
  {
    // StopConnection checks each field for null, so a second call after DeInit only resets the
    // connection type.
    StopConnection();
  }

  public void SetGameMode(GameMode gameMode, GameType gameType)
  {
    m_gameMode = gameMode;
    m_gameType = gameType;
    SingletonGameObject<Profile>.Instance.GetRealTimeSettings().ChooseSkills(gameMode);
  }

    private void UpdateHallOfFame()
    {
        HTTPServer.AOF.GetProgress(SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId,
            SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerToken,
            OnGetHallOfFameProgress);
    }

    /// <summary>
    /// On success the trophies are stored for Update to show; if there are none (null), the
    /// real-time screen starts at once. On error it starts at once as well. Either way,
    /// CheckHallOfFame is scheduled 0.1 seconds later.
    /// </summary>
    protected void OnGetHallOfFameProgress(HTTPServer.Error error, HallOfFameParsingItem res)
  {
    SingletonGameObject<WaitingManager>.Instance.SetActive(false);
    if (error == HTTPServer.Error.None)
    {
      m_curTrophies = SingletonGameObject<Profile>.Instance.GetOnlineSetting().GetHallOfFame().SetHallOfFameProgress(res, false);
      if(m_curTrophies == null)
        FrontendManager.Instance().GetRealTimeScreen().OnStart();
    }
    else
    {
        FrontendManager.Instance().GetRealTimeScreen().OnStart();
    }
    SingletonGameObject<SceneHelper>.Instance.ScheduleAction(FrontendManager.Instance().CheckHallOfFame, 0.1f, SceneHelper.ActionType.Simple);
    m_updatingHOF = false;
  }

  private void OnCmdReceived(CmdDesc cmd)
  {
    // Null commands are dropped before any handling.
    if (null == cmd)
      return;

    if (m_stackLevel == 0)
    {
    }
    // m_stackLevel counts how deeply Handle calls are nested, since a handler can lead to further
    // received commands.
    m_stackLevel++;
    cmd.Handle();
    m_stackLevel--;
    if (m_stackLevel == 0)
    {          
    }
  }

  public int GetPort()
  {
    // Tries ports 27002 to 27050 first. A result of -1 means none was free, and any free port is
    // taken instead.
    int port = NetUtils.GetFreePort(27002, 27050);
    if (port == -1)
    {
      Debug.LogWarning("No available port in range [27002;27050]. Just looking for any free port (your game can be not valid)");
      port = NetUtils.GetFreePort();
    }
    return port;
  }

  public List<int> GetPlayers(CmdSendMode mode)
  {
    var result = new List<int>();
    switch (mode)
    {
        // The ToHost list holds only the server id.
        case CmdSendMode.ToHost:
            result.Add(Connection.ServerId);
            break;
       case CmdSendMode.ToClients:
            foreach(var player in m_curSession.GetLobby().Players)            
            {
                // ToClients and ToLoaded skip the local player and anyone who has Left.
                if (MultiplayerHelper.IsLocal(player) || player.CurrentGameSate == PlayerInfo.GameState.Left)
                    continue;
                result.Add(player.Id);                
            }
         break;
       case CmdSendMode.ToLoaded:
           foreach(var player in m_curSession.GetLobby().GetLoadedPlayers())
            {
                if (MultiplayerHelper.IsLocal(player) || player.CurrentGameSate == PlayerInfo.GameState.Left)
                    continue;
                result.Add(player.Id);
            }
        break;
       // AllExceptMe and AllExceptMeLoaded skip only players who have Left, so the local player
       // stays in the list.
       case CmdSendMode.AllExceptMe:
       foreach(var player in m_curSession.GetLobby().Players)
        {
            if(player.CurrentGameSate == PlayerInfo.GameState.Left)
                continue;
            result.Add(player.Id);                
        }
        break;
       case CmdSendMode.AllExceptMeLoaded:
       foreach(var player in m_curSession.GetLobby().GetLoadedPlayers())
        {
            if(player.CurrentGameSate == PlayerInfo.GameState.Left)
                continue;
            result.Add(player.Id);                
        }
        break;
    }
    // Any mode not listed returns an empty list.
    return result;
  }

    public int GenNewId()
    {
        // Returns the current value, then advances it: 2, then 3, and so on.
        return m_nexId++;
    }

  public float GetMaxDelayForPlayer(int playerId)
  {
    if (m_curSession != null)
    {
      if(m_curSession.GetLobby() != null)
      {
          var cPlayerInfo = m_curSession.GetLobby().GetPlayerInfo(playerId);
          if (cPlayerInfo != null)
          {
            // While connecting or connected, a player gets m_timeToKickInBeforeGame (30 by
            // default). Everyone else, including an unknown player or the no-session case, gets
            // m_timeToKickInGame (10 by default).
            if (cPlayerInfo.CurrentState == PlayerInfo.State.ConnectingToHost
                || cPlayerInfo.CurrentState == PlayerInfo.State.ConnectingToLevel
                || cPlayerInfo.CurrentState == PlayerInfo.State.Connected)
            {
              return m_timeToKickInBeforeGame;
            }
        }
      }
    }
    return m_timeToKickInGame;
  }

  public float GetTimeToPing()
  {
    return m_timeToSendPing;
  }

  public int GetPlayersCount()
  {
    return m_curSession.GetLobby().Players.Count;
  }

  public int GetPlayersLimit()
  {
    return m_curSession.GetMaxPlayersCount();
  }

  public int GetCurrentGameType()
  {

    // Packs the type into the hundreds and the mode into the units: Friends (1) with PvP (2) gives
    // 102.
    return (int)m_gameType * 100 + (int)m_gameMode;
  }

  private void OnPlayerDisconnected(int id)
  {
      var player = GetCurSession().GetLobby().GetPlayerInfo(id);
      // Ids with no lobby entry are ignored. A known player is reported to the master server as
      // disconnected by its MpuId.
      if (player == null)
          return;

      CmdPlayerConnectedDesc playerConected = CmdDesc.Get<CmdPlayerConnectedDesc>();
      playerConected.Connected = false;
      playerConected.MpuID = player.MpuId;

      MasterServerClient.Send(playerConected);
  }

  public MultiPlayerSessionPvPDesc PvPDesc
  {
    get { return m_pvpDesc; }
  }

  public float TimeToKickInGame { get { return m_timeToKickInGame; } }
  public float UpdateHostDataTime { get { return m_updateHostDataTime; } }
  public float TimeForConnecting { get { return m_timeForConnecting; } }
  public float TimeToWaitInApp { get { return m_timeToWaitInApp; } }
  public List<string> DefaultNames { get { return m_defaultNames; } }
  public MasterServerDesc GlobalMasterServerDesc { get { return m_globalMasterServer; } }
  public ChordHostFinder ChordHostFinder {get {return m_hostFinder;}}
}
