/*
 * Modal name-entry box that sends the typed player name to the online service. Show stores a
 * completion callback and an arena, and fills the edit field from the saved name. Draw renders a
 * dimmed backdrop, a framed body and the edit field, and on OK starts one of three requests
 * depending on whether the player has an id and a token. The callbacks chain register, login and
 * rename as needed and keep the waiting indicator up until a result arrives. The stored callback
 * is then called with success and the arena. Init must run before Draw, which relies on the rects
 * and colours Init computes.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
internal class RenameBox : IPanel
{
    /// <summary>
    /// Raised by the Visible setter, and only when visibility actually changes.
    /// </summary>
    public event Action<IPanel> EventAppearStart;
    public event Action<IPanel> EventHideFinish;

    [SerializeField]
    private ButtonTwoStateWithText m_ok;
    [SerializeField]
    private ButtonTwoStateWithText m_cancel;

    [SerializeField]
    private HUDLabel m_titleLabel;
    [SerializeField]
    private HUDEdit m_nameEdit;

    [SerializeField]
    private HUDTextureWH m_topBody = new HUDTextureWH("frame_top");
    [SerializeField]
    private HUDTextureWH m_leftBody = new HUDTextureWH("frame_left");
    [SerializeField]
    private HUDTextureWH m_topEdit = new HUDTextureWH("frame_top");
    [SerializeField]
    private HUDTextureWH m_leftEdit = new HUDTextureWH("frame_left");

    [SerializeField]
    private Rect m_bottomBody;
    [SerializeField]
    private Rect m_rightBody;
    [SerializeField]
    private Rect m_bottomEdit;
    [SerializeField]
    private Rect m_rightEdit;

    /// <summary>
    /// Optional full-screen dimming texture; Draw skips it when it is unset.
    /// </summary>
    [SerializeField]
    private Texture2D m_offsetPixel;
    [SerializeField]
    private float m_offsetPixelAlpha = 0.7f;

    /// <summary>
    /// Pixel rects for the opposite frame edges, filled in by Init.
    /// </summary>
    private Rect m_bottomBodyRect;
    private Rect m_rightBodyRect;
    private Rect m_bottomEditRect;
    private Rect m_rightEditRect;

    /// <summary>
    /// GUI colour captured in Init and restored after the backdrop is drawn. m_tempColor is the
    /// same colour with alpha m_offsetPixelAlpha.
    /// </summary>
    private Color m_guiColor;
    private Color m_tempColor;

    /// <summary>
    /// Completion callback from Show. It is cleared after each call so it runs once per request,
    /// except after an invalid name, where it is handed back to Show.
    /// </summary>
    private Action<bool, GameManager.LevelType> m_hideAction;
    private bool m_visible;

    [SerializeField]
    protected string m_replaceChars = "?";
    /// <summary>
    /// Passed back through m_hideAction. It holds Number until Show sets it.
    /// </summary>
    private GameManager.LevelType m_arena = GameManager.LevelType.Number;

    public void DeInit()
    {
    }

    public void InitSelectableItems(UIJoystickProcessor processor) { processor.RegisterOwner(this); }
    public void DeInitSelectableItems(UIJoystickProcessor processor) { processor.DeRegisterOwner(this); }

    public void Draw()
    {
        if (!Visible)
        {
            return;
        }

        if (m_offsetPixel != null)
        {
            // Draws the backdrop translucent, then restores the colour captured in Init rather
            // than whatever GUI.color held on entry.
            GUI.color = m_tempColor;
            GUI.DrawTexture(Util.GetScreenRect(), m_offsetPixel);
            GUI.color = m_guiColor;
        }

        // Each frame texture is drawn in its own place and again in the opposite-side rect
        // computed in Init.
        m_topBody.Draw();
        m_topBody.Draw(m_bottomBodyRect);

        m_leftBody.Draw();
        m_leftBody.Draw(m_rightBodyRect);

        m_topEdit.Draw();
        m_topEdit.Draw(m_bottomEditRect);

        m_leftEdit.Draw();
        m_leftEdit.Draw(m_rightEditRect);

        m_titleLabel.Draw();
        m_nameEdit.Draw();
        if (m_ok.DrawWithText())
        {
            // An empty name does nothing and the box stays open.
            if (m_nameEdit.GetText().Length > 0)
            {
                // The name is saved before any request is sent. No player id means registering
                // first, no token means logging in first, and otherwise only a rename is sent.
                SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerName = m_nameEdit.GetText();
                if (SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId < 0)
                {
                    SingletonGameObject<Profile>.Instance.GetOnlineSetting().Register(OnRegistered);
                }
                else if (SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerToken.Length == 0)
                {
                    SingletonGameObject<Profile>.Instance.GetOnlineSetting().Login(OnLogined);
                }
                else
                {
                    SingletonGameObject<Profile>.Instance.GetOnlineSetting().Rename(OnRenamed);
                }

				// The waiting indicator stays on until one of the callbacks turns it off.
				SingletonGameObject<WaitingManager>.Instance.SetActive(true);
            }
        }

        if (m_cancel.DrawWithText())
        {
            Cancel();
        }

		// Drawn every frame while the box is visible, after the panel, so it appears above it.
		SingletonGameObject<WaitingManager>.Instance.Draw();
    }

    public void Init(Atlas atlas)
    {
        m_titleLabel.Init();
        m_titleLabel.CalcFixedFont("8");

        m_nameEdit.Init();

        m_ok.Init(atlas);
        m_cancel.Init(atlas);

        m_topBody.Init(atlas);
        m_leftBody.Init(atlas);

        // Built from the far edge with a negated extent: m_bottomBody (0.1, 0.7, 0.8, 0.02) on a
        // 1000x500 screen gives (100, 360, 800, -10). These rects keep the screen size from the
        // time Init ran.
        m_bottomBodyRect.Set(m_bottomBody.x * Screen.width, (m_bottomBody.y + m_bottomBody.height) * Screen.height, m_bottomBody.width * Screen.width, -m_bottomBody.height * Screen.height);
        m_rightBodyRect.Set((m_rightBody.x + m_rightBody.width) * Screen.width, m_rightBody.y * Screen.height, -m_rightBody.width * Screen.width, m_rightBody.height * Screen.height);

        m_topEdit.Init(atlas);
        m_leftEdit.Init(atlas);

        m_bottomEditRect.Set(m_bottomEdit.x * Screen.width, (m_bottomEdit.y + m_bottomEdit.height) * Screen.height, m_bottomEdit.width * Screen.width, -m_bottomEdit.height * Screen.height);
        m_rightEditRect.Set((m_rightEdit.x + m_rightEdit.width) * Screen.width, m_rightEdit.y * Screen.height, -m_rightEdit.width * Screen.width, m_rightEdit.height * Screen.height);
        // The colours are fixed here, so Draw needs Init to have run first.
        m_guiColor = GUI.color;
        m_tempColor = new Color(m_guiColor.r, m_guiColor.g, m_guiColor.b, m_offsetPixelAlpha);
    }

    public List<IInputableGamepadItem> GetInputableGamepadItems()
    {
        return new List<IInputableGamepadItem>();
    }

    public List<ISelectableItem> GetSelectableItems()
    {
        // Only the two buttons take gamepad selection; the edit field is not listed.
        return new List<ISelectableItem>() { m_ok, m_cancel };
    }

    public ISelectableItem GetStartSelectableItem()
    {
        return m_ok;
    }

    public ISelectableItem GetItemForButtonStart() { return null; }
    public bool IsVisible() { return Visible; }

    /// <summary>
    /// When OnRenamed calls this again, it reuses the same callback and arena. The edit text then
    /// comes from the saved name, which OnRenamed has just set to the rejected input.
    /// </summary>
    public void Show(Action<bool, GameManager.LevelType> hideAct, GameManager.LevelType arena, string notExternalName = "")
    {
        m_hideAction = hideAct;
        Visible = true;
        m_arena = arena;

        OnlineSettings onlinePlayerSettings = SingletonGameObject<Profile>.Instance.GetOnlineSetting();

        m_nameEdit.SetText(onlinePlayerSettings.PlayerName);
        m_nameEdit.SetFocus(true);
    }

    /// <summary>
    /// Nothing is ticked while the box is hidden.
    /// </summary>
    public void Tick()
    {
        if (!Visible)
        {
            return;
        }

        m_ok.Tick();
        m_cancel.Tick();
        m_nameEdit.Tick();
    }

    /// <summary>
    /// The compiler drops calls to Log unless DEBUG_RENAME_BOX is defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_RENAME_BOX")]
    private void Log(string message)
    {
    }

    /// <summary>
    /// After a successful login, a rename is sent only if the saved name differs from the edit
    /// field. Otherwise the box closes and the callback reports success.
    /// </summary>
    private void OnLogined(HTTPServer.Error error)
    {
        if (error == HTTPServer.Error.None)
        {
            if (SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerName != m_nameEdit.GetText())
            {
                SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerName = m_nameEdit.GetText();
                SingletonGameObject<Profile>.Instance.GetOnlineSetting().Rename(OnRenamed);
            }
            else
            {
                Cancel();

                SingletonGameObject<WaitingManager>.Instance.SetActive(false);
                if (m_hideAction != null)
                {
                    m_hideAction(true, m_arena);
                    m_hideAction = null;
                }
            }
        }
        else
        {
            // The mode update always receives false here, because error is not None in this
            // branch.
            SingletonGameObject<WaitingManager>.Instance.SetActive(false);
            SingletonGameObject<TimeShiftManager>.Instance.UpdateGameMode(TimeShiftManager.GameMode.Survival, (error == HTTPServer.Error.None));
            if (m_hideAction != null)
            {
                m_hideAction(false, m_arena);
                m_hideAction = null;
            }
        }
    }

    /// <summary>
    /// A successful registration goes on to log in. A failure stops the waiting indicator and
    /// reports false to the callback.
    /// </summary>
    private void OnRegistered(bool isValid)
    {
        if (isValid)
        {
            SingletonGameObject<Profile>.Instance.GetOnlineSetting().Login(OnLogined);
        }
        else
        {
            SingletonGameObject<WaitingManager>.Instance.SetActive(false);
            SingletonGameObject<TimeShiftManager>.Instance.UpdateGameMode(TimeShiftManager.GameMode.Survival, isValid);
            if (m_hideAction != null)
            {
                m_hideAction(false, m_arena);
                m_hideAction = null;
            }
        }
    }

    private void OnRenamed(HTTPServer.Error err)
    {
        SingletonGameObject<WaitingManager>.Instance.SetActive(false);
        // Success marks the player as named and closes the box before reporting true.
        if (err == HTTPServer.Error.None)
        {
            SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerNamed = true;
            Cancel();

            if (m_hideAction != null)
            {
                m_hideAction(true, m_arena);
                m_hideAction = null;
            }
        }
        else
        {
            // Any failure hides the box and clears the named flag, and the rejected text is kept
            // as the saved name.
            Cancel();
            SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerNamed = false;
            string previousName = SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerName;
            SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerName = m_nameEdit.GetText();

            // An invalid name shows an alert and reopens the box with the same callback so the
            // player can retry. Other errors report false and end the flow.
            if (err == HTTPServer.Error.InvalidName)
            {
                string cancel = " " + StringExt.Translate("btn_ok") + " ";
                EtceteraAndroid.showAlert(StringExt.Translate("timeshift_invalid_name"), string.Empty, cancel);
                Show(m_hideAction, m_arena, previousName);
            }
            else
            {
                SingletonGameObject<TimeShiftManager>.Instance.UpdateGameMode(TimeShiftManager.GameMode.Survival, (err == HTTPServer.Error.None));
                if (m_hideAction != null)
                {
                    m_hideAction(false, m_arena);
                    m_hideAction = null;
                }
            }
        }
    }

    public void Cancel()
    {
        Visible = false;
    }

    private bool Visible
    {
        get { return m_visible; }
        set
        {
            // Setting the same value again raises no event.
            if (m_visible == value) { return; }
            m_visible = value;
            if (m_visible) { EventAppearStart.SafeInvoke(this); }
            else { EventHideFinish.SafeInvoke(this); }
        }
    }
}
