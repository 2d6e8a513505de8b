/*
 * Adds volume fades to Sound. Play can ramp from silence up to the source's current volume, and
 * Stop can ramp down before stopping. Tick advances whichever fade is active each frame. Both
 * directions share m_audioVolume as the level to return to.
 */
using UnityEngine;

[System.Serializable]
public class FadeSound : Sound
{	
	void Start()
	{
		if (m_audioSource.playOnAwake)
		{
			Play();
		}
	}
	
	public override void Stop()
	{
		if (m_needFadeOut)
		{
			m_fadeOut = true;
			m_audioVolume = m_audioSource.volume;
		}
		else
		{
			base.Stop();
		}
	}

	public override void Play()
	{
		// Cancelling a fade-out first puts the saved volume back, so a fade-in that follows
		// captures the full level rather than a half-faded one.
		if (m_fadeOut)
		{
			m_fadeOut = false;
			m_audioSource.volume = m_audioVolume;
		}
		if (m_needFadeIn)
		{
			m_fadeIn = true;
			m_audioVolume = m_audioSource.volume;
			m_audioSource.volume = 0f;
		}
		base.Play();
		// base.Play sets the volume to 1.0, so it is zeroed again here to start the ramp from
		// silence.
		if (m_needFadeIn)
		{
			m_audioSource.volume = 0f;
		}
	}

	/// <summary>
	/// Each step moves by m_audioVolume * deltaTime / fade time. With a target of 0.8, a fade-in
	/// time of 2 and 0.5 s frames, the volume climbs 0.2 per Tick and arrives after four.
	/// </summary>
	public override void Tick()
	{
		if (m_fadeOut) 
		{
			m_audioSource.volume -= m_audioVolume * Time.deltaTime / m_fadeOutTime;
			if(m_audioSource.volume <= 0.0f)
			{
				// The saved level is put back before stopping, so the next Play starts from it.
				m_audioSource.volume = m_audioVolume;
				m_fadeOut = false;
				base.Stop();	
			}
		}
		
		if (m_fadeIn)
		{
			m_audioSource.volume += m_audioVolume * Time.deltaTime / m_fadeInTime;
			if(m_audioSource.volume >= m_audioVolume)
			{
				m_audioSource.volume = m_audioVolume;
				m_fadeIn = false;
			}
		}
	}
	
	public bool m_needFadeIn;

	public bool m_needFadeOut;

	public float m_fadeInTime = 1.0f;

	public float m_fadeOutTime = 1.0f;
	
	private bool m_fadeIn;
	
	private bool m_fadeOut;
	
	private float m_audioVolume;
	
	private float m_curTime;
}
