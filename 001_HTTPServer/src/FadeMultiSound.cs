/*
 * Picks one clip at random from m_clips on each Play, then hands off to the fading playback of
 * FadeSound.
 */
using UnityEngine;

public class FadeMultiSound : FadeSound
{	
	void Start ()
	{
		if (m_audioSource.playOnAwake)
		{
			Play();
		}
	}
	
	public override void Play()
	{	
		int index = Random.Range(0, m_clips.Length);
		m_audioSource.clip = m_clips[index];
		base.Play();
	}
	
	public AudioClip[] m_clips;
}
