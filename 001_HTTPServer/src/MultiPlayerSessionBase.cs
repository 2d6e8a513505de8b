/*
 * Holds the multiplayer session logic that the client sessions share. Lobby events spawn and tear
 * down proxy humans, and game-scene events become commands sent through the MultiPlayerManager.
 * Init and DeInit bracket the session: they subscribe to the lobby and load the booster shop
 * items. GameBegin and GameEnd bracket a match: GameBegin subscribes to character collection, HUD,
 * crowd and player-lock events, and GameEnd unsubscribes them in reverse order. Players are
 * resolved by treating the character manager's Humans list and the lobby's Players as parallel
 * lists that share one index. A registry maps player ids to connection GUIDs, and kills by Android
 * players grant a booster chosen from game state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORROTEC.MultiplayerCommands;
using UnityEngine;
using SM_NetworkCore;


public abstract class MultiPlayerSessionBase
{
    /// <summary>
    /// Raised from OnHumanAdded for each human collected during a match.
    /// </summary>
    public Action<CharacterHuman> EventHumanAdded;
    /// <summary>
    /// Raised with the human and the booster item id after a kill grants a booster.
    /// </summary>
    public Action<CharacterHuman, int> EventHumanGainedBooster;
    protected LobbyBase m_lobby;
    protected MultiPlayerManager m_mpManager;
    /// <summary>
    /// Set by GameBegin and cleared by GameEnd.
    /// </summary>
    bool m_gameBegan;
    /// <summary>
    /// Default cap returned by GetMaxPlayersCount; the PvP client overwrites it from its
    /// descriptor.
    /// </summary>
    protected int m_maxPlayerCount = 6;
    /// <summary>
    /// Maps player id to connection GUID; IsRegistered searches the values, so its cost grows with
    /// the number of registered users.
    /// </summary>
    private Dictionary<int, string> m_registeredUsers = new Dictionary<int, string>();

    public abstract string GetCurLevelName();
    public abstract void OnLevelLoaded(string level);

    protected MultiPlayerSessionBase(int arenaType, MultiPlayerManager.PeerType peerType)
    {
        ArenaType = arenaType;
        PeerType = peerType;
        AsyncContainer = new MultiPlayerAsync.AsyncControllerContainer();
    }

    #region Properties

    public int LocalPlayerId { get; set; }
    /// <summary>
    /// Reinterprets ArenaType as a level enum value with no range check.
    /// </summary>
    public GameManager.LevelType LevelType { get { return (GameManager.LevelType)ArenaType; } }
    /// <summary>
    /// Fetched from the character manager on every access, so the index lookups below always see
    /// its current order.
    /// </summary>
    public List<CharacterHuman> Humans { get { return SingletonManual<CharacterManager>.Instance.GetHumans(); } }
    public int ArenaType { get; set; }
    public MultiPlayerManager.PeerType PeerType { get; set; }
    public MultiPlayerAsync.AsyncControllerContainer AsyncContainer { get; private set; }

    #endregion

    #region Methods

    /// <summary>
    /// The derived constructor must assign m_lobby before this runs, because the three lobby
    /// subscriptions dereference it.
    /// </summary>
    public virtual void Init()
    {
        m_mpManager = SingletonGameObject<MultiPlayerManager>.Instance;

        m_lobby.EventPlayerAdded += OnPlayerAdded;
        m_lobby.EventPlayerRemoved += OnPlayerRemoved;
        m_lobby.EventPlayerUpdated += OnPlayerUpdated;

        
        // Keeps only Booster-group items; OnCharacterPunch picks from this list by index, so its
        // order and size decide which booster a kill yields.
        BoosterItems = Singleton<ShopManager>.Instance.GetMultiplayerShopItems(false).FindAll((ShopItem item) => { return item.m_group == ShopItem.Group.Booster; });
    }

    /// <summary>
    /// Must follow Init: BoosterItems is only created there, so calling this first dereferences
    /// null.
    /// </summary>
    public virtual void DeInit()
    {
        BoosterItems.Clear();

        m_lobby.EventPlayerAdded -= OnPlayerAdded;
        m_lobby.EventPlayerRemoved -= OnPlayerRemoved;
        m_lobby.EventPlayerUpdated -= OnPlayerUpdated;
    }

    public virtual void Tick()
    {
        AsyncContainer.Tick();
    }

    /// <summary>
    /// The local player's state controller must be a CharacterStateControllerPlayer; otherwise the
    /// lock subscription at the end dereferences null.
    /// </summary>
    public virtual void GameBegin()
    {
        m_gameBegan = true;

        SingletonManual<CharacterManager>.Instance.StartCharacterCollection(OnCharacterAdded, OnCharacterRemoved);

        SingletonManual<HudManager>.Instance.HUDMultiPlayerElement.EventClickSlot += OnBoosterSlotClick;
        SingletonManual<HudManager>.Instance.m_pauseMenu.EventMPMainMenuClicked += MoveToMainMenu;

        SingletonManual<CrowdManager>.Instance.EventOnTriumphRealTime += OnTriumph;

        var stateController = SingletonManual<CharacterManager>.Instance.GetPlayer().GetStateController() as CharacterStateControllerPlayer;
        stateController.EventMPWantLock += OnPlayerWantLock;
    }

    /// <summary>
    /// Unsubscribes in the reverse order of GameBegin, then records the battle end under the PvP
    /// game mode in the profile's real-time settings.
    /// </summary>
    public virtual void GameEnd()
    {
        var stateController = SingletonManual<CharacterManager>.Instance.GetPlayer().GetStateController() as CharacterStateControllerPlayer;
        stateController.EventMPWantLock -= OnPlayerWantLock;

        SingletonManual<CrowdManager>.Instance.EventOnTriumphRealTime -= OnTriumph;

        SingletonManual<HudManager>.Instance.m_pauseMenu.EventMPMainMenuClicked -= MoveToMainMenu;
        SingletonManual<HudManager>.Instance.HUDMultiPlayerElement.EventClickSlot -= OnBoosterSlotClick;

        SingletonManual<CharacterManager>.Instance.StopCharacterCollection(OnCharacterAdded, OnCharacterRemoved);
        m_gameBegan = false;

        SingletonGameObject<Profile>.Instance.GetRealTimeSettings().EndBattle(MultiPlayerManager.GameMode.PvP);
    }

    /// <summary>
    /// Turns the local player's lock-on request into a command that carries the target's player id,
    /// resolved through the current session.
    /// </summary>
    void OnPlayerWantLock(Target target)
    {
        CmdCharacterWantLockDesc desc = CmdDesc.Get<CmdCharacterWantLockDesc>();
        desc.TargetCharacterId = m_mpManager.GetCurSession().GetHumanId(target.GetCharacter() as CharacterHuman);
        m_mpManager.SendCmd(desc);
    }

    #region Helpers

	public LobbyBase GetLobby()
	{
		return m_lobby;
	}

	/// <summary>
	/// Maps a lobby player id to a lobby index and uses that index directly in Humans, which relies
	/// on both lists sharing one order; an index outside Humans throws ArgumentOutOfRangeException.
	/// </summary>
	public CharacterHuman GetHumanById(int playerId)
	{
		int index = m_lobby.GetPlayerIndex(playerId);
		return Humans[index];
	}

    public CharacterHuman GetHumanByIndex(int playerIndex)
    {
        return Humans[playerIndex];
    }

    /// <summary>
    /// Goes through GetPlayerInfo, so it returns the lobby id stored at the human's position in
    /// Humans.
    /// </summary>
    public int GetHumanId(CharacterHuman human)
    {
        PlayerInfo playerInfo = GetPlayerInfo(human);
        return playerInfo.Id;
    }

    public int GetHumanIndex(CharacterHuman human)
    {
        return Humans.IndexOf(human);
    }

    /// <summary>
    /// Converts id to human and back to index; the result equals the lobby index whenever the two
    /// lists are aligned.
    /// </summary>
    public int GetHumanIndexById(int playerId)
    {
        CharacterHuman human = GetHumanById(playerId);
        return GetHumanIndex(human);
    }

	/// <summary>
	/// IndexOf returns -1 for a human not in Humans, and the Players lookup then fails.
	/// </summary>
	public PlayerInfo GetPlayerInfo(CharacterHuman human)
	{
        return m_lobby.Players[Humans.IndexOf(human)];
	}

    /// <summary>
    /// Hard cast, so a non-human character throws InvalidCastException; only players whose game
    /// state is InGame can be killed.
    /// </summary>
    public bool CanKillHuman(Character character)
    {
        CharacterHuman human = (CharacterHuman)character;
        PlayerInfo playerInfo = GetPlayerInfo(human);
        return playerInfo.CurrentGameSate == PlayerInfo.GameState.InGame;
    }
	
	#endregion

	#region Private Methods

	/// <summary>
	/// Each new lobby player gets a disabled empty proxy human plus booster controllers, with the
	/// count controller bound to that player's PlayerInfo.
	/// </summary>
	protected virtual void OnPlayerAdded(PlayerInfo playerInfo)
    {
        if (SingletonManual<ScenarioManager>.TryInstance == null)//когда выменяемся сообщениями с сервером, закрывается сцена(вылет с Missing reference)
            return;
        
        CharacterHuman human = MPRespawn.PrepareEmptyProxyPlayer();
        CharacterHelper.Disable(human);

        SingletonManual<BoosterManager>.Instance.AddBoosterController(human);
        SingletonManual<BoosterManager>.Instance.AddBoosterCountController(human, new PlayerMPBoosterCountController(playerInfo));
    }

    protected virtual void OnPlayerUpdated(PlayerInfo playerInfo)
    {
    }

    /// <summary>
    /// Resolves the human by id first, then detaches it from the booster, distributor and character
    /// managers, and destroys its GameObject last.
    /// </summary>
    protected virtual void OnPlayerRemoved(PlayerInfo playerInfo)
    {
        if (SingletonManual<ScenarioManager>.TryInstance == null)//когда выменяемся сообщениями с сервером, закрывается сцена(вылет с Missing reference)
            return;
        
        CharacterHuman human = GetHumanById(playerInfo.Id);

        SingletonManual<BoosterManager>.Instance.RemoveBoosterCountController(human);
        SingletonManual<BoosterManager>.Instance.RemoveBoosterController(human);

        SingletonManual<Distributor>.Instance.DeregisterForce(human);
        SingletonManual<CharacterManager>.Instance.Deregister(human);

        UnityEngine.Object.Destroy(human.gameObject);
    }

    /// <summary>
    /// Fires when a dead human's move-down finishes and reports that human's player id.
    /// </summary>
    private void OnCharacterMoveDownComplete(CharacterHuman human)
    {
        CmdMoveDownCompleteDesc desc = CmdDesc.Get<CmdMoveDownCompleteDesc>();
        desc.PlayerWhomId = GetHumanId(human);
        m_mpManager.SendCmd(desc);
    }

    /// <summary>
    /// Both the slot index and the local player index are narrowed to byte, so values above 255
    /// wrap.
    /// </summary>
    private void OnBoosterSlotClick(int index)
    {
        CmdWantActivateBoosterDesc cmdAddBoosterDesc = CmdDesc.Get<CmdWantActivateBoosterDesc>();
        cmdAddBoosterDesc.BoosterIndex = (byte)index;
        cmdAddBoosterDesc.HumanIndex = (byte)MultiplayerHelper.GetLocalIndex();
        m_mpManager.SendCmd(cmdAddBoosterDesc);
    }

    /// <summary>
    /// Identifies who triumphed by the lobby's local player index, not by a Humans index.
    /// </summary>
    private void OnTriumph()
    {
        MultiPlayerManager mpManager = SingletonGameObject<MultiPlayerManager>.Instance;
        CmdTriumphDesc desc = CmdDesc.Get<CmdTriumphDesc>();
        desc.PlayerIndex = mpManager.GetCurSession().GetLobby().GetLocalPlayerIndex();
        mpManager.SendCmd(desc);
    }

    protected void MoveToMainMenu()
    {
        m_mpManager.GameEnd();
    }

    /// <summary>
    /// Only CharacterHuman is supported; the return keeps non-humans away from OnHumanAdded even if
    /// the assertion does not stop execution.
    /// </summary>
    protected virtual void OnCharacterAdded(Character character)
    {
        CharacterHuman human = character as CharacterHuman;

        if (human == null)
        {
            Assert.Throw("Non-CharacterHuman characters not supported in RT multiplayer");
            return;
        }

        OnHumanAdded(human);
    }

    protected virtual void OnCharacterRemoved(Character character)
    {
        CharacterHuman human = character as CharacterHuman;

        if (human == null)
        {
            Assert.Throw("Non-CharacterHuman characters not supported in RT multiplayer");
            return;
        }

        OnHumanRemoved(human);
    }
        
    /// <summary>
    /// OnHumanRemoved undoes both subscriptions made here, and the character manager reaches it
    /// through OnCharacterRemoved.
    /// </summary>
    protected virtual void OnHumanAdded(CharacterHuman human)
    {
        human.GetLocomotion().GetModeDead().EventCharacterMoveDownComplete += OnCharacterMoveDownComplete;
        EventHumanAdded.SafeInvoke(human);

        human.EventCharacterPunch += OnCharacterPunch;
    }

    protected virtual void OnHumanRemoved(CharacterHuman human)
    {
        human.EventCharacterPunch -= OnCharacterPunch;
        human.GetLocomotion().GetModeDead().EventCharacterMoveDownComplete -= OnCharacterMoveDownComplete;
    }

    #endregion

    /// <summary>
    /// Gets the connection GUID for the id and checks whether any registered user holds it, so the
    /// match is by GUID and not by dictionary key.
    /// </summary>
    public bool IsRegistered(int playerId)
    {
        string uniqId = m_mpManager.Connection.GetGUID(playerId);
        return m_registeredUsers.ContainsValue(uniqId);
    }

    /// <summary>
    /// Strict comparison: with a limit of 6, a count of 5 allows one more player and a count of 6
    /// does not.
    /// </summary>
    public bool CanAddNewPlayer()
    {
        return m_mpManager.GetPlayersLimit() > m_mpManager.GetPlayersCount();
    }

    public int GetMaxPlayersCount()
    {
        return m_maxPlayerCount;
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException when the id is already registered.
    /// </summary>
    public void RegisterUser(string uniqId, int id)
    {
        m_registeredUsers.Add(id, uniqId);
    }

    /// <summary>
    /// Removing an id that was never registered does nothing.
    /// </summary>
    public void DeregisterUser(int id)
    {
        m_registeredUsers.Remove(id);
    }

    /// <summary>
    /// This base version asserts and returns an empty list, so sessions that track progress must
    /// override it.
    /// </summary>
    public virtual List<PlayerProgress> GetPlayerProgresses()
    {
        Assert.Throw("Not allow GetPlayerProgresses from not PVP Server");
        return new List<PlayerProgress>();
    }

    /// <summary>
    /// Acts only on killing blows: while the target is still alive it returns at once, and only
    /// attackers whose player platform is Android receive a booster.
    /// </summary>
    void OnCharacterPunch(Character attacker, Character target, Punchable.PunchInfo punchInfo)
    {
        if (target.GetHealth().IsAlive())
        {
            return;
        }

        CharacterHuman human = attacker as CharacterHuman;

        CharacterHuman humanTarget = target as CharacterHuman;


        PlayerInfo playerInfo = GetPlayerInfo(human);

        if (playerInfo.Platform != PlayerInfo.PlatformType.Android)
        {
            return;
        }

        // BoosterItems must be non-empty here, because the modulo would divide by zero; for
        // example, a result of 7 with 4 items picks index 3.
        int randomNumber = GetPseudoRandomNumber(human, humanTarget, punchInfo);
        int itemIndex = randomNumber % BoosterItems.Count;

        ShopItem item = BoosterItems[itemIndex];//рандом бустер

        IBoosterCountController boosterCountController = SingletonManual<BoosterManager>.Instance.GetBoosterCountController(human);
        boosterCountController.IncCount(item.m_id);

        EventHumanGainedBooster.SafeInvoke(human, item.m_id);
    }


    /// <summary>
    /// Sums target state into a deterministic number instead of using a random generator. Example:
    /// both immunity values 0, punch type 2, weapons in both hands (+2) and player id 3 give 7.
    /// </summary>
    int GetPseudoRandomNumber(CharacterHuman attacker, CharacterHuman target, Punchable.PunchInfo punchInfo)
    {
        int result = (int)target.ArmsImmune;
        result += (int)target.BoosterArmsImmune;

        result += (int)punchInfo.m_type;

        result += target.GetWeaponLeft() != null ? 1 : 0;
        result += target.GetWeaponRight() != null ? 1 : 0;

        result += GetHumanId(target);

        return result;
    }

    private List<ShopItem> BoosterItems { get; set; }
	#endregion
}
