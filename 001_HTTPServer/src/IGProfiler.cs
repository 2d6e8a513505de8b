using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The game's on-screen profiler: measures its samples every frame and draws those chosen in the
/// debug menu (the samples to show, newest first). It is visible while any sample is chosen.
/// </summary>
public class IGProfiler : SingletonGameObject<IGProfiler>
{
    public enum Sample
    {
        FrameTime,
        FramesPerSecond,
        ManagedMemory,
        GarbageCollections,
        TimeScale,
        LevelTime,
    }

    private const float AVERAGE_WEIGHT = 0.1f;

    private List<Sample> m_samplesToShow = new List<Sample>();
    private float m_averageFrameTime;
    private StringBuilder m_text = new StringBuilder();

    public List<Sample> GetStaticSamplesToShow()
    {
        return m_samplesToShow;
    }

    public bool IsVisible()
    {
        return m_samplesToShow.Count > 0;
    }

    private void Update()
    {
        float frameTime = Time.unscaledDeltaTime;
        m_averageFrameTime = m_averageFrameTime <= 0.0f ? frameTime : Mathf.Lerp(m_averageFrameTime, frameTime, AVERAGE_WEIGHT);
    }

    /// <summary>
    /// The current value of a sample as text; samples the profiler does not measure read "n/a".
    /// </summary>
    private string GetValue(Sample sample)
    {
        switch (sample)
        {
            case Sample.FrameTime:
                return (m_averageFrameTime * 1000.0f).ToString("F1") + " ms";
            case Sample.FramesPerSecond:
                return m_averageFrameTime > 0.0f ? (1.0f / m_averageFrameTime).ToString("F1") : "0";
            case Sample.ManagedMemory:
                return (GC.GetTotalMemory(false) / 1024) + " KB";
            case Sample.GarbageCollections:
                return GC.CollectionCount(0).ToString();
            case Sample.TimeScale:
                return Time.timeScale.ToString("F2");
            case Sample.LevelTime:
                return Time.timeSinceLevelLoad.ToString("F1") + " s";
            default:
                return "n/a";
        }
    }

    private void OnGUI()
    {
        if (!IsVisible())
        {
            return;
        }
        m_text.Length = 0;
        foreach (Sample sample in m_samplesToShow)
        {
            m_text.Append(sample).Append(": ").AppendLine(GetValue(sample));
        }
        GUI.Label(new Rect(Screen.width - 260, 0, 260, 20 * m_samplesToShow.Count + 10), m_text.ToString());
    }
}
