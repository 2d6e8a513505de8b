/*
 * Builds and draws a scrollable list of wrapped text messages for multiplayer screens, each entry
 * preceded by a centred decorative texture. Init translates the configured string lists once and
 * appends award lines whose "{s}" placeholder is filled from the time-shift or real-time winner
 * award settings. OnStart picks one list and a header from the current time-shift or real-time
 * mode and the ranked or friend game type. SetRect then lays out the header, arrows and scroll
 * list and measures each item's height. Tick advances scrolling and Draw renders the chosen list,
 * so Init and OnStart must run before Draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


[Serializable]
public class SurvivalMessage
{
    /// <summary>
    /// Scratch rectangles reused across Draw calls; m_brunchRect keeps the texture size taken in
    /// Init, and only its position changes per item.
    /// </summary>
    private Rect m_curRect;
    private Rect m_brunchRect;

    [SerializeField]
    private HUDLabel m_name = new HUDLabel();
    [SerializeField]
    private string m_survivalName = string.Empty;
    [SerializeField]
    private string m_gloryName = string.Empty;
    [SerializeField]
    private string m_chordName = string.Empty;
    [SerializeField]
    private string m_rtSurvivalRankedName = string.Empty;
    [SerializeField]
    private string m_rtSurvivalFriendName = string.Empty;
    [SerializeField]
    private string m_rtGloryRankedName = string.Empty;
    [SerializeField]
    private string m_rtGloryFriendName = string.Empty;
    [SerializeField]
    private string m_rtPVPRankedName = string.Empty;

    [SerializeField]
    private UniversalScrollList m_scrollList = new UniversalScrollList();
    [SerializeField]
    private HUDTexture m_upArrow = new HUDTexture();
    [SerializeField]
    private HUDTexture m_downArrow = new HUDTexture();
    [SerializeField]
    private List<string> m_gloryList = new List<string>();
    [SerializeField]
    private List<AwardTranslateConfig> m_gloryAwardLabelsList = new List<AwardTranslateConfig>();
    [SerializeField]
    private List<string> m_survivalList = new List<string>();
    [SerializeField]
    private List<AwardTranslateConfig> m_survivalAwardLabelsList = new List<AwardTranslateConfig>();
    [SerializeField]
    private List<string> m_chordList = new List<string>();
    [SerializeField]
    private List<string> m_rtSurvivalRankedList = new List<string>();
    [SerializeField]
    private List<AwardTranslateConfig> m_rtSurvivalRankedAwardList = new List<AwardTranslateConfig>();
    [SerializeField]
    private List<string> m_rtSurvivalFriendsList = new List<string>();
    [SerializeField]
    private List<string> m_rtGloryRankedList = new List<string>();
    [SerializeField]
    private List<AwardTranslateConfig> m_rtGloryRankedAwardList = new List<AwardTranslateConfig>();
    [SerializeField]
    private List<string> m_rtGloryFriendsList = new List<string>();
    [SerializeField]
    private List<string> m_rtPVPRankedList = new List<string>();
    [SerializeField]
    private List<AwardTranslateConfig> m_rtPVPRankedAwardList = new List<AwardTranslateConfig>();

    [SerializeField]
    private HUDTexture m_brunch = new HUDTexture();
    [SerializeField]
    private HUDFont m_hudFont = new HUDFont();
    [SerializeField]
    private float m_maxLineHeight = 0.05f;
    [SerializeField]
    private TextAnchor m_alignment = TextAnchor.MiddleCenter;
    [SerializeField]
    private List<AwardTranslateConfig> m_chinaPVPgloryAwardLabelsList = new List<AwardTranslateConfig>();
    [SerializeField]
    private List<AwardTranslateConfig> m_chinaPVPsurvivalAwardLabelsList = new List<AwardTranslateConfig>();
    [SerializeField]
    private List<AwardTranslateConfig> m_chinaPVPrtPVPRankedAwardList = new List<AwardTranslateConfig>();

    /// <summary>
    /// The list currently shown. It is an empty list until OnStart assigns one of the translated
    /// lists, and a state matching neither multiplayer branch keeps the previous choice.
    /// </summary>
    private List<string> m_list = new List<string>();


    private GUIStyle m_textStyle = new GUIStyle();

    public void Init(Atlas atlas)
    {

        m_upArrow.Init(atlas);
        m_downArrow.Init(atlas);
        m_brunch.Init(atlas);
        m_name.Init();

        // Only the texture's size is cached here; Draw sets x and y for each item.
        m_brunchRect.height = m_brunch.GetRect().height;
        m_brunchRect.width = m_brunch.GetRect().width;


        // Strings are replaced in place by their translations. Award lines are appended after the
        // plain entries, so they appear at the end of each list.
        SimpleListTranslate(m_gloryList);
        SimpleListTranslate(m_survivalList);
        SimpleListTranslate(m_chordList);
        SimpleListTranslate(m_rtSurvivalRankedList);
        SimpleListTranslate(m_rtSurvivalFriendsList);
        SimpleListTranslate(m_rtGloryRankedList);
        SimpleListTranslate(m_rtGloryFriendsList);
        SimpleListTranslate(m_rtPVPRankedList);
        TSAwardSettingsListTranslate(GloryAwardLabelsList, true);
        m_gloryList.AddRange(GloryAwardLabelsList.Select(i => i.m_id));
        TSAwardSettingsListTranslate(SurvivalAwardLabelsList, false);
        m_survivalList.AddRange(SurvivalAwardLabelsList.Select(i => i.m_id));
        RTAwardSettingsListTranslate(RTPVPRankedAwardList, MultiPlayerManager.GameMode.PvP);
        m_rtPVPRankedList.AddRange(RTPVPRankedAwardList.Select(i => i.m_id));
        RTAwardSettingsListTranslate(m_rtSurvivalRankedAwardList, MultiPlayerManager.GameMode.PvP);
        m_rtSurvivalRankedList.AddRange(m_rtSurvivalRankedAwardList.Select(i => i.m_id));
        RTAwardSettingsListTranslate(m_rtGloryRankedAwardList, MultiPlayerManager.GameMode.PvP);
        m_rtGloryRankedList.AddRange(m_rtGloryRankedAwardList.Select(i => i.m_id));

        // Word wrap matches SetRect, which estimates item heights on the assumption that long
        // lines wrap at the frame width.
        m_textStyle.wordWrap = true;
        m_textStyle.normal.textColor = m_hudFont.GetColor();
        m_textStyle.alignment = m_alignment;
    }

    /// <summary>
    /// The scroll list is the only gamepad-driven element returned.
    /// </summary>
    public IInputableGamepadItem[] GetInputableGamepadItems()
    {
        return new IInputableGamepadItem[] {m_scrollList};
    }

    private List<AwardTranslateConfig> GloryAwardLabelsList
    {
        get { return m_gloryAwardLabelsList; }
    }

    private List<AwardTranslateConfig> SurvivalAwardLabelsList
    {
        get { return m_survivalAwardLabelsList; }
    }

    private List<AwardTranslateConfig> RTPVPRankedAwardList
    {
        get { return m_rtPVPRankedAwardList; }
    }

    private void SimpleListTranslate(List<string> listForTranslate)
    {
        for (int i = 0; i < listForTranslate.Count; ++i)
        {
            listForTranslate[i] = listForTranslate[i].Translate();
        }
    }

    /// <summary>
    /// AwardTranslateConfig is a class, so info refers to the list element itself and the
    /// translated text is written back into the list. The "{s}" placeholder is replaced by the
    /// message of the winner award for that place, world flag and glory or survival choice.
    /// </summary>
    private void TSAwardSettingsListTranslate(List<AwardTranslateConfig> listForTranslate, bool isGlory)
    {
        TimeShiftSettings timeShiftSettings = Profile.Instance.GetTimeShiftSettings(); 
        for (int i = 0; i < listForTranslate.Count; ++i)
        {
            AwardTranslateConfig info = listForTranslate[i];
            info.m_id = info.m_id.Translate();
            ModeSettingsBase.WinnerAward winnerAward = timeShiftSettings.GetWinnerAwardConfig(info.m_place, info.m_isWorld, isGlory);
            info.m_id = info.m_id.Replace("{s}", winnerAward.GetTranslatedMessage());
        }
    }

    /// <summary>
    /// Same steps as the time-shift version, but the award comes from the real-time settings for
    /// the given game mode.
    /// </summary>
    private void RTAwardSettingsListTranslate(List<AwardTranslateConfig> listForTranslate, MultiPlayerManager.GameMode gameMode)
    {
        RealTimeSettings realTimeSettings = Profile.Instance.GetRealTimeSettings();
        for (int i = 0; i < listForTranslate.Count; ++i)
        {
            AwardTranslateConfig info = listForTranslate[i];
            info.m_id = info.m_id.Translate();
            ModeSettingsBase.WinnerAward winnerAward = realTimeSettings.GetWinnerAwardConfig(info.m_place, info.m_isWorld, gameMode);
            info.m_id = info.m_id.Replace("{s}", winnerAward.GetTranslatedMessage());
        }
    }

    /// <summary>
    /// Must run each frame so dragging, snapping and item positions update before Draw.
    /// </summary>
    public void Tick()
    {
        m_scrollList.Tick(Time.deltaTime);
    }

    public void Draw()
    {
        m_name.Draw();

        // Inside the group, coordinates are relative to the scroll frame, which matches the
        // frame-local item rects that the scroll list positions in its Tick.
        GUI.BeginGroup(m_scrollList.GetFrame());

        for (int i = 0; i < m_list.Count; i++)
        {
            // The decoration is centred at the top of each item and the text rect starts below it.
            // Example: an item 400 wide with a 100-wide decoration puts the decoration 150 in from
            // the item's left edge, and the text loses the decoration's height.
            m_curRect = m_scrollList.GetRect(i);
            m_brunchRect.y = m_curRect.y;
            m_brunchRect.x = m_curRect.x + (m_curRect.width - m_brunchRect.width) * 0.5f;
            m_brunch.SetRect(m_brunchRect);
            m_brunch.Draw();
            m_curRect.height -= m_brunchRect.height;
            m_curRect.y += m_brunchRect.height;
           
            GUI.Label(m_curRect, m_list[i], m_textStyle);
        }

        GUI.EndGroup();

        // Arrows appear only when there is content before or after the visible part.
        if (!m_scrollList.IsTheFirst())
        {
            m_upArrow.Draw();
        }
        if (!m_scrollList.IsTheLast())
        {
            m_downArrow.Draw();
        }
    }

    public void OnStart(GameManager.State mode, Rect frame)
    {
        // If the state is neither time-shift nor real-time multiplayer, the list and header keep
        // their previous values and only the layout is rebuilt.
        if (mode.IsMPTimeShiftMode())
        {
            switch (TimeShiftManager.Instance.GetGameMode())
            {
                case TimeShiftManager.GameMode.Survival:
                    m_list = m_survivalList;
                    m_name.SetTextById(m_survivalName); 
                    break;

                case TimeShiftManager.GameMode.Glory:
                    m_list = m_gloryList;
                    m_name.SetTextById(m_gloryName);
                    break;

                default:
                    Assert.Throw("Unknown game mode: " + TimeShiftManager.Instance.GetGameMode());
                    break;
            }
        }
        else if (mode.IsMPRealTimeMode())
        {
            MultiPlayerManager mgr = MultiPlayerManager.Instance;
            // Ranked games use the ranked list and title. Other game types use the friend lists,
            // and PvP in that case uses the chord list and name.
            bool isRanked = mgr.GetGameType() == MultiPlayerManager.GameType.Ranked;

            switch (mgr.GetGameMode())
            {
                case MultiPlayerManager.GameMode.PvP:
                    m_list = isRanked ? m_rtPVPRankedList : m_chordList;
                    m_name.SetTextById(isRanked ? m_rtPVPRankedName : m_chordName);
                    break;

                case MultiPlayerManager.GameMode.Survival:
                    m_list = isRanked ? m_rtSurvivalRankedList : m_rtSurvivalFriendsList;
                    m_name.SetTextById(isRanked ? m_rtSurvivalRankedName : m_rtSurvivalFriendName);
                    break;

                case MultiPlayerManager.GameMode.Glory:
                    m_list = isRanked ? m_rtGloryRankedList : m_rtGloryFriendsList;
                    m_name.SetTextById(isRanked ? m_rtGloryRankedName : m_rtGloryFriendName);
                    break;

                default:
                    Assert.Throw("Game mode " + MultiPlayerManager.Instance.GetGameMode() + " is not implemented in Message for MPRealtimeMode");
                    break;
            }
        }

        SetRect(frame);
    }

    private void SetRect(Rect frame)
    {
        // The header takes the top strip of the frame at its own height; the rest goes to the
        // scroll list.
        Rect frameForHeader = new Rect(frame);
        frameForHeader.height = m_name.GetRect().height;
        m_name.SetRect(frameForHeader);
        m_name.Init();

        frame.height -= frameForHeader.height;
        frame.y += frameForHeader.height;

        // The scroll list keeps its position as fractions of the screen and multiplies them by
        // Screen.width and Screen.height itself, so the pixel frame is divided here. Example: x of
        // 200 on a 1000-wide screen becomes 0.2.
        frame.x /= Screen.width;
        frame.y /= Screen.height;
        frame.height /= Screen.height;
        frame.width /= Screen.width;

        Vector2 pos;
        // The up arrow sits just above the frame at its right edge, offset by its GetPos().z. The
        // down arrow sits directly below the frame's bottom.
        pos.x = frame.x + frame.width - m_upArrow.GetPos().z;
        pos.y = frame.y - m_upArrow.GetPos().z / m_upArrow.GetSizeCoef();
        m_upArrow.SetPosCoord(pos);
        pos.x = frame.x + frame.width - m_downArrow.GetPos().z;
        pos.y = frame.y + frame.height;
        m_downArrow.SetPosCoord(pos);

        m_scrollList.SetPosition(frame);

        List<float> itemSizes = new List<float>();
        Rect testRect = new Rect();
        testRect.width = m_scrollList.GetFrame().width;
        testRect.height = m_maxLineHeight * Screen.height;
        // The font is fitted to a sample rect as wide as the list and m_maxLineHeight of the
        // screen tall, and every item is then measured with that style.
        m_hudFont.SetFont(testRect, new GUIContent("8"), ref m_textStyle, -1f, -1, -1);
        for (int i = 0; i < m_list.Count; i++)
        {
            Vector2 stringRectSize = m_textStyle.CalcSize(new GUIContent(m_list[i]));
            // Height is the single-line height times an estimated line count (unwrapped width over
            // frame width, plus one), plus the decoration. Example: text 900 wide in a 400 frame
            // with 20-pixel lines gives (1 + 2.25) × 20 = 65, plus a 10-pixel decoration is 75.
            itemSizes.Add((1.0f + stringRectSize.x / m_scrollList.GetFrame().width) * stringRectSize.y + m_brunch.GetRect().height);
        }
        // The measured heights are used only when the scroll list is set as non-simple; a simple
        // list splits its frame evenly.
        m_scrollList.Init(m_list.Count, 1, itemSizes);
    }

    [Serializable]
    private class AwardTranslateConfig
    {
        /// <summary>
        /// Translation key. After Init it holds the final text, which Init also appends to the
        /// matching string list.
        /// </summary>
        public string m_id = string.Empty;
        public int m_place = 1;
        public bool m_isWorld = false;
    }

}
