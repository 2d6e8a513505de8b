using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

[Serializable]
public class AccountScreen : FrontendSubpanel
{
    [SerializeField]
    private HUDLabel m_notLogined;
    [SerializeField]
    private HUDLabel m_notLoginedInfo;
    [SerializeField]
    private HUDLabel m_alreadyHaveAccount;
    [SerializeField]
    private HUDLabel m_nicknameLabel;
    [SerializeField]
    private HUDLabel m_nickname;
    [SerializeField]
    private HUDLabel m_uniqueIdLabel;
    [SerializeField]
    private HUDLabel m_uniqueId;
    [SerializeField]
    private HUDLabel m_passwordLabel;
    [SerializeField]
    private HUDLabel m_password;
    [SerializeField]
    private HUDLabel m_emailLabel;
    [SerializeField]
    private HUDLabel m_email;
    [SerializeField]
    private HUDLabel m_emailHint;

    [SerializeField]
    private HUDBox m_registerBox;
    [SerializeField]
    private HUDBox m_loginBox;
    [SerializeField]
    private HUDBox m_renameBox;
    [SerializeField]
    private HUDBox m_bindEmailBox;
    [SerializeField]
    private HUDBox m_changePasswordBox;
    [SerializeField]
    private HUDBox m_forgotPasswordBox;

    [SerializeField]
    private ButtonOneStateWithText m_register;
    [SerializeField]
    private ButtonOneStateWithText m_login;
	[SerializeField]
    private ButtonOneStateWithText m_changeName;
    [SerializeField]
    private ButtonOneStateWithText m_changePassword;
    [SerializeField]
    private ButtonOneStateWithText m_bindEmail;
    [SerializeField]
    private ButtonOneStateWithText m_moveBoosters;
    [SerializeField]
    private ButtonOneStateWithText m_takeBoosters;
    [SerializeField] private ButtonOneState m_depositInfoButton = new ButtonOneState();
    [SerializeField]
    private ButtonOneStateWithText m_changeUser;
    /// <summary>
    /// Cached login flag: UpdateScreenState sets it to true only when PlayerId is at least 0 and
    /// PlayerToken is non-empty, and Draw and UpdateButtonsVisible read it instead of querying the
    /// profile.
    /// </summary>
    private bool m_isLogined;
    /// <summary>
    /// True when the online settings hold a non-empty PlayerEmail; it switches the view between the
    /// bound email and the hint with the bind button.
    /// </summary>
    private bool m_isEmailBinded;

    /// <summary>
    /// Set when the login box is opened from the register box (register index 1), so cancelling the
    /// login box (index 2) reopens the register box once and then clears the flag.
    /// </summary>
    private bool m_restoring;

    /// <summary>
    /// One-shot request set through SetShowLoginBox; OnAppearingStart consumes it, resetting it to
    /// false and opening the login box instead of attempting an automatic login.
    /// </summary>
    private bool m_showStartLoginBox;

    [Conditional("DEBUG_ACCOUNT_SCRREN")]
    public static void Log(string message)
    {
    }

    public override void Init(Atlas atlas)
    {
        // Init must run before the first Draw or Tick; it initialises every label, box and button
        // and subscribes the box handlers, which DeInit removes again, so a second Init without
        // DeInit would subscribe each handler twice.
        m_notLogined.Init();
        m_notLoginedInfo.Init();
        m_alreadyHaveAccount.Init();

        m_nicknameLabel.Init();
        m_nickname.Init();
        m_uniqueIdLabel.Init();
        m_uniqueId.Init();
        m_passwordLabel.Init();
        m_password.Init();
        m_emailLabel.Init();
        m_email.Init();
        m_emailHint.Init();

        m_renameBox.Init(atlas);
        m_registerBox.Init(atlas);
        m_loginBox.Init(atlas);
        m_forgotPasswordBox.Init(atlas);
        m_bindEmailBox.Init(atlas);
        // Pre-checks check button 0 of the bind email box, so the Subscribed value copied from it
        // on submit defaults to on.
        m_bindEmailBox.GetCheckButton(0).SetState(true);
        m_changePasswordBox.Init(atlas);

        m_register.Init(atlas);
        m_login.Init(atlas);
		m_changeName.Init(atlas);
        m_changePassword.Init(atlas);
        m_bindEmail.Init(atlas);
        m_moveBoosters.Init(atlas);
        m_takeBoosters.Init(atlas);
        m_changeUser.Init(atlas);

        m_renameBox.OnButtonPressed += OnRenameBoxButtonPressed;
        m_registerBox.OnButtonPressed += OnRegisterBoxButtonPressed;
        m_loginBox.OnButtonPressed += OnLoginBoxButtonPressed;
        m_forgotPasswordBox.OnButtonPressed += OnForgotPasswordBoxButtonPressed;
        m_bindEmailBox.OnButtonPressed += OnBindEmailBoxButtonPressed;
        m_changePasswordBox.OnButtonPressed += OnChangePasswordBoxButtonPressed;
    }

    public void Init(Atlas baseAtlas, Atlas newAtlas)
    {
        // Only this overload initialises m_depositInfoButton with the second atlas; calling the
        // single-atlas Init alone leaves that button uninitialised.
        Init(baseAtlas);

        m_depositInfoButton.Init(newAtlas);
    }

    public override List<ISelectableItem> GetSelectableItems()
    {
        // Appends the screen's own buttons, including the deposit info button, to the base list so
        // joystick navigation can reach them.
        List<ISelectableItem> items = base.GetSelectableItems();

        items.Add(m_register);
        items.Add(m_login);
        items.Add(m_changeName);
        items.Add(m_changePassword);
        items.Add(m_bindEmail);
        items.Add(m_moveBoosters);
        items.Add(m_takeBoosters);
        items.Add(m_changeUser);
        items.Add(m_depositInfoButton);

        return items;
    }

