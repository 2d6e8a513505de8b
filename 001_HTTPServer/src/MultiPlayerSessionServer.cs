/*
 * Runs the host side of a multiplayer match. It registers the host with a master server and starts
 * the network host once registration succeeds. It then adds the local player to the lobby, starts
 * level loading and mirrors local gameplay events to clients as commands. Callbacks from the
 * master server and the connection only enqueue actions, and Tick drains that queue, so lobby,
 * connection and scene changes made by those actions happen inside Tick. Gameplay handlers are
 * attached in OnHumanAdded and GameBegin and removed in reverse order in OnHumanRemoved and
 * GameEnd. Characters, traps and buttons travel as byte positions in their manager lists; weapons
 * travel by UID.
 */
using System;
using System.Collections.Generic;
using LORROTEC.MultiplayerCommands;
using SM_MasterServer;
using SM_NetworkCore;
using UnityEngine;
using Object = UnityEngine.Object;
using IGPlayerInfo = LORROTEC.MultiplayerCommands.PlayerInfo;

public abstract class MultiPlayerSessionServer : MultiPlayerSessionBase
{
    /// <summary>
    /// Seconds since the last position and rotation broadcast; Tick resets it to zero after each
    /// send.
    /// </summary>
    private float m_fromLastUpdate;

    /// <summary>
    /// Host description sent to the master server on every registration and later passed to
    /// StartHost.
    /// </summary>
    private IGHostInfo m_hostInfo;

    /// <summary>
    /// Set on the first successful registration, so a later success after a re-registration neither
    /// starts the host again nor adds the local player twice.
    /// </summary>
    private bool m_hostStarted;

	/// <summary>
	/// Work handed over from event callbacks and run in FIFO order by Tick; enqueueing and
	/// dequeueing both lock the queue object itself.
	/// </summary>
	private Queue<Action> m_executeInMainThread = new Queue<Action>();

    protected MultiPlayerSessionServer(int arenaType)
		: base(arenaType, MultiPlayerManager.PeerType.Server)
	{
    }

    public override void Init()
    {
        base.Init();

		// This handler is removed in DeInit; it only enqueues work, so the lobby is read later
		// inside Tick.
		m_mpManager.Connection.EventPlayerDisconnected += OnPlayerDisconnected;

        string name = SingletonGameObject<MultiPlayerManager>.Instance.GetGameMode().ToString();
        name = SystemInfo.deviceModel.ToLower();
        m_hostInfo = HostInfo.GetHostInfo<IGHostInfo>();
        m_hostInfo.HostName = name;
        m_hostInfo.ArenaType = ArenaType;
        m_hostInfo.GameType = SingletonGameObject<MultiPlayerManager>.Instance.GetCurrentGameType();
		m_hostInfo.PlayersLimit = SingletonGameObject<MultiPlayerManager>.Instance.GetPlayersLimit();
		m_hostInfo.PlayersCount = 1; // server 
        m_hostInfo.Port = SingletonGameObject<MultiPlayerManager>.Instance.GetPort();
		// Random 20-character identifier for this host entry.
		m_hostInfo.Guid = StringUtils.RandomString(20);

		MasterServerDesc masterServer = m_mpManager.GlobalMasterServerDesc;
		MasterServerClient.IpAddress = masterServer.MasterServerIp;
		MasterServerClient.Port = masterServer.MasterServerPort;
		MasterServerClient.HostListUpdateTime = masterServer.HostListUpdateTime;
		MasterServerClient.HostDataUpdateTime = masterServer.HostDataUpdateTime;
		// Address, port and both refresh intervals are copied onto the static client before Start
		// is called.
		MasterServerClient.Start(m_mpManager);

		// Each time the master server connection is restored, the host is registered again. The
		// direct call below queues the first registration, which runs on the next Tick.
		MasterServerClient.EventClientRestored += ReRegisterHost;
        ReRegisterHost();
    }

	public override void DeInit()
	{
		base.DeInit();

		// Releases what Init and RegisterHostSuccess attached; the shutdown handler is only added
		// once the host has started.
		MasterServerClient.EventClientRestored -= ReRegisterHost;
		MasterServerClient.Stop();
		m_mpManager.Connection.EventServerShutdown -= OnServerShutdown;
		m_mpManager.Connection.EventPlayerDisconnected -= OnPlayerDisconnected;
	}

