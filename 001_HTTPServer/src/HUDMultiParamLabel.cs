using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One line of text made of several labels side by side (name, value, brackets...), so each part
/// can have its own colour. SetTextLine places each part right after the one before it, as wide as
/// its text, from the line's left edge.
/// </summary>
[Serializable]
public class HUDMultiParamLabel
{
    [SerializeField]
    protected List<HUDLabel> m_paramLabels = new List<HUDLabel>();
    /// <summary>
    /// Left edge and top as parts of the screen; the height as a part of the screen height.
    /// </summary>
    [SerializeField]
    protected Vector3 m_pos;
    /// <summary>
    /// Space between parts as a part of the screen width.
    /// </summary>
    [SerializeField]
    protected float m_spacing = 0.005f;

    protected int m_screenWidth;

    public HUDMultiParamLabel()
    {
    }

    public HUDMultiParamLabel(HUDMultiParamLabel source)
    {
        m_pos = source.m_pos;
        m_spacing = source.m_spacing;
        foreach (HUDLabel label in source.m_paramLabels)
        {
            m_paramLabels.Add(new HUDLabel(label));
        }
    }

    public void Init(int screenWidth)
    {
        m_screenWidth = screenWidth;
        foreach (HUDLabel label in m_paramLabels)
        {
            label.Init();
            label.SetRect(new Rect(m_pos.x * Screen.width, m_pos.y * Screen.height, 0.0f, m_pos.z * Screen.height));
            label.CalcFixedFont("8");
        }
    }

    public void SetTextLine(string[] parts)
    {
        float x = m_pos.x * Screen.width;
        float y = m_pos.y * Screen.height;
        float height = m_pos.z * Screen.height;
        float spacing = m_spacing * m_screenWidth;
        for (int i = 0; i < m_paramLabels.Count; ++i)
        {
            string text = i < parts.Length ? parts[i] : string.Empty;
            HUDLabel label = m_paramLabels[i];
            label.SetText(text, false);
            float width = label.CalcTextWidth(text);
            label.SetRect(new Rect(x, y, width, height));
            if (width > 0)
            {
                x += width + spacing;
            }
        }
    }

    public void Draw()
    {
        foreach (HUDLabel label in m_paramLabels)
        {
            label.Draw();
        }
    }
}
