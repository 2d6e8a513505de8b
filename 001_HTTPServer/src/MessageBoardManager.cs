using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The modal message boards of the game. A board shows the translated text of its message with
/// its arguments and one or two buttons; the answer pressed is kept (GetMessageState), reported
/// once by Draw, and handed to the callback given with the board. Boards asked for while one is
/// open wait in a queue; system boards go to its front.
/// </summary>
public class MessageBoardManager : SingletonGameObject<MessageBoardManager>
{
    public enum Messages
    {
        AccountNotFound,
        AnotherTangoError,
        AuthorizationDataChanged,
        BoostersMovedToDeposit,
        BoostersTakenFromDeposit,
        BriberyMessage,
        BuyGoldBuySkillPointsMessage,
        BuyGoldMessageBribe,
        BuyGoldMessageBuyItem,
        BuyGoldMessageRentItem,
        BuyGoldMessageResetSkill,
        BuyMessage,
        BuySkillPointsMessage,
        ConfirmationNotProcessed,
        ConnectionError,
        EmailAlreadyInUse,
        EmailConfirmed,
        ExitGame,
        FacebookGiftsDescription,
        FacebookLogoutMessage,
        FacebookShareResult,
        FailedSendRegistrationData,
        FailurePurchased,
        FirstConnectNetworkNotReachable,
        FirstLevelUpPlayer,
        FreeDepositInfo,
        FreeFacebookResultsShared,
        FreeLikeFacebookGetWeaponSet,
        FreePlayTutorial,
        FreeTweetGetWeaponSet,
        GraphicsQualitySettingsCancelAlert,
        GraphicsQualitySettingsEnterAlert,
        HallOfFameConfirmResetMessage,
        HallOfFameNetworkError,
        HallOfFameUpgradeNow,
        HallOfFameZeroLevelMessage,
        HandfightWithSpiculus,
        InconsistentPassword,
        IncorrectDataEntered,
        InfoAboutAccount,
        InfoAboutSendMailConfirmation,
        InternetNotReachable,
        InvalidRevision,
        KickedMessage,
        KickingTimerMessage,
        MPConnectingToServer,
        MPKickedFromServer,
        MPNeedConnectionForRankedMatch,
        MPRejectAlreadyExists,
        MPServerNotAvailable,
        MPTryRestoreConnection,
        MailNotBindedYet,
        MailNotConfirmedYet,
        MainMenuMessage,
        MultiplayerScrollMessage,
        NeedSelectFriendsError,
        NetworkNotReachable,
        NoShopMessage,
        NotAlloweConfirmMailFromAnotherId,
        NotEnoughMoney,
        NotResendedConfirmationMail,
        OnlyRegisteredUsersCanPlayMultiplayer,
        PasswordChanged,
        PlayerInfo,
        RTGameNotFoundMessage,
        RateUs,
        ReciveAwardAlready,
        ReciveAwardError,
        ReciveAwardNotLikedBefore20130308,
        ReciveAwardSuccessful,
        RentMessage,
        ResendedConfirmationMail,
        ResetMessage,
        ResetSkillMessage,
        RestartMessage,
        ResultTwitterFollow,
        ServerIsNotAvailable,
        ServerSaveNotRestored,
        ServerSaveRestored,
        ServerUnavailable,
        ServerUnavailablePurchaseNotCompleted,
        SuccessSendRegistrationData,
        SuccessfullyPurchased,
        TangoError,
        TimeShiftModeUnlocked,
        TimeshiftGetAward,
        TimeshiftInvalidToken,
        TimeshiftNeedRelogin,
        TimeshiftNewSeasonStarted,
        TimeshiftOldProtocolVersion,
        TimeshiftSurvivalMessage,
        TimeshiftSurvivalNewRecord,
        TimeshiftSurvivalResetMessage,
        TrialBuyFullGameForMP,
        TrialBuyFullGameForSingleScene,
        TrophyUpgradedMessage,
        TwitterError,
        TwitterLogOutMessage,
        TwitterShareResult,
        TwitterSharedSuccess,
        WhyRequiredRegister,
        iCloudError,
        iCloudRewriteProgress,
        iCloudSaveNotFound,
        iCloudSaveProgress,
        Number,
    }

