/*
 * Debug submenu that lists every value of the given enum with three numbers: the current session's
 * statistic, the profile's stored statistic and their sum. Each is read as type T using the enum
 * value's integer id. The text is rebuilt on every draw call.
 */
using UnityEngine;
using System;

public class DebugStatisticSubMenu<T> : DebugSubMenu
{
    private Type m_usingEnum = null;
    private GUIStyle m_textStyle = null;

    public DebugStatisticSubMenu(IDebugMenu root, string name, Type someEnum, GUIStyle style) :
        base(root, name)
    {
        m_usingEnum = someEnum;

        // Copying the style lets the alignment change without affecting the caller's style.
        m_textStyle = new GUIStyle(style);
        m_textStyle.alignment = TextAnchor.MiddleLeft;
    }

    protected override void OnAction()
    {
        m_parent.PushMenu(this);
    }

    public override void DrawElements(float height)
    {
        var profileStat = SingletonGameObject<Profile>.Instance.GetStatistics();
        string statistics = "name: session, Profile, total";
        foreach (var item in Enum.GetValues(m_usingEnum))
        {
            // The enum value's underlying integer is the key passed to both statistics stores.
            int id = Convert.ToInt32(item);
            statistics += "\r\n";
            statistics += String.Format("{0}: {1}\t{2}\t{3}", item.ToString(), GetSessionScores(id), profileStat.GetValue<T>(id), profileStat.GetValue<T>(id) + GetSessionScores(id));
        }
        
        GUILayout.Label(statistics, m_textStyle);

        base.DrawElements(height);
    }

    /// <summary>
    /// Returns 0 when there is no GameManager instance or no current session, so the menu also
    /// works outside a game session.
    /// </summary>
    private float GetSessionScores(int i)
    {
        Statistics statistics = null;
        if (SingletonGameObject<GameManager>.TryInstance != null && SingletonGameObject<GameManager>.Instance.GetCurrentSession() != null)
        {
            statistics = SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetStatistics();
        }

        return statistics != null ? statistics.GetValue<T>(i) : 0;
    }
}
