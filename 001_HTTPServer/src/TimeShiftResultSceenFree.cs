/*
 * Runs the result panel shown after a free time-shift match, drawn with Unity's immediate-mode
 * GUI. Init must run first: it prepares the atlas, textures and labels and turns inspector
 * fractions into pixel rects and a squared tap threshold. SetActive(true) fills in both players'
 * avatars, names and scores, rolls random booster rewards and grants the real ones to the
 * inventory, while Tick handles input and Draw renders each frame. Facebook and Twitter sharing
 * run as chains of message-board callbacks and static SNManager events, subscribed when a flow
 * starts and removed when it ends. A short press-and-release on the leaderboard opens that
 * player's info.
 */
using UnityEngine; 
using System;
using System.Collections.Generic;

[Serializable]
public class TimeShiftResultSceenFree : IPanel
{
	#region InspectorSettings
	#pragma warning disable 0649, 0169
    [SerializeField]
    private ButtonTwoStateWithText m_continueButton;
    [SerializeField]
    private ButtonTwoStateWithText m_facebookButton;
    [SerializeField]
    private HUDTexture m_facebookTexture;
    [SerializeField]
    private ButtonTwoStateWithText m_twitterButton;
    [SerializeField]
    private HUDTexture m_twitterTexture; 
    [SerializeField]
    private HUDTextureWH m_centerBody;
    /// <summary>
    /// Alpha of the full-screen dimming overlay; Init copies it into m_tempColor with the current
    /// GUI colour's rgb.
    /// </summary>
    [SerializeField]
    private float m_offsetPixelAlpha = 0.7f;      
    [SerializeField]
    private HUDTextureWH m_topBody = new HUDTextureWH("frame_top");
    /// <summary>
    /// Screen fractions; Init converts them to pixels with y on the bottom edge and a negative
    /// height, and DrawFrame draws the top frame texture into the result.
    /// </summary>
    [SerializeField]
    private Rect m_bottomBody;  
    [SerializeField]
    private HUDTextureWH m_leftBody = new HUDTextureWH("frame_left");
    /// <summary>
    /// Screen fractions; Init converts them to pixels with x on the right edge and a negative
    /// width, and DrawFrame draws the left frame texture into the result.
    /// </summary>
    [SerializeField]
    private Rect m_rightBody;  
    [SerializeField]
    private HUDAvatar m_userAvatar;  
    [SerializeField]
    private HUDLabel m_stageCompleteLabel;
    [SerializeField]
    private HUDLabel m_arenaCompleteLabel;
    [SerializeField]
    private HUDLabel m_winOverCompleteLabel;
    [SerializeField]
    private HUDLabel m_userName;
    [SerializeField]
    private HUDLabel m_opponentName; 
    [SerializeField]
    private HUDLabel m_userScore;
    [SerializeField]
    private HUDLabel m_opponentScore;
    [SerializeField]
    private HUDLabel m_yourAwardLabel;
    [SerializeField]
    private HUDLabel m_bestScoreLabel;
    [SerializeField]
    private HUDLabel m_yourScoreLabel;
    [SerializeField]
    private HUDAvatar m_opponentAvatar;       
    /// <summary>
    /// SetActive only picks rewards from time-shift shop boosters whose id is in this list, so at
    /// least one of these ids must match a booster or the random pick has nothing to index.
    /// </summary>
    [SerializeField]
    private List<int> m_allowedBoosterIds = new List<int>(new int[]{316,318,319});      
    /// <summary>
    /// One random booster is rolled per entry, placed at that position, and always granted; the
    /// entry count also marks which slots Draw treats as stage rewards.
    /// </summary>
    [SerializeField]
    private List<Vector3> m_stageCompletitionAwardVector;  
    /// <summary>
    /// One slot per entry: a random booster when the rival was beaten, otherwise a "buster_circle"
    /// placeholder with id -1 that grants nothing.
    /// </summary>
    [SerializeField]
    private List<Vector3> m_winOverRivalAwardVector;      
    [SerializeField]
    private Texture2D m_offsetPixel;       
    [SerializeField]
    private Atlas m_atlas;
    [SerializeField] 
    private QualityManager.TexturePreference m_texturePreference;
    [SerializeField]
    private float m_boostersAlpha = 0.5f;
    /// <summary>
    /// Tap tolerance as a fraction of screen height; Init squares it in pixels, e.g. 0.05 on an
    /// 800-pixel-high screen gives 40 px and a threshold of 1600.
    /// </summary>
    [SerializeField]
    private float m_choseRivalDelta = 0.05f;
    [SerializeField]
    private LiteLeaderBoardSubpanel m_leaderBords;
    [SerializeField]
    private TangoButton m_tangoSendGiftButton;
    [SerializeField]
    private TangoButton m_tangoBragButton;
    [SerializeField]
    private HUDLabel m_tangoGiftSentLabel;
    [SerializeField]
    private HUDLabel m_tangoBragedLabel;
    [SerializeField]
    private TangoBragWindow m_tangoBragWindow;
    [SerializeField]
    private TangoSendGiftWindow m_tangoSendGiftWindow;
    /// <summary>
    /// Kept parallel to m_boostersID: index i in both refers to the same slot, stage rewards first,
    /// then win-over-rival slots.
    /// </summary>
    private List<HUDTexture> m_boostersVector = new List<HUDTexture>();
    private List<int> m_boostersID = new List<int>();
	#pragma warning restore 0649, 0169
	#endregion
	