    public override ISelectableItem GetStartSelectableItem()
    {
        // Joystick focus starts on the register button even when the logged-in view hides it.
        return m_register;
    }

    public void DeInit()
    {
        m_renameBox.OnButtonPressed -= OnRenameBoxButtonPressed;
        m_registerBox.OnButtonPressed -= OnRegisterBoxButtonPressed;
        m_loginBox.OnButtonPressed -= OnLoginBoxButtonPressed;
        m_forgotPasswordBox.OnButtonPressed -= OnForgotPasswordBoxButtonPressed;
        m_bindEmailBox.OnButtonPressed -= OnBindEmailBoxButtonPressed;
        m_changePasswordBox.OnButtonPressed -= OnChangePasswordBoxButtonPressed;
    }

    public override void InitSelectableItems(UIJoystickProcessor processor)
    {
        // Base items are set up first and the boxes after; DeInitSelectableItems tears them down
        // in the exact reverse order.
        base.InitSelectableItems(processor);
        
        m_registerBox.InitSelectableItems(processor);
        m_loginBox.InitSelectableItems(processor);
        m_renameBox.InitSelectableItems(processor);
        m_bindEmailBox.InitSelectableItems(processor);
        m_changePasswordBox.InitSelectableItems(processor);
        m_forgotPasswordBox.InitSelectableItems(processor);
    }

    public override void DeInitSelectableItems(UIJoystickProcessor processor)
    {
        m_forgotPasswordBox.DeInitSelectableItems(processor);
        m_changePasswordBox.DeInitSelectableItems(processor);
        m_bindEmailBox.DeInitSelectableItems(processor);
        m_renameBox.DeInitSelectableItems(processor);
        m_loginBox.DeInitSelectableItems(processor);
        m_registerBox.DeInitSelectableItems(processor);

        base.DeInitSelectableItems(processor);
    }

    public override void OnAppearingStart()
    {
        // The screen state is refreshed before the base appearing logic so the cached flags and
        // button visibility are current on the first frame.
        UpdateScreenState();

        base.OnAppearingStart();

        // A pending login-box request wins; otherwise a stored id of 0 or more with an empty token
        // triggers an automatic Login under the spinner, whose result arrives in OnLogined.
        if (m_showStartLoginBox)
        {
            SetShowLoginBox(false);
            m_loginBox.SetVisible(true);
        }
        else if (SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId >= 0 && StringUtils.IsEmpty(SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerToken))
        {
            SingletonGameObject<Profile>.Instance.GetOnlineSetting().Login(OnLogined);
            SingletonGameObject<WaitingManager>.Instance.SetActive(true);
        }
    }

    public override void OnHidingStart()
    {
        base.OnHidingStart();

        // Typed text in every box, passwords included, is discarded whenever the panel starts
        // hiding.
        m_registerBox.ClearEdits();
        m_loginBox.ClearEdits();
        m_renameBox.ClearEdits();
        m_bindEmailBox.ClearEdits();
        m_forgotPasswordBox.ClearEdits();
        m_changePasswordBox.ClearEdits();
    }

    private void UpdateButtonsVisible()
    {
        // Visibility rules: bind email only while logged in without an email; change name only
        // while logged in and not yet named; boosters and deposit info only while logged in with
        // an email; register and login only while logged out.
        m_bindEmail.SetVisible(m_isLogined && !m_isEmailBinded);
		m_changeName.SetVisible(m_isLogined && !SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerNamed);
        m_changePassword.SetVisible(m_isLogined);
        m_moveBoosters.SetVisible(m_isLogined && m_isEmailBinded);
        m_takeBoosters.SetVisible(m_isLogined && m_isEmailBinded);
        m_depositInfoButton.SetVisible(m_isLogined && m_isEmailBinded);
        m_changeUser.SetVisible(m_isLogined);
        m_register.SetVisible(!m_isLogined);
        m_login.SetVisible(!m_isLogined);
    }