    public enum SystemMessages
    {
        NetworkNotReachable,
        Number,
    }

    /// <summary>
    /// The answer of a board. Number means no answer yet. The screens name the two answers in
    /// several ways; the other names stand for the same two values.
    /// </summary>
    public enum MessageBoardState
    {
        Ok = 0,
        Cancel = 1,
        Number = 2,

        OK = Ok,
        Yes = Ok,
        Accept = Ok,
        ButtonApply = Ok,
        OK_BUTTON = Ok,
        LeftOk = Ok,
        YesOpened = Ok,
        ShouldAppear = Ok,
        Canceled = Cancel,
        No = Cancel,
    }

    public enum ButtonsType
    {
        Ok,
        OkCancel,
        Cancel,
    }

    /// <summary>
    /// The waiting dots of connection boards: a dot more every UpdatePointsTime seconds, up to
    /// PointsQuantity.
    /// </summary>
    [Serializable]
    public class PointsSetup
    {
        [SerializeField]
        private float m_updatePointsTime = 0.5f;
        [SerializeField]
        private int m_pointsQuantity = 3;

        public float UpdatePointsTime
        {
            get { return m_updatePointsTime; }
        }

        public int PointsQuantity
        {
            get { return m_pointsQuantity; }
        }
    }

    /// <summary>
    /// A board as designed: its message, its text id and its buttons.
    /// </summary>
    [Serializable]
    public class MessageDesc
    {
        public Messages m_type;
        public string m_textId;
        public ButtonsType m_buttons;
    }

    private class Request
    {
        public Messages m_type;
        public string m_text;
        public ButtonsType m_buttons;
        public Action<Messages, MessageBoardState> m_callback;
    }

    /// <summary>
    /// Boards that ask a question, so they have a cancel button too.
    /// </summary>
    private static readonly HashSet<Messages> sm_questions = new HashSet<Messages>
    {
        Messages.BriberyMessage, Messages.BuyGoldBuySkillPointsMessage, Messages.BuyGoldMessageBribe,
        Messages.BuyGoldMessageBuyItem, Messages.BuyGoldMessageRentItem, Messages.BuyGoldMessageResetSkill,
        Messages.BuyMessage, Messages.BuySkillPointsMessage, Messages.ConnectionError, Messages.ExitGame, Messages.FacebookLogoutMessage,
        Messages.FreePlayTutorial, Messages.GraphicsQualitySettingsEnterAlert, Messages.HallOfFameConfirmResetMessage,
        Messages.HallOfFameUpgradeNow, Messages.MailNotBindedYet, Messages.MainMenuMessage, Messages.OnlyRegisteredUsersCanPlayMultiplayer,
        Messages.RateUs, Messages.RentMessage, Messages.ResetMessage, Messages.ResetSkillMessage, Messages.RestartMessage,
        Messages.ServerSaveNotRestored, Messages.TimeshiftInvalidToken, Messages.TimeshiftNeedRelogin,
        Messages.TimeshiftSurvivalResetMessage, Messages.TrialBuyFullGameForMP, Messages.TrialBuyFullGameForSingleScene,
        Messages.TwitterLogOutMessage, Messages.WhyRequiredRegister, Messages.iCloudRewriteProgress, Messages.PlayerInfo,
    };

    /// <summary>
    /// Boards that wait for something and can only be cancelled.
    /// </summary>
    private static readonly HashSet<Messages> sm_waiting = new HashSet<Messages>
    {
        Messages.KickingTimerMessage, Messages.MPConnectingToServer, Messages.MPTryRestoreConnection, Messages.iCloudSaveProgress,
    };

    [SerializeField]
    private List<MessageDesc> m_messages = new List<MessageDesc>();
    [SerializeField]
    private PointsSetup m_pointSetup = new PointsSetup();
    /// <summary>
    /// The board as parts of the screen.
    /// </summary>
    [SerializeField]
    private Rect m_boardPos = new Rect(0.2f, 0.25f, 0.6f, 0.5f);
    /// <summary>
    /// Button height as a part of the board height, button width as a part of the board width.
    /// </summary>
    [SerializeField]
    private Vector2 m_buttonSize = new Vector2(0.3f, 0.2f);
    [SerializeField]
    private string m_okTextId = "btn_ok";
    [SerializeField]
    private string m_cancelTextId = "btn_cancel";

