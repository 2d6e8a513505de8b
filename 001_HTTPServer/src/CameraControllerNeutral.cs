/*
 * Third-person camera that follows the character. The shared direction either turns smoothly
 * toward a target given to SetDirection or follows CameraStateController input scaled by
 * sensitivity. Pitch is then clamped between m_lowerLimit and m_upperLimit. The camera sits behind
 * and to the side of the character, looks at a point ahead of it, backs off by m_distance and
 * clips against level geometry. A clip that brings the camera within 0.4 of the character's
 * head-height point hides the character, and OnDeactivate shows it again.
 */
using UnityEngine;

[RequireComponent( typeof( Camera ) )]
[RequireComponent( typeof( CameraStateController ) )]
public class CameraControllerNeutral : CameraController 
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
	[SerializeField]
	protected float m_upperLimit;
	[SerializeField]
	protected float m_lowerLimit;
	[SerializeField]
	protected float m_cameraSensitivityX;
	[SerializeField]
	protected float m_cameraSensitivityY;
	[SerializeField]
	protected float m_changeDirVelocity = 2.0f;

	protected bool m_drawn = true;
	/// <summary>
	/// True while a SetDirection turn is running; input is ignored until the turn ends.
	/// </summary>
	protected bool m_changaDir = false;
	protected Vector3 m_statrDir;
	protected Vector3 m_targetDir;
	protected float m_time;

	protected CameraStateController m_input;
	
	public CameraControllerNeutral() { m_smart = true; }
	public override void Init()
	{		
		base.Init();

		m_input = gameObject.GetComponent<CameraStateController>();
		m_input.Init();

		if(SystemInfo.deviceModel != "iPad")
		{
			m_cameraSensitivityX /= 2;
			m_cameraSensitivityY /= 2;
		}

		ResetControls();
	}

	public override void DebugDraw()
	{
		
		
	}

	public override void OnDeactivate()
	{
		if( !m_drawn ) 
		{
            SetDrawn(m_character, true);
			m_drawn = true;
		}		
		base.OnDeactivate();
	}
	
	public override void LateTick()
	{
		if(!m_character) return;

		if( m_changaDir )
		{
			m_time += Time.deltaTime;

			Vector3 st = m_direction;
			Vector3 tg = m_targetDir;
			st.y = tg.y = 0.0f;
			// The turn ends once the horizontal parts lie within 0.01 degrees of each other.
			if( Vector3.Angle( st, tg ) < 0.01f ) {
				m_changaDir = false;
			} else {
				Quaternion first = Quaternion.LookRotation( m_statrDir );
				Quaternion second = Quaternion.LookRotation( m_targetDir );
				
				// The factor clamps at 1, so at m_changeDirVelocity 2 the direction reaches the
				// target in 0.5 s and the flag clears on the next frame.
				m_direction = Quaternion.Lerp( first, second,  m_time * m_changeDirVelocity) * Vector3.forward;
				m_direction.Normalize();
			}
		}
		else
		{
			m_input.Tick();
			
			// Assigned, not accumulated: the input drives each frame's rotation step, while
			// m_direction carries the accumulated orientation.
			m_directionOffsetX = m_input.State( CameraStateController.Action.MoveX ) * m_cameraSensitivityX;
			m_directionOffsetY = m_input.State( CameraStateController.Action.MoveY ) * m_cameraSensitivityY;
			
			Quaternion rotY = Quaternion.Euler( -m_directionOffsetY, 0.0f, 0.0f);
			Quaternion rotX = Quaternion.Euler( 0.0f, m_directionOffsetX, 0.0f);
			
			m_direction = rotX * m_direction;
			// Pitch is applied in the direction's own frame, so it tilts up or down about the
			// current heading.
			m_direction = Quaternion.LookRotation( m_direction) * rotY * Vector3.forward;
			m_direction.Normalize();
		}

		Vector3 flatDir = m_direction;
		flatDir.y = 0.0f;
		flatDir.Normalize();

		// Signed pitch, positive above the horizon. With m_lowerLimit at -30, a direction 40
		// degrees down is replaced by one 30 degrees down.
		float angle = Vector3.Angle( flatDir, m_direction ) * Mathf.Sign(Vector3.Dot( m_direction, Vector3.up ));
		if( angle < m_lowerLimit ) m_direction = ( Quaternion.AngleAxis( m_lowerLimit, Vector3.Cross( flatDir, Vector3.up ) ) * flatDir ).normalized;
		if( angle > m_upperLimit ) m_direction = ( Quaternion.AngleAxis( m_upperLimit, Vector3.Cross( flatDir, Vector3.up ) ) * flatDir ).normalized;

		Vector3 targetPos = m_character.GetPosition();		
		Vector3 start = targetPos + m_direction * m_targetDistance;		
		Vector3 camPos =  targetPos - m_direction * m_cameraDistance;

		// This vector points to the camera's right, so a positive m_offsetDistance shifts the
		// camera right of the character.
		Vector3 dir = -Vector3.Cross( m_direction, Vector3.up );
		Vector3 end = camPos + dir.normalized * m_offsetDistance;

		start.y += m_targetHeight;
		end.y += m_offsetHeight;

		Vector3 look = start - end;
		look.Normalize();

		Vector3 pos = end - look * m_distance;
		Quaternion quat = Quaternion.LookRotation( look );


		// The start is taken before the pull-back, matching what the lerp expects when it
		// subtracts m_distance again.
		m_start = end;	
		m_cmHeight = m_offsetHeight;
		m_wlHeight = 0.0f;

		bool drawn = true;

		Vector3 collisionStart = targetPos;
		collisionStart.y += m_cmHeight;
		Vector3 collisionDirEnd = collisionStart - pos;
		Vector3 insurance = look * m_insurance;
		RaycastHit hit; 
		if( Physics.Raycast( collisionStart, -collisionDirEnd.normalized, out hit, collisionDirEnd.magnitude, m_levelMask ) ) {
			pos = hit.point;
			Vector3 disVec = collisionStart - (pos + insurance );
			// Hidden when the clipped camera, after insurance, comes within 0.4 of the head-height
			// point.
			drawn = disVec.magnitude > 0.4f; 
		}

		// Visibility is only toggled on a change, not every frame.
		if( m_drawn != drawn )
		{
            SetDrawn(m_character, drawn);
			m_drawn = drawn;
		}

		pos += insurance;
		transform.position = pos;
		transform.rotation = quat;
		camera.fieldOfView = m_startFov;
	}

	public override void SetDirection( Vector3 dir, bool force )
	{
		// Forced sets the direction at once; otherwise a timed turn starts from the current
		// direction.
		if( force ){
			m_direction = dir.normalized;
		} else {
			m_statrDir = m_direction.normalized;
			m_targetDir = dir.normalized;
			m_changaDir = true;
			m_time = 0.0f;
		}

	}
}