    public override void Draw()
    {
        // Draw also acts as input handling: DrawWithText returns true on a press, the handler
        // opens a box or starts a request, and ClearPress then resets the pressed state of every
        // screen button.
        if (m_isLogined)
        {
            m_nicknameLabel.Draw();
            m_nickname.Draw();
            m_uniqueIdLabel.Draw();
            m_uniqueId.Draw();
            m_passwordLabel.Draw();
            m_password.Draw();
            m_emailLabel.Draw();

            if (m_isEmailBinded)
            {
                m_email.Draw();
            }
            else
            {
                m_emailHint.Draw();
                if(m_bindEmail.DrawWithText())
			    {
				    m_bindEmailBox.SetVisible(true);
				    ClearPress();
			    }
            }

			// The rename box is prefilled with the current PlayerName before it is shown, so the
			// user edits rather than retypes it.
			if (!SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerNamed && m_changeName.DrawWithText())
			{
				HUDEdit edit = m_renameBox.GetEdit(0);
				edit.SetText(SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerName);
				m_renameBox.SetVisible(true);
				ClearPress();
			}

            if (m_changePassword.DrawWithText())
            {
                m_changePasswordBox.SetVisible(true);
                ClearPress();
            }

            if (m_isEmailBinded)
            {
                if (m_moveBoosters.DrawWithText())
                {
                    MoveBoostersToDeposit();
                    ClearPress();
                }
                if (m_takeBoosters.DrawWithText())
                {
                    TakeBoostersFromDeposit();
                    ClearPress();
                }
                // The deposit info button is not reset by ClearPress; pressing it only opens the
                // FreeDepositInfo message without a callback.
                if (m_depositInfoButton.Draw())
                {
                    SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.FreeDepositInfo, 0, 0);
                }
            }

            if (m_changeUser.DrawWithText())
            {
                m_loginBox.SetVisible(true);
                ClearPress();
            }
        }
        else
        {
            m_notLogined.Draw();
            m_notLoginedInfo.Draw();
            m_alreadyHaveAccount.Draw();

            if (m_register.DrawWithText())
            {
                // Register and login both need network reachability; when
                // Application.internetReachability is NotReachable a message is shown instead of
                // opening the box.
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.InternetNotReachable, 0, 0);
                }
                else
                {
                    m_registerBox.SetVisible(true);
                    ClearPress();
                }
            }

            if (m_login.DrawWithText())
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.InternetNotReachable, 0, 0);
                }
                else
                {
                    m_loginBox.SetVisible(true);
                    ClearPress();
                }
            }
        }

        // Boxes are drawn after the panel content so a visible box appears on top of the buttons
        // beneath it.
        m_registerBox.Draw();
        m_loginBox.Draw();
        m_forgotPasswordBox.Draw();
        m_bindEmailBox.Draw();
        m_renameBox.Draw();
        m_changePasswordBox.Draw();
    }

    public override bool Tick(float delta)
    {
        // While the spinner or a message board is up, neither the boxes nor the buttons are
        // ticked, so no new input reaches this screen until the request or message ends.
        if (SingletonGameObject<WaitingManager>.Instance.IsActive())
        {
            return base.Tick(delta);
        }
        else if (SingletonGameObject<MessageBoardManager>.Instance.IsActive())
        {
            SingletonGameObject<MessageBoardManager>.Instance.Tick();
            return base.Tick(delta);
        }

        m_registerBox.Tick();
        m_loginBox.Tick();
        m_forgotPasswordBox.Tick();
        m_bindEmailBox.Tick();
        m_changePasswordBox.Tick();
        m_renameBox.Tick();

        // Once any box is visible, the screen buttons stop ticking and input goes only to the
        // boxes.
        if (IsAnyBoxVisible())
        {
            return base.Tick(delta);
        }

        m_register.Tick();
        m_login.Tick();
		m_changeName.Tick();
        m_changePassword.Tick();
        m_bindEmail.Tick();
        m_moveBoosters.Tick();
        m_takeBoosters.Tick();
        m_depositInfoButton.Tick();
        m_changeUser.Tick();

        return base.Tick(delta);
    }

    public bool IsAnyBoxVisible()
    {
        // True when at least one of the six boxes is visible.
        if (m_renameBox.IsVisible() ||
            m_registerBox.IsVisible() ||
            m_forgotPasswordBox.IsVisible() ||
            m_bindEmailBox.IsVisible() ||
            m_changePasswordBox.IsVisible() ||
            m_loginBox.IsVisible())
        {
            return true;
        }
        return false;
    }

    public void SetShowLoginBox(bool val)
    {
        // Only stores the flag; it takes effect on the next OnAppearingStart.
        m_showStartLoginBox = val;
    }

    private void ClearPress()
    {
        m_register.ClearPress();
        m_login.ClearPress();
        m_changeName.ClearPress();
        m_changePassword.ClearPress();
        m_bindEmail.ClearPress();
        m_moveBoosters.ClearPress();
        m_takeBoosters.ClearPress();
        m_changeUser.ClearPress();
    }

    private void ClearEdits()
    {
        m_registerBox.ClearEdits();
        m_loginBox.ClearEdits();
        m_renameBox.ClearEdits();
        m_bindEmailBox.ClearEdits();
        m_forgotPasswordBox.ClearEdits();
        m_changePasswordBox.ClearEdits();
    }

    private void MoveBoostersToDeposit()
    {
        // Builds a map from item id to count; Dictionary.Add throws ArgumentException if two
        // inventory items return the same id.
        Dictionary<InventoryItem, int> boosters = SingletonGameObject<Profile>.Instance.GetInventory().GetBoosters();
        Dictionary<int, int> boostersPack = new Dictionary<int, int>();
        foreach (KeyValuePair<InventoryItem, int> pair in boosters)
        {
            boostersPack.Add(pair.Key.GetID(), pair.Value); 
        }
        OnlineSettings onlineSettings = SingletonGameObject<Profile>.Instance.GetOnlineSetting();
        // The deposit request sends the player's id, token and password, the current deposit
        // revision and device identifiers; the reply goes to OnBoostersMoved, which also lowers
        // the spinner raised on the next line.
        HTTPServer.Multiplayer.MoveBoosters(onlineSettings.PlayerId, onlineSettings.PlayerToken, onlineSettings.PlayerPassword, SingletonGameObject<Profile>.Instance.GetCurrentSettings().GetDepositRevision(), SecurityManager.GetDeviceUniqueIdentifier(), InfoHelper.AdvertisingIdentifier, InfoHelper.VendorId, Application.platform.ToString(), boostersPack, OnBoostersMoved);
        SingletonGameObject<WaitingManager>.Instance.SetActive(true);
    }

    private void TakeBoostersFromDeposit()
    {
        OnlineSettings onlineSettings = SingletonGameObject<Profile>.Instance.GetOnlineSetting();
        // Same request shape as MoveBoostersToDeposit minus the boosters map; the reply goes to
        // OnBoostersTaken.
        HTTPServer.Multiplayer.TakeBoosters(onlineSettings.PlayerId, onlineSettings.PlayerToken, onlineSettings.PlayerPassword, SingletonGameObject<Profile>.Instance.GetCurrentSettings().GetDepositRevision(), SecurityManager.GetDeviceUniqueIdentifier(), InfoHelper.AdvertisingIdentifier, InfoHelper.VendorId, Application.platform.ToString(), OnBoostersTaken);
        SingletonGameObject<WaitingManager>.Instance.SetActive(true);
    }

    public void OnLoginBoxButtonPressed(int index)
    {
        switch (index)
        {
            case 0:
                // Edit 0 holds the login, either an email or a numeric player id, and edit 1 holds
                // the password.
                string login = m_loginBox.GetEdit(0).GetText();
                string password = m_loginBox.GetEdit(1).GetText();
                int intLogin = -1;
                if (StringUtils.IsEmpty(login) || StringUtils.IsEmpty(password))
                {
                    SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.IncorrectDataEntered, 0, 0, OnMessageBoardButtonClicked);
                    return;
                }
                else if (StringUtils.IsEmail(login))
                {
                    // Email is tested before the number, so a login that StringUtils.IsEmail
                    // accepts always goes to LoginEmail; otherwise a login such as "12345" parses
                    // to 12345 and goes to LoginID, and anything else is rejected.
                    SingletonGameObject<Profile>.Instance.GetOnlineSetting().LoginEmail(login, password, OnLogined);
                }
                else if (int.TryParse(login, out intLogin))
                {
                    SingletonGameObject<Profile>.Instance.GetOnlineSetting().LoginID(intLogin, password, OnLogined);
                }
                else
                {
                    SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.IncorrectDataEntered, 0, 0, OnMessageBoardButtonClicked);
                    return;
                }
                // Reached only after one of the two login calls was made; the two rejecting
                // branches return earlier without raising the spinner.
                SingletonGameObject<WaitingManager>.Instance.SetActive(true);
                break;
            case 1:
                // Index 1 swaps the login box for the forgot-password box and discards the typed
                // credentials.
                m_loginBox.SetVisible(false);
                m_loginBox.ClearEdits();
                ClearPress();

                m_forgotPasswordBox.SetVisible(true);
                break;
            // Index 2 is the cancel path that Back() also uses.
            case 2:
                m_loginBox.SetVisible(false);
                m_loginBox.ClearEdits();
                ClearPress();

                if (m_restoring)
                {
                    m_restoring = false;
                    m_registerBox.SetVisible(true);
                }
                break;
            default:
                // Any index other than 0, 1 or 2 is a programming error reported through
                // Assert.Throw; the other box handlers follow the same rule for their own index
                // range.
                Assert.Throw("Invalid index " + index);
                break;
        }
    }

    private void OnRenameBoxButtonPressed(int index)
    {
        switch (index)
        {
            case 0:
                string name = m_renameBox.GetEdit(0).GetText();
                // An empty name shows IncorrectDataEntered and clears the box, but the box stays
                // open.
                if (StringUtils.IsEmpty(name))
                {
                    SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.IncorrectDataEntered, 0, 0, OnMessageBoardButtonClicked);
                    m_renameBox.ClearEdits();
                    return;
                }
                // Rename takes no name argument, so PlayerName must be set first; the reply goes
                // to OnRenamed.
                SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerName = name;
                SingletonGameObject<Profile>.Instance.GetOnlineSetting().Rename(OnRenamed);
                SingletonGameObject<WaitingManager>.Instance.SetActive(true);
                break;
            case 1:
                m_renameBox.SetVisible(false);
                m_renameBox.ClearEdits();
                ClearPress();
                break;
            default:
                Assert.Throw("Invalid index " + index);
                break;
        }
    }

    public void OnRegisterBoxButtonPressed(int index)
    {
        switch (index)
        {
            case 0:
                // Edit 0 holds the nickname and edits 1 and 2 the email and its confirmation; the
                // emails are checked before the nickname.
                string email = m_registerBox.GetEdit(1).GetText();
                string emailConfirm = m_registerBox.GetEdit(2).GetText();
                if (!CheckEmails(email, emailConfirm))
                {
                    SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.IncorrectDataEntered);
                    return;
                }

                if (StringUtils.IsEmpty(m_registerBox.GetEdit(0).GetText()))

                {
                    SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.IncorrectDataEntered, 0, 0, OnMessageBoardButtonClicked);
                    return;
                }

                // When the last message shown is WhyRequiredRegister and the online settings
                // report InRegistrationState, no new Register is issued and only the spinner is
                // raised.
                if (SingletonGameObject<MessageBoardManager>.Instance.GetMessageType() == MessageBoardManager.Messages.WhyRequiredRegister &&
                    SingletonGameObject<Profile>.Instance.GetOnlineSetting().InRegistrationState)
                {
                    SingletonGameObject<WaitingManager>.Instance.SetActive(true);
                    return;
                }

                // Register also takes only a callback, so the nickname is stored in PlayerName
                // first; OnRegistered then continues with Login.
                SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerName = m_registerBox.GetEdit(0).GetText();
                SingletonGameObject<Profile>.Instance.GetOnlineSetting().Register(OnRegistered);
                SingletonGameObject<WaitingManager>.Instance.SetActive(true);
                break;
            case 1:
                // Index 1 moves from the register box to the login box and marks m_restoring so
                // cancelling the login box returns here.
                m_restoring = true;
                m_registerBox.SetVisible(false);
                m_registerBox.ClearEdits();
                ClearPress();

                m_loginBox.SetVisible(true);
                break;
            case 2:
                m_registerBox.SetVisible(false);
                ClearPress();

                // Cancelling while the next panel is the main menu starts a Register in the
                // background when PlayerId is -1 and explains why registration is required;
                // OnRegistered ignores results while that message is on screen.
                if (FrontendManager.Instance().NextPanel == FrontendManager.Panels.MainMenu)
                {
                    if (SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId == -1)
                    {
                        SingletonGameObject<Profile>.Instance.GetOnlineSetting().Register(OnRegistered);
                    }

                    SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.WhyRequiredRegister, 0, 0, OnMessageBoardButtonClicked);
                }
                break;
            default:
                Assert.Throw("Invalid index " + index);
                break;
        }
    }

    public void OnForgotPasswordBoxButtonPressed(int index)
    {
        switch (index)
        {
            case 0:
                string email0 = m_forgotPasswordBox.GetEdit(0).GetText();
                string email1 = m_forgotPasswordBox.GetEdit(1).GetText();
                // Both email fields must match exactly and pass StringUtils.IsEmail before
                // RestoreData is sent; on mismatch both fields are cleared.
                if (email0.Equals(email1) && StringUtils.IsEmail(email0))
                {
                    HTTPServer.Authentication.RestoreData(email0, OnRestored);
                    SingletonGameObject<WaitingManager>.Instance.SetActive(true);
                }
                else
                {
                    SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.IncorrectDataEntered, 0, 0, OnMessageBoardButtonClicked);
                    m_forgotPasswordBox.ClearEdits();
                }
                break;
            case 1:
                m_forgotPasswordBox.SetVisible(false);
                m_forgotPasswordBox.ClearEdits();
                ClearPress();
                // Cancelling the forgot-password box returns to the login box it was opened from.
                m_loginBox.SetVisible(true);
                break;
            default:
                Assert.Throw("Invalid index " + index);
                break;
        }
    }

    public void OnBindEmailBoxButtonPressed(int index)
    {
        switch (index)
        {
            case 0:
                string email0 = m_bindEmailBox.GetEdit(0).GetText();
                string email1 = m_bindEmailBox.GetEdit(1).GetText();

                OnlineSettings onlineSettings = SingletonGameObject<Profile>.Instance.GetOnlineSetting();
                // PlayerEmail and Subscribed are written before BindEmail; OnEmailBinded clears
                // PlayerEmail again if the request fails.
                if (CheckEmails(email0, email1))
                {
                    onlineSettings.PlayerEmail = email0;
                    onlineSettings.Subscribed = m_bindEmailBox.GetCheckButton(0).GetState();
                    onlineSettings.BindEmail(onlineSettings.Subscribed, OnEmailBinded);
                    SingletonGameObject<WaitingManager>.Instance.SetActive(true);
                }
                else 
                {
                    SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.IncorrectDataEntered, 0, 0, OnMessageBoardButtonClicked);
                }
                break;
            case 1:
                m_bindEmailBox.SetVisible(false);
                m_bindEmailBox.ClearEdits();
                ClearPress();
                break;
            default:
                Assert.Throw("Invalid index " + index);
                break;
        }
    }

    public static bool CheckEmails(string em0, string em1)
    {
        return em0.Equals(em1) && StringUtils.IsEmail(em0);
    }

    public void OnChangePasswordBoxButtonPressed(int index)
    {
        switch (index)
        {
            case 0:
                string password0 = m_changePasswordBox.GetEdit(0).GetText();
                string password1 = m_changePasswordBox.GetEdit(1).GetText();
                // Both password fields must match exactly and be non-empty; on mismatch both are
                // cleared and the box stays open.
                if (password0.Equals(password1) && !StringUtils.IsEmpty(password0))
                {
                    SingletonGameObject<Profile>.Instance.GetOnlineSetting().ChangePassword(password0, OnPasswordChanged);
                    SingletonGameObject<WaitingManager>.Instance.SetActive(true);
                }
                else
                {
                    SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.IncorrectDataEntered, 0, 0, OnMessageBoardButtonClicked);
                    m_changePasswordBox.ClearEdits();
                }
                break;
            case 1:
                m_changePasswordBox.SetVisible(false);
                m_changePasswordBox.ClearEdits();
                ClearPress();
                break;
            default:
                Assert.Throw("Invalid index " + index);
                break;
        }
    }

    private void OnBoostersMoved(HTTPServer.Error error, BoostersParsingItem result)
    {
        SingletonGameObject<WaitingManager>.Instance.SetActive(false);
        // InvalidRevision gets its own message; any other error offers a retry that rebuilds the
        // boosters map from the current inventory and sends it again.
        if (error == HTTPServer.Error.InvalidRevision)
        {
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.InvalidRevision, 0, 0, OnMessageBoardButtonClicked);
        }
        else if (error != HTTPServer.Error.None)
        {
            SingletonGameObject<ConnectionErrorManager>.Instance.ShowConnectionError(() =>
            {
                MoveBoostersToDeposit();
            });
        }
        else
        {
            // Only after the server accepts the move are the boosters reset in both the time-shift
            // and the real-time settings.
            SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().ResetBoosters();
            SingletonGameObject<Profile>.Instance.GetRealTimeSettings().ResetBoosters();
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.BoostersMovedToDeposit, 0, 0, OnMessageBoardButtonClicked);
        }
    }

    private void OnBoostersTaken(HTTPServer.Error error, BoostersParsingItem result)
    {
        SingletonGameObject<WaitingManager>.Instance.SetActive(false);
        if (error == HTTPServer.Error.InvalidRevision)
        {
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.InvalidRevision, 0, 0, OnMessageBoardButtonClicked);
        }
        else if (error != HTTPServer.Error.None)
        {
            SingletonGameObject<ConnectionErrorManager>.Instance.ShowConnectionError(() =>
            {
                TakeBoostersFromDeposit();
            });
        }
        else
        {
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.BoostersTakenFromDeposit, 0, 0, OnMessageBoardButtonClicked);
        }
    }

    [Conditional("IG_FREE")]
    private void OnLoginedFree()
    {
        // Requests the lite leaderboard for the current player, with -1 passed as the third
        // argument, and leaves the spinner up until OnGetLiteLeaderboard lowers it.
        SingletonGameObject<WaitingManager>.Instance.SetActive(true);
        HTTPServer.Multiplayer.GetLiteLeaderBoard(
            SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId,
            SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerToken,
            -1,
            OnGetLiteLeaderboard);
    }

    private void OnGetLiteLeaderboard(HTTPServer.Error error, LeaderBoardLiteParsingItem leaderBoardItem)
    {
        // On error the spinner is lowered and a connection error is shown with an empty first
        // action, a second action that lowers the spinner, and false as the last argument.
        if (error != HTTPServer.Error.None)
        {
            SingletonGameObject<WaitingManager>.Instance.SetActive(false);
            SingletonGameObject<ConnectionErrorManager>.Instance.ShowConnectionError(() =>
            {
            },
            () => 
            {
                SingletonGameObject<WaitingManager>.Instance.SetActive(false);
            }, false);
            return;
        }

        // The player is looked up by uid first in the top 10 and then among friends; if found in
        // neither, the free progress stays unchanged.
        LeaderBoardLiteParsingItem.UserData userData = leaderBoardItem.m_top10.Find(i => i.m_uid == SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId);

        if (userData == null)
        {
            userData = leaderBoardItem.m_friends.Find(i => i.m_uid == SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId);
        }

        if (userData == null)
        {
            SingletonGameObject<WaitingManager>.Instance.SetActive(false);
            return;
        }

        // The leaderboard score becomes ProgressFree, the timeline string is emptied, and
        // FreeProgressSended is set.
        SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().ProgressFree = userData.m_score;
        SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().ProgressTimeLine = string.Empty;
        SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().FreeProgressSended = true;
        SingletonGameObject<WaitingManager>.Instance.SetActive(false);
    }

    [Conditional("IG_FREE")]
    private void ResetTimeShiftFreeProgress()
    {
        // Puts the time-shift free progress back to zero, an empty timeline and FreeProgressSended
        // false.
        SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().ProgressFree = 0;
        SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().ProgressTimeLine = string.Empty;
        SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().FreeProgressSended = false;
    }

    private void OnLogined(HTTPServer.Error error)
    {
        // On success the register box decides the next step: a changed nickname is renamed first,
        // otherwise matching valid emails are bound; with neither, the login box is closed and the
        // hall of fame is reset.
        if (error == HTTPServer.Error.None)
        {
            m_isLogined = true;

            UpdateScreenState();

            OnlineSettings onlineSettings = SingletonGameObject<Profile>.Instance.GetOnlineSetting();
            // Comparing PlayerName with the register edit makes the chain end: OnRenamed writes
            // PlayerName back into edit 0 and calls OnLogined again, so the names now match and
            // the email branch runs.
            if (m_registerBox.IsVisible() && onlineSettings.PlayerName != m_registerBox.GetEdit(0).GetText())
            {
                SingletonGameObject<WaitingManager>.Instance.SetActive(true);
                onlineSettings.PlayerName = m_registerBox.GetEdit(0).GetText();
                onlineSettings.Rename(OnRenamed);
            }
            else
            {
                // The emails are read even when the register box is hidden, but CheckEmails is
                // used only after the visibility test passes.
                string email0 = m_registerBox.GetEdit(1).GetText();
                string email1 = m_registerBox.GetEdit(2).GetText();
                if (m_registerBox.IsVisible() && CheckEmails(email0, email1))
                {
                    SingletonGameObject<WaitingManager>.Instance.SetActive(true);
                    onlineSettings.PlayerEmail = email0;
                    onlineSettings.Subscribed = m_registerBox.GetCheckButton(0).GetState();
                    onlineSettings.BindEmail(onlineSettings.Subscribed, OnEmailBinded);
                }
                else
                {
                    if (m_loginBox.IsVisible())
                    {
                        m_loginBox.SetVisible(false);
                        m_loginBox.ClearEdits();
                    }

                    SingletonGameObject<Profile>.Instance.GetOnlineSetting().GetHallOfFame().Reset();
                    SingletonGameObject<WaitingManager>.Instance.SetActive(false);		
                }
            }
        }
        else
        {
            m_isLogined = SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerToken != string.Empty;
            UpdateScreenState();

            // Which box was open is captured before HideAllBoxes, because the retry has to reopen
            // that box before pressing its submit again.
            bool isRegisterBoxShown = m_registerBox.IsVisible();
            bool isLoginBoxShown = m_loginBox.IsVisible();

            HideAllBoxes();

            SingletonGameObject<WaitingManager>.Instance.SetActive(false);
            // UserNotFound and InvalidPassword get specific messages; an invalid password also
            // clears the login fields, and every other error offers a retry.
            if (error == HTTPServer.Error.UserNotFound)
            {
                SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.AccountNotFound, 0, 0, OnMessageBoardButtonClicked);
            }
            else if (error == HTTPServer.Error.InvalidPassword)
            {
                SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.AuthorizationDataChanged, 0, 0, OnMessageBoardButtonClicked);
                m_loginBox.ClearEdits();
            }
            else
            {
                SingletonGameObject<ConnectionErrorManager>.Instance.ShowConnectionError(() =>
                {
                    // The retry reopens the box, then presses submit (index 0), which re-reads the
                    // edits, so those edits must not be cleared on this error path.
                    if (isRegisterBoxShown)
                    {
                        if (!m_registerBox.IsVisible())
                        {
                            m_registerBox.SetVisible(true);
                        }
                        OnRegisterBoxButtonPressed(0);
                    }
                    if (isLoginBoxShown)
                    {
                        if (!m_loginBox.IsVisible())
                        {
                            m_loginBox.SetVisible(true);
                        }
                        OnLoginBoxButtonPressed(0);
                    }
                });
            }
        }
    }

    private void OnEmailBinded(HTTPServer.Error error)
    {
        SingletonGameObject<WaitingManager>.Instance.SetActive(false);
        if (error != HTTPServer.Error.None)
        {
            // A failed bind removes the stored email, so the following UpdateScreenState shows the
            // screen as not bound again.
            SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerEmail = string.Empty;
            if (error == HTTPServer.Error.InvalidEmail)
            {
                SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.EmailAlreadyInUse, 0, 0, OnMessageBoardButtonClicked);
            }
            else 
            {
                // The retry presses the submit of whichever box started the bind: the register box
                // during registration, otherwise the bind email box.
                if (m_registerBox.IsVisible())
                {
                    SingletonGameObject<ConnectionErrorManager>.Instance.ShowConnectionError(() =>
                    {
                        OnRegisterBoxButtonPressed(0);
                    });
                }
                else
                {
                    SingletonGameObject<ConnectionErrorManager>.Instance.ShowConnectionError(() =>
                    {
                        OnBindEmailBoxButtonPressed(0);
                    });
                }
            }
        }
        else
        {
            // Binding inside the registration chain ends it: the register box closes and the
            // confirmation message is shown with the player id and email as arguments.
            if (m_registerBox.IsVisible())
            {
                m_registerBox.SetVisible(false);
                SingletonGameObject<Profile>.Instance.GetOnlineSetting().GetHallOfFame().Reset();
                SingletonGameObject<WaitingManager>.Instance.SetActive(false);
                OnlineSettings onlineSettings = SingletonGameObject<Profile>.Instance.GetOnlineSetting();
                SingletonGameObject<MessageBoardManager>.Instance.SetActiveWithArgs(MessageBoardManager.Messages.InfoAboutSendMailConfirmation, null, 
                    onlineSettings.PlayerId, onlineSettings.PlayerEmail);
            }
            else
            {
                m_bindEmailBox.SetVisible(false);
                m_bindEmailBox.ClearEdits();
            }
        }
        // Runs on every outcome so the email label and button visibility follow the updated
        // PlayerEmail.
        UpdateScreenState();
    }

    private void OnPasswordChanged(HTTPServer.Error error)
    {
        SingletonGameObject<WaitingManager>.Instance.SetActive(false);
        if (error != HTTPServer.Error.None)
        {
            // InconsistentPassword is reported as a message; other errors retry the
            // change-password submit, which reads the box edits again.
            if (error == HTTPServer.Error.InconsistentPassword)
            {
                SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.InconsistentPassword, 0, 0, OnMessageBoardButtonClicked);
            }
            else 
            {
                SingletonGameObject<ConnectionErrorManager>.Instance.ShowConnectionError(() =>
                {
                    OnChangePasswordBoxButtonPressed(0);
                });
            }
        }
        else
        {
            m_changePasswordBox.SetVisible(false);
            m_changePasswordBox.ClearEdits();
            UpdateScreenState();
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.PasswordChanged, 0, 0, OnMessageBoardButtonClicked);
        }
    }

    private void OnRestored(bool isValid)
    {
        // On a failed restore the forgot-password box stays open; the spinner is lowered at the
        // end in both branches.
        if (!isValid)
        {
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.FailedSendRegistrationData, 0, 0, OnMessageBoardButtonClicked);
        }
        else
        {
            // A successful restore resets the online settings, so the screen switches to the
            // logged-out view; the success message later leads to AuthorizationDataChanged and, on
            // Yes, to the login box.
            SingletonGameObject<Profile>.Instance.GetOnlineSetting().Reset();
            UpdateScreenState();

            if (m_forgotPasswordBox.IsVisible())
            {
                m_forgotPasswordBox.SetVisible(false);
                m_forgotPasswordBox.ClearEdits();
            }
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.SuccessSendRegistrationData, 0, 0, OnMessageBoardButtonClicked);
        }
        SingletonGameObject<WaitingManager>.Instance.SetActive(false);
    }

    private void OnRegistered(bool isValid)
    {
        // While the WhyRequiredRegister message is on screen, the result of the background
        // Register is dropped and nothing is updated.
        if (SingletonGameObject<MessageBoardManager>.Instance.IsActive() && 
            SingletonGameObject<MessageBoardManager>.Instance.GetMessageType() == MessageBoardManager.Messages.WhyRequiredRegister)
        {
            return;
        }

        if (isValid)
        {
            // On success the spinner stays up, because Login continues the chain in OnLogined.
            SingletonGameObject<Profile>.Instance.GetOnlineSetting().Login(OnLogined);
            UpdateScreenState();
        }
        else
        {
            SingletonGameObject<WaitingManager>.Instance.SetActive(false);
            SingletonGameObject<ConnectionErrorManager>.Instance.ShowConnectionError(() =>
            {
                // The retry resets the online settings before pressing register again, so each
                // attempt starts without the earlier settings.
                SingletonGameObject<Profile>.Instance.GetOnlineSetting().Reset();
                UpdateScreenState();

                OnRegisterBoxButtonPressed(0);
            });
        }
    }

    private void OnRenamed(HTTPServer.Error err)
    {
        SingletonGameObject<WaitingManager>.Instance.SetActive(false);
        if (err == HTTPServer.Error.None)
        {
            // PlayerNamed becomes true, which hides the change name button through
            // UpdateScreenState.
            SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerNamed = true;
            UpdateScreenState();
            if (m_registerBox.IsVisible())
            {
                m_registerBox.GetEdit(0).SetText(SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerName);
                // Re-entering OnLogined with no error continues registration: the names now match,
                // so the email-binding step runs next.
                OnLogined(HTTPServer.Error.None);
            }
            if (m_renameBox.IsVisible())
            {
                m_renameBox.SetVisible(false);
                m_renameBox.ClearEdits();
            }
        }
        else if (err == HTTPServer.Error.InvalidName)
        {
            // An invalid name shows a native alert; during registration the settings are reset and
            // register is pressed again with the same box contents.
            ShowInvalidNameMessage();
            if (m_registerBox.IsVisible())
            {
                SingletonGameObject<Profile>.Instance.GetOnlineSetting().Reset();
                UpdateScreenState();
                OnRegisterBoxButtonPressed(0);
            }
            if (m_renameBox.IsVisible())
            {
                UpdateScreenState();
                m_renameBox.ClearEdits();
            }
        }
        else
        {
            SingletonGameObject<ConnectionErrorManager>.Instance.ShowConnectionError(() =>
            {
                // The retry checks which box is still visible when it runs, not when the error
                // happened.
                if (m_registerBox.IsVisible())
                {
                    SingletonGameObject<Profile>.Instance.GetOnlineSetting().Reset();
                    UpdateScreenState();
                    OnRegisterBoxButtonPressed(0);
                }
                if (m_renameBox.IsVisible())
                {
                    UpdateScreenState();
                    OnRenameBoxButtonPressed(0);
                }
            });
        }
    }

    public void ShowInvalidNameMessage()
    {
        // The OK label is padded with one space on each side and used as the only button of the
        // alert shown through EtceteraAndroid.showAlert.
        string alertButtonsTitle = " " + StringExt.Translate("btn_ok") + " ";
		EtceteraAndroid.showAlert(StringExt.Translate("timeshift_invalid_name"), string.Empty, alertButtonsTitle);
    }

    private void OnMessageBoardButtonClicked(MessageBoardManager.Messages msg, MessageBoardManager.MessageBoardState state)
    {
        // Every message shown with this callback needs a case here, because unlisted types fall to
        // Assert.Throw in the default branch.
        switch (msg)
        {
            case MessageBoardManager.Messages.IncorrectDataEntered:
            case MessageBoardManager.Messages.PasswordChanged:
            case MessageBoardManager.Messages.EmailAlreadyInUse:
            case MessageBoardManager.Messages.FailedSendRegistrationData:
            case MessageBoardManager.Messages.BoostersMovedToDeposit:
            case MessageBoardManager.Messages.BoostersTakenFromDeposit:
            case MessageBoardManager.Messages.AccountNotFound:
            case MessageBoardManager.Messages.InconsistentPassword:
            case MessageBoardManager.Messages.InvalidRevision:
                ClearPress();
                ClearEdits();
                break;
            case MessageBoardManager.Messages.SuccessSendRegistrationData:
                ClearPress();
                ClearEdits();
                // After the restore success message closes, AuthorizationDataChanged is scheduled
                // 0.1 seconds later through SceneHelper instead of being shown immediately.
                SingletonGameObject<SceneHelper>.Instance.ScheduleAction(() =>
                    {
                        SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.AuthorizationDataChanged, 0, 0, OnMessageBoardButtonClicked);
                    }, 0.1f, SceneHelper.ActionType.Simple);
                break;
            case MessageBoardManager.Messages.AuthorizationDataChanged:
                ClearPress();
                ClearEdits();
                // Only a Yes answer opens the login box; any other answer just closes the message.
                if (state == MessageBoardManager.MessageBoardState.Yes)
                {
                    m_loginBox.SetVisible(true);
                }
                break;
            case MessageBoardManager.Messages.WhyRequiredRegister:
                // When the user does not answer OK to WhyRequiredRegister, the register box is
                // shown again; an OK answer leaves it closed.
                if (!EnumHelpers.IsOk(state))
                {
                    m_registerBox.SetVisible(true);
                }
                break;
            default:
                Assert.Throw("Unknown message type: " + msg);
                break;
        }
    }

    private void UpdateScreenState()
    {
        // Both flags are derived from the online settings; for example, a PlayerId of -1 means
        // logged out whatever the token holds.
        m_isEmailBinded = !StringUtils.IsEmpty(SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerEmail);
        if (m_isEmailBinded)
        {
            m_email.SetText(SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerEmail, true);
        }

        m_isLogined = SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId >= 0 && !StringUtils.IsEmpty(SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerToken);
        m_nickname.SetText(SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerName, true);
        m_uniqueId.SetText(SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId.ToString(), true);
        // The password label is switched to the system font before its text is set, and the
        // password is shown as stored in PlayerPassword.
        m_password.ToSystemFont();
        m_password.SetText(SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerPassword, true);
        UpdateButtonsVisible();
    }

    private void HideAllBoxes()
    {
        // Only visibility changes here; the edits keep their text, which retries after a login
        // error depend on.
        m_registerBox.SetVisible(false);
        m_loginBox.SetVisible(false);
        m_renameBox.SetVisible(false);
        m_bindEmailBox.SetVisible(false);
        m_forgotPasswordBox.SetVisible(false);
        m_changePasswordBox.SetVisible(false);
    }

    public bool Back()
    {
        // Boxes are checked in a fixed priority order and at most one is closed per call; true
        // means the back press was used here, false lets the caller handle it.
        if (m_registerBox.IsVisible())
        {
            // The register and login boxes cancel with index 2, so back from the register box can
            // also show the WhyRequiredRegister message, and back from the login box can reopen
            // the register box.
            OnRegisterBoxButtonPressed(2);
            return true;
        }

        if (m_loginBox.IsVisible())
        {
            OnLoginBoxButtonPressed(2);
            return true;
        }

        if (m_renameBox.IsVisible())
        {
            OnRenameBoxButtonPressed(1);
            return true;
        }

        if (m_bindEmailBox.IsVisible())
        {
            OnBindEmailBoxButtonPressed(1);
            return true;
        }

        if (m_changePasswordBox.IsVisible())
        {
            OnChangePasswordBoxButtonPressed(1);
            return true;
        }

        if (m_forgotPasswordBox.IsVisible())
        {
            OnForgotPasswordBoxButtonPressed(1);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Exposes the register box, which registers the player and binds the email in one flow.
    /// </summary>
    public HUDBox RegisterAndBindMailBox
    {
        get { return m_registerBox; }
    }

    public HUDBox LoginBox
    {
        get { return m_loginBox; }
    }

    public HUDBox BindEmailBox
    {
        get { return m_bindEmailBox; }
    }

    public HUDBox ForgotPasswordBox
    {
        get { return m_forgotPasswordBox; }
    }
}
