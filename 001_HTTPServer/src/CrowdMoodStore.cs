/*
 * Holds an integer mood with two triumph levels and reports glory points: the mood, plus max at
 * the first level or twice max at the second. Mood gains go through SetMood, which promotes to a
 * triumph level when mood reaches max, while DecreaseMood only clamps the mood within min to
 * max-1. The limits default to 0 and 15 and can be copied from another manager. Mood tuning values
 * come from the config manager given to the constructor.
 */
using UnityEngine;
using System;

public class CrowdMoodStore : ICrowdManager
{
    /// <summary>
    /// Raised before any requested mood increase, including one that the second triumph level then
    /// ignores.
    /// </summary>
    public Action EventOnResetRulesNeed { get; set; }

    public Action<int> EventOnMoodChanged { get; set; }

    int m_maxMood = 15;
    private int m_mood;
    private int m_minMood = 0;

    bool m_triumphFirstLevelActive;
    bool m_triumphSecondLevelActive;

    ICrowdManager m_configCrowd;

    public CrowdMoodStore(ICrowdManager configCrowd)
    {
        m_configCrowd = configCrowd;
    }

    [System.Diagnostics.Conditional("DEBUG_CROWD_MOOD_STORE")]
    void Log(string msg)
    {
    }

    public void CopyConfig(ICrowdManager crowdWithConfig)
    {
        m_maxMood = crowdWithConfig.GetMaxMood();
        m_minMood = crowdWithConfig.GetMinMood();
    }

    public void DecreaseMood(int delta)
    {
        int mood = m_mood;

        // Example with limits 0 and 15: a mood of 3 minus 5 clamps to 0. The event fires only if
        // the value moved, and the triumph flags are untouched.
        m_mood = Mathf.Clamp(m_mood - delta, m_minMood, m_maxMood - 1);

        if (mood != m_mood)
            EventOnMoodChanged.SafeInvoke(GetGloryPoints());
    }

    public void IncreaseMood(int delta)
    {
        SetMood(m_mood + delta);
    }

    public int GetMood()
    {
        return m_mood;
    }

    /// <summary>
    /// Sets mood directly without raising EventOnMoodChanged. Example with max 15: 20 sets the
    /// first level with mood 5; 30 or more sets the second level with mood 0.
    /// </summary>
    public void SetMoodForce(int mood)
    {
        if (mood > m_mood)
        {
            EventOnResetRulesNeed.SafeInvoke();
        }
        if (mood - m_maxMood * 2 >= 0)
        {
            SetSecondLevelTriumph();
            m_mood = 0;
        }
        else if (mood - m_maxMood >= 0)
        {
            SetFirstLevelTriumph();
            // Overwrites the subtraction that SetFirstLevelTriumph applied to the old m_mood.
            m_mood = mood - m_maxMood;
        }
        else
            m_mood = mood;
    }

    public void SetMood(int mood)
    {
        int oldMood = m_mood;
        bool wasFirstLevelActive = m_triumphFirstLevelActive;
        bool wasSecondLevelActive = m_triumphSecondLevelActive;

        if (mood > m_mood)
        {
            EventOnResetRulesNeed.SafeInvoke();
        }

        // During the second level the requested mood is ignored.
        if (!m_triumphSecondLevelActive)
        {
            m_mood = mood;
        }

        // Example with max 15 and no triumph: 14 + 3 = 17 gives the first level with mood 2 and
        // glory 17, and 14 + 20 = 34 gives the second level with mood 0. From the first level,
        // reaching 15 moves to the second and resets mood to min. At the second level, mood is
        // held below max.
        if ( m_mood >= m_maxMood )
        {
            if (!m_triumphFirstLevelActive && !m_triumphSecondLevelActive)
            {
                if (m_mood >= m_maxMood * 2)
                {
                    SetSecondLevelTriumph();
                }
                else
                {
                    SetFirstLevelTriumph();
                }
            }
            else if (m_triumphFirstLevelActive && !m_triumphSecondLevelActive)
            {
                SetSecondLevelTriumph();
            }
            else
            {
                m_mood = m_maxMood - 1;
            }
        }

        // Fires on any change of mood or level, with glory points as the payload.
        if (oldMood != m_mood || wasFirstLevelActive != m_triumphFirstLevelActive || wasSecondLevelActive != m_triumphSecondLevelActive)
            EventOnMoodChanged.SafeInvoke(GetGloryPoints());
    }

    /// <summary>
    /// Does not raise EventOnMoodChanged.
    /// </summary>
    public void ResetGlory()
    {
        m_mood = 0;
        m_triumphFirstLevelActive = false;
        m_triumphSecondLevelActive = false;
    }

    public void SetFirstLevelTriumph()
    {
        m_triumphFirstLevelActive = true;
        m_triumphSecondLevelActive = false;
        m_mood -= m_maxMood;
    }

    public void SetSecondLevelTriumph()
    {
        m_triumphFirstLevelActive = false;
        m_triumphSecondLevelActive = true;
        m_mood = m_minMood;
    }

    public int GetGloryPoints()
    {
        return m_mood + (m_triumphFirstLevelActive ? m_maxMood : 0) + (m_triumphSecondLevelActive ? m_maxMood * 2 : 0) ;
    }

    public int GetMinMood()
    {
        return m_minMood;
    }

    public int GetMaxMood()
    {
        return m_maxMood;
    }

    public bool GetTriumphFirstLevel()
    {
        return m_triumphFirstLevelActive;
    }

    public bool GetTriumphSecondLevel()
    {
        return m_triumphSecondLevelActive;
    }

    public CrowdManager.CrowdMoodConfig GetMoodsConfig()
    {
        return m_configCrowd.GetMoodsConfig();
    }
}
