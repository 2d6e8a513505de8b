using System;
using UnityEngine;

/// <summary>
/// The level's music: one looping source played, paused, resumed and faded in real time, plus a
/// fade of all the level's audio for the game's end. Music follows the player's music setting.
/// </summary>
[Serializable]
public class SoundManager : SingletonManual<SoundManager>
{
    [SerializeField]
    private float m_musicVolume = 1.0f;

    /// <summary>
    /// Seconds SetFade takes to fade the music out or back in.
    /// </summary>
    [SerializeField]
    private float m_fadeTime = 1.0f;

    private GameObject m_holder;
    private AudioSource m_music;
    private bool m_paused = false;

    private Ramp m_musicFade = new Ramp(1.0f);
    private Ramp m_allFade = new Ramp(1.0f);
    private float m_lastTickTime;

    /// <summary>
    /// A value moved linearly from one level to another over a time.
    /// </summary>
    private class Ramp
    {
        public float m_value;
        private float m_from;
        private float m_to;
        private float m_duration;
        private float m_elapsed;

        public Ramp(float value)
        {
            Set(value);
        }

        public void Set(float value)
        {
            m_value = value;
            m_from = value;
            m_to = value;
            m_duration = 0.0f;
            m_elapsed = 0.0f;
        }

        public void Start(float to, float duration)
        {
            if (duration <= 0.0f)
            {
                Set(to);
                return;
            }
            m_from = m_value;
            m_to = to;
            m_duration = duration;
            m_elapsed = 0.0f;
        }

        public bool IsRunning()
        {
            return m_value != m_to;
        }

        public void Advance(float delta)
        {
            if (!IsRunning())
            {
                return;
            }
            m_elapsed += delta;
            m_value = m_elapsed >= m_duration ? m_to : Mathf.Lerp(m_from, m_to, m_elapsed / m_duration);
        }
    }

    /// <summary>
    /// Makes the music source; runs in the level controller's Awake, before any Play.
    /// </summary>
    public void OnAwake()
    {
        if (m_holder != null)
        {
            return;
        }
        m_holder = new GameObject("Music");
        m_music = m_holder.AddComponent<AudioSource>();
        m_music.loop = true;
        m_music.playOnAwake = false;
    }

    public void Init()
    {
        OnAwake();
        m_paused = false;
        m_musicFade.Set(1.0f);
        m_allFade.Set(1.0f);
        AudioListener.volume = 1.0f;
        m_lastTickTime = Time.realtimeSinceStartup;
        ApplySoundSettings();
    }

    public void DeInit()
    {
        if (m_music != null)
        {
            m_music.Stop();
        }
        if (m_holder != null)
        {
            UnityEngine.Object.Destroy(m_holder);
        }
        m_holder = null;
        m_music = null;
        // The next scene starts with its audio at full volume again.
        AudioListener.volume = 1.0f;
    }

    public void Tick()
    {
        // Fades run in real time, so they finish while the game is paused or slowed.
        float now = Time.realtimeSinceStartup;
        float delta = now - m_lastTickTime;
        m_lastTickTime = now;

        m_musicFade.Advance(delta);
        if (m_allFade.IsRunning())
        {
            m_allFade.Advance(delta);
            AudioListener.volume = m_allFade.m_value;
        }
        ApplyMusicVolume();
    }

    public void ApplySoundSettings()
    {
        if (m_music == null)
        {
            return;
        }
        m_music.mute = !SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsMusicOn();
        ApplyMusicVolume();
    }

    public void Play(AudioClip clip)
    {
        Play(clip, false, 0.0f);
    }

    /// <summary>
    /// Starts the clip as the looping music; with fade it rises from silence over fadeTime.
    /// </summary>
    public void Play(AudioClip clip, bool fade, float fadeTime)
    {
        if (m_music == null || clip == null)
        {
            return;
        }
        m_music.Stop();
        m_music.clip = clip;
        m_paused = false;
        if (fade)
        {
            m_musicFade.Set(0.0f);
            m_musicFade.Start(1.0f, fadeTime);
        }
        else
        {
            m_musicFade.Set(1.0f);
        }
        ApplyMusicVolume();
        m_music.Play();
    }

    public void Pause()
    {
        if (m_music == null || !m_music.isPlaying)
        {
            return;
        }
        m_music.Pause();
        m_paused = true;
    }

    public void Resume()
    {
        if (m_music == null || !m_paused)
        {
            return;
        }
        m_paused = false;
        m_music.Play();
    }

    /// <summary>
    /// false fades the music out, true fades it back in, over the manager's fade time.
    /// </summary>
    public void SetFade(bool fadeIn)
    {
        m_musicFade.Start(fadeIn ? 1.0f : 0.0f, m_fadeTime);
    }

    /// <summary>
    /// Fades every sound of the level (false: to silence, true: back to full) over time seconds.
    /// </summary>
    public void SetAllFade(bool fadeIn, float time)
    {
        m_allFade.Set(AudioListener.volume);
        m_allFade.Start(fadeIn ? 1.0f : 0.0f, time);
        AudioListener.volume = m_allFade.m_value;
    }

    private void ApplyMusicVolume()
    {
        if (m_music != null)
        {
            m_music.volume = m_musicVolume * m_musicFade.m_value;
        }
    }
}
