using System;
using UnityEngine;

/// <summary>
/// A picture of an atlas on the HUD. Its place is (x, y, width) as parts of the screen; the height
/// follows from the width and the picture's aspect (m_sizeCoef = width / height).
/// </summary>
[Serializable]
public class HUDTexture
{
    [SerializeField]
    protected string m_name;
    /// <summary>
    /// x and y as parts of the screen, z the width as a part of the screen width.
    /// </summary>
    [SerializeField]
    protected Vector3 m_pos;

    protected Atlas.Entry m_entry;
    protected Rect m_rect;
    /// <summary>
    /// Pixel origin of the frame the texture sits in; added when drawing.
    /// </summary>
    protected Vector2 m_frame = Vector2.zero;
    protected bool m_active = true;

    public HUDTexture()
    {
    }

    public HUDTexture(string name)
    {
        m_name = name;
    }

    public HUDTexture(HUDTexture texture)
    {
        m_name = texture.m_name;
        m_pos = texture.m_pos;
        m_entry = texture.m_entry;
        m_rect = texture.m_rect;
        m_frame = texture.m_frame;
        m_active = texture.m_active;
    }

    /// <summary>
    /// Takes the picture of this name from the atlas; false when the atlas has none.
    /// </summary>
    public bool Init(Atlas atlas)
    {
        if (atlas == null)
        {
            return false;
        }
        if (!atlas.IsInited())
        {
            atlas.Init();
        }
        m_entry = atlas.GetEntry(m_name);
        if (m_entry == null)
        {
            return false;
        }
        CalcRect();
        return true;
    }

    public bool ReInit(Atlas atlas, string name)
    {
        m_name = name;
        return Init(atlas);
    }

    public void OnResolutionChange()
    {
        CalcRect();
    }

    protected void CalcRect()
    {
        float width = m_pos.z * Screen.width;
        m_rect = new Rect(m_pos.x * Screen.width, m_pos.y * Screen.height, width, Mathf.Abs(width) / GetSizeCoef());
    }

    public string GetName()
    {
        return m_name;
    }

    public float GetSizeCoef()
    {
        if (m_entry == null || m_entry.m_sizeCoef <= 0)
        {
            return 1.0f;
        }
        return m_entry.m_sizeCoef;
    }

    public void SetActive(bool active)
    {
        m_active = active;
    }

    public void Draw()
    {
        Draw(m_rect);
    }

    /// <summary>
    /// A negative width draws the picture mirrored.
    /// </summary>
    public void Draw(Rect rect)
    {
        if (!m_active || m_entry == null || m_entry.m_atlas == null)
        {
            return;
        }
        Rect drawRect = new Rect(rect.x + m_frame.x, rect.y + m_frame.y, rect.width, rect.height);
        Rect coords = m_entry.m_textCoords;
        if (drawRect.width < 0)
        {
            drawRect = new Rect(drawRect.x + drawRect.width, drawRect.y, -drawRect.width, drawRect.height);
            coords = new Rect(coords.x + coords.width, coords.y, -coords.width, coords.height);
        }
        GUI.DrawTextureWithTexCoords(drawRect, m_entry.m_atlas, coords);
    }

    public Vector3 GetPos()
    {
        return m_pos;
    }

    /// <summary>
    /// Place and width as parts of the screen.
    /// </summary>
    public void SetPos(Vector3 pos)
    {
        m_pos = pos;
        CalcRect();
    }

    /// <summary>
    /// Top-left corner in pixels; the size stays.
    /// </summary>
    public void SetPos(Vector2 pos)
    {
        SetPos(pos.x, pos.y);
    }

    /// <summary>
    /// Top-left corner in pixels; the size stays.
    /// </summary>
    public void SetPos(float x, float y)
    {
        m_rect.x = x;
        m_rect.y = y;
        m_pos.x = x / Screen.width;
        m_pos.y = y / Screen.height;
    }

    /// <summary>
    /// Top-left corner as parts of the screen; the size stays.
    /// </summary>
    public void SetPosCoord(Vector2 pos)
    {
        m_pos.x = pos.x;
        m_pos.y = pos.y;
        m_rect.x = pos.x * Screen.width;
        m_rect.y = pos.y * Screen.height;
    }

    public Rect GetRect()
    {
        return m_rect;
    }

    public void SetRect(Rect rect)
    {
        m_rect = rect;
    }

    public void SetRect(float x, float y, float width, float height)
    {
        m_rect = new Rect(x, y, width, height);
    }

    /// <summary>
    /// Sets the pixel rect and stores its place and width as parts of the screen.
    /// </summary>
    public void SetRectAndPos(Rect rect)
    {
        m_rect = rect;
        m_pos = new Vector3(rect.x / Screen.width, rect.y / Screen.height, rect.width / Screen.width);
    }

    /// <summary>
    /// Rect given as parts of the screen.
    /// </summary>
    public void SetPercentRect(float x, float y, float width, float height)
    {
        m_pos = new Vector3(x, y, width);
        m_rect = new Rect(x * Screen.width, y * Screen.height, width * Screen.width, height * Screen.height);
    }

    /// <summary>
    /// Width in pixels; a negative width mirrors the picture.
    /// </summary>
    public void SetWidth(float width)
    {
        m_rect.width = width;
    }

    public void SetFrame(Vector2 frame)
    {
        m_frame = frame;
    }

    /// <summary>
    /// The texture's place taken as parts of another rect: x and y from m_pos, the width as a part
    /// of the rect's width and the height from the aspect.
    /// </summary>
    public Rect GetRelativeRect(Rect rect)
    {
        float width = m_pos.z * rect.width;
        return new Rect(rect.x + m_pos.x * rect.width, rect.y + m_pos.y * rect.height, width, Mathf.Abs(width) / GetSizeCoef());
    }
}
