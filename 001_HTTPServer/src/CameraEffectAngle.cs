/*
 * Tilts the main camera by a fixed Euler offset on top of its current rotation, then eases it
 * back. Tick slerps an offset from identity toward the target and switches to the return phase
 * once the two angles differ by less than 0.1 degree. It finishes when the offset is nearly
 * identity again. Apply composes the offset onto the main camera's rotation as read in the last
 * Tick, so Tick must run first.
 */
using UnityEngine;

[System.Serializable]
public class CameraEffectAngle : CameraEffect
{
	[SerializeField]
	protected float	m_angleX;
	[SerializeField]
	protected float	m_angleY;
	[SerializeField]
	protected float	m_angleZ;

	[SerializeField]
	protected float	m_directVelocity;
	[SerializeField]
	protected float	m_backVelocity;

	protected float m_time;
		
	protected bool m_trigger;

	protected Quaternion m_targetRot;
	protected Quaternion m_currentRot;
	protected Quaternion m_startRot;
	protected Quaternion m_endRot;

	public override void Reset(Camera camera)
	{
		m_finished = false;
		
		m_trigger = false;

		m_time = 0.0f;

		m_currentRot = Quaternion.identity;
		m_targetRot = Quaternion.Euler(m_angleX, m_angleY, m_angleZ);
    }

	public override void Tick()
	{
		m_time += Time.deltaTime;

		m_endRot = SingletonManual<CameraManager>.Instance.GetMainCamera().transform.rotation;

        // The angle from m_endRot to m_endRot times q equals q's own angle. For a 10-degree
        // target, the switch happens once the offset reaches 9.9 degrees.
        if(!m_trigger && Mathf.Abs(Quaternion.Angle(m_endRot, m_endRot * m_targetRot) - Quaternion.Angle(m_endRot, m_endRot * m_currentRot)) < 0.1f)
        {
	    	m_trigger = true;
			m_time = 0.0f;
			// The target becomes the offset actually reached and the time restarts, so the return
			// begins from there without a jump.
			m_targetRot = m_currentRot;
		} 
		
		if(!m_trigger)
		{
	        // Slerp clamps its factor, so with m_directVelocity 2 the full tilt is reached after
	        // 0.5 seconds.
	        m_currentRot = Quaternion.Slerp(Quaternion.identity, m_targetRot, m_time * m_directVelocity);
		}
		else 
	    {
	        m_currentRot = Quaternion.Slerp(m_targetRot, Quaternion.identity, m_time * m_backVelocity);
        }

        if(m_trigger && Quaternion.Angle(m_endRot, m_endRot * m_currentRot) < 0.01f)
        {
        	m_finished = true;
        }
	}

	public override void Apply(Camera camera)
	{
		camera.transform.rotation = m_endRot * m_currentRot;
	}
}
