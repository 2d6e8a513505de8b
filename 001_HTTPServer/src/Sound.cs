/*
 * Wraps an AudioSource with optional random pitch on play and a time-based fade-out. The class is
 * not a MonoBehaviour, so its owner has to call Tick each frame for SetFade to take effect.
 */
using UnityEngine;

[System.Serializable]
public class Sound
{
	public AudioSource m_audioSource;

	public float m_pitch = 1.0f;

	public float minPitchLimit = 0.0f;

	public float maxPitchLimit = 0.0f;

	public float m_volume = 1.0f;

	public float minVolumeLimit = 0.0f;

	public float maxVolumeLimit = 0.0f;
	
	public float m_fadeSoundTime = 0.0f;
	
	private float m_fadeTime = 0.0f;
	
	private bool m_needFade = false;
	
	public virtual void Tick() 
	{
		if (m_needFade)
		{
			FadeSound();
		}
	}

    public virtual void Init()
    {
    }
    
	public bool IsPlaying()
	{
		return m_audioSource.isPlaying;
	}

	public AudioSource GetSource()
	{
		return m_audioSource;
	}

	/// <summary>
	/// Pitch is randomised only when both limits are non-zero, picking from m_pitch - minPitchLimit
	/// to m_pitch + maxPitchLimit. With 1, 0.1 and 0.2 that range is 0.9 to 1.2.
	/// </summary>
	public virtual void Play()
	{
		if (minPitchLimit != 0.0f && maxPitchLimit != 0.0f)
		{
			m_audioSource.pitch = UnityEngine.Random.Range(m_pitch - minPitchLimit, m_pitch + maxPitchLimit);
		}
		if (minVolumeLimit != 0.0f && maxVolumeLimit != 0.0f)
		{
			m_audioSource.volume = UnityEngine.Random.Range(m_volume - minVolumeLimit, m_volume + maxVolumeLimit);
		}
		m_audioSource.volume = 1.0f;
		
		m_audioSource.Play();
	}
	
	public virtual void Stop()
	{
		m_audioSource.Stop();
	}

	public virtual void Pause()
	{
		m_audioSource.Pause();
	}

	/// <summary>
	/// Records the current time as the fade start that FadeSound measures from.
	/// </summary>
	public void SetFade(bool fade)
	{
		m_needFade = fade;
		m_fadeTime = Time.time;
	}
	
	public void SetTime(float t)
	{
		m_audioSource.time = t;
	}
	
	public float GetTime()
	{
		return m_audioSource.time;
	}
	
	/// <summary>
	/// Volume drops linearly from 1 over m_fadeSoundTime seconds counted from SetFade; with 2
	/// seconds, it is 0.75 half a second in. The fade flag clears on the first Tick that finds the
	/// volume at or below 0.
	/// </summary>
	private void FadeSound()
	{
		if (m_audioSource.volume > 0.0f)
		{
			float tm = (Time.time - m_fadeTime) / m_fadeSoundTime;
			m_audioSource.volume = 1.0f - tm;
		}
		else
		{
			m_needFade = false;
		}
	}
}
