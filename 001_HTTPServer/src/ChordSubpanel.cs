/*
 * Runs a multiplayer lobby browser that lists discovered hosts, lets the user select one and join
 * it, or opens an arena picker to create a lobby. OnAppearingStart fetches the MultiPlayerManager
 * singleton and starts networking. Tick then re-polls host info at the manager's
 * UpdateHostDataTime interval, pulses the selection highlight, and enables or disables the create
 * button to match connection availability. Draw lays out the rows inside the scroll list frame,
 * then places one hit-area button per row in screen space. The selection is held only as a host
 * Guid, and m_hosts and m_buttons are matched by index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LORROTEC.MultiplayerCommands;

[Serializable]
public class ChordSubpanel : FrontendSubpanel
{	
    /// <summary>
    /// Assigned in OnAppearingStart and MPRejectOk, not in Init, so it stays null until the panel
    /// first appears.
    /// </summary>
    private MultiPlayerManager m_mpManager;

    [SerializeField] HUDLabel m_hostsNameColumnLabel = new HUDLabel();
    [SerializeField] HUDLabel m_arenaColumnLabel = new HUDLabel();
    [SerializeField] UniversalScrollList m_scrollList = new UniversalScrollList();
    [SerializeField] HUDLabel m_description = new HUDLabel();

    [SerializeField] HUDLabel m_gameDescLabel = new HUDLabel();
    [SerializeField] HUDLabel m_arenaDescLabel = new HUDLabel();
    [SerializeField] HUDLabel m_playersDescLabel = new HUDLabel();

    [SerializeField] DisablingButton m_createButton = new DisablingButton();
    [SerializeField] ButtonOneStateWithText m_joinButton = new ButtonOneStateWithText();

    [SerializeField] ButtonOneStateWithText m_groupPlayButton = new ButtonOneStateWithText();

    /// <summary>
    /// One hit-area button per host row, at the same index as in m_hosts. The list only grows, and
    /// buttons past the current host count are not drawn.
    /// </summary>
    private List<ButtonOneStateWithoutTexture> m_buttons;
    [SerializeField] HUDLabel m_scrollLabel = new HUDLabel();
    [SerializeField] Color m_scrollLabelColor = Color.white;
    [SerializeField] TextAnchor m_scrollLabelAlignment = TextAnchor.MiddleCenter;
    /// <summary>
    /// Hosts from the latest poll. OnGetHosts cuts their names to m_maxNameSymbolsCount characters.
    /// </summary>
    List<IGHostInfo> m_hosts;

    /// <summary>
    /// Guid of the selected host, where string.Empty means nothing is selected. Draw uses this to
    /// choose between the description/Wi-Fi block and the host detail labels, and the join button
    /// appears only while it is set.
    /// </summary>
    string m_choosedGuid;
    /// <summary>
    /// Fraction of each row's height that is used, centred vertically. For example, 0.8 on a 50px
    /// row gives a 40px rect moved down 5px.
    /// </summary>
    [SerializeField] float m_rawCoeffH = 0.8f;
    Texture2D m_standartAvatar;
    /// <summary>
    /// Column widths and gaps, given as fractions of the row width and laid out left to right:
    /// avatar, name, arena, then the selection icon.
    /// </summary>
    [SerializeField] float m_avatarRectW = 0.1f;
    [SerializeField] float m_indentBetweenAvatarAndName = 0.05f;
    [SerializeField] float m_hostNameRectW = 0.45f;
    [SerializeField] float m_indentBetweenNameAndArena = 0.05f;
    [SerializeField] float m_arenaRectW = 0.35f;
    [SerializeField] float m_indentBetweenArenaAndChoosed = 0.05f;
    [SerializeField] float m_choosedRectW = 0.1f;
    [SerializeField] Color m_choosedColor = Color.white;
    /// <summary>
    /// The highlight alpha swings between these two bounds, and each half-swing lasts
    /// m_alphaFillingTime seconds.
    /// </summary>
    [SerializeField] float m_startAlpha = 0.1f;
    [SerializeField] float m_finishAlpha = 0.5f;
    [SerializeField] float m_alphaFillingTime = 1f;
    [SerializeField] HUDTexture m_choosedTexture = new HUDTexture();
    /// <summary>
    /// Resource path without a suffix. Init appends "_H" or "_L" depending on the HUD texture
    /// quality setting.
    /// </summary>
    [SerializeField] string m_avatarName = "Textures/GUI/avatar";
    [SerializeField] HUDTexture m_choosedIcon = new HUDTexture();

    [SerializeField] SelectArenaPanel m_selectArenaPanel = new SelectArenaPanel();

    [SerializeField] float m_smoothTime = 0.5f;
    [SerializeField] float m_minTime = 0.5f;
    [SerializeField] float m_blackScreenAlpha = 0.5f;
    [SerializeField] HUDTexture m_upArrow = new HUDTexture();
    [SerializeField] HUDTexture m_downArrow = new HUDTexture();
    [SerializeField] int m_maxNameSymbolsCount = 20;
    /// <summary>
    /// Cache of translated arena names, keyed by map index and filled on demand by GetArenaType.
    /// </summary>
    Dictionary<int, string> m_arenaNames = new Dictionary<int, string>(); 
    BlackScreen m_blackScreen = new BlackScreen();
    /// <summary>
    /// Time elapsed within the current half-swing of the highlight alpha.
    /// </summary>
    float m_time;
    /// <summary>
    /// 1 while fading from m_startAlpha to m_finishAlpha, and -1 while fading back.
    /// </summary>
    int m_alphaDirection = 1;
    /// <summary>
    /// Seconds accumulated since the last host poll.
    /// </summary>
    float m_updateTime;
    /// <summary>
    /// Poll interval, copied from the manager in StartConnection.
    /// </summary>
    float m_updateLobbyTime;
    [SerializeField] HUDLabel m_checkWiFiLabel = new HUDLabel();
    [SerializeField] HUDTextureWH m_branch = new HUDTextureWH();
    [SerializeField] ButtonOneStateWithText m_checkWiFiButton = new ButtonOneStateWithText();
    bool m_connectionAvailable = true;

    public event Action EventStartGamePressed;
    public event Action<FrontendManager.SoundType> EventButtonClick;
    #region public methods

    public override void Init(Atlas atlas)
    { Init(atlas, null); }

    public void Init(Atlas atlas, Atlas newAtlas)
    {
        m_blackScreen.Init();
        m_hostsNameColumnLabel.Init();
        m_arenaColumnLabel.Init();
        m_description.Init();

        if (IsChordSubpannelDebugActived) m_groupPlayButton.Init(atlas);

        m_createButton.Init(atlas);
        m_joinButton.Init(atlas);

        m_scrollList.Init(10, 1);

        m_hosts = new List<IGHostInfo>();
        m_buttons = new List<ButtonOneStateWithoutTexture>();

        m_choosedTexture.Init(atlas);
        m_choosedIcon.Init(atlas);

        m_gameDescLabel.Init();
        m_arenaDescLabel.Init();
        m_playersDescLabel.Init();

        m_upArrow.Init(atlas);
        m_downArrow.Init(atlas);

        m_checkWiFiLabel.Init();
        m_branch.Init(atlas);
        m_checkWiFiButton.Init(atlas);

        // The arena panel needs both atlases. The single-atlas Init override passes null, so it
        // ends at Assert.Throw.
        if (newAtlas != null)
            m_selectArenaPanel.Init(atlas, newAtlas);
        else
            Assert.Throw("Use Init with two atlases only!");

        m_scrollLabel.Init();
        m_scrollLabel.SetColor(m_scrollLabelColor);
        m_scrollLabel.SetAlignement(m_scrollLabelAlignment);

        m_avatarName += (SingletonGameObject<QualityManager>.Instance.GetQuality().m_highTextureHud) ? "_H" : "_L";
        m_standartAvatar = ResourcesProvider.LoadSync(m_avatarName) as Texture2D;
        // This subscription is undone in DeInit, which also unloads the avatar texture loaded
        // above.
        m_selectArenaPanel.EventHide += OnSelectArenaHide;
    }

    public void DeInit()
    {
        ResourcesProvider.UnloadAsset(m_standartAvatar);
        m_selectArenaPanel.EventHide -= OnSelectArenaHide;
    }

    public override List<IInputableGamepadItem> GetInputableGamepadItems()
    {
        List<IInputableGamepadItem> items = base.GetInputableGamepadItems();
        // Adding the scroll list lets gamepad input scroll the host rows.
        items.Add(m_scrollList);
        return items;
    }

    public override List<ISelectableItem> GetSelectableItems()
    {
        List<ISelectableItem> items = base.GetSelectableItems();
        items.Add(m_createButton);
        items.Add(m_joinButton);
        items.Add(m_groupPlayButton);
        items.Add(m_checkWiFiButton);
        return items;
    }

    public bool IsSelectArena()
    { return m_selectArenaPanel.IsActive(); }

    /// <summary>
    /// Returns false while the panel is inactive or hiding, once the connection is gone, and while
    /// the arena picker is open. Otherwise it returns base.Tick.
    /// </summary>
    public override bool Tick(float delta)
    {
        if (!m_active || IsHiding())
            return false;

        // When the connection is lost, the panel closes the picker and hides itself instead of
        // ticking.
        if (m_mpManager.Connection == null)
        {
            if (m_selectArenaPanel.IsActive())
                CloseSelectArenaPanel();
            Hide();
            return false;
        }

        m_connectionAvailable = m_mpManager.Connection.IsAvailable();

        // The IsDisabled checks make each branch run once per change in availability. Losing
        // availability also drops the host list and the selection.
        if (!m_connectionAvailable && !m_createButton.IsDisabled())
        {
            m_createButton.Disable();

            m_hosts.Clear();
            m_choosedGuid = string.Empty;
        }
        else if (m_connectionAvailable && m_createButton.IsDisabled())
        {
            m_createButton.Enable();
        }

        m_blackScreen.Tick();

        // The arena picker is modal: while it is open, the buttons, highlight timer and host
        // polling do not advance.
        if (IsSelectArena())
        {
            m_selectArenaPanel.Tick();
            return false;
        }

        if (IsChordSubpannelDebugActived) m_groupPlayButton.Tick();
        m_createButton.Tick();
        m_joinButton.Tick();
        m_checkWiFiButton.Tick();

        // Example with m_alphaFillingTime 1: once m_time passes 1, it resets to 0 and the
        // direction flips. val then runs from 0 to 1 again, so the alpha goes 0.1→0.5, then
        // 0.5→0.1, a full pulse every 2 seconds.
        m_time += delta;
        if (m_time > m_alphaFillingTime)
        {
            m_time = 0;
            m_alphaDirection *= -1;
        }

        float val = m_time / m_alphaFillingTime;

        if (m_alphaDirection == 1)
            m_choosedColor.a = Mathf.SmoothStep(m_startAlpha, m_finishAlpha, val);
        else
            m_choosedColor.a = Mathf.SmoothStep(m_finishAlpha, m_startAlpha, val);

        if (m_connectionAvailable)
        {
            m_updateTime += delta;
            // OnAppearingStart sets m_updateTime to the interval minus 1, so the first poll comes
            // just over one second after appearing rather than a full interval later.
            if (m_updateTime > m_updateLobbyTime)
            {
                m_updateTime = 0;
                OnGetHosts();
            }

            m_scrollList.Tick(delta);
            foreach (ButtonOneStateWithoutTexture butt in m_buttons)
                butt.Tick();
        }

        return base.Tick(delta);
    }

    public override void Draw()
    {
        m_hostsNameColumnLabel.Draw();
        m_arenaColumnLabel.Draw();
        // With no selection, the panel shows the general description and the Wi-Fi hint. Its
        // button calls a static Java method through AndroidJavaClass.
        if (m_choosedGuid == string.Empty)
        {
            m_description.Draw();
            m_branch.Draw();
            m_checkWiFiLabel.Draw();
            if (m_checkWiFiButton.DrawWithText())
            {
                AndroidJavaClass plugin = new AndroidJavaClass("com.unity3d.plugin.downloader.DownloadClient");
                plugin.CallStatic("OnWiFiSettingButtonClick");
            }
        }
        else
        {
            m_gameDescLabel.Draw();
            m_arenaDescLabel.Draw();
            m_playersDescLabel.Draw();
        }

        if (m_connectionAvailable)
        {
            // Arrows appear only when rows lie beyond the visible range in that direction.
            if (m_hosts.Count > 0)
            {
                if (!m_scrollList.IsTheFirst())
                    m_upArrow.Draw();
                if (!m_scrollList.IsTheLast())
                    m_downArrow.Draw();
            }

            // Inside the group, coordinates are relative to the scroll frame, and GetRect returns
            // rects in that space.
            GUI.BeginGroup(m_scrollList.GetFrame());
            for (int i = 0; i < m_hosts.Count; ++i)
            {
                Rect rect = m_scrollList.GetRect(i);

                rect.y += rect.height * (1 - m_rawCoeffH) / 2;
                rect.height *= m_rawCoeffH;

                // The highlight is drawn first so the avatar and labels sit on top. GUI.color is
                // restored so the pulsing tint does not affect the later draws.
                if (m_choosedGuid == m_hosts[i].Guid)
                {
                    Color oldColor = GUI.color;
                    GUI.color = m_choosedColor;
                    m_choosedTexture.SetRect(rect);
                    m_choosedTexture.Draw();
                    GUI.color = oldColor;
                }

                // avatarRect acts as a cursor moving right. For a 400px row: the avatar is 40px
                // wide, the name starts 20px later and is 180px wide, then the arena starts 20px
                // after that and is 140px wide.
                Rect avatarRect = rect;
                avatarRect.width *= m_avatarRectW;


                GUI.DrawTexture(avatarRect, m_standartAvatar);

                avatarRect.x += avatarRect.width + m_indentBetweenAvatarAndName * rect.width;
                avatarRect.width = rect.width * m_hostNameRectW;
                m_scrollLabel.SetRect(avatarRect);
                m_scrollLabel.SetText(m_hosts[i].HostName, true);
                m_scrollLabel.Draw();

                avatarRect.x += avatarRect.width + m_indentBetweenNameAndArena * rect.width;
                avatarRect.width = rect.width * m_arenaRectW;
                m_scrollLabel.SetRect(avatarRect);
                m_scrollLabel.SetText(GetArenaType(m_hosts[i].ArenaType), true);
                m_scrollLabel.Draw();

                if (m_choosedGuid == m_hosts[i].Guid)
                {
                    avatarRect.x += avatarRect.width + m_indentBetweenArenaAndChoosed * rect.width;
                    avatarRect.width = rect.width * m_choosedRectW;
                    m_choosedIcon.Draw(avatarRect);
                }
            }
            GUI.EndGroup();

            // The buttons use GetRealRect screen rects, so they are handled after EndGroup. Rows
            // scrolled out of view get false and their buttons are deactivated. Clicking the row
            // that is already selected does nothing.
            for (int i = 0; i < m_hosts.Count; ++i)
            {
                Rect buttonRect = new Rect();
                if (m_scrollList.GetRealRect(i, ref buttonRect))
                {
                    m_buttons[i].SetActive(true);
                    m_buttons[i].ReInit(buttonRect);
                    if (m_buttons[i].Draw())
                    {
                        if (m_hosts[i].Guid != m_choosedGuid)
                        {
                            m_choosedGuid = m_hosts[i].Guid;
                            EventButtonClick.SafeInvoke(FrontendManager.SoundType.ButtonClick);
                            SetLabels();
                        }
                    }
                }
                else
                    m_buttons[i].SetActive(false);
            }
        }

        if (IsChordSubpannelDebugActived) m_groupPlayButton.DrawWithText();

        // Create only opens the dimmed arena picker. The lobby is created later, in
        // OnSelectArenaHide.
        if (m_createButton.DrawWithText())
        {
            EventButtonClick.SafeInvoke(FrontendManager.SoundType.ButtonClick);
            m_blackScreen.Enable(m_smoothTime, m_blackScreenAlpha);
            m_selectArenaPanel.SetActive(true);
        }

        if (m_choosedGuid != string.Empty)
        {
            if (m_joinButton.DrawWithText())
            {
                EventButtonClick.SafeInvoke(FrontendManager.SoundType.ButtonClick);
                // Join needs the ClientType network state. It polls the host list again so the
                // chosen host is confirmed as still present before Connect. If the host has gone,
                // a message is shown and the selection is cleared.
                if (m_mpManager.Connection.State == SM_NetworkCore.NetworkState.ClientType)
                {
                    m_hosts.Clear();
                    m_hosts.AddRange(m_mpManager.ChordHostFinder.PollHostInfo());
                    m_scrollList.Init(m_hosts.Count, 1);
                    while (m_buttons.Count < m_hosts.Count)
                        m_buttons.Add(new ButtonOneStateWithoutTexture());
                    int index = m_hosts.FindIndex(delegate(IGHostInfo c) { return c.Guid == m_choosedGuid; });
                    if (index >= 0)
                    {
                        m_mpManager.Connect(m_hosts[index], true);
                    }
                    else
                    {
                        SingletonGameObject<MessageBoardManager>.Instance.SetActiveWithArgs(MessageBoardManager.Messages.MPServerNotAvailable, null);
                        m_choosedGuid = string.Empty;
                    }
                }
            }
        }

        // These are drawn last so they cover the list and the buttons.
        m_blackScreen.Draw();
        m_selectArenaPanel.Draw();
    }
    #endregion

    #region private methods
    /// <summary>
    /// Fills the detail labels from the selected host, each as a translated prefix plus ": " and a
    /// value. The players label reads like "3 / 8". It is called only right after a row click sets
    /// m_choosedGuid from m_hosts.
    /// </summary>
    void SetLabels()
    {
        IGHostInfo hostInfo = m_hosts.Find(delegate(IGHostInfo i) { return i.Guid == m_choosedGuid; });
        m_gameDescLabel.SetText(m_gameDescLabel.GetID().Translate() + ": " + hostInfo.HostName, true);
        m_arenaDescLabel.SetText(m_arenaDescLabel.GetID().Translate() + ": " + GetArenaType(hostInfo.ArenaType), true);
        m_playersDescLabel.SetText(m_playersDescLabel.GetID().Translate() + ": " + hostInfo.PlayersCount + " / " + hostInfo.PlayersLimit, true);
    }

    /// <summary>
    /// Replaces the host list with a fresh poll and resizes the scroll list to match. It clears the
    /// selection if that host is gone and adds buttons until there is one per host.
    /// </summary>
    void OnGetHosts()
    {
        m_hosts.Clear();
        m_hosts.AddRange(m_mpManager.ChordHostFinder.PollHostInfo());
        m_scrollList.Init(m_hosts.Count, 1);
        for (int i = 0; i < m_hosts.Count; ++i)
        {
            IGHostInfo tmpInfo = m_hosts[i];
            // Example with a limit of 20: a 25-character name keeps its first 20 characters. The
            // edited copy is written back into the list.
            if (tmpInfo.HostName.Length > m_maxNameSymbolsCount)
            {
                tmpInfo.HostName = tmpInfo.HostName.Substring(0, m_maxNameSymbolsCount);
                m_hosts[i] = tmpInfo;
            }
        }

        if (m_hosts.FindIndex(delegate(IGHostInfo c) { return c.Guid == m_choosedGuid; }) < 0)
            m_choosedGuid = string.Empty;
        int newButtonCount = m_hosts.Count - m_buttons.Count;
        if (newButtonCount > 0)
        {
            for (int i = 0; i < newButtonCount; ++i)
                m_buttons.Add(new ButtonOneStateWithoutTexture());
        }
    }

    /// <summary>
    /// Handles the arena picker closing: it plays the back sound and closes the panel. A lobby is
    /// created, and EventStartGamePressed raised, only when isCreateLobby is set and the arena
    /// index is not 4.
    /// </summary>
    void OnSelectArenaHide(bool isCreateLobby, int choosedArena)
    {
        EventButtonClick.SafeInvoke(FrontendManager.SoundType.MoveBack);
        CloseSelectArenaPanel();
        if (isCreateLobby && choosedArena != 4)
        {
            m_mpManager.CreateLobby(choosedArena);
            this.EventStartGamePressed.SafeInvoke();
        }
    }
    #endregion

    #region react on events methods

    /// <summary>
    /// The manager must be fetched before StartConnection, which reads it. Clearing the arena-name
    /// cache makes the names get translated again on each appearance.
    /// </summary>
    public override void OnAppearingStart()
    {
        base.OnAppearingStart();
        m_mpManager = SingletonGameObject<MultiPlayerManager>.Instance;
        m_arenaNames = new Dictionary<int, string>();
        StartConnection();
        m_time = 0;
        
        // This works because StartConnection has just set m_updateLobbyTime.
        m_updateTime = m_updateLobbyTime - 1;
        m_choosedGuid = string.Empty;
        m_alphaDirection = 1;
    }

    /// <summary>
    /// Reads the poll interval and starts networking. On failure it picks the message from
    /// Application.internetReachability: the server-unavailable message when the network is
    /// reachable, and the needs-connection message when it is not.
    /// </summary>
    public void StartConnection()
    {
        m_updateLobbyTime = m_mpManager.UpdateHostDataTime;
        bool started = m_mpManager.StartChordNetworking();
        
        if (!started)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
                SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.ServerIsNotAvailable, 0, 0, null);
            else
                SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.MPNeedConnectionForRankedMatch, 0, 0, null);
        }
    }

    /// <summary>
    /// Fades the dimming out using m_smoothTime and m_minTime, then hides the picker.
    /// </summary>
    public void CloseSelectArenaPanel()
    {
        m_blackScreen.Disable(m_smoothTime, m_minTime);
        m_selectArenaPanel.SetActive(false);
    }

    /// <summary>
    /// The picker is closed before the base class starts hiding, so the dimming does not stay
    /// behind.
    /// </summary>
    public override void OnHidingStart()
    {
        if (m_selectArenaPanel.IsActive())
            CloseSelectArenaPanel();
        base.OnHidingStart();
    }

    /// <summary>
    /// Message board callback. Confirming MPRejectAlreadyExists with Ok fetches the manager again
    /// and restarts networking.
    /// </summary>
    public void MPRejectOk(MessageBoardManager.Messages msg, MessageBoardManager.MessageBoardState state)
    {
        if (msg == MessageBoardManager.Messages.MPRejectAlreadyExists &&
            state == MessageBoardManager.MessageBoardState.Ok)
        {
            m_mpManager = SingletonGameObject<MultiPlayerManager>.Instance;
            StartConnection();
        }
    }

    /// <summary>
    /// Casts the map index to GameManager.LevelType and translates its text id once per index, then
    /// returns the cached string.
    /// </summary>
    string GetArenaType(int mapIndex)
    {
        if (!m_arenaNames.ContainsKey(mapIndex))
            m_arenaNames[mapIndex] = ((GameManager.LevelType)mapIndex).ToTextId().Translate();

        return m_arenaNames[mapIndex];
    }
    #endregion

    /// <summary>
    /// Always returns false, so the group play button is never initialized, ticked or drawn by this
    /// class.
    /// </summary>
    bool IsChordSubpannelDebugActived
    {
        get { return false; }
    }
}