    public event Action<IPanel> EventAppearStart;
    public event Action<IPanel> EventHideFinish;

    private Rect m_bottomBodyRect = default(Rect);
    private Rect m_rightBodyRect = default(Rect);
    /// <summary>
    /// GUI colour captured in Init so Draw can restore it after the tinted overlay.
    /// </summary>
    private Color m_guiColor;
    private Color m_tempColor;
    private bool m_active;
    private bool m_failed;
    private bool m_winOverRival;
    private bool m_isSharedOnFacebook = false;
    private bool m_isSharedOnTwitter = false;
    private bool m_isTangoBragMessageSent = false;
    private bool m_isTangoGiftMessageSent = false;
    /// <summary>
    /// Press state for leaderboard taps; m_touchPos is stored in GUI coordinates with y measured
    /// from the top.
    /// </summary>
    private bool m_isTouchDown = false;
    private Vector2 m_touchPos = new Vector2();
    private float m_sqrChoseRivalDelta = 0.05f;

    
    public TimeShiftResultSceenFree()
    {
    }

    /// <summary>
    /// Must run before SetActive, Draw or Tick, since those rely on the initialized atlas, labels
    /// and the rects and threshold computed here.
    /// </summary>
    public void Init()
    {
        m_atlas.Init(m_texturePreference);
        m_guiColor = GUI.color;
        m_tempColor = new Color(m_guiColor.r, m_guiColor.g, m_guiColor.b, m_offsetPixelAlpha);
        m_topBody.Init(m_atlas);        
        m_leftBody.Init(m_atlas);
        m_centerBody.Init(m_atlas);
        // Example: (0.1, 0.8, 0.8, 0.1) on a 1000x500 screen gives x 100, y 450, width 800, height
        // -50, so the rect extends upward from the bottom edge of the region.
        m_bottomBodyRect.Set(m_bottomBody.x * Screen.width, (m_bottomBody.y + m_bottomBody.height) * Screen.height, m_bottomBody.width * Screen.width, -m_bottomBody.height * Screen.height);
        // Mirror of the line above on the horizontal axis: x starts at the right edge and the
        // width is negative.
        m_rightBodyRect.Set((m_rightBody.x + m_rightBody.width) * Screen.width, m_rightBody.y * Screen.height, -m_rightBody.width * Screen.width, m_rightBody.height * Screen.height);
        m_continueButton.Init(m_atlas);
        m_facebookButton.Init(m_atlas);
        m_facebookTexture.Init(m_atlas);
        m_twitterButton.Init(m_atlas);
        m_twitterTexture.Init(m_atlas);
        m_stageCompleteLabel.Init();
        m_stageCompleteLabel.CalcFixedFont("8");
        m_arenaCompleteLabel.Init();
        m_arenaCompleteLabel.CalcFixedFont("8");
        m_winOverCompleteLabel.Init();
        m_winOverCompleteLabel.CalcFixedFont("8");
        m_userName.Init();
        m_userName.CalcFixedFont("8");
        m_userScore.Init();
        m_userScore.CalcFixedFont("8");
        m_opponentName.Init();
        m_opponentName.CalcFixedFont("8");
        m_opponentScore.Init();
        m_opponentScore.CalcFixedFont("8");

        m_yourAwardLabel.Init();
        m_yourAwardLabel.CalcFixedFont("8");
        m_yourScoreLabel.Init();
        m_yourScoreLabel.CalcFixedFont("8");
        m_bestScoreLabel.Init();
        m_bestScoreLabel.CalcFixedFont("8");
        // Cleared here; outside code sets it to show the best-score label and the share buttons.
        IsBestScores = false;

        // Squared so DetectTouchUp can compare sqrMagnitude without a square root.
        m_sqrChoseRivalDelta = m_choseRivalDelta * m_choseRivalDelta * Screen.height * Screen.height;
    }

