/*
 * Plays a random clip from a list of resource paths. Init loads the clips through StreamingManager
 * and holds a reference count on each until DeInit releases them. Init must run before Play, since
 * Play reads the array Init builds, and each Init should be matched by one DeInit.
 */
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

[System.Serializable]
public class MultiSound : Sound
{
    public StreamAssetFromResources<AudioClip>[] GetAudioClips()
    {
        return m_audioClips;
    }

    public override void Init()
    {
        // When the quality settings turn off variative sounds, only the first path is kept. This
        // shortens the serialized list itself, so later Init calls also see one path.
        if (m_clipPath.Count > 1)
        {
            if (!SingletonGameObject<QualityManager>.Instance.GetQuality().m_useVariativeSounds)
            {
                m_clipPath.RemoveRange(1, m_clipPath.Count - 1);
            }
        }
        m_audioClips = new StreamAssetFromResources<AudioClip>[m_clipPath.Count];
        var streamingManager = SingletonGameObject<StreamingManager>.Instance;
        for (int i = 0; i < m_clipPath.Count; ++i)
        {
            var audioClip = streamingManager.GetAudioClip(m_clipPath[i],true);
            // Clips are loaded synchronously so that Play can call GetData on them at once.
            if (!audioClip.IsLoaded())
            {
                audioClip.LoadImmediate();
            }
            audioClip.IncRefCount();
            m_audioClips[i] = audioClip;
        }

        if (m_audioSource.playOnAwake)
        {
            Play();
        }
    }

    public void DeInit()
    {
        for (int i = 0; i < m_audioClips.Length; ++i)
        {
            m_audioClips[i].DecRefCount();
        }
        m_audioClips = null;
    }
    
    public override void Play()
    {
        int clipIndex = Random.Range(0, m_audioClips.Length);
        m_audioSource.clip = m_audioClips[clipIndex].GetData();
        base.Play();
    }

    /// <summary>
    /// Lists the paths numbered from 1, one per line, as in "   1) path\n".
    /// </summary>
    public override string ToString()
    {
        string str = string.Empty;
        for (int i = 0; i < m_clipPath.Count; ++i)
        {
            str += "   " + (i + 1) + ") " + m_clipPath[i] + "\n";
        }
        return str;
    }

    [SerializeField]
    private List<string> m_clipPath;
    
    private StreamAssetFromResources<AudioClip>[] m_audioClips;
}
