/*
 * Pushes the camera along its own right and up axes by a set offset, then eases it back. Tick
 * lerps the offsets out and switches to the return phase once both are within 0.01 of their
 * targets. It finishes when both are near zero. Apply adds the offset to whatever position the
 * camera already holds this frame.
 */
using UnityEngine;

[System.Serializable]
public class CameraEffectDodge : CameraEffect
{
	[SerializeField]
	protected float	m_offsetX;
	[SerializeField]
	protected float	m_offsetY;

	[SerializeField]
	protected float	m_directVelocity;
	[SerializeField]
	protected float	m_backVelocity;
	
	protected float m_currentOffsetX;
	protected float m_currentOffsetY;
	protected float m_time;
	
	protected bool m_trigger;
	
	public override void Reset(Camera camera)
	{
		m_finished = false;
		
		m_time = 0.0f;
		m_trigger = false;

		m_currentOffsetX = 0.0f;
		m_currentOffsetY = 0.0f;
    }

	public override void Tick()
	{
		m_time += Time.deltaTime;

        // With both configured offsets at zero, this switch happens on the very first tick.
        if(!m_trigger && Mathf.Abs(m_offsetX - m_currentOffsetX) < 0.01f && Mathf.Abs(m_offsetY - m_currentOffsetY) < 0.01f)
        {
        	m_time = 0.0f;
	    	m_trigger = true;
		} 
		
		if(!m_trigger)
		{
	        // Lerp clamps its factor, so with m_directVelocity 4 the full offset is reached after
	        // 0.25 seconds. The return speed is set separately.
	        m_currentOffsetX = Mathf.Lerp(0.0f, m_offsetX, m_time * m_directVelocity);
			m_currentOffsetY = Mathf.Lerp(0.0f, m_offsetY, m_time * m_directVelocity);
		}
		else 
	    {
	        m_currentOffsetX = Mathf.Lerp(m_offsetX, 0.0f, m_time * m_backVelocity);
			m_currentOffsetY = Mathf.Lerp(m_offsetY, 0.0f, m_time * m_backVelocity);
        }

        // Finishing needs the return phase, so the outward move alone never counts as done even
        // though it also starts near zero.
        if(m_trigger && Mathf.Abs(m_currentOffsetX) < 0.01f && Mathf.Abs(m_currentOffsetY) < 0.01f)
        {
        	m_finished = true;
        }
	}

	public override void Apply(Camera camera)
	{
		Vector3 offset = Vector3.zero;

		offset += camera.transform.right.normalized * m_currentOffsetX;
   		offset += camera.transform.up.normalized * m_currentOffsetY;
	    
	    camera.transform.position += offset;
	}
}
