/*
 * Client-side session. Init connects to the host described by HostInfo and subscribes to
 * connection events; their handlers only enqueue work, which Tick runs later. During a match it
 * forwards the local player's state changes, facing direction, purchase start and close, and level
 * load to the server as commands, and it answers time-sync requests. The concrete subclasses
 * supply the lobby and the scene choice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;
using UnityEngine;
using System.Linq;


public abstract class MultiPlayerSessionClient : MultiPlayerSessionBase
{
    /// <summary>
    /// Address, port and GUID, read once by Init to connect.
    /// </summary>
    private HostInfo m_serverHostData = null;
    /// <summary>
    /// Last quantized facing that was sent, used to suppress repeated rotation commands.
    /// </summary>
    private sbyte m_targetDirAngle;
    public bool IsReady { get; set; }
    /// <summary>
    /// Actions posted by connection callbacks; guarded by locking the queue itself and drained by
    /// Tick.
    /// </summary>
    private Queue<Action> m_executeInMainThread = new Queue<Action>();

    /// <summary>
    /// Clients always start with ArenaType 0 and PeerType Client.
    /// </summary>
    protected MultiPlayerSessionClient(HostInfo serverHostData)
    : base(0, MultiPlayerManager.PeerType.Client)
    {
        m_serverHostData = serverHostData;
    }

    #region Inherited

    /// <summary>
    /// Subscribes to connection events before calling Connect, so a result raised during Connect
    /// still reaches the handlers.
    /// </summary>
    public override void Init()
    {
        base.Init();      

        m_mpManager.Connection.EventConnectedToServer    += OnConnectedToServer;
        m_mpManager.Connection.EventDisconnectedFromServer += OnDisconnectedFromServer;
        m_mpManager.Connection.EventFailedToConnect      += OnFailedToConnect;

        string ipAddress = m_serverHostData.IpAddres.ToString();

        // A ChordNetworkConnection is addressed by the host GUID instead of the IP string.
        if (m_mpManager.Connection is ChordNetworkConnection)
            ipAddress = m_serverHostData.Guid;

        m_mpManager.Connection.Connect(ipAddress, m_serverHostData.Port, false); // joinGame = false

        CmdSyncGameTime.EventExecute += OnCmdSyncGameTime;
    }

    /// <summary>
    /// The Connection null check lets DeInit run after the manager has dropped its connection.
    /// </summary>
    public override void DeInit()
    {
        base.DeInit();
        CmdSyncGameTime.EventExecute -= OnCmdSyncGameTime;


        if (m_mpManager.Connection != null)
        {
            m_mpManager.Connection.EventFailedToConnect -= OnFailedToConnect;
            m_mpManager.Connection.EventConnectedToServer -= OnConnectedToServer;
            m_mpManager.Connection.EventDisconnectedFromServer -= OnDisconnectedFromServer;
        }
    }

    public override void Tick()
    {
        base.Tick();

        // Dequeues one action at a time under the lock and invokes it outside the lock, so
        // callbacks can enqueue while an action runs; the loop keeps going until the queue is
        // empty, including actions added during this Tick.
        while (true)
        {
            Action action;
            lock (m_executeInMainThread)
            {
                if (m_executeInMainThread.Count == 0)
                    break;
                action = m_executeInMainThread.Dequeue();
            }
            action.SafeInvoke();
        }
    }

    /// <summary>
    /// Humans.First throws InvalidOperationException if no human is the local player.
    /// </summary>
    public override void GameBegin()
    {
        base.GameBegin();
        CharacterHuman target = Humans.First(c => c.IsPlayer());
        target.GetStateController().EventSetState += OnHumanSetState;
        target.GetStateController().GetCharacter().EvenMPChangeTargetDir += OnHumanChangeTargetDir;
        Singleton<StoreManager>.Instance.EventWantBuyProduct += OnWantBuyProduct;
        Singleton<StoreManager>.Instance.PurchaseClosedEvent += OnPurchaseClosed;
    }

    /// <summary>
    /// Undoes GameBegin's subscriptions before base.GameEnd removes the shared ones.
    /// </summary>
    public override void GameEnd()
    {
        Singleton<StoreManager>.Instance.PurchaseClosedEvent -= OnPurchaseClosed;
        Singleton<StoreManager>.Instance.EventWantBuyProduct -= OnWantBuyProduct;

        CharacterHuman target = Humans.First(c => c.IsPlayer());
        target.GetStateController().GetCharacter().EvenMPChangeTargetDir -= OnHumanChangeTargetDir;
        target.GetStateController().EventSetState -= OnHumanSetState;

        base.GameEnd();
    }
    #endregion

    /// <summary>
    /// Identifies the human by its position in Humans, narrowed to byte.
    /// </summary>
    private void OnHumanSetState(CharacterStateControllerHuman human, CharacterStateControllerHuman.Action action, float value)
    {
        CmdSetStateDesc desc = CmdDesc.Get<CmdSetStateDesc>();
        desc.HumanIndex = (byte)Humans.IndexOf(human.GetCharacter());
        desc.Action = (byte)action;
        desc.Value = value;
        
        m_mpManager.SendCmd(desc);
    }

    private void OnHumanChangeTargetDir(Character character, Vector3 rot)
    {
        // Quantizes the angle into steps of AngleKoeficient so that it fits in an sbyte.
        float floatRot = Helper.Angle360(rot, Vector3.right) / CmdCharacterSetRotation.AngleKoeficient;
        // Adding the fractional part rounds positive values before truncation: 10.6 becomes 11.2
        // and casts to 11, while 10.4 becomes 10.8 and casts to 10.
        floatRot += floatRot % 1f;

        sbyte newRotY = (sbyte)floatRot;

        float floatPrevRot = Helper.Angle360(character.GetTargetDirection(), Vector3.right) / CmdCharacterSetRotation.AngleKoeficient;
        floatPrevRot += floatPrevRot % 1f;

        sbyte prevRotY = (sbyte)floatPrevRot;

        // Skips sending when the new value matches the character's current target direction or the
        // last value sent, or when both values sit at magnitude 127.
        if (newRotY == prevRotY || m_targetDirAngle == newRotY || (Math.Abs(newRotY) == sbyte.MaxValue && Math.Abs(prevRotY) == sbyte.MaxValue))
        {
            return;    
        }
        
        m_targetDirAngle = newRotY;

        CmdCharacterSetRotationDesc desc = CmdDesc.Get<CmdCharacterSetRotationDesc>();
        desc.HumanIndex = (byte)Humans.IndexOf(character as CharacterHuman);
        desc.RotationBytesY = newRotY;

        m_mpManager.SendCmd(desc);
    }

    /// <summary>
    /// On the next Tick, builds the connect handshake with Id -1 and the local player's data, and
    /// sends it.
    /// </summary>
    public void OnConnectedToServer()
    {
        lock (m_executeInMainThread) m_executeInMainThread.Enqueue(() =>
        {
            CmdCanConnectDesc desc = CmdDesc.Get<CmdCanConnectDesc>();
            desc.Version = 4;
            desc.PlayerInfo.Id = -1;
            MultiplayerHelper.FillLocalDataInPlayerInfo(desc.PlayerInfo);
            m_mpManager.SendCmd(desc);
        });
    }

    /// <summary>
    /// On the next Tick, stops listening for level loads and shows the kicked message; pressing OK
    /// there leads to the main menu through OnOkPressed.
    /// </summary>
    public void OnDisconnectedFromServer()
    {
        lock (m_executeInMainThread) m_executeInMainThread.Enqueue(() =>
        {
            SingletonGameObject<LoadingScreen>.Instance.EventLevelLoad -= OnLevelLoaded;
            SingletonGameObject<MessageBoardManager>.Instance.SetActiveWithArgs(MessageBoardManager.Messages.MPKickedFromServer, OnOkPressed);
        });
    }

    void OnFailedToConnect()
    {
        lock (m_executeInMainThread) m_executeInMainThread.Enqueue(() =>
        {
            SingletonGameObject<MessageBoardManager>.Instance.SetActiveWithArgs(MessageBoardManager.Messages.MPServerNotAvailable, OnOkPressed);
        });
    }

    /// <summary>
    /// OK on the server-unavailable message restarts the connection only while the game is in the
    /// main menu.
    /// </summary>
    void OnOkPressed(MessageBoardManager.Messages msg, MessageBoardManager.MessageBoardState state)
    {
        if (msg == MessageBoardManager.Messages.MPKickedFromServer && state == MessageBoardManager.MessageBoardState.Ok)
            MoveToMainMenu();

        if (msg == MessageBoardManager.Messages.MPServerNotAvailable && state == MessageBoardManager.MessageBoardState.Ok)
            if (SingletonGameObject<GameManager>.Instance.IsMainMenu())
                m_mpManager.RestartConnection();
    }

    /// <summary>
    /// Unsubscribes itself first, so one subscription sends one report, then tells the server the
    /// local player has loaded the level.
    /// </summary>
    public override void OnLevelLoaded(string level)
    {
        SingletonGameObject<LoadingScreen>.Instance.EventLevelLoad -= OnLevelLoaded;

        CmdLevelLoadedDesc desc = CmdDesc.Get<CmdLevelLoadedDesc>();
        desc.PlayerId = m_lobby.GetLocalPlayer().Id;

        m_mpManager.SendCmd(desc);
    }

    /// <summary>
    /// Only changes to the local player are sent, as a clone of its PlayerInfo.
    /// </summary>
    protected override void OnPlayerUpdated(PlayerInfo playerInfo)
    {
        base.OnPlayerUpdated(playerInfo);

        if (MultiplayerHelper.IsLocal(playerInfo))
        {
            CmdPlayerSettingsDesc desc = CmdDesc.Get<CmdPlayerSettingsDesc>();
            desc.PlayerInfo = playerInfo.Clone();

            m_mpManager.SendCmd(desc);
        }
    }

    /// <summary>
    /// Echoes the server's sync command back, stamped with the client's real time since startup.
    /// </summary>
    void OnCmdSyncGameTime(CmdSyncGameTimeDesc desc)
    {
        desc.ClientTime = Time.realtimeSinceStartup;
        m_mpManager.SendCmd(desc);
    }

    /// <summary>
    /// Skipped when the alternative store is active; otherwise tells the server a purchase has
    /// started.
    /// </summary>
    void OnWantBuyProduct(string productId)
    {
        if (StoreManager.IsAlternative)
        {
            return;
        }

        CmdWantBuyInAppDesc desc = CmdDesc.Get<CmdWantBuyInAppDesc>();
        m_mpManager.SendCmd(desc);
    }

    void OnPurchaseClosed()
    {
        if (StoreManager.IsAlternative)
        {
            return;
        }

        CmdEndBuyInAppDesc desc = CmdDesc.Get<CmdEndBuyInAppDesc>();
        m_mpManager.SendCmd(desc);
    }
}
