/*
 * Base for frontend panels: it runs their button row, help button and current subpanel, and their
 * timed hide. Start marks the panel active and calls OnStart. Hide starts a countdown of
 * m_showTimeAfterChoosed, and when it runs out, Tick turns the panel off and calls OnHidingEnd,
 * which raises EventHideFinish and tells listeners to switch panels. Gamepad and selectable items
 * come from the panel first, then from its owner when one is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public abstract class FrontendPanel : IPanel
{
    [SerializeField]
    protected FEButtons m_buttons;
    [SerializeField]
    private float m_showTimeAfterChoosed = 1.0f;

    [SerializeField]
    protected JoystickKeyboardHelpButton m_joystickKeyboardHelpButton = new JoystickKeyboardHelpButton();

    protected bool m_isHiding = false;
    /// <summary>
    /// -1 means no hide countdown, a positive value is the time left, and 0 means the countdown has
    /// finished.
    /// </summary>
    private float m_curTime = -1.0f;
    protected bool m_active = false;
    protected FrontendManager.Panels m_prevPanel;

    protected FrontendSubpanel m_curSubpanel;

    protected ListenersContainer<IFrontendButtonListener> m_listener = new ListenersContainer<IFrontendButtonListener>();

    protected IPanel m_owner;

    public event Action<IPanel> EventAppearStart;
    public event Action<IPanel> EventHideFinish;

    public virtual void Init(Atlas atlas)
    {
        m_buttons.Init(atlas);
        m_joystickKeyboardHelpButton.Init(atlas);
    }
    
    public virtual void DeInit()
    {
        m_buttons.DeInit();
    }

    public virtual void InitSelectableItems(UIJoystickProcessor processor)
    {
        processor.RegisterOwner(this);
    }

    public virtual void DeInitSelectableItems(UIJoystickProcessor processor)
    {
        processor.DeRegisterOwner(this);
    }

    public virtual List<IInputableGamepadItem> GetInputableGamepadItems()
    {
        List<IInputableGamepadItem> result = new List<IInputableGamepadItem>();
        if (m_owner != null) result.AddRange(m_owner.GetInputableGamepadItems());
        result.Add(m_joystickKeyboardHelpButton);
        return result;
    }

    public virtual List<ISelectableItem> GetSelectableItems()
    {
        // Own buttons come first, then the owner's items.
        List<ISelectableItem> result = new List<ISelectableItem>(m_buttons.GetButtons());
        if (m_owner != null) result.AddRange(m_owner.GetSelectableItems());
        return result;
    }

    public virtual ISelectableItem GetStartSelectableItem()
    {
        // Requires the button row to have at least one button.
        return (m_buttons.GetButtons())[0];
    }

    public virtual ISelectableItem GetItemForButtonStart()
    {
        return null;
    }

    public void SetPrevPanel(FrontendManager.Panels prevPanel)
    {
        m_prevPanel = prevPanel;
    }

    public FrontendManager.Panels GetPrevPanel()
    {
        return m_prevPanel;
    }

    public void Start()
    {
        m_buttons.OnStart();
        m_curTime = -1;
        m_active = true;
        m_isHiding = false;

        // Runs after the state reset, so overrides see an active panel that is not hiding.
        OnStart();
    }

    public virtual void OnStart()
    {
        ActionExt.SafeInvoke(this.EventAppearStart, this);
    }

    /// <summary>
    /// Turns the panel off at once and raises EventHideFinish, but skips OnHidingEnd and
    /// OnPanelSwitch. The countdown value it sets never runs, because Tick returns while the panel
    /// is inactive.
    /// </summary>
    public void ForceHideWithoutOnPanelSwitch()
    {
        m_isHiding = true;
        m_curTime = m_showTimeAfterChoosed;
        OnHidingStart();
        m_active = false;
        CallEventHideFinish();
    }

    /// <summary>
    /// The panel stays active and keeps drawing until Tick finishes the countdown. A zero or
    /// negative m_showTimeAfterChoosed never passes the &gt; 0 test, so the hide would not finish.
    /// </summary>
    public void Hide()
    {
        m_isHiding = true;
        m_curTime = m_showTimeAfterChoosed;
        OnHidingStart();
    }

    public virtual void OnHidingStart()
    {
    }

    public virtual void OnHidingEnd()
    {
        CallEventHideFinish();

        m_listener.CallMethod(delegate (IFrontendButtonListener i)
        {
            i.OnPanelSwitch();
        });
    }

    public virtual void Tick(float delta)
    {
        Tick(delta, true);
    }
	
	public void Tick (float delta, bool isAllowClick)
    {
        if (!m_active) return;

        m_buttons.Tick(delta, isAllowClick);

        if (m_curSubpanel != null)
        {
            m_curSubpanel.Tick(delta);
        }

        m_joystickKeyboardHelpButton.Tick();

        // For example, 1.0 with ticks of 0.4 gives 0.6, then 0.2, then -0.2. That is clamped to 0,
        // the panel turns off, and OnHidingEnd runs on the third tick.
        if (m_curTime > 0)
        {
            m_curTime -= delta;
            if (m_curTime <= 0)
            {
                m_curTime = 0;
                m_active = false;
                OnHidingEnd();
            }
        }
	}

    public abstract void Draw();

    protected void CallEventHideFinish()
    {
        ActionExt.SafeInvoke(this.EventHideFinish, this);
    }

    protected void CallEventAppearStart()
    {
        ActionExt.SafeInvoke(this.EventAppearStart, this);
    }

    /// <summary>
    /// Hides the old subpanel before showing the new one; null clears the current subpanel.
    /// </summary>
    protected void SwitchSubpanel(FrontendSubpanel subPanel)
    {
        if (m_curSubpanel != null)
        {
            m_curSubpanel.Hide();
        }

        m_curSubpanel = subPanel;

        if (m_curSubpanel != null)
        {
            m_curSubpanel.Appear();
        }
    }

    public void SetOwner(IPanel panel)
    {
        m_owner = panel;
    }

    public bool IsHiding()
    {
        return m_isHiding;
    }

    public float GetShowTimeAfterChoosed()
    {
        return m_showTimeAfterChoosed;
    }

    public virtual bool Back()
    {
        return false;
    }

    public ListenersContainer<IFrontendButtonListener> GetListeners()
    {
        return m_listener;
    }
}
