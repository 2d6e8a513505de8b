using System;
using UnityEngine;

/// <summary>
/// The frontend's screens as designed, their Init and their registration under their Panels
/// values, and the calls other parts of the game make to particular screens.
/// </summary>
public partial class FrontendManager
{
    [SerializeField]
    private FEMainMenu m_mainMenu;
    [SerializeField]
    private FEMainMenuFree m_mainMenuFree;
    [SerializeField]
    private FEBunnerScreenFree m_bunnerScreenFree;
    [SerializeField]
    private CharacterScreen m_characterScreen;
    [SerializeField]
    private OptionsMenu m_optionsMenu;
    [SerializeField]
    private HelpScreen m_helpScreen;
    [SerializeField]
    private MultiplayerMenu m_multiplayerMenu;
    [SerializeField]
    private RealtimeMenu m_realtimeMenu;
    [SerializeField]
    private TimeshiftMenu m_timeshiftMenu;
    [SerializeField]
    private LeaderBoardScreen m_leaderBoardScreen;
    [SerializeField]
    private LeaderBoardScreenFree m_leaderBoardScreenFree;
    [SerializeField]
    private HallOfFameScreen m_hallOfFameScreen;
    [SerializeField]
    private FacebookFriendsScreen m_friendsScreen;
    [SerializeField]
    private FacebookGifts m_giftsScreen;
    [SerializeField]
    private FacebookInviteScreen m_inviteScreen;
    [SerializeField]
    private FriendsMatchScreen m_friendsMatchScreen;
    [SerializeField]
    private PregameMacler m_pregameMacler;
    [SerializeField]
    private WorkshopScreen m_workshopScreen;

    partial void InitScreens(Atlas baseAtlas, Atlas newAtlas)
    {
        if (m_mainMenu != null) { m_mainMenu.Init(baseAtlas, newAtlas); RegisterPanel(Panels.MainMenu, m_mainMenu); }
        if (m_mainMenuFree != null) { m_mainMenuFree.Init(baseAtlas, newAtlas); RegisterPanel(Panels.MainMenuFree, m_mainMenuFree); }
        if (m_bunnerScreenFree != null) { m_bunnerScreenFree.Init(baseAtlas); RegisterPanel(Panels.BunnerScreenFree, m_bunnerScreenFree); }
        if (m_characterScreen != null)
        {
            m_characterScreen.Init(baseAtlas);
            RegisterPanel(Panels.CharacterScreen, m_characterScreen);
            RegisterPanel(Panels.IngameCharacterScreen, m_characterScreen);
        }
        if (m_optionsMenu != null)
        {
            m_optionsMenu.Init(baseAtlas, newAtlas);
            RegisterPanel(Panels.Options, m_optionsMenu);
            RegisterPanel(Panels.Graphics, m_optionsMenu);
            RegisterPanel(Panels.Credits, m_optionsMenu);
        }
        if (m_helpScreen != null) { m_helpScreen.Init(baseAtlas); RegisterPanel(Panels.HelpScreen, m_helpScreen); }
        if (m_multiplayerMenu != null) { m_multiplayerMenu.Init(baseAtlas); RegisterPanel(Panels.Multiplayer, m_multiplayerMenu); }
        if (m_realtimeMenu != null) { m_realtimeMenu.Init(baseAtlas, newAtlas); RegisterPanel(Panels.RealtimeScreen, m_realtimeMenu); }
        if (m_timeshiftMenu != null) { m_timeshiftMenu.Init(baseAtlas, newAtlas); RegisterPanel(Panels.TimeshiftScreen, m_timeshiftMenu); }
        if (m_leaderBoardScreen != null) { m_leaderBoardScreen.Init(baseAtlas); RegisterPanel(Panels.LeaderBoardScreen, m_leaderBoardScreen); }
        if (m_leaderBoardScreenFree != null) { m_leaderBoardScreenFree.Init(baseAtlas); RegisterPanel(Panels.LeaderBoardScreenFree, m_leaderBoardScreenFree); }
        if (m_hallOfFameScreen != null) { m_hallOfFameScreen.Init(baseAtlas, newAtlas); RegisterPanel(Panels.HallOfFame, m_hallOfFameScreen); }
        if (m_friendsScreen != null) { m_friendsScreen.Init(baseAtlas); RegisterPanel(Panels.FriendsScreen, m_friendsScreen); }
        if (m_giftsScreen != null) { m_giftsScreen.Init(baseAtlas); RegisterPanel(Panels.GiftsScreen, m_giftsScreen); }
        if (m_inviteScreen != null) { m_inviteScreen.Init(baseAtlas); RegisterPanel(Panels.InviteScreen, m_inviteScreen); }
        if (m_friendsMatchScreen != null) { m_friendsMatchScreen.Init(baseAtlas, newAtlas); RegisterPanel(Panels.FriendsMatchScreen, m_friendsMatchScreen); }
        if (m_pregameMacler != null) { m_pregameMacler.Init(baseAtlas); RegisterPanel(Panels.Macler, m_pregameMacler); }
        if (m_workshopScreen != null)
        {
            m_workshopScreen.Init(baseAtlas);
            RegisterPanel(Panels.Workshop, m_workshopScreen);
            RegisterPanel(Panels.IngameWorkshopScreen, m_workshopScreen);
        }
    }

