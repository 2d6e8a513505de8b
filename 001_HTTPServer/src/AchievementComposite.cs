using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Achievement that unlocks once every listed sub-achievement is unlocked; it listens to each
/// sub-achievement rather than to game sessions.
/// </summary>
public abstract class AchievementComposite : Achievement, IAchievementListener
{
    [SerializeField]
    List<string> m_subAchievements;
    List<Achievement> m_achievements = new List<Achievement>();


    protected AchievementComposite()
    {
    }


    public override void Init()
    {
        base.Init();

        // Each ID is resolved through the manager, so the manager's list must already hold the
        // sub-achievements; an unknown ID yields null and the next line throws.
        foreach (string i in m_subAchievements)
        {
            Achievement sub = AchievementManager.Instance.GetAchievement(i);
            m_achievements.Add(sub);
            sub.GetListeners().AddListener(this);
        }
    }

    public override void DeInit()
    {
        foreach (Achievement i in m_achievements)
        {
            i.GetListeners().RemoveListener(this);
        }

        m_achievements.Clear();
    }

    /// <summary>
    /// Runs on every sub-achievement unlock, but only the last unlock passes the all-achieved check
    /// below.
    /// </summary>
    public void Achieved(Achievement achievement)
    {
        bool isAllAchieved = true;

        foreach (Achievement i in m_achievements)
        {
            if (!i.IsAchieved())
            {
                isAllAchieved = false;
                break;
            }
        }

        if (isAllAchieved)
        {
            // Set before Achieve() so listeners that query IsAchieved() during notification see
            // the composite as unlocked.
            m_isAchieved = true;
            Achieve();
        }
    }
}