	public override void Tick()
	{
		base.Tick();

		try
		{
			// An exception from the master server update is caught and reported through
			// Assert.Throw with the exception text.
			MasterServerClient.Update(Time.deltaTime);
		}
		catch(Exception ex)
		{
			Assert.Throw("Exception while updating MasterServerClient: " + ex, null);
		}

		// Each action is dequeued under the lock and invoked after the lock is released, so other
		// callbacks can enqueue while it runs. The loop continues until the queue is empty, so
		// work enqueued during the drain also runs in this same Tick.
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

		// The enqueued actions above must run before this check: registration and StartHost
		// start the listening, and the connection is in ServerWork once the game has begun.
		if (m_mpManager.Connection.State != NetworkState.ServerWork)
			return;

		m_fromLastUpdate += Time.deltaTime;
		// The broadcast fires once the accumulated time passes half a second. The counter is reset
		// to zero rather than reduced, so with 16 ms frames it fires on the 32nd frame at 0.512 s
		// and the extra 0.012 s is dropped.
		if (m_fromLastUpdate > 0.5f)
		{
			m_fromLastUpdate = 0.0f;

			var cmd = CmdDesc.Get<CmdCharacterSynchDesc>();
			// Both arrays run parallel to Humans: slot i holds the position and packed facing of
			// Humans[i], and receivers pair them by that order.
			cmd.Positions = new Vector3[Humans.Count];
			cmd.RotationsBytesY = new sbyte[Humans.Count];
			for (int i = 0; i < Humans.Count; ++i)
			{            
				cmd.Positions[i] = Humans[i].GetPosition();
				// The facing angle measured from Vector3.right is divided by
				// CmdCharacterSetRotation.AngleKoeficient. The sbyte cast then truncates toward
				// zero, so 3.7 is sent as 3; OnHumanChangeTargetDir rounds before its cast.
				var angle = (Helper.Angle360(Humans[i].GetTargetDirection(), Vector3.right) / CmdCharacterSetRotation.AngleKoeficient);
                var sby = (sbyte)angle;
				cmd.RotationsBytesY[i] = sby;
			}
			// Unreliable delivery: a lost packet is superseded by the next broadcast half a second
			// later.
			m_mpManager.SendCmd(cmd, CmdSendMode.Unreliable);
		}
	}

	/// <summary>
	/// Manager events are watched only for the length of a game; GameEnd removes the same handlers
	/// in reverse order and calls base.GameEnd last.
	/// </summary>
	public override void GameBegin()
	{
		base.GameBegin();

		SingletonManual<WeaponManager>.Instance.EventWeaponBroken += OnWeaponBroken;
		SingletonManual<WeaponManager>.Instance.EventMPWeaponDestroy += OnWeaponDestroy;
		SingletonManual<WeaponManager>.Instance.EventMPMoveToBrokenList += OnWeaponMoveToBrokenList;
		SingletonManual<TrapManager>.Instance.EventMPBind += OnBind;
		SingletonManual<TrapManager>.Instance.EventMPUnBind += OnUnBind;
		SingletonManual<TrapManager>.Instance.EventMPCatch += OnCatch;
		SingletonManual<TrapManager>.Instance.EventMPFree += OnFree;
		SingletonManual<TrapManager>.Instance.EventFootholdIncreaseState += OnFootholdIncreaseState;
		SingletonManual<ButtonManager>.Instance.EventMPButtonSetActive += OnButtonSetActive;

        SingletonManual<LockManager>.Instance.EventMPOnLock += OnLock;
        SingletonManual<LockManager>.Instance.EventMPOnUnlock += OnUnlock;
	}

	public override void GameEnd()
	{
        SingletonManual<LockManager>.Instance.EventMPOnUnlock -= OnUnlock;
        SingletonManual<LockManager>.Instance.EventMPOnLock -= OnLock;

		SingletonManual<ButtonManager>.Instance.EventMPButtonSetActive -= OnButtonSetActive;
		SingletonManual<TrapManager>.Instance.EventFootholdIncreaseState -= OnFootholdIncreaseState;
		SingletonManual<TrapManager>.Instance.EventMPFree -= OnFree;
		SingletonManual<TrapManager>.Instance.EventMPCatch -= OnCatch;
		SingletonManual<TrapManager>.Instance.EventMPUnBind -= OnUnBind;
		SingletonManual<TrapManager>.Instance.EventMPBind -= OnBind;
		SingletonManual<WeaponManager>.Instance.EventMPMoveToBrokenList -= OnWeaponMoveToBrokenList;
		SingletonManual<WeaponManager>.Instance.EventMPWeaponDestroy -= OnWeaponDestroy;
		SingletonManual<WeaponManager>.Instance.EventWeaponBroken -= OnWeaponBroken;

		base.GameEnd();
	}