    public void DeInit()
    {
        m_userAvatar.DeInit();
        m_opponentAvatar.DeInit();
    }

    public void InitSelectableItems(UIJoystickProcessor processor)
    {
        processor.RegisterOwner(this);
    }

    public void DeInitSelectableItems(UIJoystickProcessor processor)
    {
        processor.DeRegisterOwner(this);
    }

    /// <summary>
    /// Gamepad-inputable items come only from the leaderboard; the panel's own buttons are exposed
    /// through GetSelectableItems.
    /// </summary>
    public List<IInputableGamepadItem> GetInputableGamepadItems()
    {
        List<IInputableGamepadItem> items = new List<IInputableGamepadItem>();
        items.AddRange(LeaderBoard.GetInputableGamepadItems());
        return items;
    }

    /// <summary>
    /// Selection order is continue, Facebook, Twitter, then the leaderboard's entries; continue is
    /// also the start item.
    /// </summary>
    public List<ISelectableItem> GetSelectableItems()
    {
        List<ISelectableItem> items = new List<ISelectableItem>
        {
            m_continueButton,
            m_facebookButton,
            m_twitterButton
        };
        items.AddRange(LeaderBoard.GetSelectableItems());
        return items;
    }

    public ISelectableItem GetStartSelectableItem()
    {
        return m_continueButton;
    }

    public ISelectableItem GetItemForButtonStart()
    {
        return m_continueButton;
    }

