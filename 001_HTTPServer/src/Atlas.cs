using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One texture holding many HUD pictures. Each entry names a pixel rect of the texture; Init loads
/// the texture (the high resolution copy when the preference or the device asks for it) and turns
/// the rects into texture coordinates.
/// </summary>
[Serializable]
public class Atlas
{
    [Serializable]
    public class Entry
    {
        public string m_name;
        /// <summary>
        /// Pixel rect in the small texture, top-left origin.
        /// </summary>
        public Rect m_pixelRect;

        [NonSerialized]
        public Texture2D m_atlas;
        /// <summary>
        /// Normalised rect for GUI.DrawTextureWithTexCoords (bottom-left origin).
        /// </summary>
        [NonSerialized]
        public Rect m_textCoords;
        /// <summary>
        /// Width divided by height of the picture.
        /// </summary>
        [NonSerialized]
        public float m_sizeCoef = 1.0f;
    }

    [SerializeField]
    private string m_textureName;
    [SerializeField]
    private Vector2 m_textureSize = new Vector2(1024.0f, 1024.0f);
    [SerializeField]
    private List<Entry> m_entries = new List<Entry>();

    private Texture2D m_texture;
    private bool m_isInited = false;
    private Dictionary<string, Entry> m_entriesByName = new Dictionary<string, Entry>();

    public bool IsInited()
    {
        return m_isInited;
    }

    /// <summary>
    /// Loads the small texture and builds the name table.
    /// </summary>
    public void Init()
    {
        Init(m_textureName);
    }

    /// <summary>
    /// Loads the texture at that resource path (the atlas's own one when empty) and builds the
    /// name table.
    /// </summary>
    public void Init(string texturePath)
    {
        if (string.IsNullOrEmpty(texturePath))
        {
            texturePath = m_textureName;
        }
        if (!string.IsNullOrEmpty(texturePath))
        {
            m_texture = ResourcesProvider.LoadSync(texturePath, typeof(Texture2D)) as Texture2D;
        }
        BuildEntries();
        m_isInited = true;
    }

    private void BuildEntries()
    {
        m_entriesByName.Clear();
        float width = m_textureSize.x > 0 ? m_textureSize.x : 1.0f;
        float height = m_textureSize.y > 0 ? m_textureSize.y : 1.0f;
        foreach (Entry entry in m_entries)
        {
            Rect r = entry.m_pixelRect;
            entry.m_atlas = m_texture;
            // Texture coordinates count from the bottom while the pixel rects count from the top.
            entry.m_textCoords = new Rect(r.x / width, 1.0f - (r.y + r.height) / height, r.width / width, r.height / height);
            entry.m_sizeCoef = r.height > 0 ? r.width / r.height : 1.0f;
            m_entriesByName[entry.m_name.ToLower()] = entry;
        }
    }

    public Texture2D GetAtlas()
    {
        return m_texture;
    }

    public bool TryGetName(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        if (!m_isInited)
        {
            BuildEntries();
        }
        return m_entriesByName.ContainsKey(name.ToLower());
    }

    /// <summary>
    /// The entry of that name, or null when the atlas has none.
    /// </summary>
    public Entry GetEntry(string name)
    {
        if (!TryGetName(name))
        {
            return null;
        }
        return m_entriesByName[name.ToLower()];
    }

    /// <summary>
    /// Loads the high resolution copy of the texture when the preference (or, without a manual
    /// preference, the device's quality) asks for it, else the small one. A null preference takes
    /// the small texture.
    /// </summary>
    public void Init(QualityManager.TexturePreference texturePreference)
    {
        string path = m_textureName;
        if (texturePreference != null && !string.IsNullOrEmpty(path) && SingletonGameObject<QualityManager>.TryInstance != null)
        {
            string highPath = path;
            if (SingletonGameObject<QualityManager>.Instance.GetTexturePath(ref highPath, texturePreference))
            {
                path = highPath;
            }
        }
        Init(path);
    }
}