    /// <summary>
    /// Only enqueues the work. When Tick runs it, the action stops host-list polling, sends the
    /// registration and subscribes to the outcome. Whichever of RegisterHostSuccess or
    /// RegisterHostReject runs removes both subscriptions, so each attempt is answered once.
    /// </summary>
    private void ReRegisterHost()
    {
        lock (m_executeInMainThread) m_executeInMainThread.Enqueue(() =>
        {
            MasterServerClient.StopRequiringHostList();
            MasterServerClient.RegisterHost(m_hostInfo);
            MasterServerClient.EventRegisterHostSuccess += RegisterHostSuccess;
            MasterServerClient.EventRegisterHostReject += RegisterHostReject;
        });
    }

    /// <summary>
    /// The host start runs inside Tick. StartHost comes first, and only then is Connection.ServerId
    /// read as the local player's id. After that the player is added to the lobby, shutdown is
    /// watched, and StartGame sends the loading command and begins local loading.
    /// </summary>
    private void RegisterHostSuccess(string httpUrl)
    {
        lock (m_executeInMainThread) m_executeInMainThread.Enqueue(() =>
        {
            MasterServerClient.EventRegisterHostSuccess -= RegisterHostSuccess;
            MasterServerClient.EventRegisterHostReject -= RegisterHostReject;

            if (m_hostStarted)
                return;
            m_hostStarted = true;
            m_mpManager.Connection.StartHost(m_hostInfo, false);

            IGPlayerInfo localPlayer = new IGPlayerInfo();
            m_mpManager.GetCurSession().LocalPlayerId = m_mpManager.Connection.ServerId;
            localPlayer.Id = m_mpManager.Connection.ServerId;
            MultiplayerHelper.FillLocalDataInPlayerInfo(localPlayer);
            // A player whose local data leaves the name empty gets the name returned by
            // MultiplayerHelper.GetNameForClient.
            if (localPlayer.Name == string.Empty)
            {
                localPlayer.Name = MultiplayerHelper.GetNameForClient();
            }
            m_lobby.AddPlayer(localPlayer);
            m_mpManager.Connection.EventServerShutdown += OnServerShutdown;

            StartGame();
        });
    }

    /// <summary>
    /// A rejection only detaches both handlers and queues no retry; the next attempt comes from
    /// EventClientRestored calling ReRegisterHost.
    /// </summary>
    private void RegisterHostReject()
    {
        lock (m_executeInMainThread) m_executeInMainThread.Enqueue(() =>
        {
            MasterServerClient.EventRegisterHostSuccess -= RegisterHostSuccess;
            MasterServerClient.EventRegisterHostReject -= RegisterHostReject;
        });
    }

    /// <summary>
    /// Dolls are not synced. OnHumanAdded marks every session human as non-doll, so lock changes
    /// for those humans are sent.
    /// </summary>
    private void OnLock(Character character, Target target)
    {
        if (CharacterHelper.IsDoll(character))
        {
            return;
        }
        CmdCharacterLockDesc locCmd = CmdDesc.Get<CmdCharacterLockDesc>();
        // The locking human is sent as its position in Humans, and the target as the session's
        // human id. IndexOf returns -1 for an entry that is not in the list, and the byte cast
        // turns that into 255.
        locCmd.CharacterIndex = (byte)Humans.IndexOf(character as CharacterHuman);
        locCmd.TargetCharacterId = m_mpManager.GetCurSession().GetHumanId(target.GetCharacter() as CharacterHuman);
        m_mpManager.SendCmd(locCmd);
    }

    /// <summary>
    /// Uses the same doll filter as OnLock; the unlock command carries only the human's position.
    /// </summary>
    private void OnUnlock(Character character, Target target)
    {
        if (CharacterHelper.IsDoll(character))
        {
            return;
        }
        CmdCharacterUnlockDesc unlockCmd = CmdDesc.Get<CmdCharacterUnlockDesc>();
        unlockCmd.CharacterIndex = (byte)Humans.IndexOf(character as CharacterHuman);
        m_mpManager.SendCmd(unlockCmd);
    }

    /// <summary>
    /// Target-opponent changes are watched for every added character, not only humans;
    /// OnCharacterRemoved detaches the handler before calling base.
    /// </summary>
    protected override void OnCharacterAdded(Character character)
    {
        base.OnCharacterAdded(character);

        character.GetStateController().EventMPChangeTargetOpp += OnCharacterChangeTargetOpp;
    }

