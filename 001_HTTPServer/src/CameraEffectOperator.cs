/*
 * Drifts a camera offset from one random point to the next in the plane of its right and up axes.
 * Each new target has a random direction and a length between the minimum and maximum amplitude.
 * Tick eases the offset toward the target, slightly slower near the two ends of each leg. It picks
 * a new target once within 0.01. The effect never sets itself finished.
 */
using UnityEngine;

[System.Serializable]
public class CameraEffectOperator : CameraEffect
{
	[SerializeField]
	protected float	m_minAmplitude;
	
	[SerializeField]
	protected float	m_maxAmplitude = 0.1f;

	[SerializeField]
	protected float	m_velocity = 10.0f;

	[SerializeField]
	protected float	m_smoothKoeff = 0.2f;

	protected float m_time;

	protected Vector3 m_currentPoint;
	protected Vector3 m_startPoint;
	protected Vector3 m_targetPoint;
	
	protected Camera m_camera;
	
	protected float m_distance;

	public override void Reset(Camera camera)
	{
		m_finished = false;
		
		m_time = 0.0f;

        m_startPoint = Vector3.zero;
        m_targetPoint = Vector3.zero;
        m_currentPoint = Vector3.zero;
        
        m_camera = camera; 
        
        // Starting at 1 keeps the division in Tick away from zero. On the first tick the distance
        // to the target is zero, so a real target is chosen at once.
        m_distance = 1.0f;
    }

	public override void Tick()
	{
		float dif = Vector3.Distance(m_currentPoint, m_targetPoint);

		// val is 1 halfway along a leg and 0 at either end. For example, with m_distance 0.1, dif
		// 0.05 gives 1 and dif 0.1 gives 0.
		float val = 1.0f - Mathf.Abs((m_distance/2.0f - dif) / (m_distance/2.0f));
		
		// Only m_smoothKoeff of the time step is scaled by val, so motion never stalls. At 0.2,
		// time runs at 80% speed at the ends and 100% in the middle.
		m_time += Time.deltaTime * m_smoothKoeff * Mathf.Abs(val) + Time.deltaTime * (1.0f - m_smoothKoeff);

        m_currentPoint = Vector3.Lerp(m_startPoint, m_targetPoint, m_time * m_velocity);
        
        if(dif < 0.01f)
        {
        	m_time = 0.0f;
			
	        m_startPoint = m_currentPoint;       		
	        m_targetPoint = Vector3.zero;

	        m_targetPoint += m_camera.transform.right * Random.Range(-1.0f, 1.0f);
   			m_targetPoint += m_camera.transform.up * Random.Range(-1.0f, 1.0f);
   				m_targetPoint = m_targetPoint.normalized * Random.Range(m_minAmplitude, m_maxAmplitude);
   			
   			// The new leg length feeds the easing in val on the following ticks.
   			m_distance = Vector3.Distance(m_startPoint, m_targetPoint);
		}
	}

	public override void Apply(Camera camera)
	{
		camera.transform.position += m_currentPoint;
	}
	
}
