using UnityEngine;

/// <summary>
/// Loading an atlas by the texture preference of the quality settings.
/// </summary>
public partial class Atlas
{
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
