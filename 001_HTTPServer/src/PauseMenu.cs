/*
 * Runs the in-game pause overlay. Enable picks the button set and the info subpanel for the
 * current game mode. Tick advances timers and subpanel transitions and watches for a Start press
 * each frame. Draw renders the frame and buttons, acts on clicks and resolves confirmation
 * dialogs. Init must run before Enable, because it resolves the message board manager and converts
 * the right frame to pixels. Button indices are positional, and the last button of the active set
 * is shown only when a recording can be replayed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class PauseMenu : IPanel
{
    [SerializeField]
    private FEButtons m_buttons;

    /// <summary>
    /// Used instead of m_buttons in real-time multiplayer mode. Draw reads its indices the same way
    /// except index 3, which replays the recording here rather than asking to restart.
    /// </summary>
    [SerializeField]
    private FEButtons m_RTButtons = new FEButtons();

    /// <summary>
    /// Alpha for the 1x1 m_layout texture, which Draw paints before the frame and subpanel.
    /// </summary>
    [SerializeField]
    private float m_layoutAlpha = 0.4f;
    private Texture2D m_layout;

    [SerializeField]
    private GeneralOptions m_options;

    [SerializeField]
    private HUDTextureWH m_leftFrame;
    /// <summary>
    /// Serialized as fractions of the screen and converted in place by Init, so a second Init call
    /// would scale values that are already in pixels.
    /// </summary>
    [SerializeField]
    private Rect m_rightFrame;
    [SerializeField]
    private HUDTextureWH m_upFrame;
    [SerializeField]
    private HUDTextureWH m_downFrame;
    [SerializeField]
    private HUDTextureWH m_frameLayout;

    [SerializeField]
    private StarConditionsPanel m_starConditions;

    [SerializeField]
    private PauseTitleDescPanel m_titleDescriptionForNonSingleMode;

    [SerializeField]
    private bool m_isFVDrawFrame;

    /// <summary>
    /// Subpanel being ticked and drawn; Tick switches it to m_nextSubpanel once the current one's
    /// Tick returns true.
    /// </summary>
    private FrontendSubpanel m_curSubpanel;
    private FrontendSubpanel m_nextSubpanel;

    private bool m_active;
    /// <summary>
    /// Taken from realtimeSinceStartup, so frame deltas are not affected by Time.timeScale.
    /// </summary>
    private float m_prevTime;

    [SerializeField]
    private Sound m_clickSound = new Sound();
    [SerializeField]
    private AudioClip m_audioClip1 = new AudioClip();
    [SerializeField]
    private AudioClip m_audioClip2 = new AudioClip();

    private MessageBoardManager m_messageBoardManager;

    private FEButtons m_curButtons;
    /// <summary>
    /// -1 means no choice is pending. Tick sets 0 on a fresh Start press, and Draw then treats that
    /// as a click on button 0.
    /// </summary>
    private int m_gamepadChoosed = -1;

    /// <summary>
    /// Start state from the previous Tick, so a press counts only on its transition from released
    /// to pressed.
    /// </summary>
    private bool m_lastStartIsPressed;

    /// <summary>
    /// Limits the pause advertisement to one showing per Init, however often the menu is enabled.
    /// </summary>
    private bool m_isAdvertisingShown = false;

    public event Action EventMPMainMenuClicked;

    public void Init()
    {
        Atlas atlas = SingletonManual<HudManager>.Instance.GetAtlas();

        m_buttons.Init(atlas);
        m_RTButtons.Init(atlas);

        m_messageBoardManager = SingletonGameObject<MessageBoardManager>.Instance;

        m_options.Init(atlas, true);
        m_options.SetOwner(this);

        // Only the subpanel for the current mode is initialized; Enable makes the same check to
        // choose which one appears.
        if (SingletonGameObject<GameManager>.Instance.IsSingleMode() ||
            SingletonGameObject<GameManager>.Instance.IsTutorial())
        {
            m_starConditions.Init(atlas);
        }
        else
        {
            m_titleDescriptionForNonSingleMode.Init(atlas);
        }

        m_leftFrame.Init(atlas);
        // Example: x=0.8, width=0.2 on a 1000-pixel-wide screen gives x=1000 and width=-200. The
        // rect starts at its right edge and extends leftward over the same span.
        m_rightFrame.Set((m_rightFrame.x + m_rightFrame.width) * Screen.width, m_rightFrame.y * Screen.height, -m_rightFrame.width * Screen.width, m_rightFrame.height * Screen.height);
        m_upFrame.Init(atlas);
        m_downFrame.Init(atlas);
        m_frameLayout.Init(atlas);

        m_layout = new Texture2D(1, 1, TextureFormat.RGB24, false);

        m_isAdvertisingShown = false;
    }

    public void DeInit()
    {
    }

    public void InitSelectableItems(UIJoystickProcessor processor)
    {
        processor.RegisterOwner(this);
        m_options.InitSelectableItems(processor);
    }

    public void DeInitSelectableItems(UIJoystickProcessor processor)
    {
        m_options.DeInitSelectableItems(processor);
        processor.DeRegisterOwner(this);
    }

    public List<IInputableGamepadItem> GetInputableGamepadItems()
    {
        // The menu exposes no inputable items, only selectable buttons.
        return new List<IInputableGamepadItem>();
    }

    public List<ISelectableItem> GetSelectableItems()
    {
        // Built fresh on each call from the current mode, so it follows whichever set Enable would
        // choose.
        List<ISelectableItem> res = new List<ISelectableItem>();
        if (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
        {
            res.AddRange(m_RTButtons.GetButtons());
        }
        else
        {
            res.AddRange(m_buttons.GetButtons());
        }
        return res;
    }

    public ISelectableItem GetStartSelectableItem()
    {
        if (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
        {
            // Index 0 is the resume button; this assumes the set holds at least one button.
            return m_RTButtons.GetButtons()[0];
        }
        else
        {
            return m_buttons.GetButtons()[0];
        }
    }

    public virtual ISelectableItem GetItemForButtonStart()
    {
        return null;
    }

    public bool IsEnabled()
    {
        return m_active;
    }

    public void Enable()
    {
        SingletonGameObject<CursorController>.Instance.IsNeedShowCursor = true;

        m_gamepadChoosed = -1;

        if (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
        {
            m_curButtons = m_RTButtons;
        }
        else
        {
            m_curButtons = m_buttons;
        }
        m_curButtons.OnStart();

        m_active = true;

        // Seeded with the current state, so a Start press still held when the menu opens does not
        // resume at once.
        m_lastStartIsPressed = InputUtils.GetAxisRawInt("Start") != 0;

        m_prevTime = Time.realtimeSinceStartup;

        if (SingletonGameObject<GameManager>.Instance.IsSingleMode() || SingletonGameObject<GameManager>.Instance.IsTutorial())
        {
            m_curSubpanel = m_starConditions;
        }
        else
        {
            m_curSubpanel = m_titleDescriptionForNonSingleMode;
        }

        bool isEveryplayButtonShow = Singleton<EveryplayManager>.Instance.IsRecordingSupported();
        isEveryplayButtonShow = isEveryplayButtonShow && !SingletonGameObject<GameManager>.Instance.IsTutorial();
        isEveryplayButtonShow = isEveryplayButtonShow && Singleton<EveryplayManager>.Instance.IsVideoPresent();
        // The final button is the replay button. It is shown when recording is supported, a video
        // exists and the game is not in the tutorial.
        m_curButtons.GetButtons()[m_curButtons.GetButtons().Length - 1].SetActive(isEveryplayButtonShow);
        
        m_curSubpanel.Appear();

        if (EventAppearStart != null)
        {
            EventAppearStart(this);
        }

        // In real-time multiplayer, no ad is shown and the player character is disabled instead.
        // Disable enables it again.
        if (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
        {
            CharacterHelper.Disable(SingletonManual<CharacterManager>.Instance.GetPlayer());
        }
        else
        {
            if (!m_isAdvertisingShown)
            {
                SingletonGameObject<AdvertisementManager>.Instance.ShowAdvertisement(AdvertisementManager.AdsPlace.PauseMenu);
                m_isAdvertisingShown = true;
            }
        }
    }

    public event Action<IPanel> EventAppearStart;
    public event Action<IPanel> EventHideFinish;

    /// <summary>
    /// Also hides the options, fires EventHideFinish and hides the cursor; it does not unpause,
    /// which case 0 in Draw does.
    /// </summary>
    public void Disable()
    {
        m_gamepadChoosed = -1;

        m_active = false;
        m_options.Hide();
        if (EventHideFinish != null)
        {
            EventHideFinish(this);
        }

        SingletonGameObject<CursorController>.Instance.IsNeedShowCursor = false;

        if (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
        {
            CharacterHelper.Enable(SingletonManual<CharacterManager>.Instance.GetPlayer());
        }
    }

    public virtual void Tick()
    {
        if (!m_active)
        {
            return;
        }

        // Seconds since the previous active Tick. A gap over one second counts as zero, so a
        // 3-second stall advances animations by 0 rather than 3.
        float curTime = Time.realtimeSinceStartup - m_prevTime;

        if (curTime > 1f)
        {
            curTime = 0f;
        }

        m_curButtons.Tick(curTime);

        // Updated after the buttons tick, so the next delta is measured from this frame.
        m_prevTime = Time.realtimeSinceStartup;

        // Example: button 1 hides the current subpanel and queues the options. Once the hiding
        // panel's Tick returns true, the options become current and appear.
        bool nextSubpanelIsAlive = m_curSubpanel.Tick(curTime);
        if (nextSubpanelIsAlive && m_nextSubpanel != null)
        {
            m_curSubpanel = m_nextSubpanel;
            m_curSubpanel.Appear();
        }

        if (m_messageBoardManager.IsActive())
        {
            m_messageBoardManager.Tick();
        }

        if (m_gamepadChoosed == -1)
        {
            // Start acts only while the info subpanel is current, not while the options are shown.
            if (m_curSubpanel == m_starConditions || m_curSubpanel == m_titleDescriptionForNonSingleMode)
            {
                if (!m_lastStartIsPressed && InputUtils.GetAxisRawInt("Start") != 0)
                {
                    m_gamepadChoosed = 0;
                }
            }
        }

        // Refreshed every active frame, whether or not a choice was made, to keep edge detection
        // correct.
        m_lastStartIsPressed = !(InputUtils.GetAxisRawInt("Start") == 0);

        // With a choice pending, the rest of this frame's work is skipped until Draw consumes the
        // choice.
        if (m_gamepadChoosed != -1)
        {
            return;
        }

        if (!SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
        {
            return;
        }

        // In real-time mode, keeps the player disabled for as long as the menu is active by
        // disabling it whenever it is found enabled.
        if (SingletonManual<CharacterManager>.Instance.GetPlayer().IsEnabled())
        {
            CharacterHelper.Disable(SingletonManual<CharacterManager>.Instance.GetPlayer());
        }
    }

    public void DrawFrame()
    {
        m_frameLayout.Draw();
        m_upFrame.Draw();
        m_downFrame.Draw();

        m_leftFrame.Draw();
        m_leftFrame.Draw(m_rightFrame);
    }

    public void Draw()
    {
        if (!m_active)
        {
            return;
        }

        Util.DrawWithAlpha(m_layout, m_layoutAlpha);

        DrawFrame();
        m_curSubpanel.Draw();
        // False while the waiting indicator or an advertisement is up. It goes to the buttons'
        // Draw and also gates dialog answers below.
        bool canContinue = !SingletonGameObject<WaitingManager>.Instance.IsActive() && !SingletonGameObject<AdvertisementManager>.Instance.IsAdvertisementShowing;
        int pressedButton = m_curButtons.Draw(canContinue);

        // A pending gamepad choice overrides any clicked button and resumes play.
        if (m_gamepadChoosed != -1)
        {
            pressedButton = 0;
            m_gamepadChoosed = -1;
        }

        if (pressedButton != -1)
        {
            OnButtonPressed(FrontendManager.SoundType.MoveForward);
            switch (pressedButton)
            {
                case 0:

                    // In real-time mode the game was never paused, so Disable alone is enough.
                    Disable();
                    if (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
                    {

                    }
                    else
                    {
                        SingletonManual<PauseManager>.Instance.SetPause(false);
                    }

                    break;
                case 1:

                    // The actual switch to the options happens in Tick, after the current subpanel
                    // finishes hiding.
                    m_curSubpanel.Hide();
                    m_nextSubpanel = m_options;
                    break;
                case 2:

                    m_options.Hide();
                    // Only opens a confirmation dialog; leaving happens when the dialog answers
                    // Yes below.
                    m_messageBoardManager.SetActive(MessageBoardManager.Messages.MainMenuMessage, 0, 0);

                    break;

                case 3:

                    if (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
                    {
                        m_curButtons.OnUnchoose(3);

                        ShowEverplayVideo();
                    }
                    else
                    {
                        m_options.Hide();
                        m_messageBoardManager.SetActive(MessageBoardManager.Messages.RestartMessage, 0, 0);
                    }

                    break;

                case 4:
                    m_curButtons.OnUnchoose(4);
                    ShowEverplayVideo();

                    break;
            }
        }

        // Answers are acted on only when the board's Draw returns true and no wait or
        // advertisement blocks input.
        if (m_messageBoardManager.Draw(false) && canContinue)
        {
            if (m_messageBoardManager.GetMessageState() == MessageBoardManager.MessageBoardState.Yes)
            {
                OnButtonPressed(FrontendManager.SoundType.MoveForward);
                switch (m_messageBoardManager.GetMessageType())
                {
                    case MessageBoardManager.Messages.RestartMessage:

                        // Restores normal time before the level restarts.
                        Time.timeScale = 1f;

                        SingletonGameObject<CursorController>.Instance.IsNeedShowCursor = false;

                        SingletonGameObject<GameManager>.Instance.RestartCurrentLevel(false);

                        m_messageBoardManager.Draw(false);
                        break;

                    case MessageBoardManager.Messages.MainMenuMessage:
                        Time.timeScale = 1f;

                        m_messageBoardManager.ResetClick();

                        SingletonGameObject<CursorController>.Instance.IsNeedShowCursor = false;

                        // Tournament is checked first, then time-shift, then real-time. Real-time
                        // raises EventMPMainMenuClicked instead of loading the menu itself.
                        if (SingletonGameObject<GameManager>.Instance.IsTournament())
                        {
                            SingletonGameObject<GameManager>.Instance.PlayMainMenu(FrontendManager.Panels.Single);
                        }
                        else if (SingletonGameObject<GameManager>.Instance.IsMPTimeShiftMode())
                        {
                            SingletonGameObject<GameManager>.Instance.PlayMainMenu(FrontendManager.Panels.TimeshiftScreen);
                        }
                        else if (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
                        {
                            if (EventMPMainMenuClicked != null)
                            {
                                EventMPMainMenuClicked();
                            }
                        }
                        else
                        {
                            SingletonGameObject<GameManager>.Instance.PlayMainMenu(FrontendManager.Panels.MainMenu);
                        }

                        break;
                }
            }
            else if (m_messageBoardManager.GetMessageState() == MessageBoardManager.MessageBoardState.Cancel)
            {
                OnButtonPressed(FrontendManager.SoundType.MoveBack);
                // Cancel clears the highlight from every button, then highlights Options again if
                // that subpanel is still current.
                for (int i = 0; i < m_curButtons.GetButtonsCount(); ++i)
                {
                    m_curButtons.OnUnchoose(i);
                }

                if (m_curSubpanel == m_options)
                {
                    m_curButtons.OnChoose(1);
                }
            }
        }

        // Advertisement and waiting overlays are drawn after everything else in this method.
        SingletonGameObject<AdvertisementManager>.Instance.Draw();
        SingletonGameObject<WaitingManager>.Instance.Draw();
    }

    private void ShowEverplayVideo()
    {
        // An ongoing recording is stopped before the last recording is played.
        if (Singleton<EveryplayManager>.Instance.IsRecording())
        {
            Singleton<EveryplayManager>.Instance.StopRecording();
        }
        Singleton<EveryplayManager>.Instance.PlayLastRecording();
    }

    public AudioSource GetAudioSource()
    {
        return m_clickSound.GetSource();
    }

    /// <summary>
    /// MoveForward sets clip 1 and MoveBack sets clip 2; any other type keeps the current clip and
    /// still plays it.
    /// </summary>
    public void OnButtonPressed(FrontendManager.SoundType soundType)
    {
        switch (soundType)
        {
            case FrontendManager.SoundType.MoveForward:
                m_clickSound.m_audioSource.clip = m_audioClip1;
                break;
            case FrontendManager.SoundType.MoveBack:
                m_clickSound.m_audioSource.clip = m_audioClip2;
                break;
        }
        m_clickSound.Play();
    }
}
