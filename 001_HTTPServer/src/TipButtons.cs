using System;
using UnityEngine;

/// <summary>
/// The buttons the HUD offers at certain moments: skip the cutscene, speed the scene up, pick up
/// the money at the end of a fight, and the trader button the tutorial points at. The tutorial
/// also asks whether a press hit the trap's place on the screen.
/// </summary>
[Serializable]
public class TipButtons
{
    [SerializeField]
    private ButtonOneStateWithText m_skipButton = new ButtonOneStateWithText();
    [SerializeField]
    private ButtonOneStateWithText m_accelerateButton = new ButtonOneStateWithText();
    [SerializeField]
    private ButtonOneStateWithText m_endGameButton = new ButtonOneStateWithText();
    [SerializeField]
    private ButtonOneStateWithText m_maclerButton = new ButtonOneStateWithText();
    /// <summary>
    /// The trap's place as parts of the screen (GUI coordinates).
    /// </summary>
    [SerializeField]
    private Rect m_trapArea = new Rect(0.8f, 0.4f, 0.2f, 0.2f);
    [SerializeField]
    private float m_accelerateTimeScale = 3.0f;

    private bool m_skipEnabled = false;
    private bool m_accelerateEnabled = false;
    private bool m_isAccelerated = false;
    private bool m_endGameActive = false;
    private bool m_maclerPressed = false;

    public void Init()
    {
        Atlas atlas = SingletonManual<HudManager>.Instance.GetAtlas();
        m_skipButton.Init(atlas);
        m_accelerateButton.Init(atlas);
        m_endGameButton.Init(atlas);
        m_maclerButton.Init(atlas);
        m_skipEnabled = false;
        m_accelerateEnabled = false;
        m_endGameActive = false;
        m_maclerPressed = false;
    }

    public void DeInit()
    {
        SetAccelerate(false);
        m_skipEnabled = false;
        m_endGameActive = false;
    }

    public void SkipCutsceneEnabled(bool enable)
    {
        m_skipEnabled = enable;
    }

    /// <summary>
    /// Shows or hides the speed-up button; hiding it puts the time back to normal.
    /// </summary>
    public void SetAccelerate(bool enable)
    {
        m_accelerateEnabled = enable;
        if (!enable && m_isAccelerated)
        {
            m_isAccelerated = false;
            Time.timeScale = 1.0f;
        }
    }

    /// <summary>
    /// Each press switches between normal time and m_accelerateTimeScale.
    /// </summary>
    public void ToggleAccelerate()
    {
        if (!m_accelerateEnabled)
        {
            return;
        }
        m_isAccelerated = !m_isAccelerated;
        Time.timeScale = m_isAccelerated ? m_accelerateTimeScale : 1.0f;
    }

    public void SetActiveEndGame(bool active)
    {
        m_endGameActive = active;
    }

    /// <summary>
    /// True once per press of the trader button.
    /// </summary>
    public bool IsMaclerPressed()
    {
        bool pressed = m_maclerPressed;
        m_maclerPressed = false;
        return pressed;
    }

    /// <summary>
    /// Whether a press hit the trap's place: a touch at its screen position (bottom-left origin),
    /// or, for Vector2.zero, a mouse press at the cursor.
    /// </summary>
    public bool IsTrapPressed(Vector2 touchPosition)
    {
        Vector2 point;
        if (touchPosition == Vector2.zero)
        {
            if (!Input.GetMouseButtonDown(0))
            {
                return false;
            }
            point = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
        }
        else
        {
            point = new Vector2(touchPosition.x, Screen.height - touchPosition.y);
        }
        return GetTrapRect().Contains(point);
    }

    public Rect GetTrapRect()
    {
        return new Rect(m_trapArea.x * Screen.width, m_trapArea.y * Screen.height, m_trapArea.width * Screen.width, m_trapArea.height * Screen.height);
    }

    public void Tick()
    {
        m_maclerButton.Tick();
    }

    public void Draw()
    {
        if (m_maclerButton.DrawWithText())
        {
            m_maclerPressed = true;
        }
    }

    public void TickSkipButton()
    {
        if (m_skipEnabled)
        {
            m_skipButton.Tick();
        }
    }

    public void DrawSkipButton()
    {
        if (m_skipEnabled && m_skipButton.DrawWithText())
        {
            m_skipEnabled = false;
            SingletonGameObject<GameManager>.Instance.OnBack("back");
        }
    }

    public void TickAccelerateButton()
    {
        if (m_accelerateEnabled)
        {
            m_accelerateButton.Tick();
        }
    }

    public void DrawAccelerateButton()
    {
        if (m_accelerateEnabled && m_accelerateButton.DrawWithText())
        {
            ToggleAccelerate();
        }
    }

    public void TickEndGame()
    {
        if (m_endGameActive)
        {
            m_endGameButton.Tick();
        }
    }

    public bool DrawEndGame()
    {
        return m_endGameActive && m_endGameButton.DrawWithText();
    }
}
