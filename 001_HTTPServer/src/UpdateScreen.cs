using System;
using UnityEngine;

/// <summary>
/// The progress screen of the update at start: a bar filled by the parts of the update done, in
/// percent, with the percent written over it.
/// </summary>
[Serializable]
public class UpdateScreen
{
    [SerializeField]
    private Texture2D m_background;
    [SerializeField]
    private Texture2D m_bar;
    /// <summary>
    /// The bar as parts of the screen.
    /// </summary>
    [SerializeField]
    private Rect m_barPos = new Rect(0.2f, 0.85f, 0.6f, 0.03f);

    private int m_percents = 0;
    private GUIStyle m_style = new GUIStyle();

    public void Init()
    {
        m_percents = 0;
        m_style.alignment = TextAnchor.MiddleCenter;
    }

    /// <summary>
    /// Adds a finished part; the total stays within 0 and 100.
    /// </summary>
    public void AddPercents(int percents)
    {
        m_percents = Mathf.Clamp(m_percents + percents, 0, 100);
    }

    public void Resetpercents()
    {
        m_percents = 0;
    }

    /// <summary>
    /// The filled part of the bar in pixels.
    /// </summary>
    public Rect GetFilledRect()
    {
        Rect bar = new Rect(m_barPos.x * Screen.width, m_barPos.y * Screen.height, m_barPos.width * Screen.width, m_barPos.height * Screen.height);
        bar.width *= m_percents / 100.0f;
        return bar;
    }

    public void Draw()
    {
        if (m_background != null)
        {
            GUI.DrawTexture(Util.GetScreenRect(), m_background);
        }
        if (m_bar != null)
        {
            GUI.DrawTexture(GetFilledRect(), m_bar);
        }
        Rect label = new Rect(m_barPos.x * Screen.width, m_barPos.y * Screen.height, m_barPos.width * Screen.width, m_barPos.height * Screen.height);
        GUI.Label(label, m_percents + "%", m_style);
    }
}