    protected override void OnCharacterRemoved(Character character)
    {
        character.GetStateController().EventMPChangeTargetOpp -= OnCharacterChangeTargetOpp;

        base.OnCharacterRemoved(character);
    }

    /// <summary>
    /// The character index is taken from CharacterManager's full list rather than Humans, so it
    /// refers to that list. A cleared target is sent as id -1.
    /// </summary>
    private void OnCharacterChangeTargetOpp(Character character, Target target)
    {
        CmdCharacterTargetOppDesc changeTargetOppStateCommand = CmdDesc.Get<CmdCharacterTargetOppDesc>();

        var characters = SingletonManual<CharacterManager>.Instance.GetCharacters();
        changeTargetOppStateCommand.CharacterIndex = (byte)characters.IndexOf(character);
        
        if (target != null)
        {
            changeTargetOppStateCommand.TargetCharacterId = m_mpManager.GetCurSession().GetHumanId(target.GetCharacter() as CharacterHuman);
        }
        else
        {
            changeTargetOppStateCommand.TargetCharacterId = -1;
        }
        
        m_mpManager.SendCmd(changeTargetOppStateCommand);
    }

    /// <summary>
    /// The human is located through its controller's character in Humans. The action enum is
    /// narrowed to a byte and the value is sent as a float.
    /// </summary>
    private void OnHumanSetState(
	    CharacterStateControllerHuman human, 
	    CharacterStateControllerHuman.Action action, 
	    float value)
    {
        var SetStateCommand = CmdDesc.Get<CmdSetStateDesc>();

		SetStateCommand.HumanIndex = (byte)Humans.IndexOf(human.GetCharacter());
        SetStateCommand.Action = (byte)action;
        SetStateCommand.Value = value;

        m_mpManager.SendCmd(SetStateCommand);
    }

    /// <summary>
    /// The combo step is narrowed to a byte and sent unreliably, like the other fight-mode and
    /// move-id events below.
    /// </summary>
    private void OnNextComboChanged(CharacterHuman human, int actionProcessIndex)
    {
        var SyncComboProccessCommand = CmdDesc.Get<CmdSyncComboProcessDesc>();

        SyncComboProccessCommand.HumanIndex = (byte)Humans.IndexOf(human);
        SyncComboProccessCommand.ActionProcessIndex = (byte)actionProcessIndex;

        m_mpManager.SendCmd(SyncComboProccessCommand, CmdSendMode.Unreliable);
    }

    private void OnCharacterMoveIdChanged(CharacterHuman human, int moveId)
    {
        var CharacterMoveIdChangedCommand = CmdDesc.Get<CmdCharacterMoveIdChangedDesc>();

        CharacterMoveIdChangedCommand.CharacterIndex = (byte)Humans.IndexOf(human);
        // The move id is narrowed to an sbyte, so only values from -128 to 127 arrive unchanged.
        CharacterMoveIdChangedCommand.MoveId = (sbyte)moveId;

        m_mpManager.SendCmd(CharacterMoveIdChangedCommand, CmdSendMode.Unreliable);
    }

    private void OnComboReset(CharacterHuman human)
    {
        var ResetComboCommand = CmdDesc.Get<CmdResetComboDesc>();

        ResetComboCommand.HumanIndex = (byte)Humans.IndexOf(human);
    
        m_mpManager.SendCmd(ResetComboCommand, CmdSendMode.Unreliable);
    }

    private void OnGoToNextAction(CharacterHuman human)
    {
        var NextActionComboCommand = CmdDesc.Get<CmdNextActionComboDesc>();

        NextActionComboCommand.HumanIndex = (byte)Humans.IndexOf(human);

        m_mpManager.SendCmd(NextActionComboCommand, CmdSendMode.Unreliable);
    }

