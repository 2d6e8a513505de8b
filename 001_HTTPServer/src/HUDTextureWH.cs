using System;
using UnityEngine;

/// <summary>
/// A picture of an atlas with its own width and height (both parts of the screen), for frames and
/// lines stretched to any size.
/// </summary>
[Serializable]
public class HUDTextureWH
{
    [SerializeField]
    private string m_name;
    [SerializeField]
    private Vector2 m_pos;
    [SerializeField]
    private Vector2 m_wh;

    private Atlas.Entry m_entry;
    private Rect m_rect;

    public HUDTextureWH()
    {
    }

    public HUDTextureWH(string name)
    {
        m_name = name;
    }

    public HUDTextureWH(HUDTextureWH texture)
    {
        m_name = texture.m_name;
        m_pos = texture.m_pos;
        m_wh = texture.m_wh;
        m_entry = texture.m_entry;
        m_rect = texture.m_rect;
    }

    public bool Init(Atlas atlas)
    {
        CalcRect();
        if (atlas == null)
        {
            return false;
        }
        if (!atlas.IsInited())
        {
            atlas.Init();
        }
        m_entry = atlas.GetEntry(m_name);
        return m_entry != null;
    }

    private void CalcRect()
    {
        m_rect = new Rect(m_pos.x * Screen.width, m_pos.y * Screen.height, m_wh.x * Screen.width, m_wh.y * Screen.height);
    }

    public Vector2 GetPos()
    {
        return m_pos;
    }

    public Vector2 GetWH()
    {
        return m_wh;
    }

    public Rect GetRect()
    {
        return m_rect;
    }

    /// <summary>
    /// Place and size as parts of the screen.
    /// </summary>
    public void SetRect(float x, float y, float width, float height)
    {
        m_pos = new Vector2(x, y);
        m_wh = new Vector2(width, height);
        CalcRect();
    }

    public void Draw()
    {
        Draw(m_rect);
    }

    /// <summary>
    /// Draws into a pixel rect; a negative width or height mirrors the picture on that axis.
    /// </summary>
    public void Draw(Rect rect)
    {
        if (m_entry == null || m_entry.m_atlas == null)
        {
            return;
        }
        Rect coords = m_entry.m_textCoords;
        if (rect.width < 0)
        {
            rect = new Rect(rect.x + rect.width, rect.y, -rect.width, rect.height);
            coords = new Rect(coords.x + coords.width, coords.y, -coords.width, coords.height);
        }
        if (rect.height < 0)
        {
            rect = new Rect(rect.x, rect.y + rect.height, rect.width, -rect.height);
            coords = new Rect(coords.x, coords.y + coords.height, coords.width, -coords.height);
        }
        GUI.DrawTextureWithTexCoords(rect, m_entry.m_atlas, coords);
    }
}
