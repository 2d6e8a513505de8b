/*
 * Drives crowd audio on a shared array of AudioSources: each call stops any fade coroutine already
 * running on this behaviour, then starts a new SoundUtils fade for the selected source. The source
 * is muted when the current profile settings report sound off, so the fade still runs but is
 * silent.
 */
using UnityEngine;

public class CrowdSoundPlayer : MonoBehaviour
{
	public void Play(ref AudioSource[] m_fadeSources, int m_currentAudioSource, AudioClip audio, float crossfadeTime)
	{
		// Stopping first keeps an older fade from changing the same sources alongside the new one.
		StopAllCoroutines();
		m_fadeSources[m_currentAudioSource].mute = !SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsSoundOn();
		m_fadeSources[m_currentAudioSource].clip = audio;
		m_fadeSources[m_currentAudioSource].Play();
		StartCoroutine(SoundUtils.ExtendedCrossfade(m_fadeSources, crossfadeTime, m_currentAudioSource));
	}

	public void PlayWithFade(ref AudioSource[] m_fadeSources, int m_currentAudioSource, float crossfadeTime)
	{
		StopAllCoroutines();
		m_fadeSources[m_currentAudioSource].mute = !SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsSoundOn();
		StartCoroutine(SoundUtils.PlayWithFade(m_fadeSources, crossfadeTime, m_currentAudioSource));
	}

	public void StopWithFade(ref AudioSource[] m_fadeSources, int m_currentAudioSource, float crossfadeTime)
	{
		StopAllCoroutines();
		m_fadeSources[m_currentAudioSource].mute = !SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsSoundOn();
		StartCoroutine(SoundUtils.StopWithFade(m_fadeSources, crossfadeTime, m_currentAudioSource));
	}
}
