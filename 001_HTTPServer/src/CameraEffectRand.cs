/*
 * Jitters the camera position by random amounts along its right, up and forward axes on each
 * Apply. The amplitude decays from m_amplitude toward zero, and the effect finishes below 0.01.
 */
using UnityEngine;

[System.Serializable]
public class CameraEffectRand : CameraEffect
{
	[SerializeField]
	protected float	m_amplitude;
	[SerializeField]
	protected float	m_attenuationVelocity;

	protected float m_currentAmplitude;
	protected float m_time;

	public override void Reset(Camera camera)
	{
		m_finished = false;

		m_time = 0.0f;

		m_currentAmplitude = m_amplitude;
    }

	public override void Tick()
	{
		m_time += Time.deltaTime;

		// This lerps from the current amplitude with a growing factor, so the decay speeds up.
		// Once m_time times m_attenuationVelocity reaches 1, the amplitude drops straight to zero.
		m_currentAmplitude = Mathf.Lerp(m_currentAmplitude, 0.0f, m_time * m_attenuationVelocity);
		
		// A configured amplitude under 0.01 finishes the effect on its first tick.
		if(m_currentAmplitude < 0.01f)
		{
			m_finished = true;
		}
	}

	public override void Apply(Camera camera)
	{
		Vector3 offset = Vector3.zero;

		offset += camera.transform.right * Random.Range(-m_currentAmplitude, m_currentAmplitude);
   		offset += camera.transform.up * Random.Range(-m_currentAmplitude, m_currentAmplitude);
   		offset += camera.transform.forward * Random.Range(-m_currentAmplitude, m_currentAmplitude);
	    
	    camera.transform.position += offset;
	}
	
}
