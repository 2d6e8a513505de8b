/*
 * Runs a frontend panel that hosts one multiplayer screen as its subpanel and offers two
 * time-shift modes plus a back button. Starting the panel, picking a mode, or the screen's own
 * data request all go through GetData, which starts the data provider. The provider's success or
 * failure callback then makes the screen the current subpanel and passes the outcome to it. The
 * two-atlas Init wires these events and DeInit removes the same handlers. Back lets the screen
 * handle the press first, then closes the open subpanel and returns to the multiplayer panel.
 */
using System;
using UnityEngine;
using TelmeNix;

[Serializable]
public class TimeshiftMenu : FrontendPanel
{
    [SerializeField]
    private Vector2 m_awardInfoStandPosition = new Vector2();

    [SerializeField]
    private MultiplayerScreen m_survivalScreen;

    [SerializeField]
    private TimeShiftManager.GameMode m_startMode;

    [SerializeField]
    private HUDLabel m_awardInfo;

    private MPDataProvider m_dataProvider = new MPDataProvider();

    /// <summary>
    /// Holds -1 until Draw stores the index of a pressed button, which OnButtonPressed then reads.
    /// </summary>
    private int m_choosedButton = -1;

    /// <summary>
    /// These indices must match the order in which m_buttons reports presses and the indices
    /// OnStart passes to m_buttons.OnStart.
    /// </summary>
    private const int BUTTON_ENDLESS = 0;

    private const int BUTTON_GLORY = 1;

    private const int BUTTON_BACK = 2;

    public override void Init(Atlas atlas)
    {
        base.Init(atlas);
        this.m_survivalScreen.Init(atlas);
        this.m_survivalScreen.TSMode = this.m_startMode;
        this.m_survivalScreen.SetOwner(this);
        this.m_awardInfo.Init();
    }

    /// <summary>
    /// Because of the Conditional attribute, calls to this method are compiled only when the
    /// IG_STEAM symbol is defined.
    /// </summary>
    [System.Diagnostics.Conditional("IG_STEAM")]
    private void InitSteam()
    {
        this.m_awardInfo.SetPos(this.m_awardInfoStandPosition.x * Screen.width, this.m_awardInfoStandPosition.y * Screen.height);
    }

    public void Init(Atlas baseAtlas, Atlas newAtlas)
    {
        // The single-atlas Init only initialises the screen and label; the event wiring below
        // happens only through this overload.
        this.Init(baseAtlas);
        this.m_survivalScreen.InitPictures(newAtlas);
        this.m_survivalScreen.EventOnHide += this.OnNextScreenTransition;
        this.m_survivalScreen.EventGetData += this.GetData;
        this.m_dataProvider.EventConnectionFailed += this.OnConnectionFailed;
        this.m_dataProvider.EventConnectionSuccess += this.OnConnectionSuccess;
    }

    public override void DeInit()
    {
        // Handlers are removed before the screen is deinitialised, in the reverse order of their
        // subscription.
        this.m_dataProvider.EventConnectionSuccess -= this.OnConnectionSuccess;
        this.m_dataProvider.EventConnectionFailed -= this.OnConnectionFailed;
        this.m_survivalScreen.EventGetData -= this.GetData;
        this.m_survivalScreen.EventOnHide -= this.OnNextScreenTransition;
        this.m_survivalScreen.DeInit();
        base.DeInit();
    }

    public override void InitSelectableItems(UIJoystickProcessor processor)
    {
        base.InitSelectableItems(processor);
        this.m_survivalScreen.InitSelectableItems(processor);
    }

    public override void DeInitSelectableItems(UIJoystickProcessor processor)
    {
        this.m_survivalScreen.DeInitSelectableItems(processor);
        base.DeInitSelectableItems(processor);
    }

    public override void OnStart()
    {
        base.OnStart();
        this.m_survivalScreen.GameState = GameManager.State.MPTimeShiftMode;
        // The manager's game mode replaces the current mode only when no subpanel is open and
        // IsNumber rejects that mode; otherwise the mode set in Init, or the last selected one, is
        // kept.
        if (this.m_curSubpanel == null && !EnumHelpers.IsNumber(TimeShiftManager.Instance.GetGameMode()))
        {
            this.m_survivalScreen.TSMode = TimeShiftManager.Instance.GetGameMode();
        }
        this.GetData((int)this.m_survivalScreen.TSMode);
        // Highlights button 0 for survival or button 1 for glory so the selection matches the
        // fetched mode; other modes make no OnStart call.
        if (EnumHelpers.IsSurvival(this.m_survivalScreen.TSMode))
        {
            this.m_buttons.OnStart(0);
        }
        else if (EnumHelpers.IsGlory(this.m_survivalScreen.TSMode))
        {
            this.m_buttons.OnStart(1);
        }
        FrontendManager.Instance().CheckRateMessageShow();
    }