    /// <summary>
    /// Packs both the direction passed in and the character's current target direction, and sends a
    /// rotation command only if the packed bytes differ.
    /// </summary>
    private void OnHumanChangeTargetDir(Character character, Vector3 rot)
    {
        // Angle rounding may differ for some directions; only send when the packed value changes.
        float angle = Helper.Angle360(rot, Vector3.right) / CmdCharacterSetRotation.AngleKoeficient;
        // Adding the fractional part rounds half away from zero before the truncating cast. For
        // example, 3.6 becomes 4.2 and is sent as 4, 3.4 becomes 3.8 and is sent as 3, and -3.6
        // becomes -4.2 and is sent as -4.
        angle += angle % 1;
        sbyte a = (sbyte)angle;
        float angle2 = Helper.Angle360(character.GetTargetDirection(), Vector3.right) / CmdCharacterSetRotation.AngleKoeficient;
        angle2 += angle2 % 1;
        sbyte a2 = (sbyte)angle2;
        // Nothing is sent when both directions pack to the same byte, and 127 and -127 count as
        // the same facing.
        if (a == a2 ||
            (Math.Abs(a) == sbyte.MaxValue && Math.Abs(a2) == sbyte.MaxValue /* for path in a => -b -> 127 != -127*/))
        {
            return;
        }

        var SetRotationCommand = CmdDesc.Get<CmdCharacterSetRotationDesc>();

        SetRotationCommand.HumanIndex = (byte)Humans.IndexOf(character as CharacterHuman);

        SetRotationCommand.RotationBytesY = a;

        m_mpManager.SendCmd(SetRotationCommand);
    }

    /// <summary>
    /// The weapon is identified by WeaponUID rather than by list position, with the two-sword flag
    /// alongside.
    /// </summary>
    private void HumanAttachWeapon(CharacterHuman human, Weapon weapon, bool doubleSwords)
    {
        var AttachWeaponCommand = CmdDesc.Get<CmdCharacterAttachWeaponDesc>();

        AttachWeaponCommand.HumanIndex = (byte)Humans.IndexOf(human);

		AttachWeaponCommand.WeaponUID = weapon.WeaponUID;
        AttachWeaponCommand.DoubleSword = doubleSwords;

        m_mpManager.SendCmd(AttachWeaponCommand);
    }

    /// <summary>
    /// Detach mirrors attach: the weapon goes by UID, together with the no-free-hand flag.
    /// </summary>
    private void HumanDetachWeapon(CharacterHuman human, Weapon weapon, bool noFreeHand)
    {
        var DetachWeaponCommand = CmdDesc.Get<CmdCharacterDetachWeaponDesc>();

        DetachWeaponCommand.HumanIndex = (byte)Humans.IndexOf(human);

		DetachWeaponCommand.WeaponUID = weapon.WeaponUID;
        DetachWeaponCommand.NoFreeHand = noFreeHand;

        m_mpManager.SendCmd(DetachWeaponCommand);
    }

    /// <summary>
    /// Sends the value received from the health event as ExtraHealth.
    /// </summary>
    private void OnHumanExtraHealthChanged(Character human, float value)
    {
        var CharacterExtraHealthCommand = CmdDesc.Get<CmdCharacterExtraHealthDesc>();

        CharacterExtraHealthCommand.HumanIndex = (byte)Humans.IndexOf(human as CharacterHuman);
        CharacterExtraHealthCommand.ExtraHealth = value;

        m_mpManager.SendCmd(CharacterExtraHealthCommand);
    }

    /// <summary>
    /// Sends the value as a health delta; the over-increase handler below does the same with its
    /// own command.
    /// </summary>
    private void OnHumanIncreaseHealth(Character human, float value)
    {
        var IncreaseHealthCommand = CmdDesc.Get<CmdCharacterIncreaseHealthDesc>();

        IncreaseHealthCommand.CharacterIndex = (byte)Humans.IndexOf(human as CharacterHuman);
        IncreaseHealthCommand.DeltaHealth = value;

        m_mpManager.SendCmd(IncreaseHealthCommand);
    }

    private void OnHumanOverIncreaseHealth(Character human, float value)
    {
        var OverIncreaseHealthCommand = CmdDesc.Get<CmdCharacterOverIncreaseHealthDesc>();

        OverIncreaseHealthCommand.CharacterIndex = (byte)Humans.IndexOf(human as CharacterHuman);
        OverIncreaseHealthCommand.DeltaHealth = value;

        m_mpManager.SendCmd(OverIncreaseHealthCommand);
    }

    /// <summary>
    /// The id is copied into a local that the lambda captures. In Tick, a disconnect controller is
    /// queued only if the lobby still holds that player, so an unknown or repeated id does nothing.
    /// </summary>
    private void OnPlayerDisconnected(int id)
    {
        int playerId = id;
        lock (m_executeInMainThread) m_executeInMainThread.Enqueue(() =>
        {
            if (m_lobby.GetPlayerInfo(playerId) != null)
            {
                var disconnectPlayerController = new MultiPlayerAsync.DisconnectPlayerController();
                disconnectPlayerController.PlayerId = playerId;
                AsyncContainer.AddAsyncController(disconnectPlayerController);
            }
        });
    }

