/*
 * Narrows the field of view from the value captured in Reset toward m_lowerLimit. Tick finishes
 * once it is within 0.01 of the limit, and Apply writes the value to the camera.
 */
using UnityEngine;

[System.Serializable]
public class CameraEffectFovDown : CameraEffect
{
	[SerializeField]
	protected float m_lowerLimit;
	[SerializeField]
	protected float m_velocity;

	protected float m_currentFov;
	protected float m_startFov;
	protected float m_time;

	public override void Reset(Camera camera)
	{
		m_finished = false;
		
		m_startFov = m_currentFov = camera.fieldOfView;
		m_time = 0.0f;
    }

	public override void Tick()
	{
		m_time += Time.deltaTime;
        // The change is linear in time and clamped: going from 60 to 40 with m_velocity 2 takes
        // 0.5 seconds.
        m_currentFov = Mathf.Lerp(m_startFov, m_lowerLimit, m_time * m_velocity);
        if(Mathf.Abs(m_currentFov - m_lowerLimit) < 0.01f)
        {
        	m_finished = true;
        }
	}

	public override void Apply(Camera camera)
	{
		camera.fieldOfView = m_currentFov;
	}
	
}
