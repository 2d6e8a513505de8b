using System;
using UnityEngine;

/// <summary>
/// A frame drawn from three pictures of an atlas: one corner (mirrored for the other three), one
/// side (turned for the top and bottom) and the stretched middle. The rect is kept as parts of the
/// screen and the border as a part of the screen width.
/// </summary>
[Serializable]
public class HUDFrame
{
    [SerializeField]
    private Rect m_pos;
    [SerializeField]
    private float m_border = 0.02f;
    [SerializeField]
    private string m_cornerName = "frame_corner";
    [SerializeField]
    private string m_sideName = "frame_left";
    [SerializeField]
    private string m_topName = "frame_top";
    [SerializeField]
    private string m_bodyName = "frame_body";

    private Atlas.Entry m_corner;
    private Atlas.Entry m_side;
    private Atlas.Entry m_top;
    private Atlas.Entry m_body;
    private Rect m_rect;

    public void Init(Atlas atlas)
    {
        m_rect = new Rect(m_pos.x * Screen.width, m_pos.y * Screen.height, m_pos.width * Screen.width, m_pos.height * Screen.height);
        if (atlas == null)
        {
            return;
        }
        if (!atlas.IsInited())
        {
            atlas.Init();
        }
        m_corner = atlas.GetEntry(m_cornerName);
        m_side = atlas.GetEntry(m_sideName);
        m_top = atlas.GetEntry(m_topName);
        m_body = atlas.GetEntry(m_bodyName);
    }

    /// <summary>
    /// Inner rect left by the border. A frame (0, 0, 200, 100) with a 10 pixel border gives
    /// (10, 10, 180, 80).
    /// </summary>
    public Rect GetInnerRect()
    {
        float border = GetBorderPixels();
        return new Rect(m_rect.x + border, m_rect.y + border, Mathf.Max(0, m_rect.width - 2 * border), Mathf.Max(0, m_rect.height - 2 * border));
    }

    private float GetBorderPixels()
    {
        float border = m_border * Screen.width;
        return Mathf.Min(border, Mathf.Min(m_rect.width, m_rect.height) / 2.0f);
    }

    public void Draw()
    {
        float b = GetBorderPixels();
        Rect inner = GetInnerRect();
        DrawEntry(m_body, inner, false, false);
        DrawEntry(m_side, new Rect(m_rect.x, inner.y, b, inner.height), false, false);
        DrawEntry(m_side, new Rect(inner.xMax, inner.y, b, inner.height), true, false);
        DrawEntry(m_top, new Rect(inner.x, m_rect.y, inner.width, b), false, false);
        DrawEntry(m_top, new Rect(inner.x, inner.yMax, inner.width, b), false, true);
        DrawEntry(m_corner, new Rect(m_rect.x, m_rect.y, b, b), false, false);
        DrawEntry(m_corner, new Rect(inner.xMax, m_rect.y, b, b), true, false);
        DrawEntry(m_corner, new Rect(m_rect.x, inner.yMax, b, b), false, true);
        DrawEntry(m_corner, new Rect(inner.xMax, inner.yMax, b, b), true, true);
    }

    private static void DrawEntry(Atlas.Entry entry, Rect rect, bool mirrorX, bool mirrorY)
    {
        if (entry == null || entry.m_atlas == null || rect.width <= 0 || rect.height <= 0)
        {
            return;
        }
        Rect coords = entry.m_textCoords;
        if (mirrorX)
        {
            coords = new Rect(coords.x + coords.width, coords.y, -coords.width, coords.height);
        }
        if (mirrorY)
        {
            coords = new Rect(coords.x, coords.y + coords.height, coords.width, -coords.height);
        }
        GUI.DrawTextureWithTexCoords(rect, entry.m_atlas, coords);
    }
}
