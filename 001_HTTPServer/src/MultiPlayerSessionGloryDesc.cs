/*
 * Serialized glory scene names indexed by arena type; GetScene returns an empty string past the
 * end of the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class MultiPlayerSessionGloryDesc
{
    [SerializeField]
    List<string> m_scenes = new List<string>();

    public string GetScene(int arenaType)
    {
        int index = arenaType;
        if (index < m_scenes.Count)
        {
            return m_scenes[index];
        }

        return string.Empty;
    }
}
