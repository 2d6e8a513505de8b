/*
 * Shows frames per second when m_showFps is set. Tick counts frames, and once more than
 * m_updateInterval seconds of real time have passed it divides them by the elapsed time and
 * restarts the count. For example, 61 frames in 1.02 s gives "fps: 59.8".
 */
using System;
using UnityEngine;

[Serializable]
public class FPSCounter
{
    [SerializeField]
    private bool m_showFps;
    [SerializeField]
    private HUDLabel m_fpsCounter;
    private int m_frames;
    private long m_framesFromStart;
    private float m_lastInterval;
    private float m_maxFPS = -float.MaxValue;
    private float m_minFPS = float.MaxValue;
    private float m_updateInterval = 1f;

    public void Init()
    {
        m_fpsCounter.Init();
        // Fixes the font from the sample "8" so the size holds steady as digits change.
        m_fpsCounter.CalcFixedFont("8");
    }

    public void DeInit()
    {
    }

    public void Draw()
    {
        if (m_showFps)
        {
            m_fpsCounter.Draw();
        }
    }

    public void Tick()
    {
        if (m_showFps)
        {
            float currIntervalTime = Time.realtimeSinceStartup;
            ++m_frames;
            ++m_framesFromStart;
            if (currIntervalTime > m_lastInterval + m_updateInterval)
            {
                float _fps = m_frames / (currIntervalTime - m_lastInterval);
                if (_fps > m_maxFPS)
                {
                    m_maxFPS = _fps;
                }
                // The minimum is tracked only after 500 frames, so startup frames cannot set it.
                if (_fps < m_minFPS && m_framesFromStart > 500)
                {
                    m_minFPS = _fps;
                }
                m_fpsCounter.SetText("fps: " + _fps.ToString("f1"), false);
                m_frames = 0;
                m_lastInterval = currIntervalTime;
            }
        }
    }
}
