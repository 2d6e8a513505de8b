using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A frame-by-frame HUD animation: the pictures m_name + "_0", m_name + "_1", ... of an atlas,
/// drawn one frame at a time. The place is (x, y, width) as parts of the screen, as for
/// HUDTexture; the height follows from the first frame's aspect.
/// </summary>
[Serializable]
public class HudAnimation
{
    [SerializeField]
    private string m_name;
    [SerializeField]
    private Vector3 m_pos;

    private readonly List<Atlas.Entry> m_frames = new List<Atlas.Entry>();
    private Rect m_rect;

    public void Init(Atlas atlas)
    {
        m_frames.Clear();
        if (atlas != null)
        {
            if (!atlas.IsInited())
            {
                atlas.Init();
            }
            for (int i = 0; ; ++i)
            {
                Atlas.Entry frame = atlas.GetEntry(m_name + "_" + i);
                if (frame == null)
                {
                    break;
                }
                m_frames.Add(frame);
            }
        }
        float width = m_pos.z * Screen.width;
        float coef = m_frames.Count > 0 && m_frames[0].m_sizeCoef > 0 ? m_frames[0].m_sizeCoef : 1.0f;
        m_rect = new Rect(m_pos.x * Screen.width, m_pos.y * Screen.height, width, width / coef);
    }

    public int GetFrameCount()
    {
        return m_frames.Count;
    }

    public Vector3 GetPos()
    {
        return m_pos;
    }

    public Rect GetRect()
    {
        return m_rect;
    }

    public void Draw(int frame)
    {
        Draw(m_rect, frame);
    }

    /// <summary>
    /// Frames past either end are clamped to the first or the last.
    /// </summary>
    public void Draw(Rect rect, int frame)
    {
        if (m_frames.Count == 0)
        {
            return;
        }
        Atlas.Entry entry = m_frames[Mathf.Clamp(frame, 0, m_frames.Count - 1)];
        if (entry.m_atlas != null)
        {
            GUI.DrawTextureWithTexCoords(rect, entry.m_atlas, entry.m_textCoords);
        }
    }
}
