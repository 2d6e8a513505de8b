/*
 * Shows a per-season leaderboard panel with a current-season tab, a previous-seasons tab and arrow
 * buttons that step between seasons. Each season's data is cached in m_curLeaderBoardData once
 * fetched. On start it checks login and then asks the server for season -1. The reply then flows
 * through OnLiteLeaderBoardsResults, which can register or log in and retry, or fall back to an
 * offline default board. Draw handles GUI input and season navigation, while Tick handles tap
 * detection, arrow visibility and ticking of the embedded leaderboard subpanel. The cache is
 * emptied on DeInit and when hiding ends, so each showing fetches again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class LeaderBoardScreenFree : FrontendPanel
{
    [SerializeField]
    private HUDLabel m_leaderboardLabel;
    [SerializeField] 
    private HUDLabel m_seasonLabel;
    [SerializeField]
    private string m_backgroundPath
        = string.Empty;
    [SerializeField]
    private float m_offsetPixelAlpha
        = 0.7f;
    [SerializeField]
    private CheckButtonWithText m_currentSeasonButton;
    [SerializeField]
    private CheckButtonWithText m_previousSeasonsButton;
    [SerializeField]
    private LiteLeaderBoardSubpanel m_leaderBoard
        = new LiteLeaderBoardSubpanel();
    [SerializeField]
    private string m_chinaBackgroundPath
        = string.Empty;
    [SerializeField]
    private LiteLeaderBoardSubpanel m_chinaLeaderBoard
        = new LiteLeaderBoardSubpanel();
    [SerializeField]
    private Texture2D m_offsetPixel;
    [SerializeField]
    private ButtonOneStateWithText m_tangoInviteFriendsButton;

    /// <summary>
    /// Fetched leaderboards keyed by season number; the offline default board is stored under key
    /// -1.
    /// </summary>
    private Dictionary<int, LeaderBoardLiteParsingItem> m_curLeaderBoardData;
    private Texture2D m_background;
    private Color m_guiColor;
    private Color m_tempColor;
    /// <summary>
    /// Season currently shown; after the first reply it holds the season number that the server
    /// reported.
    /// </summary>
    private int m_curSeason
        = -1;
    private bool m_isTouchDown;

    [SerializeField]
    private float m_choseRivalDelta
        = 0.05f;
    private Vector2 m_touchPos;

    /// <summary>
    /// Squared tap tolerance in pixels, recomputed in Init from m_choseRivalDelta, so the field
    /// initializer is replaced before any touch is tested.
    /// </summary>
    private float m_sqrChoseRivalDelta
        = 0.05f;

    [System.Diagnostics.Conditional("DEBUG_LEADERBOARD_SCREEN_FREE")]
    private void Log(string message)
    {
    }

    public override void Init(Atlas atlas)
    {
        base.Init(atlas);
        // Captures the GUI colour once so Draw can restore it after tinting the overlay pixel with
        // m_tempColor, which differs only in alpha.
        m_guiColor = GUI.color;
        m_tempColor = new Color(m_guiColor.r, m_guiColor.g, m_guiColor.b, m_offsetPixelAlpha);
        LeaderBoard.Init(atlas);

        m_seasonLabel.Init();
        // Measures the font against a sample "8"; LoadSeasonData repeats this after each text
        // change.
        m_seasonLabel.CalcFixedFont("8");

        m_leaderboardLabel.Init();

        m_currentSeasonButton.Init(atlas);
        m_currentSeasonButton.SetDrawBackWhenDisabled(false);

        m_previousSeasonsButton.Init(atlas);
        m_previousSeasonsButton.SetDrawBackWhenDisabled(false);

        QualityManager qualityManager = SingletonGameObject<QualityManager>.Instance;
        string backgroundPath = BackgroundPath;
        // Keeps only the file name after the last '/', e.g. "UI/Bg/free" becomes "free".
        // GetTexturePath may then rewrite it for the texture preference; if it returns false, the
        // full configured path is loaded instead.
        backgroundPath = backgroundPath.Substring(backgroundPath.LastIndexOf("/") + 1);

        if (qualityManager.GetTexturePath(ref backgroundPath, FrontendManager.Instance().GetTexturePreference()))
        {
            m_background = ResourcesProvider.LoadSync(backgroundPath) as Texture2D;
        }
        else
        {
            m_background = ResourcesProvider.LoadSync(BackgroundPath, typeof(Texture2D)) as Texture2D;
        }
        m_curLeaderBoardData = new Dictionary<int, LeaderBoardLiteParsingItem>();        
        // Tolerance is a fraction of screen height, squared for comparison with sqrMagnitude, e.g.
        // 0.05 × 1080 = 54 px, giving 2916.
        m_sqrChoseRivalDelta = m_choseRivalDelta * m_choseRivalDelta * Screen.height * Screen.height;

    }

    public override void DeInit()
    {
        LeaderBoard.DeInit();

        // Dropping cached seasons forces the next showing to fetch again.
        ClearLists();

        base.DeInit();
    }

    public override List<ISelectableItem> GetSelectableItems()
    {
        // Order matters for selection: base items first, then the two season tabs, then the
        // leaderboard's own items.
        List<ISelectableItem> items = base.GetSelectableItems();
        items.Add(m_currentSeasonButton);
        items.Add(m_previousSeasonsButton);
        items.AddRange(LeaderBoard.GetSelectableItems());
        return items;
    }

    public override List<IInputableGamepadItem> GetInputableGamepadItems()
    {
        List<IInputableGamepadItem> items = base.GetInputableGamepadItems();
        items.AddRange(LeaderBoard.GetInputableGamepadItems());
        return items;
    }

    public override void OnStart()
    {
        base.OnStart();

        SetStartVisibles();

        // The waiting indicator stays on until OnLiteLeaderBoardsResults turns it off, which also
        // blocks Tick and Draw input meanwhile.
        SingletonGameObject<WaitingManager>.Instance.SetActive(true);

        SingletonGameObject<Profile>.Instance.GetOnlineSetting().CheckForLogin(OnLogined);
    }

    private void OnLogined(bool isValid)
    {
        // A failed login check is routed through the generic error path, so the panel ends up
        // showing the offline default board.
        if (!isValid)
        {
            OnLiteLeaderBoardsResults(HTTPServer.Error.UnknownError, null);
            return;
        }

        LoadSeasonData(-1);
    }

    public override void OnHidingEnd()
    {
        LeaderBoard.OnHidingStart();
        ClearLists();

        base.OnHidingEnd();
    }

    private void SetStartVisibles()
    {
        // Resets to the current-season view: current tab checked, previous tab unchecked, both
        // arrows hidden.
        m_currentSeasonButton.SetState(true);        
        m_previousSeasonsButton.SetVisible(true);
        m_previousSeasonsButton.SetState(false);
        m_buttons.SetVisible(1, false); //left arrow
        m_buttons.SetVisible(2, false); // right arrow
    }    

    public override void Draw()
    {
        if (!m_active)
        {
            return;
        }

        if(m_offsetPixel != null)
        {
            GUI.color = m_tempColor;
            GUI.DrawTexture(Util.GetScreenRect(), m_offsetPixel);
            GUI.color = m_guiColor;
        }

        if (m_background)
        {
            GUI.DrawTexture(Util.GetScreenRect(), m_background);
        }

        LeaderBoard.Draw(); 

        // Input is ignored while hiding or while a waiting indicator or message board is up; the
        // buttons are still drawn.
        bool canControl = !(m_isHiding
            || SingletonGameObject<WaitingManager>.Instance.IsActive()
            || SingletonGameObject<MessageBoardManager>.Instance.IsActive());

        int nBPressed = m_buttons.Draw(canControl);
        if (nBPressed != -1 && canControl)
        {
            switch (nBPressed)
            {
                case 0: //back button
                    Hide();
                    m_listener.CallMethod(i => i.OnButtonPressed(FrontendManager.Panels.MainMenuFree, FrontendManager.SoundType.LettersOut));
                    break;
                case 1: //left arrow                                        
                    m_buttons.OnUnchoose(nBPressed);
                    // Steps back only while the result stays above zero, e.g. season 3 goes to 2
                    // but season 1 stays put; the Tick arrow visibility uses the same bound.
                    if(m_curSeason - 1 > 0)
                    {
                        m_curSeason--;
                        LoadSeasonData(m_curSeason);
                    }
                    break;
                case 2: //right arrow
                    m_buttons.OnUnchoose(nBPressed);
                    // Steps forward only up to one below the newest cached season, e.g. with
                    // newest 5, season 3 goes to 4 but 4 stays; the current-season tab returns to
                    // 5.
                    if(m_curSeason < m_curLeaderBoardData.Keys.Max() - 1)
                    {
                        m_curSeason++;
                        LoadSeasonData(m_curSeason);
                    }
                    break;                
            }
        }

        if (m_currentSeasonButton.DrawWithText())
        {
            // A press that leaves the tab unchecked forces it back on and redraws, so the tab
            // cannot be turned off by pressing it again; otherwise the other tab is cleared and
            // the newest cached season is shown.
            if(!m_currentSeasonButton.GetState())
            {
                m_currentSeasonButton.SetState(true);
                m_currentSeasonButton.DrawWithText();
            }                
            else
            {
                m_previousSeasonsButton.SetState(false);
                m_curSeason = m_curLeaderBoardData.Keys.Max();
                LoadSeasonData(m_curSeason);
            }                
        }

        if (m_previousSeasonsButton.DrawWithText())
        {
            if (!m_previousSeasonsButton.GetState())
            {
                m_previousSeasonsButton.SetState(true);
                m_previousSeasonsButton.DrawWithText();
            }
            else
            {
                m_currentSeasonButton.SetState(false);
                // Switching to previous seasons moves one season back from the current one under
                // the same above-zero bound as the left arrow.
                if (m_curSeason - 1 > 0)
                {
                    m_curSeason--;
                    LoadSeasonData(m_curSeason);
                }
            }
        }

        m_leaderboardLabel.Draw();

        // The season caption is drawn only online, when no request is pending and one of the tabs
        // is checked.
        if(!SingletonGameObject<WaitingManager>.Instance.IsActive() && LeaderBoard.IsOnline)
        {
            if(m_currentSeasonButton.GetState() || m_previousSeasonsButton.GetState())
            {
                m_seasonLabel.Draw();
            }
        }

        SingletonGameObject<WaitingManager>.Instance.Draw();

        m_joystickKeyboardHelpButton.DrawWithText();
        SingletonGameObject<MessageBoardManager>.Instance.Draw(true);
    }

    

    public override void Tick(float delta)
    {        
        if (!m_active)
        {
            return;
        }

        base.Tick(delta);

        // Release detection runs before the message-board and waiting early returns so a press
        // started earlier is still closed out.
        DetectTouchUp();

        if (SingletonGameObject<MessageBoardManager>.Instance.IsActive())
        {
            SingletonGameObject<MessageBoardManager>.Instance.Tick();
            return;
        }

        if (SingletonGameObject<WaitingManager>.Instance.IsActive())
        {            
            return;
        }

        DetectTouchDown();
        LeaderBoard.Tick(delta);

        m_currentSeasonButton.Tick();
        m_previousSeasonsButton.Tick();

        // Arrow visibility is recomputed every tick only while browsing previous seasons; the
        // right arrow needs a non-empty cache before Keys.Max is evaluated.
        if(m_previousSeasonsButton.GetState())
        {
            m_buttons.SetVisible(1, m_curSeason > 1);
            m_buttons.SetVisible(2, m_curLeaderBoardData.Count > 0 && m_curSeason < m_curLeaderBoardData.Keys.Max() - 1);
        }

        // Previous seasons are reachable only while the leaderboard is in online mode.
        m_previousSeasonsButton.SetVisible(LeaderBoard.IsOnline);
    }

    private void DetectTouchUp()
    {
        if(m_isTouchDown)
        {
            if (Input.GetMouseButtonUp(0))
            {
                // Mouse y is flipped to GUI coordinates, which grow downward from the top of the
                // screen.
                Vector2 position = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);

                // Counts as a tap only if the release stays within the squared tolerance of the
                // press. The row is then looked up at the press position, not the release
                // position.
                if ((m_touchPos - position).sqrMagnitude <= m_sqrChoseRivalDelta)
                {
                    LiteLeaderboardScrollItem lastItem = LeaderBoard.GetItemForTouch(m_touchPos);
                    if (lastItem != null)
                    {
                        LeaderBoard.ShowSNPlayerInfo(lastItem);
                        LeaderBoard.ResetTouch();
                    }
                }
                // Any release ends the press, tap or not, so DetectTouchDown can arm again.
                ResetTouch();
            }
        }        
    }

    private void DetectTouchDown()
    {
        if(!m_isTouchDown)
        {
            if(Input.GetMouseButtonDown(0))
            {
                m_isTouchDown = true;
                m_touchPos.Set(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
            }
        }        
    }

    private void LoadSeasonData(int season)
    {        
        // A cached season is shown without a request. Only missing seasons go to the server, with
        // the reply handled by OnLiteLeaderBoardsResults.
        if(m_curLeaderBoardData.Keys.Contains(season))
        {
            LeaderBoard.SetItems(m_curLeaderBoardData[season], false);

            TimeSpan timeLeft = m_curLeaderBoardData[season].m_currentSeasonTimeLeft;
            if (season == m_curLeaderBoardData.Keys.Max())
            {
                // The newest season uses the label's own translated format with season, whole
                // days, hours and minutes left. For example, 2.4 days gives 2 days plus the hour
                // and minute components.
                m_seasonLabel.SetText(string.Format(m_seasonLabel.GetID().Translate(), (season), (int)timeLeft.TotalDays, timeLeft.Hours, timeLeft.Minutes), true);
            }
            else
            {
                // Older seasons use the generic caption with {n} replaced by the season number.
                m_seasonLabel.SetText(StringExt.Translate("lbl_season_n").Replace("{n}", season.ToString()), true);
            }

            m_seasonLabel.CalcFixedFont("8");

            // Showing the newest season resets the tabs and hides the arrows.
            if(season == m_curLeaderBoardData.Keys.Max())
            {
                SetStartVisibles();
            }

            return;
        }

        SingletonGameObject<WaitingManager>.Instance.SetActive(true);
        HTTPServer.Multiplayer.GetLiteLeaderBoard(   
            SingletonGameObject<Profile>.Instance.GetOnlineSetting(). PlayerId,
            SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerToken,
            season,
            OnLiteLeaderBoardsResults);
    }

    private void OnRegister(bool isSucces)
    {
        if (isSucces)
        {
            // After registering, logging in continues the flow in OnLogin. A failed registration
            // drops to the offline board.
            SingletonGameObject<Profile>.Instance.GetOnlineSetting().Login(OnLogin);
        }
        else          
            OnLiteLeaderBoardsResults(HTTPServer.Error.UnknownError, null);
    }

    private void OnLogin(HTTPServer.Error error)
    {
        if (error == HTTPServer.Error.None)
        {
            SetStartVisibles();
            // Retries the season that was being requested before the login was renewed.
            LoadSeasonData(m_curSeason);
        }
        else
        {
            OnLiteLeaderBoardsResults(HTTPServer.Error.UnknownError, null);
        }
    }

    private void OnLiteLeaderBoardsResults(HTTPServer.Error error, LeaderBoardLiteParsingItem result)
    {
        // The waiting indicator is cleared first and is turned back on only by the two recovery
        // branches, which start another request.
        SingletonGameObject<WaitingManager>.Instance.SetActive(false);

        if (error != HTTPServer.Error.None)
        {
            // An unknown user triggers registration and then login. An invalid token triggers
            // login only. Both branches later call LoadSeasonData again through OnLogin.
            if (error == HTTPServer.Error.InvalidUserID)
            {
                SingletonGameObject<WaitingManager>.Instance.SetActive(true);
                SingletonGameObject<Profile>.Instance.GetOnlineSetting().Register(OnRegister);
                return;
            }
            else if (error == HTTPServer.Error.InvalidToken)
            {
                SingletonGameObject<WaitingManager>.Instance.SetActive(true);
                SingletonGameObject<Profile>.Instance.GetOnlineSetting().Login(OnLogin);
                return;
            }

            // Any other error leaves the previous-seasons view and hides its tab, since offline
            // mode has only the default board.
            if(m_previousSeasonsButton.GetState())
            {
                SetStartVisibles();
                m_previousSeasonsButton.SetVisible(false);
            }

            LeaderBoard.SetOnLineMode(false, false);

            // The offline default board is cached under -1 and shown right away from the cache.
            m_curLeaderBoardData.Add(-1, LeaderBoardLiteParsingItem.GetDefaultLeaderBoard());
            m_curSeason = -1;
            LoadSeasonData(m_curSeason);
        }
        else
        {
            LeaderBoard.SetOnLineMode(true, false);

            // The season number comes from the reply, not from the request, so a request for -1
            // lands under the real season number.
            m_curSeason = result.m_season;
            m_curLeaderBoardData.Add(m_curSeason, result);
            LoadSeasonData(m_curSeason);

            // A season newer than the one stored in the profile updates it, resets free progress
            // and shows the new-season message.
            if (SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().CurrentSeasonNumber < m_curSeason)
            {
                SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().CurrentSeasonNumber = m_curSeason;
                SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().ResetFreeProgress();
                SingletonGameObject<MessageBoardManager>.Instance.SetActiveWithArgs(
                    MessageBoardManager.Messages.TimeshiftNewSeasonStarted, null, m_curSeason);
            }            
        }
    }

    private void ClearLists()
    {
        m_curLeaderBoardData.Clear();        
    }

    private void ResetTouch()
    {
        m_isTouchDown = false;
    }

    private string BackgroundPath
    {
        get 
        { 
            return m_backgroundPath; 
        }
    }

    private LiteLeaderBoardSubpanel LeaderBoard
    {
        get
        {
            return m_leaderBoard;
        }
    }
}
