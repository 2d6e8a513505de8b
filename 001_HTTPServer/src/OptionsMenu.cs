using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class OptionsMenu : FrontendPanel 
{
    [SerializeField]
    private FEButtons m_scrollButtons;

	[SerializeField]
	private AccountScreen m_accountOptions;

    [SerializeField]
    private GeneralOptions m_generalOptions;

    [SerializeField]
    private SupportSubpanel m_supportPanel;

    [SerializeField]
    private StatisticsScreen m_statistics = new StatisticsScreen();

    [SerializeField]
    private CreditsScreen m_credits;

    [SerializeField]
    private GraphicsScreen m_graphicsOptions;

    [SerializeField]
    private ButtonOneStateWithText m_resetButton;

    [SerializeField]
    private HUDLabel m_resetText;

    [SerializeField]
    private UniversalScrollList m_scrollList;

    [SerializeField]
    private HUDLabel m_alternativeThumzapLabel;

    [SerializeField]
    private FrontendRadioButton m_alternativeThumzapStore;

	private FrontendSubpanel m_nextSubpanel;

    private MessageBoardManager m_msgBoardManager;

    private Vector2 m_groupOffset;
    private int m_choosedButton = -1;
    private Vector2 m_offset = Vector2.zero;
    private bool m_showAccount;
    private int m_id = 1;

    public override void Init(Atlas atlas)
	{
		base.Init(atlas);

        m_graphicsOptions.Init(atlas);
        m_graphicsOptions.SetOwner(this);

        m_generalOptions.Init(atlas);
        m_generalOptions.SetOwner(this);

        m_credits.Init(atlas);
        m_credits.SetOwner(this);

        m_supportPanel.Init(atlas);
        m_supportPanel.SetOwner(this);

		m_statistics.Init(atlas);
		m_statistics.SetOwner(this);
        m_statistics.SetStartSelectableItem(m_scrollButtons.GetButtons()[4]);
        
        m_resetText.Init();
        m_resetButton.Init(atlas);

		// Current sub panel
		m_curSubpanel = m_generalOptions;

        m_msgBoardManager = SingletonGameObject<MessageBoardManager>.Instance;

        m_scrollButtons.Init(atlas);
        m_scrollList.Init(m_scrollButtons.GetButtonsCount(), 1, null);

        m_alternativeThumzapLabel.Init();
        m_alternativeThumzapStore.Init(atlas);
        m_alternativeThumzapStore.SetDrawTexture(false);
        m_alternativeThumzapStore.SetActive(SingletonGameObject<Profile>.Instance.GetCurrentSettings().GetAlternativeInApp ? 1 : 0);
    }

	public void Init(Atlas baseAtlas, Atlas newAtlas)
	{
		Init(baseAtlas);
		m_accountOptions.Init(baseAtlas, newAtlas);
		m_accountOptions.SetOwner(this);

        m_scrollButtons.EventButtonSelectionStateChanged += OnButtonSelectionStateChanged;
    }

    public override void DeInit()
    {
        m_scrollButtons.EventButtonSelectionStateChanged -= OnButtonSelectionStateChanged;
        base.DeInit();

        m_supportPanel.DeInit();
    }

    private void OnButtonSelectionStateChanged(FEButtons buttons, FrontendButton b, SelectionState state)
    {
        if (state == SelectionState.Selected)
        {
            var index = buttons.GetButtons().ToList().IndexOf(b);
            m_scrollList.SetItemInVisibleArea(index, buttons.GetButtonsCount());
        }
    }

    public override void InitSelectableItems(UIJoystickProcessor processor)
    {
        base.InitSelectableItems(processor);
        m_graphicsOptions.InitSelectableItems(processor);
        m_generalOptions.InitSelectableItems(processor);
        m_accountOptions.InitSelectableItems(processor);
        m_supportPanel.InitSelectableItems(processor);
        m_statistics.InitSelectableItems(processor);
    }

    public override void DeInitSelectableItems(UIJoystickProcessor processor)
    {
        m_statistics.DeInitSelectableItems(processor);
        m_supportPanel.DeInitSelectableItems(processor);
        m_accountOptions.DeInitSelectableItems(processor);
        m_generalOptions.DeInitSelectableItems(processor);
        m_graphicsOptions.DeInitSelectableItems(processor);
        base.DeInitSelectableItems(processor);
    }

    public override List<IInputableGamepadItem> GetInputableGamepadItems()
    {
        var list = base.GetInputableGamepadItems();
        list.Add(m_scrollList);
        return list;
    }

    public override void OnStart()
	{
		base.OnStart();

        m_scrollButtons.OnStart();

        m_scrollList.SetCurItem(0);

        m_alternativeThumzapStore.SetActive(SingletonGameObject<Profile>.Instance.GetCurrentSettings().GetAlternativeInApp ? 1 : 0);

        if (m_showAccount)
		{
            m_scrollButtons.GetButtons()[0].OnChoose();
			m_curSubpanel = m_accountOptions;
			m_accountOptions.SetShowLoginBox(true);
			m_showAccount = false;
		}
		else
        {
            switch (m_prevPanel)
            {
                case FrontendManager.Panels.Credits:
                    m_resetButton.SetVisible(false);
                    int creditButtonNumber = 4;
                    #if !IG_CAKE
                    ++creditButtonNumber;
                    #endif
                    m_scrollButtons.GetButtons()[creditButtonNumber].OnChoose();
                    m_curSubpanel = m_credits;
                    break;
                case FrontendManager.Panels.Graphics:
                    m_resetButton.SetVisible(false);
                    int graphicsButtonNumber = 5;
                    #if !IG_CAKE
                    ++graphicsButtonNumber;
                    #endif
                    m_scrollButtons.GetButtons()[graphicsButtonNumber].OnChoose();
                    m_curSubpanel = m_graphicsOptions;
                    break;
                default:
                    if (!SingletonGameObject<JoystickInputController>.Instance.IsKeyboardJoystickAvailable)
                    {
                        m_curSubpanel = m_generalOptions;
                        m_scrollButtons.GetButtons()[1].OnChoose();
                    }
                    else
                    {
                        m_curSubpanel = null;
                        m_resetButton.SetVisible(false);
                    }
                    break;
            }

            m_prevPanel = FrontendManager.Panels.Default;
		}

        if (m_curSubpanel != null)
        {
            m_curSubpanel.Appear();
        }
    }

    public override void OnHidingStart()
    {
        base.OnHidingStart();

        if (m_curSubpanel != null)
        {
            m_curSubpanel.Hide();
        }
    }

    public override List<ISelectableItem> GetSelectableItems()
    {
        var items = new List<ISelectableItem>();
		items.Add(m_buttons.GetButtons()[0]);
        items.AddRange(m_scrollButtons.GetButtons());
        items.Add(m_resetButton);
        items.Add(m_alternativeThumzapStore);

        return items;
    }

    public override ISelectableItem GetStartSelectableItem()
    {
        return m_scrollButtons.GetButtons()[1];
    }

    public override void Tick(float delta)
    {
		// аккаунт обрабатывает нажатие нескольких кнопок (норм)
		if(m_curSubpanel is AccountScreen && m_accountOptions.IsAnyBoxVisible())
		{
			m_accountOptions.Tick(delta);
			return;
		}
        
        base.Tick(delta);

        if (!SingletonGameObject<WaitingManager>.Instance.IsActive())
        {
            m_scrollList.Tick(delta);
            m_scrollButtons.Tick(delta, true);
        }

        if (m_scrollList.IsTheFirst())
        {
            m_buttons.SetVisible(1, false);
        }
        else
        {
            m_buttons.SetVisible(1, true);
        }

        if (m_scrollList.IsTheLast())
        {
            m_buttons.SetVisible(2, false);
        }
        else
        {
            m_buttons.SetVisible(2, true);
        }

        if (m_msgBoardManager.IsActive())
        {
            m_msgBoardManager.Tick();
            return;
        }

   		if(m_curSubpanel is GeneralOptions)
        {
            m_resetButton.Tick();
            m_alternativeThumzapStore.Tick();
        }
	}

	public override void Draw()
	{
		if(!m_active) return;

        if (m_msgBoardManager.Draw(true))
        {
            switch (m_msgBoardManager.GetMessageState())
            {
                case MessageBoardManager.MessageBoardState.Ok:
                    switch(m_msgBoardManager.GetMessageType())
                    {
                        case MessageBoardManager.Messages.ResetMessage:
                            m_listener.CallMethod<IFrontendButtonListener>(i=>i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward));
                            SingletonGameObject<Profile>.Instance.ResetAll();
                            break;
                    }
                    break;

                case MessageBoardManager.MessageBoardState.Cancel:
                    switch(m_msgBoardManager.GetMessageType())
                    {
                        case MessageBoardManager.Messages.ResetMessage:
                            m_listener.CallMethod<IFrontendButtonListener>(i=>i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveBack));
                            break;
                    }
                    break;

                default:
                    break;
            }
        }

        var canTouch = !(SingletonGameObject<WaitingManager>.Instance.IsActive() || SingletonGameObject<MessageBoardManager>.Instance.IsActive());
	
        int pressed = m_buttons.Draw(true);
		if (pressed != -1 && !m_isHiding && canTouch)
		{
			switch(pressed)
			{
				case 0:
                    m_scrollButtons.OnHide();
					Hide();
					m_listener.CallMethod<IFrontendButtonListener>(i=>i.OnButtonPressed(FrontendManager.Panels.MainMenu, FrontendManager.SoundType.LettersOut));
					break;
				case 1:
					break;
				case 2:
					break;
			}
		}

        SingletonGameObject<WaitingManager>.Instance.Draw();

        GUI.Window(m_id, Util.GetScreenRect(), WindowFunction, string.Empty, GUIStyle.none);

        pressed = -1;

        GUI.BeginGroup(m_scrollList.GetFrame());

        m_groupOffset.Set(m_scrollList.GetFrame().x, m_scrollList.GetFrame().y);
        m_scrollButtons.SetGroupOffset(m_groupOffset);

        m_offset.Set(0, - m_scrollList.GetCurOffset());
        m_scrollButtons.SetOffset(m_offset);

        m_choosedButton = pressed = m_scrollButtons.Draw(m_scrollList.GetFrame());

        GUI.EndGroup();

        if (pressed != -1 && !m_isHiding)
        {
            m_buttons.ResetClick();
            OnButtonPressed();
        }

        m_joystickKeyboardHelpButton.DrawWithText();
    }

    public void ShowAccountMenu()
    {
        m_showAccount = true;
    }

    void WindowFunction(int id)
    {
        GUI.enabled = true;

        if (m_curSubpanel != null)
        {
            m_curSubpanel.Draw();
        }

        if(m_curSubpanel is GeneralOptions)
        {
            if(m_resetButton.DrawWithTextAlpha(m_curSubpanel.GetCurAlpha()) && m_curSubpanel.GetCurAlpha() >=1.0f && !m_msgBoardManager.IsActive())
            {
                m_msgBoardManager.SetActive(MessageBoardManager.Messages.ResetMessage, 0, 0, OnMsgBoardStateChange);
                m_listener.CallMethod<IFrontendButtonListener>(i=>i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward));
            }

            // Draw alternative thumzap purchase stuff
            m_alternativeThumzapLabel.Draw();
            int btn = m_alternativeThumzapStore.Draw();
            if (-1 != btn)
            {
                SingletonGameObject<Profile>.Instance.GetCurrentSettings().GetAlternativeInApp = (btn == 1);
            }

            m_resetText.DrawWithAlpha(m_curSubpanel.GetCurAlpha());
        }

        GUI.enabled = false;
    }

    void OnButtonPressed()
    {
        m_resetButton.SetVisible(m_choosedButton == 1);
        switch(m_choosedButton)
        {
		    case 0:
			    SwitchSubpanel(m_accountOptions);
                m_listener.CallMethod<IFrontendButtonListener>(i => i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward));
                break;

            case 1:
                SwitchSubpanel(m_generalOptions);
                m_listener.CallMethod<IFrontendButtonListener>(i => i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward));
                break;

		    case 2:
			    Hide();
                m_listener.CallMethod<IFrontendButtonListener>(i => i.OnButtonPressed(FrontendManager.Panels.HelpScreen, FrontendManager.SoundType.LettersOut));
                break;

		    case 3:
			    SwitchSubpanel(m_supportPanel);
                m_listener.CallMethod<IFrontendButtonListener>(i => i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward));
                break;
            case 4:
                SwitchSubpanel(m_statistics);
                m_listener.CallMethod<IFrontendButtonListener>(i => i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward));
                break;

            case 5:
                SwitchSubpanel(m_credits);
                m_listener.CallMethod<IFrontendButtonListener>(i => i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward));
                break;

		    case 6:
			    SwitchSubpanel(m_graphicsOptions);
                m_listener.CallMethod<IFrontendButtonListener>(i => i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward));
                break;
        }

        m_choosedButton = -1;
    }

    private void OnMsgBoardStateChange(MessageBoardManager.Messages arg1, MessageBoardManager.MessageBoardState arg2)
    {
        var OK = m_msgBoardManager.GetMessageState() == MessageBoardManager.MessageBoardState.Ok;

        switch (m_msgBoardManager.GetMessageType())
        {
            case MessageBoardManager.Messages.GraphicsQualitySettingsCancelAlert:
                {
                    if (OK)
                    {
                        SingletonGameObject<Profile>.Instance.GetGraphicsQualitySettings().TestCurrentQualitySettings();
                    }
                    else
                    {
                        OnButtonPressed();
                    }
                    break;
                }
        }
    }

	public override bool Back()
	{
		if(m_curSubpanel == m_accountOptions && m_accountOptions.Back())
		{
			return true;
		}

        if (m_curSubpanel != null && SingletonGameObject<JoystickInputController>.Instance.IsKeyboardJoystickAvailable)
        {
            m_prevPanel = FrontendManager.Panels.Default;
            SwitchSubpanel(null);
            CallEventHideFinish();
            OnStart();
            return true;
        }

        return base.Back();
    }
    public void SynchronizeAfterProfileLoaded()
    {
        m_generalOptions.SynchronizeAfterProfileLoaded();
    }

    public AccountScreen AccountOptions
    {
        get
        {
            return m_accountOptions;
        }
    }
}