    #region Facebook Event Handlers
    /// <summary>
    /// Login callback: hides the spinner and asks for share confirmation, whose button leads to
    /// OnFacebookBoardButtonClicked.
    /// </summary>
    private void OnFacebookLogined()
    {
        SingletonGameObject<WaitingManager>.Instance.SetActive(false);
        SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.FacebookShareResult, 0, 0, OnFacebookBoardButtonClicked);
    }

    /// <summary>
    /// Removes itself first so each Share call is answered once; on failure the connection-error
    /// retry shares again and subscribes again, and on success the Facebook button is hidden for
    /// good.
    /// </summary>
    private void OnFacebookSharing(bool isSuccess)
    {
        SingletonGameObject<WaitingManager>.Instance.SetActive(false);
        SNManager.OnFacebookSharing -= OnFacebookSharing;

        if(isSuccess == false)
        {
            SingletonGameObject<ConnectionErrorManager>.Instance.ShowConnectionError(delegate()
            {
                TimeShiftSettings settings = SingletonGameObject<Profile>.Instance.GetTimeShiftSettings();
                SingletonGameObject<SNManager>.Instance.Share(StringExt.Translate(settings.FreeIdBestResultMessage).Replace("{n}", settings.ProgressFree.ToString()));
                SNManager.OnFacebookSharing += OnFacebookSharing;
            }, null, true);
            return;
        }
        
        m_isSharedOnFacebook = true;
        SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.FreeFacebookResultsShared, 0, 0, null);        
    }
    #endregion

    /// <summary>
    /// Always unsubscribes, so a failed brag needs a new subscription before it is retried; the
    /// window is closed only on success.
    /// </summary>
    private void OnBragMessageSent(bool isSuccess)
    {
        m_tangoBragWindow.EventBragMessageSent -= OnBragMessageSent;
        if(isSuccess)
        {
            m_tangoBragWindow.IsActive = false;
        }
        m_isTangoBragMessageSent = isSuccess;
    }

    /// <summary>
    /// Unlike the brag handler, stays subscribed after a failure so a retry from the same window is
    /// still reported here.
    /// </summary>
    private void OnGiftMessageSent(bool isSuccess)
    {
        if(isSuccess)
        {
            m_tangoSendGiftWindow.EventGiftMessageSent -= OnGiftMessageSent;
            m_tangoSendGiftWindow.IsActive = false;
        }
        m_isTangoGiftMessageSent = isSuccess;
    }

    /// <summary>
    /// Does nothing while inactive; the overlay is drawn first so everything after it appears on
    /// top of the dimmed screen.
    /// </summary>
    public void Draw()
    {
        if(m_active == false)
        {
            return;
        }

        // Tints GUI.color only around the overlay draw, restoring the Init colour so later
        // elements are not dimmed.
        if(m_offsetPixel != null)
        {
            GUI.color = m_tempColor;
            GUI.DrawTexture(Util.GetScreenRect(), m_offsetPixel);
            GUI.color = m_guiColor;
        }
        SingletonGameObject<WaitingManager>.Instance.Draw();

        SingletonGameObject<MessageBoardManager>.Instance.Draw(true);
        DrawFrame();
        m_stageCompleteLabel.Draw();
        m_arenaCompleteLabel.Draw();
        m_winOverCompleteLabel.Draw();
        m_userAvatar.Draw();
        m_userName.Draw();
        m_userScore.Draw();
        m_opponentAvatar.Draw();
        m_opponentName.Draw();        
        m_opponentScore.Draw();
        m_yourAwardLabel.Draw();
        m_yourScoreLabel.Draw();
        if(IsBestScores)
        {
            m_bestScoreLabel.Draw();
        }
        m_leaderBords.Draw();
        // DrawWithText reports a click; the ad runs first and the return to the main menu happens
        // in its callback.
        if(m_continueButton.DrawWithText())
        {
            Singleton<BunnersManager>.Instance.ShowAds(delegate()
            {
                SingletonManual<GameOverManager>.Instance.OnButtonPressed(ResultScreen.Buttons.MainMenu);
            }, false);
        }

        // Share buttons appear only for a best score with network access, and each one stays
        // hidden once its share has succeeded.
        if(IsBestScores && Application.internetReachability != NetworkReachability.NotReachable)
        {
            if(m_isSharedOnFacebook == false)
            {
                if(m_facebookButton.DrawWithText())
                {
                    // Not logged in: show the spinner and log in, and OnFacebookLogined continues;
                    // otherwise go straight to the share confirmation.
                    if(SingletonGameObject<SNManager>.Instance.IsLoggedIn()==false)
                    {
                        SingletonGameObject<WaitingManager>.Instance.SetActive(true);
                        SingletonGameObject<SNManager>.Instance.Login(OnFacebookLogined);
                    }
                    else
                    {         
                        SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.FacebookShareResult, 0, 0, OnFacebookBoardButtonClicked);
                    }
                }
                m_facebookTexture.Draw();
            }

            if(m_isSharedOnTwitter == false)
            {
                if(m_twitterButton.DrawWithText())
                {
                    // Subscribed before login or posting so the static SNManager events reach this
                    // panel; the fail, success and cancel handlers unsubscribe.
                    SubscribeTwitterEvents();

                    if(SingletonGameObject<SNManager>.Instance.IsTwitterLoggined)
                    {
                        SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.TwitterShareResult, 0, 0, OnTwitterMessageBoardButtonClicked);
                    }
                    else
                    {
                        SingletonGameObject<WaitingManager>.Instance.SetActive(true);
                        SingletonGameObject<SNManager>.Instance.ShowTwitterLogingDialog();
                    }
                }
                m_twitterTexture.Draw();
            }
        }

        // A slot is drawn at m_boostersAlpha when the match failed or when it is a win-over slot
        // and the rival was not beaten. Example: 3 stage slots and 2 win slots after a loss dims
        // indices 3 and 4.
        int i = 0;
        foreach(HUDTexture booster in m_boostersVector)
        {
            // Color is a struct, so tmpColor keeps the original value for restoring after the
            // dimmed draw.
            Color c = GUI.color;
            Color tmpColor = GUI.color;
            if(m_failed || (i >= m_stageCompletitionAwardVector.Count && m_winOverRival == false))
            {
                c.a = m_boostersAlpha;
                GUI.color = c;
            }                
            booster.Draw();

            if(m_failed || (i >= m_stageCompletitionAwardVector.Count && m_winOverRival == false))
            {
                GUI.color = tmpColor;
            }                   
            i++;          
        }
    }

    /// <summary>
    /// The top and left textures are each drawn twice, once at their own position and once into the
    /// rects computed in Init, completing the frame.
    /// </summary>
    private void DrawFrame()
    {
        m_topBody.Draw();
        m_topBody.Draw(m_bottomBodyRect);
        m_leftBody.Draw();
        m_leftBody.Draw(m_rightBodyRect);
        m_centerBody.Draw();
    }

    /// <summary>
    /// Shows a native Android alert with the translated no-network title, message and OK button.
    /// </summary>
    private void ShowConnectionErrorSystemMessage()
    {
        EtceteraAndroid.showAlert(StringExt.Translate("title_nnr"), StringExt.Translate("message_nnr"), StringExt.Translate("btn_ok"));
    }

    #region Twitter Event Handlers
    /// <summary>
    /// Hides the waiting spinner when focus returns, for example after an external login dialog.
    /// </summary>
    private void OnApplicationChangeFocus()
    {
        SingletonGameObject<WaitingManager>.Instance.SetActive(false);
    }

    /// <summary>
    /// Drops all Twitter subscriptions and shows the error board; its button comes back through
    /// OnTwitterMessageBoardButtonClicked for a retry.
    /// </summary>
    private void OnTwitterLoginDidFail()
    {
        UnSubscribeTwitterEvents();
        SingletonGameObject<WaitingManager>.Instance.SetActive(false);
        SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.TwitterError, 0, 0, OnTwitterMessageBoardButtonClicked); 
    }

    /// <summary>
    /// Shared callback for the TwitterShareResult and TwitterError boards. Cancel ends the flow and
    /// drops subscriptions; an error retry must subscribe again because the failure handlers
    /// unsubscribed.
    /// </summary>
    private void OnTwitterMessageBoardButtonClicked(MessageBoardManager.Messages msg, MessageBoardManager.MessageBoardState state)
    {
        if(state == MessageBoardManager.MessageBoardState.Cancel)
        {
            UnSubscribeTwitterEvents();
            SingletonGameObject<WaitingManager>.Instance.SetActive(false);
            return;
        }

        if(msg == MessageBoardManager.Messages.TwitterError)
        {
            SubscribeTwitterEvents();

            if(SingletonGameObject<SNManager>.Instance.IsTwitterLoggined)
            {
                ShareScoreMessageAtTwitter();
            }
            else
            {
                SingletonGameObject<SNManager>.Instance.ShowTwitterLogingDialog();
            }
        }
        else if(msg == MessageBoardManager.Messages.TwitterShareResult)
        {
            ShareScoreMessageAtTwitter();
        }
    }

    /// <summary>
    /// Cancel does nothing; otherwise shows the spinner, shares the translated best-result text
    /// with {n} replaced by ProgressFree, and waits for OnFacebookSharing.
    /// </summary>
    private void OnFacebookBoardButtonClicked(MessageBoardManager.Messages msg, MessageBoardManager.MessageBoardState state)
    {
        if(state == MessageBoardManager.MessageBoardState.Cancel)
        {
            return;
        }

        SingletonGameObject<WaitingManager>.Instance.SetActive(true);
        TimeShiftSettings settings = SingletonGameObject<Profile>.Instance.GetTimeShiftSettings();
        SingletonGameObject<SNManager>.Instance.Share(StringExt.Translate(settings.FreeIdBestResultMessage).Replace("{n}", settings.ProgressFree.ToString()));
        SNManager.OnFacebookSharing += OnFacebookSharing;
    }

    /// <summary>
    /// Post text is the translated best-result message with {n} replaced by ProgressFree, followed
    /// by the SNManager tag.
    /// </summary>
    private void ShareScoreMessageAtTwitter()                    
    {
        SingletonGameObject<SNManager>.Instance.UpdatePostAtTwitter(StringExt.Translate("msg_BestResultShare").Replace("{n}", SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().ProgressFree.ToString()) + SingletonGameObject<SNManager>.Instance.SocialGladiatorTag);
    }

    /// <summary>
    /// Keeps the subscriptions so the post result still reaches this panel after the user confirms.
    /// </summary>
    private void OnTwitterLoginSuccess()
    {
        SingletonGameObject<WaitingManager>.Instance.SetActive(false);
        SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.TwitterShareResult, 0, 0, OnTwitterMessageBoardButtonClicked);     
    }

    private void OnUpdateTwitterPostFail()
    {
        UnSubscribeTwitterEvents();
        SingletonGameObject<WaitingManager>.Instance.SetActive(false);
        SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.TwitterError, 0, 0, OnTwitterMessageBoardButtonClicked);
    }

    /// <summary>
    /// Setting the flag hides the Twitter button from then on, through Draw and
    /// SetButtonsVisibility.
    /// </summary>
    private void OnUpdateTwitterPostSuccess()
    {
        m_isSharedOnTwitter = true;
        UnSubscribeTwitterEvents();
        SingletonGameObject<WaitingManager>.Instance.SetActive(false);  
        SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.TwitterSharedSuccess, 0, 0, null); 
    }

    /// <summary>
    /// Static events: += adds one more handler each time, so every call should be balanced by one
    /// UnSubscribeTwitterEvents.
    /// </summary>
    private void SubscribeTwitterEvents()
    {
        SNManager.TwitterLoginDidFailEvent += OnTwitterLoginDidFail;
        SNManager.TwitterLoginSuccessEvent += OnTwitterLoginSuccess;
        SNManager.UpdateTwitterPostFailEvent += OnUpdateTwitterPostFail;
        SNManager.UpdateTwitterPostSuccessEvent += OnUpdateTwitterPostSuccess;
    }

    private void UnSubscribeTwitterEvents()
    {
        SNManager.TwitterLoginDidFailEvent -= OnTwitterLoginDidFail;
        SNManager.TwitterLoginSuccessEvent -= OnTwitterLoginSuccess;
        SNManager.UpdateTwitterPostFailEvent -= OnUpdateTwitterPostFail;
        SNManager.UpdateTwitterPostSuccessEvent -= OnUpdateTwitterPostSuccess;

    }
    #endregion

    public bool IsEnabled()
    {
        return m_active;
    }

    /// <summary>
    /// Recomputed every Tick with the same conditions Draw uses, so the visibility flags follow
    /// network changes and finished shares.
    /// </summary>
    private void SetButtonsVisibility()
    {
        bool enableButtons = IsBestScores && Application.internetReachability != NetworkReachability.NotReachable;
        m_twitterButton.SetVisible(m_isSharedOnTwitter == false && enableButtons);
        m_facebookButton.SetVisible(m_isSharedOnFacebook == false && enableButtons);
    }

    /// <summary>
    /// The appear and hide events fire only when the state changes, but every call with active true
    /// runs the rest again, re-rolling and granting boosters and bumping the rate counter.
    /// </summary>
    public void SetActive(bool active, GameEndOptions e)
    {
        if (m_active != active)
        {
            m_active = active;
            if(m_active == true)
            {
                ActionExt.SafeInvoke(EventAppearStart, this);
            }
            else
            {
                ActionExt.SafeInvoke(EventHideFinish, this);
            }
        }
        
        // Deactivation only releases the leaderboard and returns.
        if(m_active == false)
        {
            m_leaderBords.DeInit();
            return;
        }
        TimeShiftManager timeShiftManager = SingletonGameObject<TimeShiftManager>.Instance;
        m_leaderBords.Init(m_atlas);
        // Counts one more free fight shown toward the rate-message threshold.
        int count = SingletonGameObject<Profile>.Instance.GetCurrentSettings().GetCounterFightsToShowRateMessageFree();
        ++count;
        SingletonGameObject<Profile>.Instance.GetCurrentSettings().SetCounterFightsToShowRateMessageFree(count);

        TimeShiftOpponent opponent = timeShiftManager.Opponent;
        int opponetScore = opponent.TotalScore;
        m_opponentAvatar.Init(opponent.UserID, string.Empty);
        m_opponentName.SetText(opponent.NickName, true);
        m_opponentScore.SetText(Utils.FormatNumberByDigitNumber(opponetScore, 3), true);

        OnlineSettings s = SingletonGameObject<Profile>.Instance.GetOnlineSetting();
        int loginScore = timeShiftManager.CurSession.PlayerTimeLine.CurScore;
        m_userAvatar.Init(s.PlayerId, string.Empty);
        // The player's name is lowercased; the opponent's nickname is shown as stored.
        m_userName.SetText(s.PlayerName.ToLower(), true);
        m_userScore.SetText(Utils.FormatNumberByDigitNumber(loginScore, 3), true); 

        m_stageCompleteLabel.SetText(StringExt.Translate("lbl_arena_completed").Replace("{n}", timeShiftManager.GetSessionGlory().LevelType.ToString()), true);

        // The parallel lists are cleared together before rebuilding so indices stay aligned.
        m_boostersVector.Clear();
        m_boostersID.Clear();

        List<ShopItem> items = Singleton<ShopManager>.Instance.GetTimeshiftShopItems().FindAll(item => item.m_group == ShopItem.Group.Booster);
        items = items.FindAll(item => m_allowedBoosterIds.Contains(item.m_id));
        foreach (Vector3 award in m_stageCompletitionAwardVector)
        {
            // Random.Range with ints excludes the upper bound, so the index is 0 to Count-1; picks
            // are with replacement, so the same booster can fill several slots.
            ShopItemBooster currentItem = items[UnityEngine.Random.Range(0, items.Count)] as ShopItemBooster;
            HUDTexture texture = new HUDTexture(currentItem.FrontendIcon);
            texture.SetPos(award);
            texture.Init(m_atlas);            
            m_boostersVector.Add(texture);
            m_boostersID.Add(currentItem.m_id);
        }
        
        // Strictly greater, so a tie counts as not beating the rival.
        m_winOverRival = loginScore > opponetScore;
        if(m_failed || m_winOverRival == false)
        {
            foreach (Vector3 award in m_winOverRivalAwardVector)
            {
                HUDTexture texture = new HUDTexture("buster_circle");
                texture.SetPos(award);
                texture.Init(m_atlas);
                m_boostersVector.Add(texture);
                m_boostersID.Add(-1);
            }
        }
        else
        {
            foreach (Vector3 award in m_winOverRivalAwardVector)
            {
                ShopItemBooster currentItem = items[UnityEngine.Random.Range(0, items.Count)] as ShopItemBooster;
                HUDTexture texture = new HUDTexture(currentItem.FrontendIcon);
                texture.SetPos(award);
                texture.Init(m_atlas);
                m_boostersVector.Add(texture);
                m_boostersID.Add(currentItem.m_id);
            }
        }
           
        // Each positive id adds one booster, so duplicate picks grant several; the -1 placeholders
        // are skipped.
        foreach (int id in m_boostersID)
        {
            if(id > 0)
            {
                SingletonGameObject<Profile>.Instance.GetInventory().AddBooster(id, 1);
            }
        }
    }

    /// <summary>
    /// Touch release is checked before the blocking checks so a pending press is cleared even while
    /// a board is up; an open message board or spinner then takes all other input.
    /// </summary>
    public void Tick()
    {
        if(m_active == false)
        {
            return;
        }

        SetButtonsVisibility();

        DetectTouchUp();

        if(SingletonGameObject<MessageBoardManager>.Instance.IsActive())
        {
            SingletonGameObject<MessageBoardManager>.Instance.Tick();
            return;
        }

        if((SingletonGameObject<WaitingManager>.Instance.IsActive()))
        {
            return;
        }

        DetectTouchDown();
        m_continueButton.Tick();
        m_facebookButton.Tick();
        m_twitterButton.Tick();       
        m_leaderBords.Tick(Time.deltaTime);
    }

    public void SetOnlineMode(bool isOnline)
    {
        m_leaderBords.SetOnLineMode(isOnline, false);
    }

    /// <summary>
    /// A release within the squared threshold of the press counts as a tap. Example: press
    /// (100,200), release (110,220) gives 500, under 1600 on an 800-pixel screen. Any release
    /// clears the press.
    /// </summary>
    private void DetectTouchUp()
    {
        if(m_isTouchDown == true)
        {            
            if(Input.GetMouseButtonUp(0))
            {
                // Mouse y is flipped so the release uses the same top-down coordinates as
                // m_touchPos.
                Vector2 releasePos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
                if((m_touchPos - releasePos).sqrMagnitude <= m_sqrChoseRivalDelta)
                {
                    LiteLeaderboardScrollItem item = LeaderBoard.GetItemForTouch(m_touchPos);
                    if(item != null)
                    {
                        LeaderBoard.ShowSNPlayerInfo(item);
                        LeaderBoard.ResetTouch();
                    }
                }
                ResetTouch();
            }
        }
    }

    /// <summary>
    /// Only a new press with none pending is recorded, so the first press position is kept until
    /// release.
    /// </summary>
    private void DetectTouchDown()
    {
        if(m_isTouchDown == false && Input.GetMouseButtonDown(0))
        {
            m_isTouchDown = true;            
            m_touchPos.Set(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
        }
    }

    private void ResetTouch()
    {
        m_isTouchDown = false;
    }

    /// <summary>
    /// Same roll as in SetActive, but without the allowed-id filter and without clearing the lists
    /// first.
    /// </summary>
    private void AwardBoosters(List<Vector3> winOverRivalAwardVector)
    {
        List<ShopItem> items = Singleton<ShopManager>.Instance.GetTimeshiftShopItems().FindAll(item => item.m_group == ShopItem.Group.Booster);
        foreach (Vector3 award in winOverRivalAwardVector)
        {
            ShopItemBooster currentItem = items[UnityEngine.Random.Range(0, items.Count)] as ShopItemBooster;
            HUDTexture texture = new HUDTexture(currentItem.FrontendIcon);
            texture.SetPos(award);
            texture.Init(m_atlas);
            m_boostersVector.Add(texture);
            m_boostersID.Add(currentItem.m_id);
        }
    }

    /// <summary>
    /// Calls are removed at compile time unless DEBUG_TIMESHIFT_RESULT_SCREEN is defined; the body
    /// is empty.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_TIMESHIFT_RESULT_SCREEN")]
    private void Log(string message)
    {
        
    }

    public bool IsBestScores { get; set; }
    /// <summary>
    /// Same action as the continue button: an ad, then the main menu in its callback.
    /// </summary>
    public void ClickMainMenu()
    {
        Singleton<BunnersManager>.Instance.ShowAds(delegate()
        {
            SingletonManual<GameOverManager>.Instance.OnButtonPressed(ResultScreen.Buttons.MainMenu);
        }, false);
    }

    public LiteLeaderBoardSubpanel LeaderBoard { get { return m_leaderBords; } }

    /// <summary>
    /// Friends animation runs only when FreeFriendsRankCompare is positive; ranks are 1-based,
    /// indices 0-based. Example: last rank 5, previous 20 gives min 4 and max Clamp(19, 5, 14) =
    /// 14; previous rank 3 gives max 5.
    /// </summary>
    public void SetItems(LeaderBoardLiteParsingItem leaderBoardsItem)
    {
        m_leaderBords.SetItems(leaderBoardsItem, false);
        TimeShiftSettings settings = SingletonGameObject<Profile>.Instance.GetTimeShiftSettings();
        if(settings.FreeFriendsRankCompare <= 0)
        {
            return;
        }
        int minFriendIndex = settings.FreeFriendsLastRank - 1;
        int maxFriendIndex = Mathf.Clamp(settings.FreeFriendsPrevRank - 1, minFriendIndex + 1, minFriendIndex + 10);       
        LeaderBoard.StartAnimatedFriends(maxFriendIndex, minFriendIndex);
    }
}
