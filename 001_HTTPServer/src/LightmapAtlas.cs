/*
 * Stores lightmap entries as a Unity asset. Each entry has a renderer string, a lightmap index and
 * a Vector4 offset. AddItem ignores a renderer that is already stored, so each renderer string
 * appears at most once.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class LightmapAtlas : ScriptableObject
{
    [Serializable]
    public class LightmapItem
    {
        public string m_renderer;
        public int m_index;
        public Vector4 m_offset;

        public LightmapItem(string r, int index, Vector4 offset)
        {
            m_renderer = r;
            m_index = index;
            m_offset = offset;
        }
    }

    /// <summary>
    /// SerializeField lets Unity save this private list with the asset.
    /// </summary>
    [SerializeField]
    private List<LightmapItem> m_lightmapItems = new List<LightmapItem>();

    public void AddItem(string r, int index, Vector4 offset)
    {
        if (Contain(r)) return;

        LightmapItem item = new LightmapItem(r, index, offset);
        m_lightmapItems.Add(item);
    }

    /// <summary>
    /// Returns the stored list itself, so callers who change it skip AddItem's duplicate check.
    /// </summary>
    public List<LightmapItem> GetLightmapItems()
    {
        return m_lightmapItems;
    }

    public bool Contain(string path)
    {
        foreach (var item in m_lightmapItems)
        {
            if (item.m_renderer == path)
            {
                return true;
            }
        }

        return false;
    }
}
