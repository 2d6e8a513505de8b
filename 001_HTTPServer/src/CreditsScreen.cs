using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The credits: lines of text rising from the bottom of their rect at m_speed (parts of the
/// screen height a second). In the options they loop; in the game they run once and end.
/// </summary>
[Serializable]
public class CreditsScreen : FrontendSubpanel
{
    [SerializeField]
    private List<string> m_lineIds = new List<string>();
    /// <summary>
    /// The credits' rect as parts of the screen.
    /// </summary>
    [SerializeField]
    private Rect m_pos = new Rect(0.2f, 0.1f, 0.6f, 0.8f);
    /// <summary>
    /// Line height as a part of the screen height.
    /// </summary>
    [SerializeField]
    private float m_lineHeight = 0.05f;
    [SerializeField]
    private float m_speed = 0.05f;

    private readonly List<string> m_lines = new List<string>();
    private float m_scroll = 0.0f;
    private bool m_isInGame = false;
    private float m_prevRealTime = -1.0f;
    private GUIStyle m_style = new GUIStyle();

    public override void Init(Atlas atlas)
    {
        base.Init(atlas);
        Init(false);
    }

    public void Init(bool isInGame)
    {
        m_isInGame = isInGame;
        m_scroll = 0.0f;
        m_style.alignment = TextAnchor.MiddleCenter;
        m_lines.Clear();
        foreach (string id in m_lineIds)
        {
            m_lines.Add(id.Translate());
        }
    }

    public override void OnAppearingStart()
    {
        m_scroll = 0.0f;
        m_prevRealTime = -1.0f;
        base.OnAppearingStart();
    }

    /// <summary>
    /// Distance run, as parts of the screen height, after which every line has left the top.
    /// </summary>
    public float GetScrollLength()
    {
        return m_pos.height + m_lines.Count * m_lineHeight;
    }

    public override bool Tick(float delta)
    {
        if (m_active && !m_isHiding)
        {
            m_scroll += m_speed * delta;
            if (m_scroll >= GetScrollLength())
            {
                if (m_isInGame)
                {
                    Hide();
                }
                else
                {
                    m_scroll = 0.0f;
                }
            }
        }
        return base.Tick(delta);
    }

    /// <summary>
    /// Ticks the in-game credits with real time; true once they are over (or never shown).
    /// </summary>
    public bool TickInGame()
    {
        float now = Time.realtimeSinceStartup;
        float delta = m_prevRealTime < 0 ? 0.0f : Mathf.Min(now - m_prevRealTime, 1.0f);
        m_prevRealTime = now;
        Tick(delta);
        return !m_active;
    }

    /// <summary>
    /// Rect of a line in pixels, or an empty rect when it is outside the credits' rect.
    /// </summary>
    public Rect GetLineRect(int index)
    {
        float top = m_pos.y + m_pos.height - m_scroll + index * m_lineHeight;
        if (top + m_lineHeight < m_pos.y || top > m_pos.y + m_pos.height)
        {
            return new Rect();
        }
        return new Rect(m_pos.x * Screen.width, top * Screen.height, m_pos.width * Screen.width, m_lineHeight * Screen.height);
    }

    public override void Draw()
    {
        if (!m_active)
        {
            return;
        }
        Color guiColor = GUI.color;
        GUI.color = new Color(guiColor.r, guiColor.g, guiColor.b, guiColor.a * GetCurAlpha());
        for (int i = 0; i < m_lines.Count; ++i)
        {
            Rect rect = GetLineRect(i);
            if (rect.height > 0)
            {
                GUI.Label(rect, m_lines[i], m_style);
            }
        }
        GUI.color = guiColor;
    }

    public void DrawInGame()
    {
        Draw();
    }
}
