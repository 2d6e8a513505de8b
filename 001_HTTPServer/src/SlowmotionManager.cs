using System;
using UnityEngine;

/// <summary>
/// Moves the game's time scale toward a target over a smoothing time counted in real time, so a
/// slow-down to zero can still finish; Reset and ForceSetTimeScale set it at once.
/// </summary>
[Serializable]
public class SlowmotionManager : SingletonManual<SlowmotionManager>
{
    private const float sm_normalScale = 1.0f;

    private float m_startScale = sm_normalScale;
    private float m_targetScale = sm_normalScale;
    private float m_smoothTime = 0.0f;
    private float m_elapsed = 0.0f;
    private float m_lastTickTime = 0.0f;
    private bool m_changing = false;

    public void Init()
    {
        Reset();
    }

    public void DeInit()
    {
        Reset();
    }

    /// <summary>
    /// A zero or negative smoothing time applies the target at once.
    /// </summary>
    public void SetTimeScale(float scale, float smoothTime)
    {
        if (smoothTime <= 0.0f)
        {
            ForceSetTimeScale(scale);
            return;
        }

        m_startScale = Time.timeScale;
        m_targetScale = scale;
        m_smoothTime = smoothTime;
        m_elapsed = 0.0f;
        m_lastTickTime = Time.realtimeSinceStartup;
        m_changing = true;
    }

    public void ForceSetTimeScale(float scale)
    {
        m_changing = false;
        m_startScale = scale;
        m_targetScale = scale;
        Time.timeScale = scale;
    }

    public void Reset()
    {
        ForceSetTimeScale(sm_normalScale);
    }

    public bool IsNormal()
    {
        return !m_changing && Mathf.Approximately(Time.timeScale, sm_normalScale);
    }

    public void Tick()
    {
        if (!m_changing)
        {
            return;
        }

        float now = Time.realtimeSinceStartup;
        float delta = now - m_lastTickTime;
        m_lastTickTime = now;

        // The pause owns the time scale while it holds; the change waits for the resume.
        if (SingletonManual<PauseManager>.TryInstance != null && SingletonManual<PauseManager>.Instance.IsPause())
        {
            return;
        }

        m_elapsed += delta;
        float t = m_elapsed / m_smoothTime;
        if (t >= 1.0f)
        {
            ForceSetTimeScale(m_targetScale);
            return;
        }
        Time.timeScale = Mathf.Lerp(m_startScale, m_targetScale, t);
    }
}
