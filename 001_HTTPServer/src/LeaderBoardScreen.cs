/*
 * Shows two ranked score lists, best shot and marathon, for one multiplayer mode, drawn each GUI
 * pass with Unity's immediate-mode GUI. Init builds the widgets and one season-keyed cache per
 * mode. SetMode then picks that cache and decides from the profile whether to work online: online
 * it asks the server for a season through LoadSeasonData, and offline it builds rows from local
 * progress. OnLeaderBoardsResults stores each reply under its season number and calls
 * RefillScrollLists, which rebuilds the row items according to the world/region and
 * current/previous/offline toggles. Draw reacts to button and toggle clicks, while Tick drives the
 * widgets, follows the drop-list choice and turns a short tap on a row into a social profile
 * lookup. Init must run before OnStart, because SetMode indexes the cache that Init fills.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;
using HTTPServer;

/// <summary>
/// A frontend panel. The inherited m_buttons row is used by index in Draw: 0 goes back, 1 scrolls
/// to the player's own row, and 2 and 3 step to an older or newer previous season.
/// </summary>
[Serializable]
public class LeaderBoardScreen : FrontendPanel
{
    /// <summary>
    /// Values double as drop-list button indices. The online list uses the value as it is, and the
    /// offline list uses the value minus one, so TimeshiftDefensoris is offline button 0. Number
    /// serves as the "no mode" value, both for the initial m_curMode and for GetStartMode when
    /// nothing matches.
    /// </summary>
    public enum MultiplayerMode
    {
        HotSandals,
        TimeshiftDefensoris,
        TimeshiftTriumfales,
        RealtimeDefensoris,
        RealtimeTriumfales,
        Number
    }

    /// <summary>
    /// Drawn in place of the separator row that FillList inserts right after the leader rows.
    /// </summary>
    [SerializeField]
    private HUDTextureWH m_middleHorisontalBody = new HUDTextureWH("frame_top");

    [SerializeField]
    private string m_backgroundPath = string.Empty;
    [SerializeField]
    private HUDLabel m_bestShotLabel;
    [SerializeField]
    private HUDLabel m_marathonLabel;
    [SerializeField]
    private HUDLabel m_olympianLabel;
    [SerializeField]
    private HUDLabel m_assasinLabel;
    [SerializeField]
    private HUDLabel m_offlineResultLabel;
    [SerializeField]
    private HUDLabel m_seasonLabel;
    [SerializeField]
    private CheckButtonWithText m_currentSeason;
    [SerializeField]
    private CheckButtonWithText m_previousSeasons;
    [SerializeField]
    private CheckButtonWithText m_offlineResult;
    [SerializeField]
    private CheckButtonWithText m_world;
    [SerializeField]
    private CheckButtonWithText m_currentRegion;
    [SerializeField]
    private FrontendDropList m_dropListOnline;
    [SerializeField]
    private FrontendDropList m_dropListOffline;
    /// <summary>
    /// Alpha given to the full-screen m_offsetPixel overlay. Init combines it with the starting GUI
    /// colour into m_tempColor.
    /// </summary>
    [SerializeField]
    private float m_offsetPixelAlpha = 0.7f;
    [SerializeField]
    private Texture2D m_offsetPixel;

    [SerializeField]
    private UniversalScrollList m_bestShotScrollList = new UniversalScrollList();
    [SerializeField]
    private UniversalScrollList m_marathonScrollList = new UniversalScrollList();

    [SerializeField]
    private TimeshiftScrollItem m_scrollItemPrototype = new TimeshiftScrollItem();

    [SerializeField]
    private HUDLabel m_seasonsItemPrototype;

    /// <summary>
    /// ShowMyPosition scrolls so that the player's row sits this many rows below the top. For
    /// example, with the user at row index 10 and the default 4, the list is set to item 6.
    /// </summary>
    [SerializeField]
    private int m_myPositionOffset = 4;

    [SerializeField]
    private HUDTexture m_rankChangedUp = new HUDTexture();
    [SerializeField]
    private HUDTexture m_rankChangedDown = new HUDTexture();

    /// <summary>
    /// Row items currently shown, index-aligned with the rects of m_bestShotScrollList. They may
    /// include one separator item. ClearLists de-initialises them before they are dropped.
    /// </summary>
    private List<TimeshiftScrollItem> m_curBestShotList =
        new List<TimeshiftScrollItem>();

    private List<TimeshiftScrollItem> m_curMarathonList =
        new List<TimeshiftScrollItem>();

    /// <summary>
    /// Points at one entry of m_saveLeaderBoardData, the entry for m_curMode, and is keyed by
    /// season number. The highest key is treated as the current season throughout.
    /// </summary>
    private Dictionary<int, LeaderBoardParsingItem> m_curLeaderBoardData = null;
    /// <summary>
    /// Holds one cache per mode so that switching modes keeps seasons already fetched. Init creates
    /// an entry for all five real modes but not for Number, and SetMode reads it with the indexer,
    /// which throws for a missing key.
    /// </summary>
    private Dictionary<MultiplayerMode, Dictionary<int, LeaderBoardParsingItem>> m_saveLeaderBoardData =
        new Dictionary<MultiplayerMode, Dictionary<int, LeaderBoardParsingItem>>();

    private FrontendDropList m_curDropList = null;
    private Texture2D m_background = null;
    private Color m_guiColor = Color.white;
    private Color m_tempColor = Color.white;
    private Rect m_curRect = new Rect();
    private Vector2 m_curOffset = new Vector2();
    /// <summary>
    /// Number of leader rows before the separator, stored per list. The value stays at -1 until the
    /// first refill, so before then Draw never matches any row index.
    /// </summary>
    private int m_bestshotLeadersCount = -1;
    private int m_marathonLeadersCount = -1;
    private MultiplayerMode m_curMode = MultiplayerMode.Number;
    /// <summary>
    /// Season shown by the previous-seasons view. Each valid server reply overwrites it with the
    /// season of that reply.
    /// </summary>
    private int m_prevSeason = -1;
    /// <summary>
    /// True while server data is in use. SetMode can only keep it true, not turn it back on, so
    /// OnStart resets it before calling SetMode.
    /// </summary>
    private bool m_online = false;
    /// <summary>
    /// Set by Tick when the mouse or a touch is released while the drop list is open. Draw then
    /// asks the list to close if its own Draw returned false.
    /// </summary>
    private bool m_screenTouch = false;
    private QualityManager.QualityType m_performanceType = default(QualityManager.QualityType);
    private Atlas m_atlas = null;

    /// <summary>
    /// Tap tolerance as a fraction of screen height. Init turns it into a squared pixel distance:
    /// at 1080 px, 0.05 gives 54 px, so 2916 is the value compared.
    /// </summary>
    [SerializeField]
    private float m_choseRivalDelta = 0.05f;
    private float m_sqrChoseRivalDelta = 0.05f;
    private bool m_isTouchDown = false;
    private Vector2 m_touchPos;

    /// <summary>
    /// The Conditional attribute removes every call to Log unless DEBUG_LEADERBOARD_SCREEN is
    /// defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_LEADERBOARD_SCREEN")]
    private void Log(string message)
    {
    }

    public override void Init(Atlas atlas)
    {
        base.Init(atlas);

        m_atlas = atlas;

        // Both drop lists are initialised, but only one is current at a time. SwitchOnlineList
        // swaps between them, and the online list is current until then.
        m_dropListOnline.Init(atlas);
        m_dropListOffline.Init(atlas);
        m_curDropList = m_dropListOnline;

        // The lists start with zero items. RefillScrollLists initialises them again with the real
        // row counts.
        m_bestShotScrollList.Init(0, 1, null);
        m_bestShotScrollList.SetCurItem(0);
        m_bestShotScrollList.SetAxisName(
            new KeyValuePair<string, int>("UIButtonLB", 1),
            new KeyValuePair<string, int>("UITriggers", 1));

        m_marathonScrollList.Init(0, 1, null);
        m_marathonScrollList.SetCurItem(0);
        m_marathonScrollList.SetAxisName(
            new KeyValuePair<string, int>("UIButtonRB", 1),
            new KeyValuePair<string, int>("UITriggers", -1));

        // The starting GUI colour is kept so Draw can restore it after the tinted overlay.
        // m_tempColor is the same RGB with the configured alpha.
        m_guiColor = GUI.color;
        m_tempColor = new Color(m_guiColor.r, m_guiColor.g, m_guiColor.b, m_offsetPixelAlpha);

        m_middleHorisontalBody.Init(atlas);
        m_bestShotLabel.Init();
        m_bestShotLabel.CalcFixedFont("8");
        m_marathonLabel.Init();
        m_marathonLabel.CalcFixedFont("8");
        m_olympianLabel.Init();
        m_olympianLabel.CalcFixedFont("8");
        m_assasinLabel.Init();
        m_assasinLabel.CalcFixedFont("8");
        m_offlineResultLabel.Init();
        m_offlineResultLabel.CalcFixedFont("8");
        m_seasonLabel.Init();
        m_seasonLabel.CalcFixedFont("8");

        m_currentSeason.Init(atlas);
        m_currentSeason.SetDrawBackWhenDisabled(false);
        m_previousSeasons.Init(atlas);
        m_previousSeasons.SetDrawBackWhenDisabled(false);
        m_offlineResult.Init(atlas);
        m_offlineResult.SetDrawBackWhenDisabled(false);
        m_world.Init(atlas);
        m_world.SetDrawBackWhenDisabled(false);
        m_currentRegion.Init(atlas);
        m_currentRegion.SetDrawBackWhenDisabled(false);
        m_currentRegion.SetText(
            SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerRegionName.ToLower(),
            true);

        QualityManager quality = SingletonGameObject<QualityManager>.Instance;
        // Takes the file name after the last '/'. With no slash, LastIndexOf returns -1, so the
        // whole string is kept.
        string texturePath = m_backgroundPath.Substring(m_backgroundPath.LastIndexOf("/") + 1);
        FrontendManager.TexturePreference texturePref = FrontendManager.Instance().GetTexturePreference();

        // The quality manager may rewrite the name through ref for the current texture preference.
        // When it returns false, the full configured path is loaded instead.
        if (quality.GetTexturePath(ref texturePath, texturePref))
        {
            m_background = ResourcesProvider.LoadSync(texturePath) as Texture2D;
        }
        else
        {
            m_background = ResourcesProvider.LoadSync(m_backgroundPath, typeof(Texture2D)) as Texture2D;
        }

        m_performanceType = quality.GetQuality().m_sceneQualityType;

        // Every real mode gets an empty season cache before any SetMode call can index it.
        m_saveLeaderBoardData[MultiplayerMode.TimeshiftDefensoris] =
            new Dictionary<int, LeaderBoardParsingItem>();
        m_saveLeaderBoardData[MultiplayerMode.TimeshiftTriumfales] =
            new Dictionary<int, LeaderBoardParsingItem>();
        m_saveLeaderBoardData[MultiplayerMode.RealtimeDefensoris] =
            new Dictionary<int, LeaderBoardParsingItem>();
        m_saveLeaderBoardData[MultiplayerMode.RealtimeTriumfales] =
            new Dictionary<int, LeaderBoardParsingItem>();
        m_saveLeaderBoardData[MultiplayerMode.HotSandals] =
            new Dictionary<int, LeaderBoardParsingItem>();
        m_online = true;

        // The tolerance is squared once here so DetectTouchUp can compare squared distances
        // without a square root. It uses the screen height at Init time.
        m_sqrChoseRivalDelta = m_choseRivalDelta * m_choseRivalDelta * Screen.height * Screen.height;
    }

    public override void DeInit()
    {
        base.DeInit();

        // Releases the row items. The per-mode season caches are kept.
        ClearLists();
    }

    public override void InitSelectableItems(UIJoystickProcessor processor)
    {
        base.InitSelectableItems(processor);

        m_dropListOnline.InitSelectableItems(processor);
        m_dropListOffline.InitSelectableItems(processor);
    }

    public override void DeInitSelectableItems(UIJoystickProcessor processor)
    {
        // Deregistered in the reverse order of InitSelectableItems.
        m_dropListOffline.DeInitSelectableItems(processor);
        m_dropListOnline.DeInitSelectableItems(processor);

        base.DeInitSelectableItems(processor);
    }

    public override List<IInputableGamepadItem> GetInputableGamepadItems()
    {
        List<IInputableGamepadItem> list = base.GetInputableGamepadItems();

        list.Add(m_bestShotScrollList);
        list.Add(m_marathonScrollList);

        return list;
    }

    public override List<ISelectableItem> GetSelectableItems()
    {
        List<ISelectableItem> list = base.GetSelectableItems();

        list.Add(m_currentSeason);
        list.Add(m_previousSeasons);
        list.Add(m_offlineResult);
        list.Add(m_world);
        list.Add(m_currentRegion);
        list.Add(m_dropListOnline);
        list.Add(m_dropListOffline);

        return list;
    }

    public override ISelectableItem GetStartSelectableItem()
    {
        // Selection starts on button 1, the show-my-position button.
        return m_buttons.GetButtons()[1];
    }

    public override void OnStart()
    {
        base.OnStart();
        // Forcing online before SetMode lets the profile check decide again each time the panel
        // opens, even after an earlier failure switched to offline.
        m_online = true;
        SetMode(GetStartMode());
    }

    public override void Draw()
    {
        if (!m_active)
        {
            return;
        }

        // The overlay is drawn with the partly transparent colour, and GUI.color is restored at
        // once so later widgets are not tinted.
        if (m_offsetPixel != null)
        {
            GUI.color = m_tempColor;
            GUI.DrawTexture(Util.GetScreenRect(), m_offsetPixel);
            GUI.color = m_guiColor;
        }

        if (m_background)
        {
            GUI.DrawTexture(Util.GetScreenRect(), m_background);
        }

        // Clicks are ignored while the panel is hiding or while the waiting spinner or a message
        // board is up.
        bool canPress = !m_isHiding &&
            !SingletonGameObject<WaitingManager>.Instance.IsActive() &&
            !SingletonGameObject<MessageBoardManager>.Instance.IsActive();

        int result = -1;

        // Buttons are only drawn while the drop list is closed, so result stays -1 while the list
        // is open.
        if (m_curDropList.IsClosed())
        {
            result = m_buttons.Draw(canPress);
        }

        if ((result != -1) && (!m_isHiding) && (canPress))
        {
            switch (result)
            {
                case 0:
                {
                    Hide();
                    // The listener is told to open the previous panel.
                    m_listener.CallMethod(delegate(IFrontendButtonListener i)
                    {
                        i.OnButtonPressed(GetPrevPanel(),
                            FrontendManager.SoundType.LettersOut);
                    });
                    break;
                }

                case 1:
                {
                    m_buttons.OnUnchoose(1);
                    ShowMyPosition();
                    break;
                }

                case 2:
                {
                    m_buttons.OnUnchoose(2);
                    // Steps back one season but never below 1. From 2 it goes to 1, and from 1 the
                    // check 0 > 0 fails and nothing changes.
                    if (m_prevSeason - 1 > 0)
                    {
                        --m_prevSeason;
                        // A cached season is shown at once. Otherwise the spinner goes up and the
                        // season is requested, and OnLeaderBoardsResults refills when it arrives.
                        if (m_curLeaderBoardData.Keys.Contains(m_prevSeason))
                        {
                            RefillScrollLists();
                        }
                        else
                        {
                            SingletonGameObject<WaitingManager>.Instance.SetActive(true);
                            LoadSeasonData(m_prevSeason);
                        }
                    }
                    break;
                }

                case 3:
                {
                    m_buttons.OnUnchoose(3);
                    // Steps forward only up to one below the highest cached season, which is the
                    // current season. With keys up to 5, the highest reachable is 4. Max requires
                    // the cache to be non-empty.
                    if (m_prevSeason < m_curLeaderBoardData.Keys.Max() - 1)
                    {
                        ++m_prevSeason;
                        if (m_curLeaderBoardData.Keys.Contains(m_prevSeason))
                        {
                            RefillScrollLists();
                        }
                        else
                        {
                            SingletonGameObject<WaitingManager>.Instance.SetActive(true);
                            LoadSeasonData(m_prevSeason);
                        }
                    }
                    break;
                }
            }
        }

        // PvP mode uses its own pair of column headers.
        if (m_curMode == MultiplayerMode.HotSandals)
        {
            m_olympianLabel.Draw();
            m_assasinLabel.Draw();
        }
        else
        {
            m_bestShotLabel.Draw();
            m_marathonLabel.Draw();
        }

        // DrawWithText returns true on a click. If the toggle then reads as off, it is forced back
        // on and redrawn, so clicking it cannot clear it. Otherwise the current-season view is
        // applied.
        if (m_currentSeason.DrawWithText() && m_online)
        {
            if (!m_currentSeason.GetState())
            {
                m_currentSeason.SetState(true);
                m_currentSeason.DrawWithText();
            }
            else
            {
                m_buttons.SetVisible(2, false);
                m_buttons.SetVisible(3, false);
                m_previousSeasons.SetState(false);
                m_offlineResult.SetState(false);
                // The drop list is synced to the mode again, because the offline toggle decides
                // which of the two lists is current.
                SwitchOnlineList(m_curMode);
                m_world.Enable();
                m_currentRegion.Enable();
                m_buttons.SetVisible(1, true);
                // If the season after m_prevSeason is cached, the refill is scheduled through
                // SceneHelper behind the spinner. Otherwise season -1 is requested, the same value
                // SetMode uses for its first load.
                if (m_curLeaderBoardData.Keys.Contains(m_prevSeason + 1))
                {
                    SingletonGameObject<WaitingManager>.Instance.SetActive(true);
                    SingletonGameObject<SceneHelper>.Instance.ScheduleAction(RefillScrollLists, 0, SceneHelper.ActionType.Simple);
                }
                else
                {
                    LoadSeasonData(-1);
                }
            }
        }

        if (m_previousSeasons.DrawWithText() && m_online)
        {
            if (!m_previousSeasons.GetState())
            {
                m_previousSeasons.SetState(true);
                m_previousSeasons.DrawWithText();
            }
            else
            {
                m_buttons.SetVisible(2, true);
                m_buttons.SetVisible(3, true);
                m_currentSeason.SetState(false);
                m_offlineResult.SetState(false);
                SwitchOnlineList(m_curMode);
                m_world.Enable();
                m_currentRegion.Enable();
                m_buttons.SetVisible(1, true);
                // Shows the season one below the highest cached key if it is present. With keys
                // {3, 5}, 4 is absent and is requested.
                if (m_curLeaderBoardData.Keys.Count > 0 && m_curLeaderBoardData.Keys.Contains(m_curLeaderBoardData.Keys.Max() - 1))
                {
                    m_prevSeason = m_curLeaderBoardData.Keys.Max() - 1;
                    RefillScrollLists();
                }
                else
                {
                    // With nothing cached, the view falls back to current season and hides the
                    // step buttons. The request then uses 0 - 1 = -1.
                    if (m_curLeaderBoardData.Keys.Count == 0)
                    {
                        m_currentSeason.SetState(true);
                        m_previousSeasons.SetState(false);
                        m_buttons.SetVisible(2, false);
                        m_buttons.SetVisible(3, false);
                    }
                    LoadSeasonData((m_curLeaderBoardData.Keys.Count > 0 ? m_curLeaderBoardData.Keys.Max() : 0) - 1);
                }
            }
        }

        // Choosing offline results hides season stepping and clears both season toggles. It
        // disables world, region and show-my-position, and refills from local progress.
        if (m_offlineResult.DrawWithText())
        {
            if (!m_offlineResult.GetState())
            {
                m_offlineResult.SetState(true);
                m_offlineResult.DrawWithText();
            }
            else
            {
                m_buttons.SetVisible(2, false);
                m_buttons.SetVisible(3, false);
                m_previousSeasons.SetState(false);
                m_currentSeason.SetState(false);
                SwitchOnlineList(m_curMode);

                m_world.Disable();
                m_currentRegion.Disable();
                m_buttons.SetVisible(1, false);
                RefillScrollLists();
            }
        }

        // World and region are only offered when offline results are not shown. Each one clears
        // the other when applied, so only one stays on.
        if (m_offlineResult.GetState())
        {
            m_offlineResultLabel.Draw();
        }
        else
        {
            if (m_world.DrawWithText() && m_online)
            {
                if (!m_world.GetState())
                {
                    m_world.SetState(true);
                    m_world.DrawWithText();
                }
                else
                {
                    m_currentRegion.SetState(false);
                    RefillScrollLists();
                }
            }

            if (m_currentRegion.DrawWithText() && m_online)
            {
                if (!m_currentRegion.GetState())
                {
                    m_currentRegion.SetState(true);
                    m_currentRegion.DrawWithText();
                }
                else
                {
                    m_world.SetState(false);
                    RefillScrollLists();
                }
            }
        }

        // The season number label appears only when one of the season views is on.
        if (m_currentSeason.GetState() || m_previousSeasons.GetState())
        {
            m_seasonLabel.Draw();
        }

        // Rows are drawn inside the list's clipped frame using rects local to it. Rows entirely
        // outside the frame on the scroll axis are marked invisible and skipped.
        GUI.BeginGroup(m_bestShotScrollList.GetFrame());
        for (int i = 0; i < m_curBestShotList.Count; ++i)
        {
            m_curRect = m_bestShotScrollList.GetRect(i);
            if (m_bestShotScrollList.IsHorisontal() && m_curRect.xMin + m_curRect.width <= 0 ||
                m_bestShotScrollList.IsHorisontal() && m_curRect.xMin > m_bestShotScrollList.GetFrame().width ||
                !m_bestShotScrollList.IsHorisontal() && m_curRect.yMin + m_curRect.height <= 0 ||
                !m_bestShotScrollList.IsHorisontal() && m_curRect.yMin > m_bestShotScrollList.GetFrame().height)
            {
                m_curBestShotList[i].SetVisible(false);
            }
            else
            {
                m_curBestShotList[i].SetVisible(true);
                // FillList puts the separator right after the leader rows. With 10 leaders, rows 0
                // to 9 are drawn as entries and row 10 as the frame texture.
                if (i == m_bestshotLeadersCount && m_curBestShotList.Count > m_bestshotLeadersCount)
                {
                    m_middleHorisontalBody.Draw(m_curRect);
                }
                else
                {
                    m_curOffset.x = m_curRect.xMin;
                    m_curOffset.y = m_curRect.yMin;

                    m_curBestShotList[i].Draw(m_curOffset);
                }
            }
        }
        GUI.EndGroup();

        // Same culling and separator rule for the marathon list, using its own leader count.
        GUI.BeginGroup(m_marathonScrollList.GetFrame());
        for (int i = 0; i < m_curMarathonList.Count; ++i)
        {
            m_curRect = m_marathonScrollList.GetRect(i);
            if (m_marathonScrollList.IsHorisontal() && m_curRect.xMin + m_curRect.width <= 0 ||
                m_marathonScrollList.IsHorisontal() && m_curRect.xMin > m_marathonScrollList.GetFrame().width ||
                !m_marathonScrollList.IsHorisontal() && m_curRect.yMin + m_curRect.height <= 0 ||
                !m_marathonScrollList.IsHorisontal() && m_curRect.yMin > m_marathonScrollList.GetFrame().height)
            {
                m_curMarathonList[i].SetVisible(false);
            }
            else
            {
                m_curMarathonList[i].SetVisible(true);
                if (i == m_marathonLeadersCount && m_curMarathonList.Count > m_marathonLeadersCount)
                {
                    m_middleHorisontalBody.Draw(m_curRect);
                }
                else
                {
                    m_curOffset.x = m_curRect.xMin;
                    m_curOffset.y = m_curRect.yMin;

                    m_curMarathonList[i].Draw(m_curOffset);
                }
            }
        }
        GUI.EndGroup();

        // A release recorded by Tick while the list is open closes the list, unless the drop
        // list's own Draw returned true.
        if (!m_curDropList.Draw() && m_screenTouch)
        {
            m_curDropList.SetState(FrontendDropList.DropListState.ProcessClose);
            m_screenTouch = false;
        }

        // Spinner, help button and message board are drawn last so they sit on top of the lists.
        SingletonGameObject<WaitingManager>.Instance.Draw();

        m_joystickKeyboardHelpButton.DrawWithText();

        SingletonGameObject<MessageBoardManager>.Instance.Draw(true);
    }

    public void SetMode(MultiplayerMode mode)
    {
        m_curMode = mode;
        // The cache for the new mode becomes current, so later replies and refills use it.
        m_curLeaderBoardData = m_saveLeaderBoardData[m_curMode];

        // Only timeshift modes have local offline progress, so only they offer the offline-results
        // toggle. Number matches no case.
        switch (m_curMode)
        {
            case MultiplayerMode.HotSandals:
            case MultiplayerMode.RealtimeDefensoris:
            case MultiplayerMode.RealtimeTriumfales:
            {
                m_offlineResult.SetVisible(false);
                break;
            }

            case MultiplayerMode.TimeshiftDefensoris:
            case MultiplayerMode.TimeshiftTriumfales:
            {
                m_offlineResult.SetVisible(true);
                break;
            }
        }

        ClearLists();

        m_buttons.SetVisible(2, false);
        m_buttons.SetVisible(3, false);
        m_currentRegion.SetText(
            SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerRegionName.ToLower(),
            true);

        // Online needs m_online still true, a player id of zero or more and a non-empty token.
        // Failing any one of these turns it off.
        if (!m_online || SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId < 0 ||
            SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerToken.Length == 0)
        {
            m_online = false;

            // Offline: the toggles are set for offline, and rows come from local progress. For
            // non-timeshift modes RefillScrollLists schedules a switch to TimeshiftDefensoris.
            SwitchOnlineList(m_curMode);
            SwitchOnline();
            RefillScrollLists();
        }
        else
        {
            m_online = true;

            SwitchOnlineList(m_curMode);
            SwitchOnline();
            // When online with the offline toggle still on, local rows are shown. Otherwise the
            // latest season is requested.
            if (m_offlineResult.GetState())
            {
                RefillScrollLists();
            }
            else
            {
                LoadSeasonData(-1);
            }
        }
    }

    public override void Tick(float delta)
    {
        if (!m_active)
        {
            return;
        }

        base.Tick(delta);

        // Release tracking runs even while an overlay is up, so a press started before the spinner
        // appeared is still released.
        DetectTouchUp();

        // While the spinner is up, nothing below runs, including new presses and widget ticks.
        if (SingletonGameObject<WaitingManager>.Instance.IsActive())
        {
            return;
        }

        if (SingletonGameObject<MessageBoardManager>.Instance.IsActive())
        {
            SingletonGameObject<MessageBoardManager>.Instance.Tick();
            return;
        }

        DetectTouchDown();

        // When drop-list is active - disable all buttons
        m_curDropList.Tick();

        // Widgets and scrolling only respond while the drop list is closed. Season and area
        // toggles respond only when online.
        if (m_curDropList.IsClosed())
        {
            m_offlineResult.Tick();
            if (m_online)
            {
                m_currentSeason.Tick();
                m_previousSeasons.Tick();
                m_world.Tick();
                m_currentRegion.Tick();
            }
            m_bestShotScrollList.Tick(delta);
            m_marathonScrollList.Tick(delta);

            // Back is hidden at season 1 or below, and forward at one below the highest key or
            // above. With keys up to 5 and m_prevSeason 4, only back shows.
            if (m_previousSeasons.GetState())
            {
                if (m_prevSeason <= 1)
                {
                    m_buttons.SetVisible(2, false);
                }
                else
                {
                    m_buttons.SetVisible(2, true);
                }

                if (m_prevSeason >= m_curLeaderBoardData.Keys.Max() - 1)
                {
                    m_buttons.SetVisible(3, false);
                }
                else
                {
                    m_buttons.SetVisible(3, true);
                }
            }
        }

        if (m_curDropList.IsOpen())
        {
            switch (SingletonGameObject<CursorController>.Instance.LastInputType)
            {
                case CursorController.InputType.Gamepad:
                {
                    break;
                }

                case CursorController.InputType.MouseKeyboard:
                {
                    // A release anywhere is recorded so Draw can close the open drop list.
                    if (Input.GetMouseButtonUp(0))
                    {
                        m_screenTouch = true;
                    }
                    break;
                }

                case CursorController.InputType.Touch:
                {
                    foreach (Touch i in Input.touches)
                    {
                        if (i.phase == TouchPhase.Ended ||
                            i.phase == TouchPhase.Canceled)
                        {
                            m_screenTouch = true;
                        }
                    }
                    break;
                }

                default:
                {
                    // An unknown input type is reported through Assert.Throw.
                    Assert.Throw("Unknown inputType " + SingletonGameObject<CursorController>.Instance.LastInputType);
                    break;
                }
            }

            // The drop-list index maps to a mode. The online list maps directly, and the offline
            // list adds one, so offline button 1 gives mode 2, TimeshiftTriumfales. SetMode runs
            // only when the choice differs from the current mode.
            if (m_online && !m_offlineResult.GetState())
            {
                if (m_curDropList.GetSelectButton() != (int)m_curMode)
                {
                    SetMode((MultiplayerMode)m_curDropList.GetSelectButton());
                }
            }
            else
            {
                if (m_curDropList.GetSelectButton() != (int)m_curMode - 1)
                {
                    SetMode((MultiplayerMode)(1 + m_curDropList.GetSelectButton()));
                }
            }
        }
    }

    /// <summary>
    /// A press and release within the squared tolerance counts as a tap on a row. The press
    /// position, not the release position, is used for the hit test.
    /// </summary>
    private void DetectTouchUp()
    {
        if (m_isTouchDown && Input.GetMouseButtonUp(0))
        {
            // Input.mousePosition counts y from the bottom, so it is flipped to match GUI
            // coordinates, which count from the top.
            Vector2 touchEnd = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
            if ((m_touchPos - touchEnd).sqrMagnitude <= m_sqrChoseRivalDelta)
            {
                TimeshiftScrollItem item = GetItemForTouch(m_touchPos);
                if (item != null)
                {
                    ShowSNPlayerInfo(item);

                    // Both lists get their touch state reset after a tap opens a profile lookup.
                    m_marathonScrollList.ResetTouch();
                    m_bestShotScrollList.ResetTouch();
                }
            }

            // Any release ends the press, whether or not it counted as a tap.
            ResetTouch();
        }
    }

    private void ShowSNPlayerInfo(TimeshiftScrollItem item)
    {
        // Nothing happens without internet reachability or for a row with no Facebook id, which
        // includes rows built without SetIDs.
        if (!SingletonGameObject<MessageBoardManager>.Instance.CheckInternetReachability(false))
        {
            return;
        }

        if (String.IsNullOrEmpty(item.GetFBId()))
        {
            return;
        }

        SingletonGameObject<WaitingManager>.Instance.SetActive(true);
        // The callback captures the tapped item, so its name and id are still available when the
        // reply arrives.
        SingletonGameObject<SNManager>.Instance.GetPlayerSNInfo(
            item.GetFBId(),
            (bool isSuccess, string snId, string name) => { OnGetSocialInfo(isSuccess, snId, name, item); });
    }

    private void OnGetSocialInfo(bool isSuccess, string snId, string snName, TimeshiftScrollItem item)
    {
        // The spinner comes down before either outcome is shown. On failure the not-reachable
        // message is shown instead of player info.
        SingletonGameObject<WaitingManager>.Instance.SetActive(false);
        if (!isSuccess)
        {
            SingletonGameObject<MessageBoardManager>.Instance.ShowInternetNotReachableMessage();
            return;
        }

        SingletonGameObject<MessageBoardManager>.Instance.SetActivePlayerInfo(
            item.GetName(),
            snName,
            item.GetID(),
            snId,
            null);
    }

    private void DetectTouchDown()
    {
        if (!m_isTouchDown && Input.GetMouseButtonDown(0))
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
    /// Maps the play state and its game mode to a panel mode. Unmatched cases are reported through
    /// Assert.Throw and return Number.
    /// </summary>
    private MultiplayerMode GetStartMode()
    {
        GameManager.State playMode = FrontendManager.Instance().GetPlayMode();
        switch (playMode)
        {
            case GameManager.State.MPTimeShiftMode:
            {
                if (SingletonGameObject<TimeShiftManager>.Instance.GetGameMode().IsSurvival())
                {
                    return MultiplayerMode.TimeshiftDefensoris;
                }
                else if (SingletonGameObject<TimeShiftManager>.Instance.GetGameMode().IsGlory())
                {
                    return MultiplayerMode.TimeshiftTriumfales;
                }

                Assert.Throw("Invalid Timeshift state " + SingletonGameObject<TimeShiftManager>.Instance.GetGameMode());
                return MultiplayerMode.Number;
            }

            case GameManager.State.MPRealTimeMode:
            {
                if (SingletonGameObject<MultiPlayerManager>.Instance.GetGameMode().IsSurvival())
                {
                    return MultiplayerMode.RealtimeDefensoris;
                }
                else if (SingletonGameObject<MultiPlayerManager>.Instance.GetGameMode().IsGlory())
                {
                    return MultiplayerMode.RealtimeTriumfales;
                }
                else if (SingletonGameObject<MultiPlayerManager>.Instance.GetGameMode().IsPvP())
                {
                    return MultiplayerMode.HotSandals;
                }

                Assert.Throw("Invalid Multiplayer state " + SingletonGameObject<MultiPlayerManager>.Instance.GetGameMode());
                return MultiplayerMode.Number;
            }

            default:
            {
                Assert.Throw("Invalid state " + playMode);
                return MultiplayerMode.Number;
            }
        }
    }

    /// <summary>
    /// Raises the spinner and asks Multiplayer.GetLeaderBoard for one season of the current mode.
    /// The state and mode are sent as enum names, and callers pass -1 for the latest season. The
    /// reply goes to OnLeaderBoardsResults.
    /// </summary>
    private void LoadSeasonData(int season)
    {
        SingletonGameObject<WaitingManager>.Instance.SetActive(true);

        string gameState = string.Empty;
        string gameMode = string.Empty;

        if (m_curMode == MultiplayerMode.TimeshiftDefensoris)
        {
            gameState = GameManager.State.MPTimeShiftMode.ToString();
            gameMode = TimeShiftManager.GameMode.Survival.ToString();
        }
        else if (m_curMode == MultiplayerMode.TimeshiftTriumfales)
        {
            gameState = GameManager.State.MPTimeShiftMode.ToString();
            gameMode = TimeShiftManager.GameMode.Glory.ToString();
        }
        else if (m_curMode == MultiplayerMode.RealtimeDefensoris)
        {
            gameState = GameManager.State.MPRealTimeMode.ToString();
            gameMode = MultiPlayerManager.GameMode.Survival.ToString();
        }
        else if (m_curMode == MultiplayerMode.RealtimeTriumfales)
        {
            gameState = GameManager.State.MPRealTimeMode.ToString();
            gameMode = MultiPlayerManager.GameMode.Glory.ToString();
        }
        else if (m_curMode == MultiplayerMode.HotSandals)
        {
            gameState = GameManager.State.MPRealTimeMode.ToString();
            gameMode = MultiPlayerManager.GameMode.PvP.ToString();
        }
        else
        {
            // The spinner is lowered again because no request will answer for an unknown mode.
            SingletonGameObject<WaitingManager>.Instance.SetActive(false);
            Assert.Throw("Invalid mode " + m_curMode);
            return;
        }

        Multiplayer.GetLeaderBoard(
            gameState,
            gameMode,
            SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId,
            SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerToken,
            season,
            m_performanceType,
            OnLeaderBoardsResults);
    }

    /// <summary>
    /// A valid reply is stored under its own season number in the current mode's cache. Previous
    /// seasons are enabled only when the highest key is above 1.
    /// </summary>
    private void OnLeaderBoardsResults(bool isValid, LeaderBoardParsingItem result)
    {
        if (isValid)
        {
            m_curLeaderBoardData[result.m_season] = result;

            if (m_curLeaderBoardData.Keys.Max() <= 1)
            {
                m_previousSeasons.Disable();
            }
            else
            {
                m_previousSeasons.Enable();
            }

            m_prevSeason = result.m_season;
        }
        else
        {
            // An invalid reply switches the whole panel to offline and shows local rows.
            m_online = false;
            SwitchOnlineList(m_curMode);
            SwitchOnline();
            RefillScrollLists();
        }

        // Refill and spinner shutdown happen for both outcomes.
        RefillScrollLists();
        SingletonGameObject<WaitingManager>.Instance.SetActive(false);
    }

    /// <summary>
    /// Expects the source sorted by rank. The first leadersCount entries are always added, and
    /// after that only the user's and friends' entries. With 3 leaders and 10 entries, where the
    /// user is 7th and a friend 9th, the result is 3 leaders, a separator, the user and the friend:
    /// 6 rows.
    /// </summary>
    private void FillList(
        ref List<LeaderBoardParsingItem.SeasonData> from,
        ref List<TimeshiftScrollItem> to,
        int leadersCount, int comparer = 0)
    {
        int index = 0;
        foreach (LeaderBoardParsingItem.SeasonData i in from)
        {
            if (index >= leadersCount && !i.m_isUser && !i.m_isFriend)
            {
                ++index;
                continue;
            }

            TimeshiftScrollItem item = new TimeshiftScrollItem(m_scrollItemPrototype);
            item.Init(m_atlas);
            item.SetRank(i.m_rank);
            item.SetName(i.m_name);
            item.SetScore(i.m_score);
            item.SetUser(i.m_isUser);
            // The comparer sign picks the arrow on the user's row: negative gives down, positive
            // gives up, and zero gives none.
            if (i.m_isUser)
            {
                if (comparer < 0)
                {
                    item.SetRankChanges(m_rankChangedDown, m_atlas);
                }
                else
                {
                    if (comparer > 0)
                    {
                        item.SetRankChanges(m_rankChangedUp, m_atlas);
                    }
                }
            }
            item.SetFriend(i.m_isFriend);
            item.SetIDs(i.m_uid, i.m_fbID);
            to.Add(item);

            // Add middle element in list
            if (index == leadersCount - 1 && from.Count > leadersCount)
            {
                TimeshiftScrollItem middle = new TimeshiftScrollItem(m_scrollItemPrototype);
                middle.Init(m_atlas);
                to.Add(middle);
            }

            ++index;
        }
    }

    private void RefillScrollLists()
    {
        ClearLists();
        int offlineBestShot = 0;
        int offlineMarathon = 0;
        // Local scores are read when offline or when the offline toggle is on. Only the two
        // timeshift modes store them.
        if (!m_online || m_offlineResult.GetState())
        {
            if (m_curMode == MultiplayerMode.TimeshiftDefensoris)
            {
                offlineBestShot = SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().ProgressOffline.SurvivalBestShot;
                offlineMarathon = SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().ProgressOffline.SurvivalMarathon;
            }
            else if (m_curMode == MultiplayerMode.TimeshiftTriumfales)
            {
                offlineBestShot = SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().ProgressOffline.GloryBestShot;
                offlineMarathon = SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().ProgressOffline.GloryMarathon;
            }
            else
            {
                // Other modes have no local progress, so the lists stay empty and a switch to
                // TimeshiftDefensoris is scheduled 0.1 later.
                SingletonGameObject<SceneHelper>.Instance.ScheduleAction(() => SetMode(MultiplayerMode.TimeshiftDefensoris), 0.1f, SceneHelper.ActionType.Simple);

                return;
            }
        }
        
        if (m_world.GetState())
        {
            if (m_currentSeason.GetState())
            {
                // The highest cached key is taken as the current season, so at least one season
                // must be cached here.
                int currentSeason = m_curLeaderBoardData.Keys.Max();
                // The translated label's "{n}" placeholder is replaced with the season number.
                m_seasonLabel.SetText(StringExt.Translate("lbl_season_n").Replace("{n}", currentSeason.ToString()), true);
                m_seasonLabel.CalcFixedFont("8");
                m_bestshotLeadersCount = m_curLeaderBoardData[currentSeason].m_worldBestshotLeadersCount;
                m_marathonLeadersCount = m_curLeaderBoardData[currentSeason].m_worldMarathonLeadersCount;

                // Rank-change arrows only apply to the current world view. The realtime modes have
                // no comparer, and that leaves the comparer at 0.
                ModeSettingsBase.ModeRankComparer modeRank = null;
                switch (m_curMode)
                {
                    case MultiplayerMode.TimeshiftDefensoris: 
                    { 
                        modeRank = SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().SurvivalRankComparer; 
                        break; 
                    }
                    case MultiplayerMode.TimeshiftTriumfales: 
                    { 
                        modeRank = SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().GloryRankComparer;
                        break; 
                    }
                    case MultiplayerMode.HotSandals: 
                    { 
                        modeRank = SingletonGameObject<Profile>.Instance.GetRealTimeSettings().PVPRankComparer; 
                        break; 
                    }
                    case MultiplayerMode.RealtimeDefensoris:
                    case MultiplayerMode.RealtimeTriumfales:
                    {
                        break;
                    }
                    default: 
                    { 
                        Assert.Throw("Wrong mode " + m_curMode); 
                        break;
                    }
                } 

                List<LeaderBoardParsingItem.SeasonData> currentList =
                    m_curLeaderBoardData[currentSeason].m_worldBestshot;

                // OrderBy builds a new list, so the cached season data keeps its original order.
                currentList = currentList.OrderBy(x => x.m_rank).ToList();
                // The arrow direction is computed from the user's rank in this list.
                // DetectRankChanges looks the user up, so the list must contain the user's entry.
                int comparer = modeRank != null ? DetectRankChanges(modeRank, currentList, true) : 0;
                FillList(ref currentList, ref m_curBestShotList, m_bestshotLeadersCount, comparer);

                currentList =
                    m_curLeaderBoardData[currentSeason].m_worldMarathon;

                currentList = currentList.OrderBy(x => x.m_rank).ToList();
                comparer = modeRank != null ? DetectRankChanges(modeRank, currentList, false) : 0;
                FillList(ref currentList, ref m_curMarathonList, m_marathonLeadersCount, comparer);
            }
            else if (m_previousSeasons.GetState())
            {
                m_seasonLabel.SetText(StringExt.Translate("lbl_season_n").Replace("{n}", m_prevSeason.ToString()), true);
                m_seasonLabel.CalcFixedFont("8");
                m_bestshotLeadersCount = m_curLeaderBoardData[m_prevSeason].m_worldBestshotLeadersCount;
                m_marathonLeadersCount = m_curLeaderBoardData[m_prevSeason].m_worldMarathonLeadersCount;

                List<LeaderBoardParsingItem.SeasonData> currentList =
                    m_curLeaderBoardData[m_prevSeason].m_worldBestshot;
                currentList = currentList.OrderBy(x => x.m_rank).ToList();
                FillList(ref currentList, ref m_curBestShotList, m_bestshotLeadersCount);

                currentList =
                    m_curLeaderBoardData[m_prevSeason].m_worldMarathon;

                currentList = currentList.OrderBy(x => x.m_rank).ToList();
                FillList(ref currentList, ref m_curMarathonList, m_marathonLeadersCount);
            }
            else
            {
                // World is on but neither season view is, which happens with the offline toggle
                // on. Each list gets one local row at rank 1.
                int id =
                   SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId;
                string name =
                    SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerName.ToLower();

                TimeshiftScrollItem item = new TimeshiftScrollItem(m_scrollItemPrototype);
                item.Init(m_atlas);
                item.SetRank(1);
                item.SetName(name);
                item.SetScore(offlineBestShot);
                item.SetUser(true);
                item.SetFriend(false);
                item.SetID(id);

                m_curBestShotList.Add(item);

                item = new TimeshiftScrollItem(m_scrollItemPrototype);
                item.Init(m_atlas);
                item.SetRank(1);
                item.SetName(name);
                item.SetScore(offlineMarathon);
                item.SetUser(true);
                item.SetFriend(false);
                item.SetID(id);
                m_curMarathonList.Add(item);

                m_bestshotLeadersCount = 1;
                m_marathonLeadersCount = 1;
            }
        }
        else if (m_currentRegion.GetState())
        {
            // The region views mirror the world views, using the region lists and leader counts
            // and showing no rank-change arrows.
            if (m_currentSeason.GetState())
            {
                int currentSeason = m_curLeaderBoardData.Keys.Max();
                m_seasonLabel.SetText(StringExt.Translate("lbl_season_n").Replace("{n}", currentSeason.ToString()), true);
                m_seasonLabel.CalcFixedFont("8");
                m_bestshotLeadersCount = m_curLeaderBoardData[currentSeason].m_regionBestshotLeadersCount;
                m_marathonLeadersCount = m_curLeaderBoardData[currentSeason].m_regionMarathonLeadersCount;

                List<LeaderBoardParsingItem.SeasonData> currentList =
                    m_curLeaderBoardData[currentSeason].m_regionBestshot;

                currentList = currentList.OrderBy(x => x.m_rank).ToList();
                FillList(ref currentList, ref m_curBestShotList, m_bestshotLeadersCount);

                currentList =
                    m_curLeaderBoardData[currentSeason].m_regionMarathon;

                currentList = currentList.OrderBy(x => x.m_rank).ToList();
                FillList(ref currentList, ref m_curMarathonList, m_marathonLeadersCount);
            }
            else if (m_previousSeasons.GetState())
            {
                m_seasonLabel.SetText(StringExt.Translate("lbl_season_n").Replace("{n}", m_prevSeason.ToString()), true);
                m_seasonLabel.CalcFixedFont("8");
                m_bestshotLeadersCount = m_curLeaderBoardData[m_prevSeason].m_regionBestshotLeadersCount;
                m_marathonLeadersCount = m_curLeaderBoardData[m_prevSeason].m_regionMarathonLeadersCount;

                List<LeaderBoardParsingItem.SeasonData> currentList =
                    m_curLeaderBoardData[m_prevSeason].m_regionBestshot;
                currentList = currentList.OrderBy(x => x.m_rank).ToList();
                FillList(ref currentList, ref m_curBestShotList, m_bestshotLeadersCount);

                currentList =
                    m_curLeaderBoardData[m_prevSeason].m_regionMarathon;

                currentList = currentList.OrderBy(x => x.m_rank).ToList();
                FillList(ref currentList, ref m_curMarathonList, m_marathonLeadersCount);
            }
            else
            {
                // Region is on but neither season view is: one local row per list, as in the world
                // branch.
                int id =
                    SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId;
                string name =
                    SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerName.ToLower();

                TimeshiftScrollItem item = new TimeshiftScrollItem(m_scrollItemPrototype);
                item.Init(m_atlas);
                item.SetRank(1);
                item.SetName(name);
                item.SetScore(offlineBestShot);
                item.SetUser(true);
                item.SetFriend(false);
                item.SetID(id);

                m_curBestShotList.Add(item);

                item = new TimeshiftScrollItem(m_scrollItemPrototype);
                item.Init(m_atlas);
                item.SetRank(1);
                item.SetName(name);
                item.SetScore(offlineMarathon);
                item.SetUser(true);
                item.SetFriend(false);
                item.SetID(id);
                m_curMarathonList.Add(item);

                m_bestshotLeadersCount = 1;
                m_marathonLeadersCount = 1;
            }
        }
        else
        {
            // Neither area toggle is on, the offline state: one row per list from local progress.
            int id =
                SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId;
            string name =
                SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerName.ToLower();

            TimeshiftScrollItem item = new TimeshiftScrollItem(m_scrollItemPrototype);
            item.Init(m_atlas);
            item.SetRank(1);
            item.SetName(name);
            item.SetScore(offlineBestShot);
            item.SetUser(true);
            item.SetFriend(false);
            item.SetID(id);
            m_curBestShotList.Add(item);

            item = new TimeshiftScrollItem(m_scrollItemPrototype);
            item.Init(m_atlas);
            item.SetRank(1);
            item.SetName(name);
            item.SetScore(offlineMarathon);
            item.SetUser(true);
            item.SetFriend(false);
            item.SetID(id);
            m_curMarathonList.Add(item);

            m_bestshotLeadersCount = 1;
            m_marathonLeadersCount = 1;
        }

        // The lists are re-initialised for the new row counts and moved back to the top. The axis
        // bindings are set again to match Init.
        m_bestShotScrollList.Init(m_curBestShotList.Count, 1, null);
        m_bestShotScrollList.SetCurItem(0);
        m_bestShotScrollList.SetAxisName(
            new KeyValuePair<string, int>("UIButtonLB", 1),
            new KeyValuePair<string, int>("UITriggers", 1));
        // One tick with delta 1 advances each list right away, before the next Draw reads its
        // rects.
        m_bestShotScrollList.Tick(1);

        m_marathonScrollList.Init(m_curMarathonList.Count, 1, null);
        m_marathonScrollList.SetCurItem(0);
        m_marathonScrollList.SetAxisName(
            new KeyValuePair<string, int>("UIButtonRB", 1),
            new KeyValuePair<string, int>("UITriggers", -1));
        m_marathonScrollList.Tick(1);

        // Every completed refill lowers the spinner, including refills that were scheduled.
        SingletonGameObject<WaitingManager>.Instance.SetActive(false);
    }

    /// <summary>
    /// Finds the rank of the user's entry and lets the mode's comparer turn it into a signed change
    /// for the chosen list.
    /// </summary>
    private int DetectRankChanges(ModeSettingsBase.ModeRankComparer modeRank, List<LeaderBoardParsingItem.SeasonData> curList, bool isBestShot)
    {
        int myPosition = curList.Find(i => { return i.m_isUser; }).m_rank;

        return modeRank.DetectRankChanges(myPosition, isBestShot);
    }

    /// <summary>
    /// Row indices include the separator. Near the top the value passed can be negative, as with
    /// user index 2 and offset 4 giving -2.
    /// </summary>
    private void ShowMyPosition()
    {
        int index = 0;
        foreach (TimeshiftScrollItem item in m_curBestShotList)
        {
            if (item.IsUser())
            {
                m_bestShotScrollList.SetCurItem(index - m_myPositionOffset);
                break;
            }

            ++index;
        }

        index = 0;
        foreach (TimeshiftScrollItem item in m_curMarathonList)
        {
            if (item.IsUser())
            {
                m_marathonScrollList.SetCurItem(index - m_myPositionOffset);
                break;
            }

            ++index;
        }
    }

    /// <summary>
    /// Makes the current drop list match both online state and mode, and hides the selected button
    /// of the other list. Keeping the selection equal to the mode stops Tick from calling SetMode
    /// again.
    /// </summary>
    private void SwitchOnlineList(MultiplayerMode mode)
    {
        if (m_online && !m_offlineResult.GetState())
        {
            m_curDropList = m_dropListOnline;
            m_dropListOffline.SelectedButton.SetVisible(false);
            if (m_curDropList.GetSelectButton() != (int)mode)
            {
                // Ticking once after setting the selection lets the list update at once.
                m_curDropList.SetSelectButton((int)mode);
                m_curDropList.Tick();
            }
        }
        else
        {
            m_curDropList = m_dropListOffline;
            m_dropListOnline.SelectedButton.SetVisible(false);
            // The offline index is the mode minus one, clamped to the list's range. HotSandals (0)
            // gives -1, which becomes 0, and indices past the last button are cut down to it.
            int buttonNumber = (int)mode - 1;
            if (buttonNumber < 0)
            {
                buttonNumber = 0;
            }

            if (buttonNumber > m_curDropList.GetButtonsCount() - 1)
            {
                buttonNumber = m_curDropList.GetButtonsCount() - 1;
            }

            if (m_curDropList.GetSelectButton() != buttonNumber)
            {
                m_curDropList.SetSelectButton(buttonNumber);
                m_curDropList.Tick();
            }
        }
    }

    /// <summary>
    /// Sets the enabled state and check state of each toggle. Online, current season is on unless
    /// the offline toggle is, and world is on while region is off. Offline, only the offline toggle
    /// stays enabled and on, and show-my-position is hidden.
    /// </summary>
    private void SwitchOnline()
    {
        if (m_online)
        {
            m_currentSeason.Enable();
            m_currentSeason.SetState(!m_offlineResult.GetState());
            m_previousSeasons.Enable();
            m_previousSeasons.SetState(false);
            m_offlineResult.Enable();
            m_world.Enable();
            m_world.SetState(true);
            m_currentRegion.Enable();
            m_currentRegion.SetState(false);
            m_buttons.SetVisible(1, true);
        }
        else
        {
            m_currentSeason.Disable();
            m_currentSeason.SetState(false);
            m_previousSeasons.Disable();
            m_previousSeasons.SetState(false);
            m_offlineResult.Enable();
            m_offlineResult.SetState(true);
            m_world.Disable();
            m_world.SetState(false);
            m_currentRegion.Disable();
            m_currentRegion.SetState(false);
            m_buttons.SetVisible(1, false);
        }
    }

    /// <summary>
    /// Each row is de-initialised before both lists are emptied.
    /// </summary>
    private void ClearLists()
    {
        foreach (TimeshiftScrollItem item in m_curBestShotList)
        {
            item.DeInit();
        }

        foreach (TimeshiftScrollItem item in m_curMarathonList)
        {
            item.DeInit();
        }

        m_curBestShotList.Clear();
        m_curMarathonList.Clear();
    }

    /// <summary>
    /// Hit-tests the marathon list first and then best shot, returning the row at the matched index
    /// or null. The index can land on the separator row.
    /// </summary>
    public TimeshiftScrollItem GetItemForTouch(Vector2 screenPos)
    {
        int index = m_marathonScrollList.GetItemIndex(screenPos);
        if (index >= 0)
        {
            return m_curMarathonList[index];
        }

        index = m_bestShotScrollList.GetItemIndex(screenPos);
        if (index >= 0)
        {
            return m_curBestShotList[index];
        }

        return null;
    }
}