    private readonly LinkedList<Request> m_queue = new LinkedList<Request>();
    private Request m_current;
    private MessageBoardState m_state = MessageBoardState.Number;
    private Messages m_type = Messages.Number;
    private bool m_clicked = false;
    private GUIStyle m_textStyle = new GUIStyle();
    private GUIStyle m_buttonStyle = new GUIStyle();

    public PointsSetup PointSetup
    {
        get { return m_pointSetup; }
    }

    public bool IsActive()
    {
        return m_current != null;
    }

    public MessageBoardState GetMessageState()
    {
        return m_state;
    }

    /// <summary>
    /// The open board's message, or the last answered one when none is open.
    /// </summary>
    public Messages GetMessageType()
    {
        return m_current != null ? m_current.m_type : m_type;
    }

    public void SetActive(Messages type)
    {
        Show(type, null, null, false);
    }

    public void SetActive(Messages type, Action<Messages, MessageBoardState> callback)
    {
        Show(type, callback, null, false);
    }

    /// <summary>
    /// The two numbers go into the text as {0} and {1} (gold and denarii, a timer, an award).
    /// </summary>
    public void SetActive(Messages type, float first, float second, Action<Messages, MessageBoardState> callback = null)
    {
        Show(type, callback, new object[] { first, second }, false);
    }

    public void SetActiveWithArgs(Messages type, Action<Messages, MessageBoardState> callback = null, params object[] args)
    {
        Show(type, callback, args, false);
    }

    public void SetActivePlayerInfo(string name, string socialNetworkName, int id, string socialNetworkId, Action<Messages, MessageBoardState> callback)
    {
        Show(Messages.PlayerInfo, callback, new object[] { name, socialNetworkName, id, socialNetworkId }, false);
    }

    public void SetSystemMessage(SystemMessages type)
    {
        switch (type)
        {
            case SystemMessages.NetworkNotReachable:
                Show(Messages.NetworkNotReachable, null, null, true);
                break;
            default:
                Assert.Throw("Unknown system message " + type);
                break;
        }
    }

    public void ShowInternetNotReachableMessage()
    {
        SetActive(Messages.InternetNotReachable);
    }

