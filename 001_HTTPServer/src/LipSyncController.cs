/*
 * Moves a set of bones while its audio source plays, driven by the average spectrum level in the
 * 200 to 800 Hz band. Synchronize starts the first listed clip whose name matches and reports
 * whether one was found. Each LateUpdate scales the band level by 1000. Only values strictly
 * between 2 and 50 move each bone away from its start position along its weighted axes, eased in
 * over m_moveTime. Otherwise the bone snaps back and the easing restarts.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class LipSyncController : MonoBehaviour
{
	[SerializeField]
	private float m_moveTime = 0.5f;
	private float time = 0.5f;
	[SerializeField]
	private AudioSource m_audioSource = null;
	private float[] spectrum;
	private float elapsedTime;

	[SerializeField]
	private List<AudioClip> m_audioClips = new List<AudioClip>();
	[SerializeField]
	private List<Bone> m_bones = new List<Bone>();

	private void Start()
	{
		time = m_moveTime;
		spectrum = new float[SAMPLECOUNT];
		for(int i = 0; i < m_bones.Count; i++)
		{
			// Rest positions are captured once here, so bones must be in their rest pose at Start.
			m_bones[i].m_startPosition = m_bones[i].m_bone.localPosition;
		}
	}

	public bool Synchronize(string clipName)
	{
		for(int i = 0; i < m_audioClips.Count; ++i)
		{
			if(m_audioClips[i].name == clipName)
			{
				m_audioSource.clip = m_audioClips[i];
				m_audioSource.Play();
				return true;
			}
		}
		return false;
	}

	private void LateUpdate()
	{
		if((m_audioSource != null) && (m_audioSource.isPlaying))
		{
			for(int i = 0; i < m_bones.Count; i++)
			{
				Vector3 startPoisition = m_bones[i].m_startPosition; 

				// The spectrum is sampled again for every bone, not once per frame.
				float freq = HumanFreq(200, 800) * 1000;
				if(freq > 2 && freq < 50)
				{
					Vector3 movedPosition = startPoisition;
					movedPosition += Vector3.right * freq * m_bones[i].m_weights.x;
					movedPosition += Vector3.forward * freq * m_bones[i].m_weights.y;
					movedPosition +=  Vector3.up * freq * m_bones[i].m_weights.z;

					// Nested SmoothStep gives a stronger ease-in and ease-out; ratios past 1 are
					// clamped, so a bone holds at its full offset.
					float slerpValue = Mathf.SmoothStep(0, 1, Mathf.SmoothStep(0, 1, elapsedTime / time));
					m_bones[i].m_bone.localPosition = Vector3.Lerp(startPoisition, movedPosition, slerpValue);
					// elapsedTime is shared by all bones, so it advances once for each bone that
					// moves in a frame.
					elapsedTime += Time.deltaTime;
				}
				else
				{
					m_bones[i].m_bone.localPosition = startPoisition;
					time = m_moveTime;
					elapsedTime = 0;
				}
			}
		}
	}

	private float HumanFreq(float fLow, float fHigh)
	{
		float f_Volume = 0;
		m_audioSource.GetSpectrumData(spectrum, 0, FFTWindow.BlackmanHarris);
		// Converts a frequency to a spectrum bin, with each bin about 23.4 Hz at 48 kHz. For
		// example, 800 Hz gives floor(34.13) = 34 and 200 Hz gives 8, so bins 8 to 34 (27 bins)
		// are averaged.
		int n_high = (int)(Mathf.Floor(fHigh * SAMPLECOUNT * 2.0f / FREQUENCY));
		int n_low = (int)(Mathf.Floor(fLow * SAMPLECOUNT * 2.0f / FREQUENCY));
		for(int i = n_low; i <= n_high; i++)
		{
			f_Volume += spectrum[i];
		}
		return f_Volume / (n_high - n_low + 1);
	}

	/// <summary>
	/// Output sample rate assumed when mapping frequencies to spectrum bins.
	/// </summary>
	private const int FREQUENCY = 48000;
	private const int SAMPLECOUNT = 1024;

	[Serializable]
	public class Bone
	{
		public Transform m_bone;
		public Vector3 m_weights;
		[NonSerialized]
		public Vector3 m_startPosition;
	}
}
