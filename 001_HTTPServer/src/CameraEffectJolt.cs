/*
 * Shakes the camera along its right and up axes as two sine waves, with amplitudes that fall
 * linearly to zero. It finishes once both are nearly zero. The horizontal wave is mirrored
 * according to the CameraController on the camera, read in Reset.
 */
using UnityEngine;

[System.Serializable]
public class CameraEffectJolt : CameraEffect
{
	[SerializeField]
	protected float	m_amplitudeH;
	[SerializeField]
	protected float	m_amplitudeV;
	
	[SerializeField]
	protected float	m_frequencyH;
	[SerializeField]
	protected float	m_frequencyV;
	
	[SerializeField]
	protected float	m_attenuationVelocity;
	
	protected float m_currentPhaseH;
	protected float m_currentPhaseV;
	
	protected float m_currentAmplitudeH;
	protected float m_currentAmplitudeV;

	protected float m_time;

	protected int m_sign;

	public override void Reset(Camera camera)
	{
		m_finished = false;
		
		m_time = 0.0f;

		m_currentAmplitudeH = m_amplitudeH;
		m_currentAmplitudeV = m_amplitudeV;
        
        m_currentPhaseH = 0.0f;
        m_currentPhaseV = 0.0f;

		// Reset needs a CameraController component on the camera. When GetSign returns true, the
		// horizontal shake is flipped.
		m_sign = camera.GetComponent<CameraController>().GetSign()? -1 : 1;
    }

	public override void Tick()
	{
		m_time += Time.deltaTime;
        
        // Both amplitudes share one decay: with m_attenuationVelocity 2 they reach zero after 0.5
        // seconds.
        m_currentAmplitudeH = Mathf.Lerp(m_amplitudeH, 0.0f, m_time * m_attenuationVelocity);
        m_currentAmplitudeV = Mathf.Lerp(m_amplitudeV, 0.0f, m_time * m_attenuationVelocity);

        // Mathf.Sin takes radians, so a frequency of 2π gives one swing per second.
        m_currentPhaseH += m_frequencyH * Time.deltaTime;
        m_currentPhaseV += m_frequencyV * Time.deltaTime;

        // If both configured amplitudes are under 0.01, the effect finishes on its first tick.
        if(Mathf.Abs(m_currentAmplitudeH) < 0.01f && Mathf.Abs(m_currentAmplitudeV) < 0.01f)
        {
        	m_finished = true;
        }
	}

	public override void Apply(Camera camera)
	{
		Vector3 offset = Vector3.zero;

   		offset += camera.transform.right * Mathf.Sin(m_currentPhaseH) * m_currentAmplitudeH * m_sign;
   		offset += camera.transform.up * Mathf.Sin(m_currentPhaseV) * m_currentAmplitudeV;

	    camera.transform.position += offset;
	}
}