    public FEMainMenu MainMenu
    {
        get { return m_mainMenu; }
    }

    public OptionsMenu GetOptionsMenu()
    {
        return m_optionsMenu;
    }

    public RealtimeMenu GetRealTimeScreen()
    {
        return m_realtimeMenu;
    }

    public HallOfFameScreen GetHallOfFameScreen()
    {
        return m_hallOfFameScreen;
    }

    public CharacterScreen GetCharacterScreen()
    {
        return m_characterScreen;
    }

    public WorkshopScreen GetWorkshopScreen()
    {
        return m_workshopScreen;
    }

    public void AddKollhidSwordInShopScreen()
    {
        if (m_workshopScreen != null)
        {
            m_workshopScreen.AddKollhidSword();
        }
    }

    public void AddShopItemInInventoryInShopScreen(int itemId)
    {
        if (m_workshopScreen != null)
        {
            m_workshopScreen.AddShopItemInInventory(itemId);
        }
    }

    public void SynchronizeAfterProfileLoaded()
    {
        if (m_optionsMenu != null)
        {
            m_optionsMenu.SynchronizeAfterProfileLoaded();
        }
    }

    public void DeInitPregameMacler()
    {
        if (m_pregameMacler != null)
        {
            m_pregameMacler.DeInit();
        }
    }

    /// <summary>
    /// A realtime fight starts from the menu: the trader screen opens for the arena first.
    /// </summary>
    public void OnPlayRealTime(GameManager.LevelType levelType)
    {
        if (m_pregameMacler == null)
        {
            SingletonGameObject<GameManager>.Instance.PlayMultiPlayer();
            return;
        }
        m_pregameMacler.SetLevel((int)levelType, GameManager.State.MPRealTimeMode);
        OnButtonPressed(Panels.Macler, SoundType.MoveForward);
    }

    /// <summary>
    /// The hall of fame opens when the player's hall waits for its upgrade.
    /// </summary>
    public void CheckHallOfFame()
    {
        if (SingletonGameObject<Profile>.Instance.GetOnlineSetting().GetHallOfFame().IsNeedUpgrade && m_hallOfFameScreen != null)
        {
            OnButtonPressed(Panels.HallOfFame, SoundType.MoveForward);
        }
    }

    /// <summary>
    /// Asks for a rating once the settings say it is time.
    /// </summary>
    public void CheckRateMessageShow()
    {
        CurrentSettings settings = SingletonGameObject<Profile>.Instance.GetCurrentSettings();
        if (settings.GetNeedShowRateMessage())
        {
            settings.SetNeedShowRateMessage(false);
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.RateUs, 0, 0, OnRateUs);
        }
    }

    private void OnRateUs(MessageBoardManager.Messages message, MessageBoardManager.MessageBoardState state)
    {
        if (state == MessageBoardManager.MessageBoardState.Ok)
        {
            SingletonGameObject<Profile>.Instance.GetCurrentSettings().SetNeedShowRateMessage(false);
        }
    }

    /// <summary>
    /// The answer to the trial's "buy the full game" board: yes opens the purchase.
    /// </summary>
    public void OnTrialBuyFullGamePressed(MessageBoardManager.Messages message, MessageBoardManager.MessageBoardState state)
    {
        if (state == MessageBoardManager.MessageBoardState.Ok)
        {
            TrialApplicationManager.PurchaseApp();
        }
    }

    /// <summary>
    /// The main menu cutscene is over: the first panel shows with its buttons.
    /// </summary>
    public void ActiveFromCutscene()
    {
        OnButtonsShow();
        if (m_curPanel == Panels.Number)
        {
            StartFrontend(m_firstPanel);
        }
    }
}
