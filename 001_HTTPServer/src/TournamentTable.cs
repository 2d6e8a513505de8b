/*
 * Draws one chapter of the story map as a 5-row by 4-column grid of level shields and tells
 * registered listeners which level the player picks. SetChapter stores the chapter, which only
 * takes effect in OnAppearingStart; that call also places and resets the 20 VirtualShieldItem
 * objects that represent shields for gamepad selection. Tick turns mouse or touch releases into a
 * stored tap position. While Draw lays out each shield, it tests that position and the shield's
 * selection state to fire OnLevelChoosed. Two combobox instances are reused for every cell, and
 * each cell sets their text and rect just before drawing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TournamentTable : FrontendSubpanel {

    /// <summary>
    /// A selectable proxy for one shield that draws nothing itself. Draw and OnAppearingStart keep
    /// its Position and Rect in step with the grid.
    /// </summary>
    public class VirtualShieldItem : ISelectableItem
    {
        private SelectionState m_state;

        public SelectionState CurrentState { get { return m_state; } private set { m_state = value; } }

        public Vector3 Position { get; set; }

        private bool m_isAvailable;
        public bool IsAvailable {
            get { return m_isAvailable; }
            // The event fires only on a real change, so setting the same value twice raises it
            // once.
            set
            {
                if (m_isAvailable != value)
                {
                    m_isAvailable = value;
                    this.EventAvailableForSelectChanged.SafeInvoke(this);
                }
            }
        }

        public event Action<ISelectableItem> EventAvailableForSelectChanged;

        public VirtualShieldItem()
        {
            CurrentState = SelectionState.Idle;
            // False matches the field's default, so construction raises no event.
            IsAvailable = false;
        }


        public Vector3 GetPosition()
        {
            return this.Position;
        }

        public Rect Rect { get; set; }
        public Rect GetRect()
        {
            return Rect;
        }

        public void SetSelectionState(SelectionState state)
        {
            CurrentState = state;
        }


        public bool IsAvailableForSelect()
        {
            return IsAvailable;
        }
    }

    [SerializeField]
    private Rect m_position;

    [SerializeField]
    private float m_distance;

    [SerializeField]
    private FrontendCombobox m_unavailableLevel;

    [SerializeField]
    private FrontendCombobox m_available;

    [SerializeField]
    private HUDTexture m_branch_0;

    [SerializeField]
    private HUDTexture m_branch_1;

    [SerializeField]
    private HUDTexture m_branch_2;

    [SerializeField]
    private HUDTexture m_branch_3;

    [SerializeField]
    private HUDTexture m_selectionTexture = new HUDTexture();

    [SerializeField]
    private Rect m_positionWide;

    [SerializeField]
    private float m_distanceWide;

    [SerializeField]
    private Vector3 m_branchWide_0;

    [SerializeField]
    private Vector3 m_branchWide_1;

    [SerializeField]
    private Vector3 m_branchWide_2;

    [SerializeField]
    private Vector3 m_branchWide_3;

    private int m_chapter;
    private int m_nextChapter;

    private Color m_guiColor;
    private Color m_tmpColor;

    private Vector2 m_touchPosition = Vector2.zero;
    /// <summary>
    /// -1 means no finger is being tracked.
    /// </summary>
    private int m_fingerId = -1;
    private bool m_touchDown;

    private Rect m_frame = new Rect();
    private Rect m_rect = new Rect();
    private Rect m_buttonRect = new Rect();

    private ListenersContainer<ITournamentTableListener> m_listener = new ListenersContainer<ITournamentTableListener>();

    /// <summary>
    /// Indexed as [row][column]. Rows are only allocated in Init, so reading an item before Init
    /// throws NullReferenceException.
    /// </summary>
    private VirtualShieldItem[][] m_selectionItems = new VirtualShieldItem[5][];

	public override void Init(Atlas atlas)
	{

        // Screens at least 16:10 use the wide layout. 1920x1080 gives 1.78 and switches; 1024x768
        // gives 1.33 and keeps the default.
        float ratio = (float)Screen.width/Screen.height;
	    if (ratio >= (16.0f / 10.0f)) {
	        this.m_position = m_positionWide;
	        this.m_distance = m_distanceWide;
            this.m_branch_0.SetPos(m_branchWide_0);
            m_branch_1.SetPos(m_branchWide_1);
            m_branch_2.SetPos(m_branchWide_2);
            m_branch_3.SetPos(m_branchWide_3);
	    }

        m_frame.Set(m_position.x * Screen.width, m_position.y * Screen.height, m_position.width * Screen.width, m_position.height * Screen.height);

        // Cell sizes are fractions. With width 0.8 and distance 0.02, each cell is 0.18 wide and a
        // new cell starts every 0.2, filling the 0.8 across four columns.
        float w = m_position.width / 4.0f - m_distance;
	    float h = m_position.height / 5.0f - m_distance;

        // The button rect is the cell grown by one distance on each side, so the shield overhangs
        // its cell.
        m_buttonRect.Set(0.0f, 0.0f, (w + m_distance * 2.0f) * m_frame.width, (h + m_distance * 2.0f) * m_frame.width);

        m_unavailableLevel.Init(atlas);
        m_unavailableLevel.SetRect(m_buttonRect.x + m_frame.x, m_buttonRect.y + m_frame.y, m_buttonRect.width, m_buttonRect.height);
        m_unavailableLevel.SetText(StringUtils.ConvertToRomeDigit(18), true);

        m_available.Init(atlas);
        m_available.SetRect(m_buttonRect.x + m_frame.x, m_buttonRect.y + m_frame.y, m_buttonRect.width, m_buttonRect.height);
        m_available.SetText(StringUtils.ConvertToRomeDigit(18), true);
             
        m_branch_0.Init(atlas);
        m_branch_1.Init(atlas);
        m_branch_2.Init(atlas);
        m_branch_3.Init(atlas);

        m_guiColor = GUI.color;
        m_tmpColor = GUI.color;

        m_selectionTexture.Init(atlas);

        m_selectionItems = new VirtualShieldItem[5][];
        for (int row = 0; row < 5; ++row)
        {
            m_selectionItems[row] = new VirtualShieldItem[4];
            for (int culomn = 0; culomn < 4; ++culomn) {
                m_selectionItems[row][culomn] = new VirtualShieldItem();
            }
        }
    }

    public override List<ISelectableItem> GetSelectableItems()
    {
        var result = base.GetSelectableItems();
        foreach (var line in m_selectionItems)
        {
            result.AddRange(line);
        }
        return result;
    }

    public override ISelectableItem GetStartSelectableItem() {
        return m_selectionItems[0][0];
    }

    public override bool Tick(float delta)
    {
        // Gamepad input needs no handling here; Draw picks it up through each proxy's Activated
        // state.
        switch (SingletonGameObject<CursorController>.Instance.LastInputType)
	    {
            case CursorController.InputType.Gamepad:
                break;
            case CursorController.InputType.MouseKeyboard:
                UpdateKeyboard();
		        break;
            case CursorController.InputType.Touch:
                UpdateTouch();
		        break;
            default:
                Assert.Throw("Unknown inputType " + SingletonGameObject<CursorController>.Instance.LastInputType);
                break;
	    }

        m_unavailableLevel.Tick();
        m_available.Tick();

        return base.Tick(delta);
    }

    private void UpdateTouch()
    {
        // A touch counts as a tap when the finger that began it is released. The position is
        // flipped to GUI coordinates, where y grows downward.
        foreach (Touch touchEvent in Input.touches)
        {
            if (touchEvent.phase == TouchPhase.Began)
            {
                m_fingerId = touchEvent.fingerId;

            }
            else if (touchEvent.phase == TouchPhase.Ended || touchEvent.phase == TouchPhase.Canceled)
            {
                if (m_fingerId == touchEvent.fingerId) {
                    m_fingerId = -1;
                    m_touchPosition.Set(touchEvent.position.x, Screen.height - touchEvent.position.y);
                
                }
            }
        }
    }

    private void UpdateKeyboard()
    {
        // A click is recorded when the button is released after a press, with y flipped the same
        // way as touch positions.
        if (Input.GetMouseButtonDown(0))
	    {
            m_touchDown = true;
	    }
        else if (m_touchDown && Input.GetMouseButtonUp(0))
        {
            m_touchPosition.Set(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
        }
    }

    public override void Draw()
    {
        m_tmpColor.a = m_curAlpha;
        GUI.color = m_tmpColor;

        // The frame is recomputed on every draw, so a change in screen size is picked up.
        m_frame.Set(m_position.x * Screen.width, m_position.y * Screen.height, m_position.width * Screen.width, m_position.height * Screen.height);
        GUI.BeginGroup(m_frame);
        {
            float widthLength = m_position.width / 4.0f - m_distance;
            float heightLength = m_position.height / 5.0f - m_distance;
            m_rect.Set(0.0f, 0.0f, widthLength * m_frame.width, heightLength * m_frame.width);

            m_buttonRect.Set(0.0f, 0.0f, (widthLength + m_distance * 2.0f) * m_frame.width, (heightLength + m_distance * 2.0f) * m_frame.width);

            // level runs from 1 to 20, row by row. currentLevel adds 20 per chapter, so chapter 1,
            // row 2, column 3 is level 12 and story level 32.
            int level = 1;
            // A negative chapter draws no shields.
            if (m_chapter >= 0)
            {
                for (int row = 0; row < 5; ++row)
                {
                    for (int column = 0; column < 4; ++column)
                    {
                        m_rect.x = column * (widthLength + m_distance) * m_frame.width;
                        m_rect.y = row * (heightLength + m_distance) * m_frame.height;

                        m_buttonRect.x = (column * (widthLength + m_distance) - m_distance) * m_frame.width;
                        m_buttonRect.y = (row * (heightLength + m_distance) - m_distance) * m_frame.height;

                        // Proxies get their screen position and rect every frame, so gamepad
                        // navigation follows the layout.
                        m_selectionItems[row][column].Position = m_rect.center + m_frame.min;
                        m_selectionItems[row][column].Rect = new Rect(m_rect.x + m_frame.x, m_rect.y + m_frame.y, m_rect.width, m_rect.height);

                        GUI.BeginGroup(m_rect);
                            // Inside the nested group, drawing starts at the cell's own origin.
                            m_rect.x = 0.0f;
                            m_rect.y = 0.0f;

                            FrontendCombobox combobox = null;
                            HUDTexture branch = null;

                            int currentLevel = level + m_chapter * 20;
                            // Levels below the player's current level are finished. The current
                            // level is open without a branch, and later levels use the locked
                            // combobox.
                            if (currentLevel < SingletonGameObject<Profile>.Instance.GetStoryProgress().GetCurrentLevel())
                            {
                                int maxDone = SingletonGameObject<Profile>.Instance.GetStoryProgress().GetLevelProgress(currentLevel).GetMaxDone();

                                combobox = m_available;
                                // GetMaxDone picks the branch texture. A value outside 0 to 3
                                // shows no branch.
                                switch (maxDone)
                                {
                                    case 0:
                                        branch = m_branch_0;
                                        break;
                                    case 1:
                                        branch = m_branch_1;
                                        break;
                                    case 2:
                                        branch = m_branch_2;
                                        break;
                                    case 3:
                                        branch = m_branch_3;
                                        break;
                                }
                            }
                            else if (currentLevel == SingletonGameObject<Profile>.Instance.GetStoryProgress().GetCurrentLevel())
                            {
                                combobox = m_available;
                            }
                            else
                            {
                                combobox = m_unavailableLevel;
                            }

                            // The shared combobox gets this cell's Roman numeral each time before
                            // it is drawn.
                            combobox.SetText(StringUtils.ConvertToRomeDigit(level), false);

                            if (m_selectionItems[row][column].CurrentState == SelectionState.Selected)
                            {
                                m_selectionTexture.Draw();
                            }

                            combobox.SetRect(m_buttonRect.x + m_frame.x, m_buttonRect.y + m_frame.y, m_buttonRect.width, m_buttonRect.height);
                            combobox.DrawWithText(m_rect);

                            if (branch != null)
                            {
                                branch.Draw();
                            }
                        GUI.EndGroup();

                        // Either a tap inside the shield or an Activated proxy counts as a choice.
                        if (combobox.GetRect().Contains(m_touchPosition) || m_selectionItems[row][column].CurrentState == SelectionState.Activated)
                        {
                            // In trial builds, levels past the allowed count show the
                            // buy-full-game message instead of being chosen. The tap is cleared so
                            // the message is raised only once.
                            if (TrialApplicationManager.IsOnAppTrial &&
                                currentLevel > SingletonGameObject<Profile>.Instance.GetCurrentSettings().TrialVersionAvailableLevels){
                                m_touchPosition.Set(0, 0);
                                SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.TrialBuyFullGameForSingleScene, 0, 0, FrontendManager.Instance().OnTrialBuyFullGamePressed);
                            }
                            else
                            {
                                // Locked levels ignore the tap, and the stored tap position is
                                // cleared.
                                m_touchPosition.Set(0, 0);
                                // Only levels the player has reached notify listeners.
                                if (currentLevel <= SingletonGameObject<Profile>.Instance.GetStoryProgress().GetCurrentLevel())
                                {
                                    // The combobox is shown pressed only for the listener call and
                                    // is reset right after, so the next cell draws it unpressed.
                                    combobox.SetState(true);

                                    m_listener.CallMethod(m => m.OnLevelChoosed(currentLevel));
                                }
                            }
                        }
                        // Always reset, because the same instance draws every other cell.
                        combobox.SetState(false);

                        ++level;
                    }
                }
            }
        }

        GUI.EndGroup();

        GUI.color = m_guiColor;
    }

    public void SetChapter(int chapter)
    {
        // Takes effect at the next OnAppearingStart, so the grid never switches chapters while it
        // is on screen.
        m_nextChapter = chapter;
    }

    public override void OnAppearingStart()
    {
        m_chapter = m_nextChapter;

        // initialize shield locations
        {
            m_frame.Set(m_position.x * Screen.width, m_position.y * Screen.height, m_position.width * Screen.width, m_position.height * Screen.height);

            float widthLength = m_position.width / 4.0f - m_distance;
            float heightLength = m_position.height / 5.0f - m_distance;
            m_rect.Set(0.0f, 0.0f, widthLength * m_frame.width, heightLength * m_frame.width);

            if (m_chapter >= 0)
            {
                for (int row = 0; row < 5; ++row)
                {
                    for (int column = 0; column < 4; ++column)
                    {
                        m_rect.x = column * (widthLength + m_distance) * m_frame.width;
                        m_rect.y = row * (heightLength + m_distance) * m_frame.height;

                        m_selectionItems[row][column].Position = m_rect.center + m_frame.min;

                        // Proxies start idle and selectable each time the panel appears;
                        // OnHidingStart makes them unselectable again.
                        m_selectionItems[row][column].SetSelectionState(SelectionState.Idle);
                        m_selectionItems[row][column].IsAvailable = true;
                    }
                }
            }
        }
        base.OnAppearingStart();
    }

    public override void OnHidingStart()
    {
        base.OnHidingStart();
        // Each proxy that was available raises its availability event here.
        foreach (var line in m_selectionItems)
        {
            foreach (var siItem in line)
            {
                siItem.IsAvailable = false;
            }
        }
    }

    /// <summary>
    /// Callers register here to receive OnLevelChoosed with the chosen story level.
    /// </summary>
    public ListenersContainer<ITournamentTableListener> GetListeners()
    {
        return m_listener;
    }
}
