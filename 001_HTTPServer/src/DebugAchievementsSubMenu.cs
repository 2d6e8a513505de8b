/*
 * Debug submenu that lists each achievement's string form, one per line. The text is rebuilt when
 * the menu opens, then every m_updateTime seconds while it is drawn. Between rebuilds the cached
 * string is shown.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class DebugAchievementsSubMenu : DebugSubMenu
{
    private List<Achievement> m_achievmentsList = null;
    private StringBuilder m_progressStringBuilder = null;
    private string m_progressString = null;
    private GUIStyle m_textStyle = null;
    private float m_time;
    private float m_updateTime;

    public DebugAchievementsSubMenu(IDebugMenu root, string name, List<Achievement> achievment, GUIStyle style, float time) :
        base(root, name)
    {
        m_achievmentsList = achievment;
        // Copying the style lets the alignment change without affecting the caller's style.
        m_textStyle = new GUIStyle(style);
        m_textStyle.alignment = TextAnchor.MiddleLeft;
        m_progressStringBuilder = new StringBuilder();
        m_updateTime = time;
    }

    protected override void OnAction()
    {
        UpdateAchievements();
        m_parent.PushMenu(this);
    }

    private void UpdateAchievements()
    {
        // Setting Length to 0 empties the builder but keeps its buffer for the rebuild.
        m_progressStringBuilder.Length = 0;
        foreach (Achievement item in m_achievmentsList)
        {
            m_progressStringBuilder.AppendLine(item.ToString());
        }

        m_progressString = m_progressStringBuilder.ToString();
    }

    public override void DrawElements(float height)
    {
        m_time += Time.deltaTime;
        if (m_time > m_updateTime)
        {
            UpdateAchievements();
            // Subtracting instead of zeroing carries the overshoot forward. With an update time of
            // 1.0, a time of 1.03 leaves 0.03.
            m_time -= m_updateTime;
        }

        GUILayout.Label(m_progressString, m_textStyle);
        base.DrawElements(height);
    }
}