    public override void Tick(float delta)
    {
        // While the message board is active, only it ticks and the panel's own tick is skipped.
        if (MessageBoardManager.Instance.IsActive())
        {
            MessageBoardManager.Instance.Tick();
        }
        else
        {
            // Buttons are disabled while the rename box is visible, so input meant for the box
            // does not also trigger the menu.
            if (this.m_survivalScreen.IsRenameBoxVisible())
            {
                this.m_buttons.Disable();
            }
            else
            {
                this.m_buttons.Enable();
            }
            base.Tick(delta);
        }
    }

    public void OnNextScreenTransition(FrontendManager.Panels panel)
    {
        this.m_buttons.OnHide();
        this.m_curSubpanel.Hide();
        this.Hide();
        this.m_listener.CallMethod(delegate(IFrontendButtonListener i)
        {
            i.OnButtonPressed(panel, FrontendManager.SoundType.MoveForward);
        });
    }

    public override void Draw()
    {
        if (!this.m_active)
        {
            return;
        }
        WaitingManager.Instance.Draw();
        // Clicks count only when the panel is not hiding and neither the waiting overlay nor the
        // message board is active.
        bool clickAllowed = !this.m_isHiding && !WaitingManager.Instance.IsActive() && !MessageBoardManager.Instance.IsActive();
        int pressedButton = this.m_buttons.Draw(clickAllowed);
        if (pressedButton != -1 && !this.m_isHiding && clickAllowed)
        {
            this.m_choosedButton = pressedButton;
            this.OnButtonPressed();
        }
        if (this.m_curSubpanel != null)
        {
            this.m_curSubpanel.Draw();
        }
        this.m_joystickKeyboardHelpButton.DrawWithText();
        MessageBoardManager.Instance.Draw(true);
        this.m_awardInfo.Draw();
    }

    private void OnButtonPressed()
    {
        switch (this.m_choosedButton)
        {
            case BUTTON_ENDLESS:
                this.m_listener.CallMethod(delegate(IFrontendButtonListener i)
                {
                    i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward);
                });
                // The endless button maps to the Survival mode, and its data is requested again at
                // once.
                this.m_survivalScreen.TSMode = TimeShiftManager.GameMode.Survival;
                this.GetData((int)this.m_survivalScreen.TSMode);
                break;
            case BUTTON_GLORY:
                this.m_listener.CallMethod(delegate(IFrontendButtonListener i)
                {
                    i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.MoveForward);
                });
                this.m_survivalScreen.TSMode = TimeShiftManager.GameMode.Glory;
                this.GetData((int)this.m_survivalScreen.TSMode);
                break;
            case BUTTON_BACK:
                this.Back();
                break;
            default:
                // Any index outside 0 to 2 is treated as an error.
                Assert.Throw("Unknown button " + this.m_choosedButton, null);
                break;
        }
    }

    private void GetData(int mode)
    {
        this.m_dataProvider.Start(GameManager.State.MPTimeShiftMode, mode);
    }

    private void OnConnectionFailed()
    {
        // The subpanel is switched before the result is forwarded, so the screen is current when
        // it handles the failure.
        this.SwitchSubpanel(this.m_survivalScreen);
        this.m_survivalScreen.OnConnectionFailed();
    }

    private void OnConnectionSuccess(CurrentSeasonParsingItem result)
    {
        this.SwitchSubpanel(this.m_survivalScreen);
        this.m_survivalScreen.OnConnectionSuccess(result);
    }

    public override void OnHidingEnd()
    {
        // Clearing the subpanel here lets the next OnStart take the manager's game mode again.
        this.SwitchSubpanel(null);
        base.OnHidingEnd();
    }

    public override bool Back()
    {
        // The screen gets the first chance to handle Back; if it does, the panel stays open.
        if (this.m_survivalScreen.Back())
        {
            return true;
        }
        if (this.m_curSubpanel != null)
        {
            // Clears the manager's game mode, then hides both panels and reports Multiplayer with
            // the back sound.
            TimeShiftManager.Instance.ResetGameMode();
            this.m_curSubpanel.Hide();
            this.Hide();
            this.m_listener.CallMethod(delegate(IFrontendButtonListener i)
            {
                i.OnButtonPressed(FrontendManager.Panels.Multiplayer, FrontendManager.SoundType.MoveBack);
            });
            // With the subpanel cleared, a following Back falls through to the base handling.
            this.m_curSubpanel = null;
            return true;
        }
        return base.Back();
    }
}
