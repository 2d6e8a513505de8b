/*
 * Quick-time-event camera with the same placement as the neutral camera but no input or pitch
 * limits. It reads the shared static direction, offsets the camera sideways and up, looks at a
 * point ahead of the character, backs off by m_distance and clips against level geometry. It
 * publishes its start and height for lerps.
 */
using UnityEngine;

[RequireComponent( typeof( Camera ) )]
public class CameraControllerQTE : CameraController 
{
	[SerializeField]
	protected float m_targetDistance;
	[SerializeField]
	protected float m_cameraDistance;
	[SerializeField]
	protected float m_offsetDistance;
	[SerializeField]
	protected float m_offsetHeight;
	[SerializeField]
	protected float m_targetHeight;

	public CameraControllerQTE() { m_smart = true; }
	public override void Init()
	{		
		base.Init();

	}
	
	public override void DebugDraw()
	{
	}
	
	public override void LateTick()
	{
		if(!m_character) return;

		Vector3 targetPos = m_character.GetPosition();		
		// m_direction is static, so it is whatever ResetControls or another controller last left
		// it as.
		Vector3 start = targetPos + m_direction * m_targetDistance;		
		Vector3 camPos =  targetPos - m_direction * m_cameraDistance;

		Vector3 dir = -Vector3.Cross( m_direction, Vector3.up );
		Vector3 end = camPos + dir.normalized * m_offsetDistance;

		start.y += m_targetHeight;
		end.y += m_offsetHeight;

		Vector3 look = start - end;
		look.Normalize();

		Vector3 pos = end - look * m_distance;
		Quaternion quat = Quaternion.LookRotation( look );

		// The start is the point before the pull-back, matching how the lerp rebuilds the pose.
		m_start = end;	
		m_cmHeight = m_offsetHeight;
		m_wlHeight = 0.0f;

		Vector3 collisionStart = targetPos;
		collisionStart.y += m_cmHeight;
		Vector3 collisionDirEnd = collisionStart - pos;
		Vector3 insurance = look * m_insurance;
		RaycastHit hit; 
		if( Physics.Raycast( collisionStart, -collisionDirEnd.normalized, out hit, collisionDirEnd.magnitude, m_levelMask ) ) {
			pos = hit.point;
		}
		pos += insurance;

		transform.position = pos;
		transform.rotation = quat;
		camera.fieldOfView = m_startFov;
	}
}
