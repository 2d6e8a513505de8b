/*
 * Runs the front-end main menu panel. It adds social, leaderboard, gift and banner buttons to the
 * base panel's button list. Each frame it ticks and draws them and turns presses into panel
 * requests to the listener, opened web pages or message boxes. Four account dialog boxes are
 * borrowed from the options menu's account screen. While one of them, the message board or the
 * actions screen is up, that item takes over Tick, Draw or Back in place of the menu. Init must
 * run before OnStart, Tick, Draw or Back, because those read the fields and properties it fills.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using HTTPServer;
using UnityEngine;
using Debug = UnityEngine.Debug;
[System.Serializable]
public class FEMainMenu : FrontendPanel
{
    /// <summary>
    /// Side buttons kept outside m_buttons; each one is initialised in Init, ticked in Tick and has
    /// its touch reset in OnStart.
    /// </summary>
    [SerializeField] private ButtonOneState m_gameCenterLeaderBoardsButton;
    [SerializeField] private ButtonOneState m_gameCenterAchievementsButton;
    [SerializeField] private ButtonOneState m_friendsButton;
    [SerializeField] private ButtonOneState m_twitterButton;
    [SerializeField] private ButtonOneState m_faceBookButton;
    [SerializeField] private ButtonOneState m_giftsButton;
    [SerializeField] private ButtonOneState m_chinaTelecomMoreGamesButton;

    /// <summary>
    /// Banner button and its label, set up from a separate atlas in InitAnimatedBunner and drawn
    /// together in DrawAnimatedBunner.
    /// </summary>
    [SerializeField] private FrontendAnimatedButton m_bunnerAnimated = new FrontendAnimatedButton();
    [SerializeField] private HUDLabelWithShadow m_bunnerAnimatedLabel = new HUDLabelWithShadow();

    [SerializeField] private string m_chineTelecmMoreGamesURI = "http://www.play.cn";

    #region "China specific PVP objects"

    /// <summary>
    /// Inspector-set replacements that PrepareForChinaTelecom writes into the menu button list; its
    /// signature labels are initialised there.
    /// </summary>
    [SerializeField] private FrontendButton m_tutorialButtonChinaPVP;
    [SerializeField] private FrontendButton m_multiplayerButtonChinaPVP;
    [SerializeField] private FrontendButton m_signatureChinaPVP;
    [SerializeField] private List<HUDLabel> m_signatureLabelsChinaPVP;

    #endregion

    [SerializeField]
    private List<HUDLabel> m_chinaTelecomSignatureLabels;


    /// <summary>
    /// Cached singleton set in Init. While its IsActive is true, Tick hands the frame to it and
    /// Draw skips the account boxes.
    /// </summary>
    MessageBoardManager m_messageBoardManager;
    /// <summary>
    /// Set through SetShowNetworkMessage. OnStart reads it once, clears it and shows the
    /// first-connect unreachable message, so the message appears a single time per request.
    /// </summary>
    bool m_showNetworkMessage;

    /// <summary>
    /// Both are found by name in Init. The buy button's visibility follows the trial flag on every
    /// Tick that isn't blocked by the actions screen; the exit button is hidden at Init.
    /// </summary>
    FrontendButton m_trialBuyFullGame;
    FrontendButton m_exitGame;


    public FEMainMenu()
    {
        
    }

    [Conditional("DEBUG_LOG_MAIN_MENU")]
    void Log(string message)
    {
    }

    /// <summary>
    /// Looks up the two named buttons before base.Init runs. LINQ First throws if no button has
    /// that name. It then initialises the side buttons and borrows the account boxes from the
    /// options menu, so FrontendManager must already hold that menu.
    /// </summary>
    public override void Init(Atlas atlas)
    {
        m_trialBuyFullGame = m_buttons.GetButtons().First(t => t.GetName() == "btn_buy_full_game");
        m_trialBuyFullGame.SetVisible(TrialApplicationManager.IsOnAppTrial);

        m_exitGame = m_buttons.GetButtons().First(t => t.GetName() == "btn_exit_game");
        m_exitGame.SetVisible(false);

        base.Init(atlas);

        m_gameCenterLeaderBoardsButton.Init(atlas);
        m_gameCenterAchievementsButton.Init(atlas);
        m_friendsButton.Init(atlas);
        m_twitterButton.Init(atlas);
        m_faceBookButton.Init(atlas);
        m_giftsButton.Init(atlas);
        m_chinaTelecomMoreGamesButton.Init(atlas);

        OptionsMenu opscreen = FrontendManager.Instance().GetOptionsMenu();

        this.AccountOptions = opscreen.AccountOptions;

        this.AccountLoginBox = AccountOptions.LoginBox;
        this.AccountBindEmailBox = AccountOptions.BindEmailBox;
        this.AccountForgotPasswordBox = AccountOptions.ForgotPasswordBox;
        this.RegisterAndBindMailBox = AccountOptions.RegisterAndBindMailBox;

        m_giftsButton.SetVisible(false);
        m_friendsButton.SetVisible(false);

        // Creates the actions screen singleton that Tick, Draw and OnStart later reach through
        // Instance.
        SingletonGameObject<ActionsScreen>.InitInstance();
        m_messageBoardManager = SingletonGameObject<MessageBoardManager>.Instance;
    }
    
    /// <summary>
    /// The base panel uses baseAtlas; the banner and its label are built from bunnerAtlas after the
    /// rest of the panel.
    /// </summary>
    public void Init(Atlas baseAtlas,Atlas bunnerAtlas )
    {
        Init(baseAtlas);
        InitAnimatedBunner(bunnerAtlas);
    }

    private void InitAnimatedBunner(Atlas bunnerAtlas)
    {
        m_bunnerAnimated.Init(bunnerAtlas);
        m_bunnerAnimatedLabel.Init();
        // The label's own rect is passed through the banner's GetRelativeRect and stored back, so
        // its final placement depends on the banner's rect.
        Rect bannerLabelRect = m_bunnerAnimated.GetRelativeRect(m_bunnerAnimatedLabel.GetRect());
        m_bunnerAnimatedLabel.SetRect(bannerLabelRect);
    }

    public override List<ISelectableItem> GetSelectableItems()
    {
        // Appends five side buttons after the base panel's selectable items, in the order shown.
        List<ISelectableItem> items = base.GetSelectableItems();

        items.Add(m_gameCenterAchievementsButton);
            items.Add(m_friendsButton);
            items.Add(m_twitterButton);
            items.Add(m_faceBookButton);
            items.Add(m_gameCenterLeaderBoardsButton);
        return items;
    }

    public override void Tick(float delta)
    {
        // While the actions screen is shown, the panel ticks through the two-argument overload
        // with false, and only the message board also ticks. The trial-button refresh, the account
        // boxes, the side buttons and the banner are all skipped.
        if (SingletonGameObject<ActionsScreen>.Instance.IsVisible())
        {
            Tick(delta, false);

            if (m_messageBoardManager.IsActive())
                m_messageBoardManager.Tick();
            return;
        }

        m_trialBuyFullGame.SetVisible(TrialApplicationManager.IsOnAppTrial);
		
        base.Tick(delta);


        // Priority chain after base.Tick: message board, then the forgot-password, bind-email,
        // login and register boxes. The first active one ticks alone, and the side buttons and
        // banner wait until none is showing.
        if (m_messageBoardManager.IsActive())
        {
            m_messageBoardManager.Tick();
            return;
        }

        if (AccountForgotPasswordBox.IsVisible())
        {
            AccountForgotPasswordBox.Tick();
            return;
        }

        if (AccountBindEmailBox.IsVisible())
        {
            AccountBindEmailBox.Tick();
            return;
        }

        if (AccountLoginBox.IsVisible())
        {
            AccountLoginBox.Tick();
            return;
        }

        if (RegisterAndBindMailBox.IsVisible())
        {
            RegisterAndBindMailBox.Tick();
            return;
        }

        m_gameCenterLeaderBoardsButton.Tick();
        m_gameCenterAchievementsButton.Tick();
        m_friendsButton.Tick();
        m_twitterButton.Tick();
        m_faceBookButton.Tick();
        m_giftsButton.Tick();
        m_chinaTelecomMoreGamesButton.Tick();

        TickAnimatedBunner();
    }

    private void TickAnimatedBunner()
    {
        m_bunnerAnimated.Tick();
    }

    public override void Draw()
    {
        if (!m_active)
        {
            return;
        }
        // The logout request runs only when the board's Draw returns true and its state is OK. A
        // confirmed Facebook logout message then logs out and sends a Default/MoveForward request.
        if (m_messageBoardManager.Draw() && m_messageBoardManager.GetMessageState() == MessageBoardManager.MessageBoardState.OK)
        {
            switch (m_messageBoardManager.GetMessageType())
            {
                case MessageBoardManager.Messages.FacebookLogoutMessage:
                    SingletonGameObject<SNManager>.Instance.Logout();
                    m_listener.CallMethod(i => i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward));
                    break;
            }

        }

        // An open account box is drawn alone and ends this frame's drawing. This happens only when
        // no message board, actions screen or waiting indicator is up; otherwise drawing falls
        // through to the menu below.
        if (!m_messageBoardManager.IsActive())
        {
            if (!SingletonGameObject<ActionsScreen>.Instance.IsVisible())
            {
                if (!SingletonGameObject<WaitingManager>.Instance.IsActive())
                {
                    if (AccountForgotPasswordBox.IsVisible())
                    {
                        AccountForgotPasswordBox.Draw();
                        return;
                    }

                    if (AccountBindEmailBox.IsVisible())
                    {
                        AccountBindEmailBox.Draw();
                        return;
                    }

                    if (AccountLoginBox.IsVisible())
                    {
                        AccountLoginBox.Draw();
                        return;
                    }

                    if (RegisterAndBindMailBox.IsVisible())
                    {
                        RegisterAndBindMailBox.Draw();
                        return;
                    }
                }
            }
        }

        // Buttons are still drawn while this is false, but their presses are ignored. Example:
        // during Hide m_isHiding is true, so a leaderboard press this frame does nothing.
        bool isAvailablePress = !m_isHiding && !SingletonGameObject<WaitingManager>.Instance.IsActive();

        // Draw is first in the && chain, so the button renders every frame. The reachability check
        // (passed true) runs only after a press that is allowed.
        if (m_friendsButton.Draw() && isAvailablePress && SingletonGameObject<MessageBoardManager>.Instance.CheckInternetReachability(true))
        {
            if (SingletonGameObject<SNManager>.Instance.IsSessionValid())
            {
                Hide();
                // When new gifts are pending, the friends press opens the gifts screen instead of
                // the friends screen. Both branches follow with a Default/MoveForward request.
                if (SingletonGameObject<SNManager>.Instance.GetNewGifts().Length > 0)
                {
                    m_listener.CallMethod(i => i.OnButtonPressed(FrontendManager.Panels.GiftsScreen, FrontendManager.SoundType.LettersOut));
                    m_listener.CallMethod(i => i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward));
                }
                else
                {
                    m_listener.CallMethod(i => i.OnButtonPressed(FrontendManager.Panels.FriendsScreen, FrontendManager.SoundType.LettersOut));
                    m_listener.CallMethod(i => i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward));
                }
            }
            else
            {
                SingletonGameObject<SNManager>.Instance.Login(null);
            }
        }

        // The gifts button is drawn only while GetNewGifts is non-empty, and its press result is
        // not acted on.
        if (SingletonGameObject<SNManager>.Instance.GetNewGifts().Length > 0)
        {
            m_giftsButton.Draw();
        }
        if (m_gameCenterLeaderBoardsButton.Draw())
        {
            if (isAvailablePress)
            {
                Singleton<GameCenterManager>.Instance.ShowLeaderboard();
            }
        }

        if (m_gameCenterAchievementsButton.Draw())
        {
            if (isAvailablePress)
            {
                Singleton<GameCenterManager>.Instance.ShowAchievements();
            }
        }

        if (m_twitterButton.Draw() && isAvailablePress && SingletonGameObject<MessageBoardManager>.Instance.CheckInternetReachability(true))
        {
            Application.OpenURL("https://twitter.com/example_studio");
        }

        // If the user is not logged in, this logs in and shows the site. If the user is logged in,
        // it raises the logout confirmation message, which the check at the top of Draw handles
        // once it returns OK.
        if (m_faceBookButton.Draw() && isAvailablePress && SingletonGameObject<MessageBoardManager>.Instance.CheckInternetReachability(true))
        {
            if (!SingletonGameObject<SNManager>.Instance.IsLoggedIn())
            {
                SingletonGameObject<SNManager>.Instance.LoginAndShowSite();
            }
            else
            {
                SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.FacebookLogoutMessage);
            }
        }

        // Index 0 of the button list gets its switching turned off once story progress reports
        // game over.
        bool switchingEnabled = !SingletonGameObject<Profile>.Instance.GetStoryProgress().IsGameOver();
        m_buttons.GetButtons()[0].SetSwitching(switchingEnabled);
        // m_buttons.Draw gives the pressed index, or -1 for none. The switch maps each index to a
        // destination, so changing the button order changes which action runs.
        var selectedItem = m_buttons.Draw();

        if (selectedItem != -1 && isAvailablePress)
        {
            switch (selectedItem)
            {
                case 0: //SINGLE PLAYER
                    Hide();
                    m_listener.CallMethod(i => i.OnButtonPressed(FrontendManager.Panels.Single,
                        FrontendManager.SoundType.LettersOut));
                    m_listener.CallMethod(i => i.OnButtonPressed(FrontendManager.Panels.Default,
                        FrontendManager.SoundType.MoveForward));
                    break;
                case 1: //MULTI PLAYER
                    GoToMultiplayerScreen();
                    break;
                case 2: //OPTIONS
                    Hide();
                    m_listener.CallMethod(i => i.OnButtonPressed(FrontendManager.Panels.Options,
                        FrontendManager.SoundType.LettersOut));
                    m_listener.CallMethod(i => i.OnButtonPressed(FrontendManager.Panels.Default,
                        FrontendManager.SoundType.MoveForward));
                    break;
                // Unlike the other panel changes, the banner screen request sends no follow-up
                // Default request.
                case 3: //BUNNER
                    Hide();
                    m_listener.CallMethod(i => i.OnButtonPressed(FrontendManager.Panels.BunnerScreenFree,
                        FrontendManager.SoundType.LettersOut));
                    break;
                case 4: //LEAVE
                    ExitUI();
                    break;
            }
        }
        
        // Drawn after the menu buttons and before the actions screen and waiting indicator, so
        // those come later in the frame's draw order.
        DrawAnimatedBunner(isAvailablePress);


        SingletonGameObject<ActionsScreen>.Instance.Draw();
        SingletonGameObject<WaitingManager>.Instance.Draw();

        m_joystickKeyboardHelpButton.DrawWithText();
    }

    /// <summary>
    /// A banner press opens a web page only when presses are allowed. The label is drawn after the
    /// banner, every frame, whether or not it was pressed.
    /// </summary>
    private void DrawAnimatedBunner(bool isAvailablePress)
    {
        if (m_bunnerAnimated.Draw() && isAvailablePress)
        {
            Application.OpenURL("http://studio.example/blog");
        }
        m_bunnerAnimatedLabel.Draw();
    }

    /// <summary>
    /// Shows the exit confirmation. The callback restarts the menu buttons on any result and, on
    /// OK, kills the current process at once.
    /// </summary>
    public void ExitUI()
    {
        SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.ExitGame, 0, 0,
            (messages, status) =>
            {
                m_buttons.OnStart();
                if (status == MessageBoardManager.MessageBoardState.OK)
                {
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            });
    }


    /// <summary>
    /// Message callback for a tutorial prompt. OK hides the frontend character, hides the panel and
    /// starts the free tutorial. Cancel advances story progress to the next level and goes on to
    /// the multiplayer checks.
    /// </summary>
    private void OnFreePlayTutorialPressed(MessageBoardManager.Messages msg, MessageBoardManager.MessageBoardState state)
    {
        if (state == MessageBoardManager.MessageBoardState.OK)
        {
            SingletonGameObject<CharacterManagerFrontend>.Instance.OnOffVisible(false);
            Hide();
            SingletonGameObject<GameManager>.Instance.PlayTutorialFree();
        }
        else if (state == MessageBoardManager.MessageBoardState.Cancel)
        {            
            SingletonGameObject<Profile>.Instance.GetStoryProgress().UpdateNextLevel();
            this.GoToMultiplayerScreen();
        }
    }

    /// <summary>
    /// Checks run in this order: trial build, then no account or an unnamed account without email,
    /// then no email, then unconfirmed email, and only then the Multiplayer panel. Example: an
    /// account that is named and has an email but MailConfirmed false goes through a login
    /// round-trip that rereads the flag.
    /// </summary>
    private void GoToMultiplayerScreen()
    {
        
        if (TrialApplicationManager.IsOnAppTrial)
        {
            Start();
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.TrialBuyFullGameForMP, 0, 0,
                FrontendManager.Instance().OnTrialBuyFullGamePressed);
        }
        else if (SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId == -1 || (!SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerNamed && string.IsNullOrEmpty(SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerEmail)))
        {
            // Here and in OnStart, a PlayerId of -1 is treated as having no account.
            // m_buttons.OnStart is called because the press was used up without leaving the menu.
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.OnlyRegisteredUsersCanPlayMultiplayer, 0, 0, OnMessageBoard);
            m_buttons.OnStart();
        }
        else if (string.IsNullOrEmpty(SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerEmail))
        {
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.MailNotBindedYet, 0, 0, OnMessageBoard);
            m_buttons.OnStart();
        }
        else if (!SingletonGameObject<Profile>.Instance.GetOnlineSetting().MailConfirmed)
        {
            // Shows the waiting indicator, which also turns isAvailablePress off in Draw, until
            // the login callback turns it off again.
            SingletonGameObject<WaitingManager>.Instance.SetActive(true);
            SingletonGameObject<Profile>.Instance.GetOnlineSetting().Login((error) =>
                {
                    SingletonGameObject<WaitingManager>.Instance.SetActive(false);
                    if (error != HTTPServer.Error.None)
                    {
                        m_buttons.OnStart();
                        SingletonGameObject<MessageBoardManager>.Instance.SetActive(
                            MessageBoardManager.Messages.NetworkNotReachable);
                    }
                    else if (!SingletonGameObject<Profile>.Instance.GetOnlineSetting().MailConfirmed)
                    {
                        m_buttons.OnStart();
                        SingletonGameObject<MessageBoardManager>.Instance.SetActive(
                            MessageBoardManager.Messages.MailNotConfirmedYet, 0, 0, OnMessageBoard);
                    }
                    else
                    {
                        // Re-enters the checks from the top. With MailConfirmed now true, it falls
                        // through to the final branch and opens the Multiplayer panel.
                        GoToMultiplayerScreen();
                    }
                });
        }
        else
        {
            Hide();
            m_listener.CallMethod(i => i.OnButtonPressed(FrontendManager.Panels.Multiplayer, FrontendManager.SoundType.LettersOut));
            m_listener.CallMethod(i => i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward));
        }
    }

    /// <summary>
    /// Callback for the three multiplayer messages. Only an OK state acts; other states and other
    /// message types do nothing.
    /// </summary>
    private void OnMessageBoard(MessageBoardManager.Messages msg, MessageBoardManager.MessageBoardState state)
    {
        switch (msg)
        {
            case MessageBoardManager.Messages.OnlyRegisteredUsersCanPlayMultiplayer:
                if (state.IsOk())
                {
                    RegisterAndBindMailBox.SetVisible(true);
                    
                }
                break;
            case MessageBoardManager.Messages.MailNotBindedYet:
                if (state.IsOk())
                {
                    AccountBindEmailBox.SetVisible(true);
                }
                break;
            case MessageBoardManager.Messages.MailNotConfirmedYet:
                if (state.IsOk())
                {
                    // Asks the server to resend the confirmation mail for the stored PlayerId. The
                    // result arrives in OnConfirmationResended.
                    HTTPServer.Authentication.ResendConfirmEmail(SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId, OnConfirmationResended);
                }
                break;
        }
    }

    private void OnConfirmationResended(HTTPServer.Error error)
    {
        if (error.IsNone())
        {
            // On success, the player's stored email is passed as the message argument; any error
            // shows the not-resent message.
            SingletonGameObject<MessageBoardManager>.Instance.SetActiveWithArgs(MessageBoardManager.Messages.ResendedConfirmationMail, null, SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerEmail);
        }
        else
        {
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.NotResendedConfirmationMail);
        }
    }

    /// <summary>
    /// Initialises the achievement and banner managers and runs the license check before
    /// base.OnStart. It then resets touches, refreshes user data and promotions, and shows the
    /// actions screen. The menu buttons stay disabled until its close callback ActionScreensClosed
    /// re-enables them.
    /// </summary>
    public override void OnStart()
    {
        SingletonGameObject<AchievementManager>.InitInstance();
        Singleton<BunnersManager>.InitInstance();
        Singleton<SecurityManager>.Instance.CheckLicense();
        
        base.OnStart();
        SingletonGameObject<CharacterManagerFrontend>.Instance.OnOffVisible(false);
        m_gameCenterLeaderBoardsButton.ResetTouch();
        m_gameCenterAchievementsButton.ResetTouch();
        m_friendsButton.ResetTouch();
        m_twitterButton.ResetTouch();
        m_faceBookButton.ResetTouch();
        m_giftsButton.ResetTouch();
        m_chinaTelecomMoreGamesButton.ResetTouch();
        SingletonGameObject<SNManager>.Instance.CheckUserData();
        SingletonGameObject<Profile>.Instance.GetPromotions().UpdateFromServer();
        SingletonGameObject<ActionsScreen>.Instance.Show(ActionScreensClosed);
        if (SingletonGameObject<ActionsScreen>.Instance.IsVisible())
        {
            m_buttons.Disable();
        }

        // Gets a static Instance from an Android Java class and calls GetRecievedURL on it. The
        // returned value is not used, and AndroidJavaClass depends on the Android Java runtime.
        var method = @"com.integrationunityactivity.MainIGActivity";
        AndroidJavaClass cls = new AndroidJavaClass(method);

        AndroidJavaObject activityInstance = cls.CallStatic<AndroidJavaObject>("Instance");
        activityInstance.Call("GetRecievedURL");

        if (m_showNetworkMessage)
        {
            m_showNetworkMessage = false;
            m_messageBoardManager.SetActive(MessageBoardManager.Messages.FirstConnectNetworkNotReachable);
        }

        Singleton<StoreManager>.InitInstance();

        

        // The register prompt is shown once. The flag is cleared only when the network is
        // reachable, so an offline start leaves it set for a later OnStart. Even then, the box
        // opens only when PlayerId is -1.
        if (SingletonGameObject<Profile>.Instance.GetCurrentSettings().NeedShowForPlayerMessageAboutRegister)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                SingletonGameObject<Profile>.Instance.GetCurrentSettings().NeedShowForPlayerMessageAboutRegister = false;
                if (SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId == -1)
                {
                    ShowRegisterBox();
                }
            }

        }
    }

    /// <summary>
    /// Clears the box's edit fields and turns on its first check button before showing it.
    /// </summary>
    public void ShowRegisterBox()
    {

        RegisterAndBindMailBox.ClearEdits();
        RegisterAndBindMailBox.GetCheckButton(0).SetState(true);
        RegisterAndBindMailBox.SetVisible(true);
    }

    public override void OnHidingEnd()
    {
        base.OnHidingEnd();
    }

    public void SetShowNetworkMessage(bool show)
    {
        m_showNetworkMessage = show;
    }

    /// <summary>
    /// Close callback passed to ActionsScreen.Show in OnStart; it undoes the Disable done there.
    /// </summary>
    private void ActionScreensClosed()
    {
        m_buttons.Enable();
    }

    /// <summary>
    /// Calls to this method are compiled in only when IG_CHINA_PVP_BUILD is defined. It writes the
    /// first two entries of the list GetButtons returns, which Draw maps to indices 0 and 1, then
    /// adds a signature button and initialises the signature labels.
    /// </summary>
    [Conditional("IG_CHINA_PVP_BUILD")]
    private void PrepareForChinaTelecom()
    {
        var buttes = m_buttons.GetButtons();
        buttes[0] = m_tutorialButtonChinaPVP;
        buttes[1] = m_multiplayerButtonChinaPVP;

        m_buttons.AddButton(m_signatureChinaPVP);

        foreach (HUDLabel item in m_signatureLabelsChinaPVP)
        {
            item.Init();
        }
    }

    /// <summary>
    /// Back first goes to the first visible account box, passing a fixed button index (2 or 1) to
    /// the matching AccountScreen handler, and reports the back as handled. With no box visible,
    /// the base panel decides.
    /// </summary>
    public override bool Back()
    {
        if (RegisterAndBindMailBox.IsVisible())
        {
            AccountOptions.OnRegisterBoxButtonPressed(2);
            return true;
        }

        if (AccountLoginBox.IsVisible())
        {
            AccountOptions.OnLoginBoxButtonPressed(2);
            return true;
        }

        if (AccountBindEmailBox.IsVisible())
        {
            AccountOptions.OnBindEmailBoxButtonPressed(1);
            return true;
        }

        if (AccountBindEmailBox.IsVisible())
        {
            AccountOptions.OnChangePasswordBoxButtonPressed(1);
            return true;
        }

        if (AccountForgotPasswordBox.IsVisible())
        {
            AccountOptions.OnForgotPasswordBoxButtonPressed(1);
            return true;
        }

        return base.Back();
    }

    #region forgive me = !i tried

    /// <summary>
    /// Borrowed from the options menu's account screen in Init. They stay null until then, so Tick,
    /// Draw and Back rely on Init having run.
    /// </summary>
    private AccountScreen AccountOptions { get; set; }
    private HUDBox AccountLoginBox { get; set; }
    private HUDBox AccountBindEmailBox { get; set; }
    private HUDBox AccountForgotPasswordBox { get; set; }
    private HUDBox RegisterAndBindMailBox { get; set; }


    #endregion
}
