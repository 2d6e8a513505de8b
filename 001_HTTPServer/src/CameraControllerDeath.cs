/*
 * Death camera that circles the character. Each LateTick advances the shared horizontal offset,
 * places a look target ahead of the character and the camera behind it along the rotated
 * direction, then pulls back by m_distance and clips against level geometry. After OnActivate on a
 * dead character, the look target also slides down toward the character's position over time. It
 * publishes m_start and m_cmHeight so a lerp can blend into or out of it.
 */
using UnityEngine;

[RequireComponent( typeof( Camera ) )]
public class CameraControllerDeath : CameraController 
{
	[SerializeField]
	protected float m_targetDistance = 3.0f;
	[SerializeField]
	protected float m_cameraHeight = 1.5f;
	[SerializeField]
	protected float m_cameraDistance;
	[SerializeField]
	protected float m_targetHeight = 1.0f;
	[SerializeField]
	protected float m_rotVelocity = 40.0f;
	[SerializeField]
	protected float m_lookDownVelocity = 0.1f;

	protected bool m_lookDown = false;
	protected float m_timePassed = 0.0f;
	
	public CameraControllerDeath() { m_smart = true; }
	public override void Init()
	{		
		base.Init();

	}
	

	public override void DebugDraw()
	{


	}

	public override void OnActivate()
	{
		if( m_character.StateIsDead() ) 
			m_lookDown = true;
	}
	
	public override void LateTick()
	{
		if(!m_character) return;

		// Accumulates every frame: at 40 degrees per second the orbit turns a quarter circle (90
		// degrees) in 2.25 s. The field is static, so the angle carries over to other controllers.
		m_directionOffsetX += Time.deltaTime * m_rotVelocity;
		Quaternion rot = Quaternion.Euler( 0.0f, m_directionOffsetX, 0.0f);
		Vector3 dir = rot * m_direction;
		dir.y = 0.0f;
		dir.Normalize();
		Vector3 targetPos = m_character.GetPosition();		
		Vector3 start = targetPos + dir * m_targetDistance;		
		Vector3 camPos =  targetPos - dir * m_cameraDistance;

		// This horizontal camera-to-target vector becomes the up hint for LookRotation below.
		dir = start - camPos;
		dir.y = 0.0f;
		dir.Normalize();

		start.y += m_targetHeight;
		camPos.y += m_cameraHeight;

		if( m_lookDown && m_character ) 			
		{ // опускаем взгляд
			m_timePassed += Time.deltaTime;
			// The factor reaches 1 after 1/m_lookDownVelocity seconds (10 s at 0.1), after which
			// the target stays at the character's position.
			start = Vector3.Lerp( start, m_character.GetPosition(), m_timePassed * m_lookDownVelocity );
		}
		
		Vector3 pos = start - camPos;
		pos.Normalize();;
		
		Vector3 end = camPos - pos * m_distance;
		Quaternion look = Quaternion.LookRotation( pos, dir );


		m_start = camPos;	
		m_cmHeight = m_cameraHeight;
		m_wlHeight = 0.0f;

		Vector3 collisionStart = targetPos;
		collisionStart.y += m_cmHeight;
		Vector3 collisionDirEnd = collisionStart - end;
		Vector3 insurance = pos * m_insurance;
		RaycastHit hit; 
		// Casts from the character at camera height back toward the desired position; a level hit
		// moves the camera in front of the obstacle before the insurance step is added.
		if( Physics.Raycast( collisionStart, -collisionDirEnd.normalized, out hit, collisionDirEnd.magnitude, m_levelMask ) ) {
			end = hit.point;
		}
		end += insurance;

		transform.position = end;
		transform.rotation = look;
		camera.fieldOfView = m_startFov;		
	}
}
