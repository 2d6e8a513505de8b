using System;
using UnityEngine;

/// <summary>
/// Stops the level's game time while paused (menu, shop screen, streaming) and gives it back on
/// resume; listeners hear both through EventPause and EventResume.
/// </summary>
[Serializable]
public class PauseManager : SingletonManual<PauseManager>
{
    public event Action EventPause;
    public event Action EventResume;

    private bool m_pause = false;
    private bool m_maclerScreen = false;
    private float m_timeScaleBeforePause = 1.0f;

    public void Init()
    {
        m_pause = false;
        m_maclerScreen = false;
        m_timeScaleBeforePause = 1.0f;
    }

    public void DeInit()
    {
        // A level closed while paused must not leave the next one frozen.
        if (m_pause)
        {
            Time.timeScale = m_timeScaleBeforePause;
        }
        m_pause = false;
        m_maclerScreen = false;
    }

    public void Tick()
    {
        // Nothing else may run game time while the pause holds it.
        if (m_pause && Time.timeScale != 0.0f)
        {
            Time.timeScale = 0.0f;
        }
    }

    /// <summary>
    /// Setting the state it already has does nothing, so the saved time scale is never lost.
    /// </summary>
    public void SetPause(bool pause)
    {
        if (m_pause == pause)
        {
            return;
        }

        m_pause = pause;
        if (m_pause)
        {
            m_timeScaleBeforePause = Time.timeScale;
            Time.timeScale = 0.0f;
            EventPause.SafeInvoke();
        }
        else
        {
            Time.timeScale = m_timeScaleBeforePause;
            EventResume.SafeInvoke();
        }
    }

    public bool IsPause()
    {
        return m_pause;
    }

    /// <summary>
    /// Marks the pause as held by the shop (macler) screen.
    /// </summary>
    public void SetReason(bool maclerScreen)
    {
        m_maclerScreen = maclerScreen;
    }

    public bool IsMaclerScreen()
    {
        return m_maclerScreen;
    }
}
