/*
 * Widens the field of view toward m_upperLimit while ramping up a random shake along all three
 * camera axes. Tick never sets m_finished, so the effect does not end on its own.
 */
using UnityEngine;

[System.Serializable]
public class CameraEffectFovUp : CameraEffect
{
	[SerializeField]
	protected float m_upperLimit;
	[SerializeField]
	protected float m_velocity;
	[SerializeField]
	protected float m_amplitude;
	[SerializeField]
	protected float m_ampVel;

	protected float m_curAmp;
	protected float m_currentFov;
	protected float m_startFov;
	protected float m_time;
	

	public override void Reset(Camera camera)
	{
		m_finished = false;
		
		m_startFov = m_currentFov = camera.fieldOfView;
		m_time = 0.0f;
		m_curAmp = 0.0f;
    }

	public override void Tick()
	{
		m_time += Time.deltaTime;
        m_currentFov = Mathf.Lerp(m_startFov, m_upperLimit, m_time * m_velocity);       
		// This lerps from the current value with a growing factor, so the approach speeds up. Once
		// m_time times m_ampVel reaches 1, the amplitude equals m_amplitude.
		m_curAmp = Mathf.Lerp(m_curAmp, m_amplitude, m_time * m_ampVel);
        
	}

	public override void Apply(Camera camera)
	{
		camera.fieldOfView = m_currentFov;
		
		Vector3 offset = Vector3.zero;

		// Subtracting m_curAmp from a range of 0 to twice its value gives an offset spread evenly
		// over ±m_curAmp on each axis.
		offset += camera.transform.right * (Random.Range(0.0f, 2.0f * m_curAmp) - m_curAmp);
   		offset += camera.transform.up * (Random.Range(0.0f, 2.0f * m_curAmp) - m_curAmp);
   		offset += camera.transform.forward * (Random.Range(0.0f, 2.0f * m_curAmp) - m_curAmp);
	    
	    camera.transform.position += offset;
	}
}
