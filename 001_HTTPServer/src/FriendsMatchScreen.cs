/*
 * Shows the friends screen for the current multiplayer mode. It draws three framed areas, an info
 * button and the chord subpanel, which is the only subpanel it switches to. Its title is chosen
 * from the game mode in OnStart. Clicks from the subpanel are forwarded to the panel's listeners
 * with the sound they carry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;



[Serializable]
public class FriendsMatchScreen : FrontendPanel
{
    [Serializable]
    public class FrontendFrame
    {
        [SerializeField]
        private List<HUDTextureWH> m_corners = new List<HUDTextureWH>();

        [SerializeField]
        private List<HUDTextureWH> m_lines = new List<HUDTextureWH>();

        public void Init(Atlas atlas)
        {
            m_corners.ForEach(delegate (HUDTextureWH c) { c.Init(atlas); });
            m_lines.ForEach(delegate (HUDTextureWH l) { l.Init(atlas); });
        }

        public void Draw()
        {
            m_corners.ForEach(delegate (HUDTextureWH c) { c.Draw(); });
            m_lines.ForEach(delegate (HUDTextureWH l) { l.Draw(); });
        }
    }

    [SerializeField]
    private HUDLabel m_screenName = new HUDLabel();
    [SerializeField]
    private ButtonOneState m_infoButton = new ButtonOneState();
    [SerializeField]
    private HUDLabel m_chordLabel = new HUDLabel();

    [SerializeField]
    private ChordSubpanel m_chordSubpanel = new ChordSubpanel();

    [SerializeField]
    private FrontendFrame m_scrollListFrame = new FrontendFrame();
    [SerializeField]
    private FrontendFrame m_descLabelsFrame = new FrontendFrame();
    [SerializeField]
    private FrontendFrame m_modeButtonsFrame = new FrontendFrame();

    private int m_choosedButton = -1;

    /// <summary>
    /// The base panel gets the first atlas, and the labels, info button and frames get the second;
    /// the subpanel gets both. The click handler added here is removed in DeInit.
    /// </summary>
    public void Init(Atlas atlas, Atlas newAtlas)
    {
        Init(atlas);

        m_screenName.Init();
        m_infoButton.Init(newAtlas);
        m_chordLabel.Init();

        m_chordSubpanel.Init(atlas, newAtlas);

        m_scrollListFrame.Init(newAtlas);
        m_descLabelsFrame.Init(newAtlas);
        m_modeButtonsFrame.Init(newAtlas);

        m_chordSubpanel.EventButtonClick += OnButtonClick;
    }

    public override void DeInit()
    {
        base.DeInit();

        m_chordSubpanel.DeInit();
        m_chordSubpanel.EventButtonClick -= OnButtonClick;
    }

    public override void OnStart()
    {
        base.OnStart();

        // Makes the chord subpanel current and shows it; OnHidingEnd hides it again by switching
        // to null.
        SwitchSubpanel(m_chordSubpanel);

        string nameID = string.Empty;

        switch (MultiPlayerManager.Instance.GetGameMode())
        {
            case MultiPlayerManager.GameMode.Survival:
                nameID = "lbl_realtime_survival_friends";
                break;
            case MultiPlayerManager.GameMode.Glory:
                nameID = "lbl_realtime_glory_friends";
                break;
            case MultiPlayerManager.GameMode.PvP:
                nameID = "btn_hotsandals";
                break;
            default:
                // For any other mode, nameID stays empty and the label is set with an empty id.
                Assert.Throw("Unknown MP-mode: " + MultiPlayerManager.Instance.GetGameMode());
                break;
        }

        m_screenName.SetTextById(nameID);
    }

    public override void OnHidingEnd()
    {
        base.OnHidingEnd();

        SwitchSubpanel(null);
    }

    public override void Tick(float delta)
    {
        if (SingletonGameObject<MessageBoardManager>.Instance.IsActive())
        {
            SingletonGameObject<MessageBoardManager>.Instance.Tick();
            return;
        }

        // While the subpanel is selecting an arena, only the subpanel ticks. The base Tick is
        // skipped, so the buttons, help button and hide countdown wait.
        if (m_curSubpanel == m_chordSubpanel && m_chordSubpanel.IsSelectArena())
        {
            m_curSubpanel.Tick(delta);
            return;
        }

        base.Tick(delta);

        m_infoButton.Tick();
    }

    public override void Draw()
    {
        if (!m_active) return;

        m_screenName.Draw();
        m_chordLabel.Draw();

        // Stored in a field because OnButtonPressed reads the index from there.
        m_choosedButton = m_buttons.Draw();

        if (m_choosedButton != -1)
        {
            OnButtonPressed();
        }

        m_scrollListFrame.Draw();
        m_descLabelsFrame.Draw();
        m_modeButtonsFrame.Draw();

        // Opens the multiplayer scroll message and notifies listeners with the default panel and a
        // click sound.
        if (m_infoButton.Draw())
        {
            SingletonGameObject<MessageBoardManager>.Instance.SetActive(MessageBoardManager.Messages.MultiplayerScrollMessage);
            m_listener.CallMethod(delegate (IFrontendButtonListener i)
            {
                i.OnButtonPressed(FrontendManager.Panels.Default, FrontendManager.SoundType.ButtonClick);
            });
        }

        if (m_curSubpanel != null) m_curSubpanel.Draw();

        m_joystickKeyboardHelpButton.DrawWithText();

        SingletonGameObject<MessageBoardManager>.Instance.Draw();
    }

    private void OnButtonPressed()
    {
        switch (m_choosedButton)
        {
            // Button 0 hides the panel, stops the multiplayer connection and asks for the realtime
            // screen with the move-back sound.
            case 0:
                Hide();
                MultiPlayerManager.Instance.StopConnection();
                m_listener.CallMethod(delegate (IFrontendButtonListener i)
                {
                    i.OnButtonPressed(FrontendManager.Panels.RealtimeScreen, FrontendManager.SoundType.MoveBack);
                });
                break;
        }
    }

    public ChordSubpanel GetChordSubpanel()
    {
        return m_chordSubpanel;
    }

    /// <summary>
    /// Forwards each subpanel click to the listeners as a default-panel press that uses the
    /// subpanel's sound.
    /// </summary>
    private void OnButtonClick(FrontendManager.SoundType sound)
    {
        m_listener.CallMethod(delegate (IFrontendButtonListener i)
        {
            i.OnButtonPressed(FrontendManager.Panels.Default, sound);
        });
    }
}