    /// <summary>
    /// A version-2 newcomer is broadcast as is. Any other newcomer is sent one by one to each
    /// remote client that is not yet in game.
    /// </summary>
    protected override void OnPlayerAdded(IGPlayerInfo playerInfo)
    {
        base.OnPlayerAdded(playerInfo);

        var cmd = new CmdPlayerAddedDesc(CmdDesc.CmdKey.PlayerAdded);
        cmd.Player = playerInfo;
        if (playerInfo.Version == 2)
        {
            m_mpManager.SendCmd(cmd);
        }
        else
        {
            foreach (IGPlayerInfo client in GetLobby().Players)
            {
                if (!MultiplayerHelper.IsLocal(client))
                {
                    if (client.CurrentGameSate == IGPlayerInfo.GameState.InGame)
                    {
                        continue;
                    }

                    // For a version-2 recipient, a newcomer on any of the five ps4 platform values
                    // is shown as ps3. The change is made on cmd.Player, which holds playerInfo,
                    // and is undone after each send so the next recipient and the caller see the
                    // real platform.
                    IGPlayerInfo.PlatformType platType = playerInfo.Platform;
                    bool lastPS4Gen = platType == IGPlayerInfo.PlatformType.ps4 ||
                        platType == IGPlayerInfo.PlatformType.ps4_1 ||
                        platType == IGPlayerInfo.PlatformType.ps4_2 ||
                        platType == IGPlayerInfo.PlatformType.ps4_3 ||
                        platType == IGPlayerInfo.PlatformType.ps4_4
                        ;
                    if (client.Version == 2 && lastPS4Gen)
                    {
                        cmd.Player.Platform = IGPlayerInfo.PlatformType.ps3;
                    }
                    m_mpManager.SendCmd(cmd, client.Id);

                    if (client.Version == 2 && lastPS4Gen)
                    {
                        cmd.Player.Platform = platType;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removal is announced reliably, by player id only.
    /// </summary>
    protected override void OnPlayerRemoved(IGPlayerInfo playerInfo)
    {
        base.OnPlayerRemoved(playerInfo);

        var cmd = CmdDesc.Get<CmdPlayerRemovedDesc>();
        cmd.PlayerId = playerInfo.Id;

        m_mpManager.SendCmd(cmd, CmdSendMode.Reliable);
    }

    /// <summary>
    /// Sends a clone, so the command holds its own copy of the player's settings.
    /// </summary>
    protected override void OnPlayerUpdated(IGPlayerInfo playerInfo)
    {
        base.OnPlayerUpdated(playerInfo);

        var cmd = CmdDesc.Get<CmdPlayerSettingsDesc>();
        cmd.PlayerInfo = playerInfo.Clone();

        m_mpManager.SendCmd(cmd, CmdSendMode.Reliable);
    }

    /// <summary>
    /// Lobby settings here carry only the arena type.
    /// </summary>
    private void OnHostInfoChanged()
    {
        var cmd = CmdDesc.Get<CmdLobbySettingsDesc>();
        cmd.ArenaType = ArenaType;
        m_mpManager.SendCmd(cmd, CmdSendMode.Reliable);
    }

    /// <summary>
    /// Clients are told to start loading first, then the host loads: through the frontend when one
    /// exists, otherwise through GameManager. The level-load handler is attached last.
    /// </summary>
    private void StartGame()
    {
        var cmd = CmdDesc.Get<CmdStartLoadingDesc>();
        cmd.ArenaType = ArenaType;
        m_mpManager.SendCmd(cmd, CmdSendMode.Reliable);

        if (FrontendManager.TryInstance() != null)
        {
            FrontendManager.Instance().OnPlayRealTime(SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession().LevelType);
            FrontendManager.Instance().OnButtonsShow();
        }
        else
        {
            SingletonGameObject<GameManager>.Instance.PlayMultiPlayer();
        }

        SingletonGameObject<LoadingScreen>.Instance.EventLevelLoad += OnLevelLoaded;
    }

    /// <summary>
    /// Detaches itself first, so it handles only one level load. It then marks the local lobby
    /// player as loaded and in game and plays scenario events before the manager's GameBegin runs.
    /// </summary>
    public override void OnLevelLoaded(string level)
    {
        SingletonGameObject<LoadingScreen>.Instance.EventLevelLoad -= OnLevelLoaded;

		m_lobby.GetLocalPlayer().CurrentState = IGPlayerInfo.State.AssetsLoaded;
		m_lobby.GetLocalPlayer().CurrentGameSate = IGPlayerInfo.GameState.InGame;
        SingletonManual<ScenarioManager>.Instance.Events.Play();

        SingletonGameObject<MultiPlayerManager>.Instance.GameBegin();
    }

	/// <summary>
	/// The punch data is copied into the command's own PunchInfo with CopyFrom rather than
	/// assigned.
	/// </summary>
	private void OnTakeHit(Punchable victim, Punchable.PunchInfo punchInfo)
	{
		var TakeHitCmd = CmdDesc.Get<CmdCharacterTakeHitDesc>();
        TakeHitCmd.CharacterIndex = (byte)Humans.IndexOf(victim as CharacterHuman);
        TakeHitCmd.PunchInfo.CopyFrom(punchInfo);
		m_mpManager.SendCmd(TakeHitCmd);
	}

    /// <summary>
    /// Sent only to the kicked player's id, with a fixed cause text.
    /// </summary>
    private void OnButtonDisconnect(IGPlayerInfo playerInfo)
    {
        var disconnectCmd = CmdDesc.Get<CmdDisconnectDesc>();
        disconnectCmd.Cause = "Kicked by server";
        m_mpManager.SendCmd(disconnectCmd, playerInfo.Id);
    }

	/// <summary>
	/// Weapon break, destroy and move-to-broken-list events are each sent by WeaponUID.
	/// </summary>
	private void OnWeaponBroken(Weapon w)
	{
        var BreakWeaponCmd = CmdDesc.Get<CmdBreakWeaponDesc>();
		BreakWeaponCmd.WeaponUID = w.WeaponUID;
		m_mpManager.SendCmd(BreakWeaponCmd);
	}

	private void OnWeaponDestroy(Weapon w)
	{
        var DestroyWeaponCmd = CmdDesc.Get<CmdDestroyWeaponDesc>();
		DestroyWeaponCmd.WeaponUID = w.WeaponUID;
		m_mpManager.SendCmd(DestroyWeaponCmd);
	}
	
	private void OnWeaponMoveToBrokenList(Weapon w)
	{
        var WeaponMoveToBrokenListCmd = CmdDesc.Get<CmdWeaponMoveToBrokenListDesc>();
		WeaponMoveToBrokenListCmd.WeaponUID = w.WeaponUID;
		m_mpManager.SendCmd(WeaponMoveToBrokenListCmd);
	}

    /// <summary>
    /// Each session human gets its state, locomotion, weapon, hit and health handlers attached and
    /// is marked non-doll, which lets OnLock and OnUnlock sync it. OnHumanRemoved detaches the
    /// handlers in reverse order and calls base last.
    /// </summary>
    protected override void OnHumanAdded(CharacterHuman human)
    {
        base.OnHumanAdded(human);

        human.GetStateController().EventSetState += OnHumanSetState;

        human.GetLocomotion().GetModeNormal().EventMoveIdChanged += OnCharacterMoveIdChanged;

        human.GetLocomotion().GetModeFight().EventMPNextComboChanged += OnNextComboChanged;
        human.GetLocomotion().GetModeFight().EventMPGoToNextAction += OnGoToNextAction;
        human.GetLocomotion().GetModeFight().EventMPComboReset += OnComboReset;

        human.GetStateController().SetIsDoll(false);
        human.EvenMPChangeTargetDir += OnHumanChangeTargetDir;
        human.EventMPAttachWeapon += HumanAttachWeapon;
        human.EventMPDetachWeapon += HumanDetachWeapon;
		human.EventMPTakeHit += OnTakeHit;

        human.GetHealth().EventMPExtraHealthChange += OnHumanExtraHealthChanged;
        human.GetHealth().EventMPIncreaseHealth += OnHumanIncreaseHealth;
        human.GetHealth().EventMPOverIncreaseHealth += OnHumanOverIncreaseHealth;
    }

    protected override void OnHumanRemoved(CharacterHuman human)
    {
        human.GetHealth().EventMPExtraHealthChange -= OnHumanExtraHealthChanged;
        human.GetHealth().EventMPOverIncreaseHealth -= OnHumanOverIncreaseHealth;
        human.GetHealth().EventMPIncreaseHealth -= OnHumanIncreaseHealth;

		human.EventMPTakeHit -= OnTakeHit;
        human.EventMPDetachWeapon -= HumanDetachWeapon;
        human.EventMPAttachWeapon -= HumanAttachWeapon;
        human.EvenMPChangeTargetDir -= OnHumanChangeTargetDir;

        human.GetLocomotion().GetModeFight().EventMPComboReset -= OnComboReset;
        human.GetLocomotion().GetModeFight().EventMPGoToNextAction -= OnGoToNextAction;
        human.GetLocomotion().GetModeFight().EventMPNextComboChanged -= OnNextComboChanged;

        human.GetLocomotion().GetModeNormal().EventMoveIdChanged -= OnCharacterMoveIdChanged;

        human.GetStateController().EventSetState -= OnHumanSetState;
        base.OnHumanRemoved(human);
    }

	/// <summary>
	/// Both the trap and the character are sent as positions in TrapManager's and
	/// CharacterManager's lists.
	/// </summary>
	private void OnBind(Trap trap, Character bindChar)
	{
		var cmd = CmdDesc.Get<CmdTrapBindDesc>();
		cmd.TrapIndex = (byte)SingletonManual<TrapManager>.Instance.GetTraps().IndexOf(trap);
		cmd.CharacterIndex = (byte)SingletonManual<CharacterManager>.Instance.GetCharacters().IndexOf(bindChar);
		m_mpManager.SendCmd(cmd);
	}

	private void OnUnBind(Trap trap, Character unBindChar)
	{
		var cmd = CmdDesc.Get<CmdTrapUnbindDesc>();
		cmd.TrapIndex = (byte)SingletonManual<TrapManager>.Instance.GetTraps().IndexOf(trap);
		cmd.CharacterIndex = (byte)SingletonManual<CharacterManager>.Instance.GetCharacters().IndexOf(unBindChar);
		m_mpManager.SendCmd(cmd);
	}

	/// <summary>
	/// Catches without an initiator are not sent. Both characters are located in the same
	/// CharacterManager list, fetched once.
	/// </summary>
	private void OnCatch(Trap trap, Character catchChar, Character initiator)
	{
		if (initiator == null)
			return;

		var chars = SingletonManual<CharacterManager>.Instance.GetCharacters();
		var cmd = CmdDesc.Get<CmdTrapCatchDesc>();
		cmd.TrapIndex = (byte)SingletonManual<TrapManager>.Instance.GetTraps().IndexOf(trap);
		cmd.CharacterIndex = (byte)chars.IndexOf(catchChar);
		cmd.CharacterInitiatorIndex = (byte)chars.IndexOf(initiator);
		m_mpManager.SendCmd(cmd);
	}

	private void OnFree(Character freeChar)
	{
		var cmd = CmdDesc.Get<CmdTrapFreeDesc>();
		cmd.CharacterIndex = (byte)SingletonManual<CharacterManager>.Instance.GetCharacters().IndexOf(freeChar);
		m_mpManager.SendCmd(cmd);
	}

	/// <summary>
	/// Foothold state increases are sent unreliably, by trap position.
	/// </summary>
	private void OnFootholdIncreaseState(TrapFoothold trap)
	{
		var cmd = CmdDesc.Get<CmdFootholdIncreaseStateDesc>();
		cmd.TrapIndex = (byte)SingletonManual<TrapManager>.Instance.GetTraps().IndexOf(trap);
		m_mpManager.SendCmd(cmd, CmdSendMode.Unreliable);
	}

	/// <summary>
	/// Shutdown shows the kicked message from Tick; OnOkPressed returns to the main menu only for
	/// that message's OK button.
	/// </summary>
	private void OnServerShutdown()
	{
		lock (m_executeInMainThread) m_executeInMainThread.Enqueue(() =>
		{
            SingletonGameObject<MessageBoardManager>.Instance.SetActiveWithArgs(
                MessageBoardManager.Messages.MPKickedFromServer, OnOkPressed);
		});
	}
	
	private void OnOkPressed(MessageBoardManager.Messages msg, MessageBoardManager.MessageBoardState state)
	{
        if (msg == MessageBoardManager.Messages.MPKickedFromServer &&
			state == MessageBoardManager.MessageBoardState.OK_BUTTON)
		{
			MoveToMainMenu();
		}
	}

	/// <summary>
	/// The presser and the button are sent as positions in CharacterManager's and ButtonManager's
	/// lists.
	/// </summary>
	private void OnButtonSetActive(Button button, Character presser)
	{
		var cmd = CmdDesc.Get<CmdButtonSetActiveDesc>();
		cmd.CharacterIndex = (byte)SingletonManual<CharacterManager>.Instance.GetCharacters().IndexOf(presser);
		cmd.ButtonIndex = (byte)SingletonManual<ButtonManager>.Instance.GetButtons().IndexOf(button);
		m_mpManager.SendCmd(cmd);
	}
}