    /// <summary>
    /// False (with the board, when asked) while the network cannot be reached.
    /// </summary>
    public bool CheckInternetReachability(bool showMessage)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (showMessage)
            {
                ShowInternetNotReachableMessage();
            }
            return false;
        }
        return true;
    }

    private MessageDesc FindDesc(Messages type)
    {
        foreach (MessageDesc desc in m_messages)
        {
            if (desc.m_type == type)
            {
                return desc;
            }
        }
        return null;
    }

    private void Show(Messages type, Action<Messages, MessageBoardState> callback, object[] args, bool toFront)
    {
        MessageDesc desc = FindDesc(type);
        Request request = new Request();
        request.m_type = type;
        request.m_callback = callback;
        request.m_buttons = desc != null ? desc.m_buttons : (sm_questions.Contains(type) ? ButtonsType.OkCancel : (sm_waiting.Contains(type) ? ButtonsType.Cancel : ButtonsType.Ok));
        string textId = desc != null && !string.IsNullOrEmpty(desc.m_textId) ? desc.m_textId : "mb_" + type.ToString().ToLower();
        string text = textId.Translate();
        if (args != null && args.Length > 0)
        {
            try
            {
                text = string.Format(text, args);
            }
            catch (FormatException)
            {
                text = text + " " + string.Join(" ", Array.ConvertAll(args, a => Convert.ToString(a)));
            }
        }
        request.m_text = text;

        if (toFront)
        {
            if (m_current != null)
            {
                m_queue.AddFirst(m_current);
            }
            Open(request);
        }
        else if (m_current == null || m_current.m_type == type || sm_waiting.Contains(m_current.m_type))
        {
            // A board shown again is updated in place; a waiting board gives way to what it waited for.
            Open(request);
        }
        else
        {
            m_queue.AddLast(request);
        }
    }

    private void Open(Request request)
    {
        m_current = request;
        m_type = request.m_type;
        m_state = MessageBoardState.Number;
        m_clicked = false;
        SingletonGameObject<JoystickInputController>.Instance.IsAvailableForChanging = false;
    }

    /// <summary>
    /// Answers the open board: keeps the answer, closes the board, calls its callback and opens
    /// the next waiting board.
    /// </summary>
    public void Click(MessageBoardState state, bool isCallCallback = true)
    {
        if (m_current == null)
        {
            return;
        }
        Request answered = m_current;
        m_state = state;
        m_type = answered.m_type;
        m_clicked = true;
        m_current = null;
        if (m_queue.Count > 0)
        {
            Request next = m_queue.First.Value;
            m_queue.RemoveFirst();
            m_current = next;
        }
        else
        {
            SingletonGameObject<JoystickInputController>.Instance.IsAvailableForChanging = true;
        }
        if (isCallCallback && answered.m_callback != null)
        {
            answered.m_callback(answered.m_type, state);
        }
    }

    /// <summary>
    /// Closes the open board with Cancel. A silent close (the default: the program closes a board
    /// that is no longer needed) does not call the board's callback; the back key closes it as
    /// the player's answer, with the callback.
    /// </summary>
    public void ClickCancel(bool isSilent = true)
    {
        Click(MessageBoardState.Cancel, !isSilent);
    }

    public void ResetClick()
    {
        m_clicked = false;
        m_state = MessageBoardState.Number;
    }

    public Rect GetBoardRect()
    {
        return new Rect(m_boardPos.x * Screen.width, m_boardPos.y * Screen.height, m_boardPos.width * Screen.width, m_boardPos.height * Screen.height);
    }

    /// <summary>
    /// Pixel rects of the buttons of the open board, with the answer each gives: one button
    /// in the middle of the bottom, or two at its left and right.
    /// </summary>
    public List<KeyValuePair<Rect, MessageBoardState>> GetButtons()
    {
        List<KeyValuePair<Rect, MessageBoardState>> result = new List<KeyValuePair<Rect, MessageBoardState>>();
        if (m_current == null)
        {
            return result;
        }
        Rect board = GetBoardRect();
        float width = board.width * m_buttonSize.x;
        float height = board.height * m_buttonSize.y;
        float y = board.yMax - height * 1.25f;
        switch (m_current.m_buttons)
        {
            case ButtonsType.Ok:
                result.Add(new KeyValuePair<Rect, MessageBoardState>(new Rect(board.center.x - width / 2.0f, y, width, height), MessageBoardState.Ok));
                break;
            case ButtonsType.Cancel:
                result.Add(new KeyValuePair<Rect, MessageBoardState>(new Rect(board.center.x - width / 2.0f, y, width, height), MessageBoardState.Cancel));
                break;
            case ButtonsType.OkCancel:
                float gap = (board.width - 2.0f * width) / 3.0f;
                result.Add(new KeyValuePair<Rect, MessageBoardState>(new Rect(board.x + gap, y, width, height), MessageBoardState.Ok));
                result.Add(new KeyValuePair<Rect, MessageBoardState>(new Rect(board.xMax - gap - width, y, width, height), MessageBoardState.Cancel));
                break;
        }
        return result;
    }

    /// <summary>
    /// A press at a GUI point (top-left origin): answers with the button under it, if any.
    /// </summary>
    public bool PressAt(Vector2 guiPoint)
    {
        foreach (KeyValuePair<Rect, MessageBoardState> button in GetButtons())
        {
            if (button.Key.Contains(guiPoint))
            {
                Click(button.Value);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Input of the open board: a mouse release or an ended touch on a button, Return for the
    /// first button, Escape for cancel (or the only button).
    /// </summary>
    public void Tick()
    {
        if (m_current == null)
        {
            return;
        }
        if (Input.GetMouseButtonUp(0))
        {
            if (PressAt(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y)))
            {
                return;
            }
        }
        foreach (Touch touch in Input.touches)
        {
            if (touch.phase == TouchPhase.Ended && PressAt(new Vector2(touch.position.x, Screen.height - touch.position.y)))
            {
                return;
            }
        }
        if (Input.GetKeyDown(KeyCode.Return))
        {
            Click(GetButtons()[0].Value);
        }
        else if (Input.GetKeyDown(KeyCode.Escape))
        {
            List<KeyValuePair<Rect, MessageBoardState>> buttons = GetButtons();
            Click(buttons[buttons.Count - 1].Value);
        }
    }

    /// <summary>
    /// Draws the open board (dimming the screen behind it when asked) and returns true once after
    /// each answer.
    /// </summary>
    public bool Draw(bool withBackground = true)
    {
        if (m_current != null)
        {
            Rect board = GetBoardRect();
            if (withBackground)
            {
                GUI.Box(Util.GetScreenRect(), string.Empty);
            }
            GUI.Box(board, string.Empty);
            m_textStyle.wordWrap = true;
            m_textStyle.alignment = TextAnchor.MiddleCenter;
            GUI.Label(new Rect(board.x, board.y, board.width, board.height * 0.7f), m_current.m_text, m_textStyle);
            foreach (KeyValuePair<Rect, MessageBoardState> button in GetButtons())
            {
                string id = button.Value == MessageBoardState.Ok ? m_okTextId : m_cancelTextId;
                if (GUI.Button(button.Key, id.Translate(), m_buttonStyle))
                {
                    Click(button.Value);
                    break;
                }
            }
        }
        if (m_clicked)
        {
            m_clicked = false;
            return true;
        }
        return false;
    }

    private readonly HashSet<int> m_shownVictorySeasons = new HashSet<int>();

    public void SetActive(Messages type, ShopItem item, Action<Messages, MessageBoardState> callback)
    {
        SetActive(type, item, item.DiscountedGoldPrice, item.DiscountedDenariusPrice, callback);
    }

    /// <summary>
    /// The item's name goes into the text as {0}, the prices as {1} (gold) and {2} (denarii).
    /// </summary>
    public void SetActive(Messages type, ShopItem item, int goldPrice, int denariusPrice, Action<Messages, MessageBoardState> callback)
    {
        Show(type, callback, new object[] { item.GetName(), goldPrice, denariusPrice }, false);
    }

    /// <summary>
    /// The award's gold, denarii and item count go into the text as {0}, {1} and {2}.
    /// </summary>
    public void SetActive(Messages type, AwardSingleParsingItem award)
    {
        Show(type, null, new object[] { award.m_goldCount, award.m_dinariusCount, award.m_shopItems.Count }, false);
    }

    /// <summary>
    /// Shows the award board for the first season the player won a place in and has not been told
    /// of yet (or again, when forced). Only the timeshift menu shows these boards.
    /// </summary>
    public bool TryShowVictoryMessageBoard(CurrentSeasonParsingItem seasonsInfo, GameManager.State gameState, TimeShiftManager.GameMode tsMode, MultiPlayerManager.GameMode rtMode, Atlas atlas, bool isForce)
    {
        if (seasonsInfo == null || gameState != GameManager.State.MPTimeShiftMode || (IsActive() && !isForce))
        {
            return false;
        }
        List<CurrentSeasonParsingItem.PlayerWinProgress> wins = new List<CurrentSeasonParsingItem.PlayerWinProgress>(seasonsInfo.m_worldPrevSeasonsSelfWin);
        wins.AddRange(seasonsInfo.m_regionPrevSeasonsSelfWin);
        foreach (CurrentSeasonParsingItem.PlayerWinProgress win in wins)
        {
            if (m_shownVictorySeasons.Contains(win.m_season))
            {
                continue;
            }
            m_shownVictorySeasons.Add(win.m_season);
            string mode = (win.m_isMarathon ? "marathon" : "best_shot").Translate();
            Show(Messages.TimeshiftGetAward, null, new object[] { win.m_season, win.m_place, mode }, isForce);
            return true;
        }
        return false;
    }
}
