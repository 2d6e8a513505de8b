/*
 * Transition camera that blends from one camera to another. Lerp picks a speed from the target
 * camera's name, prepares the fight camera's side when the target is "CameraFight", and restores
 * characters the source hid. Unless forced, it makes itself the main camera. Each LateTick ticks
 * the target controller, interpolates start, distance, heights and view direction by m_time *
 * m_vel, and rebuilds the pose with the usual clip and insurance step. Once all values are within
 * 0.01 of the target, the main camera passes to the target.
 */
using UnityEngine;

[RequireComponent( typeof( Camera ) )]
public class CameraControllerLerp : CameraController 
{
	[SerializeField]
	protected float m_lerpVelocity;
	[SerializeField]
	protected float m_kolhidLerpVelocity = 100.0f;
	[SerializeField]
	protected float m_berserkerLerpVelocity = 100.0f;
	[SerializeField]
	protected float m_spiculLerpVelocity = 100.0f;
	[SerializeField]
	protected float m_winLerpVelocity;
	[SerializeField]
	protected float m_deathLerpVelocity;

	protected float m_vel = 0.0f;
	protected Camera m_from = null;
	protected Camera m_to = null;
	protected CameraController m_fromController;
	protected CameraController m_toController;
	protected float m_time;

	public CameraControllerLerp() { m_smart = true; }

	public void Lerp( Camera fr, Camera to, bool force )
	{
		m_time = 0.0f;
		m_from = fr;
		m_to = to;
		m_fromController = m_from.GetComponent<CameraController>();
		m_toController = m_to.GetComponent<CameraController>();

		// opDir points from the source camera to the player and plDir to the opponent or its
		// cutter, both flattened. BeforeUpdate must come first, because UpdateSide runs a LateTick
		// that reads the root bones.
		if(to.name == "CameraFight") 
		{
			Character player = SingletonManual<CharacterManager>.Instance.GetPlayer();
			Target opponent = player.GetOpponent();
			
			Vector3 opDir = player.GetPosition() - m_from.transform.position;
			opDir.y = 0;
			opDir.Normalize();
			
			Vector3 plDir;
			if( opponent.GetCharacter() ) {
				plDir = opponent.GetCharacter().GetPosition() - m_from.transform.position;
			} else {
				plDir = opponent.GetCutter().transform.position - m_from.transform.position;
			}
			plDir.y = 0;
			plDir.Normalize();

			m_to.GetComponent<CameraControllerFight>().BeforeUpdate();
			m_to.GetComponent<CameraControllerFight>().UpdateSide( opDir, plDir );
		}

		// Resets the shared offsets and direction from this controller's m_character, so it must
		// already be set.
		ResetControls();

		switch ( to.name ) {
			case "CameraWin":
				m_vel = m_winLerpVelocity;
				break;
			case "CameraDeath":
				m_vel = m_deathLerpVelocity;
				break;
			case "CameraQTEKolhid":
				m_vel = m_kolhidLerpVelocity;
				break;
		case "CameraQTEBerserker":
				m_vel = m_berserkerLerpVelocity;
				break;
		case "CameraQTESpiculus":
				m_vel = m_spiculLerpVelocity;
				break;
			default:
				m_vel = m_lerpVelocity;
				break;
		}

		m_fromController.ClearInvisible();

		if( m_toController.IsSmart() )
		{
            SetDrawn(m_character, true);
		}

		// Forced: the target becomes main at once, with no blend.
		if( force ){
			SingletonManual<CameraManager>.Instance.SetMainCamera( m_to, true );	
		}
		else
		{
			// PretendSmart gives a non-smart end a start that reproduces its current position with
			// zero distance and heights.
			if( !m_fromController.IsSmart() ) {
				m_fromController.PretendSmart();
			}

			if( !m_toController.IsSmart() ) {
				m_toController.PretendSmart();
			}
			SingletonManual<CameraManager>.Instance.SetMainCamera( camera, true );
			LateTick();
		}
	}

	public override void LateTick()
	{
        if (!m_character) return;

		// The blend completes after 1/m_vel seconds, for example 0.5 s at m_vel 2. Lerp and Slerp
		// clamp the factor at 1, so from then on the values match the target's.
		m_time += Time.deltaTime;

		// The target is ticked first, so this frame's interpolation reads its fresh start and
		// rotation.
		m_toController.LateTick();
		m_start = Vector3.Lerp( m_fromController.GetStart(), m_toController.GetStart(), m_time * m_vel );
		m_distance = Mathf.Lerp( m_fromController.GetDistance(), m_toController.GetDistance(), m_time * m_vel );
		m_cmHeight = Mathf.Lerp( m_fromController.GetCmHeight(), m_toController.GetCmHeight(), m_time * m_vel );
		m_wlHeight = Mathf.Lerp( m_fromController.GetWlHeight(), m_toController.GetWlHeight(), m_time * m_vel );

		Vector3 fromDir = m_from.transform.rotation * Vector3.forward;
		Vector3 toDir = m_to.transform.rotation * Vector3.forward;

		Vector3 dir = Vector3.Slerp( fromDir, toDir, m_time * m_vel );
		Quaternion look = Quaternion.LookRotation( dir );
		Vector3 pos = look * Vector3.forward;

		Vector3 end = m_start - pos * m_distance;
		Vector3 collisionStart = m_character.GetPosition();		
		collisionStart.y += m_cmHeight;
		Vector3 collisionDirEnd = collisionStart - end;



		RaycastHit hit;						
		// Casts from the character at the blended camera height, as the other controllers do.
		if( Physics.Raycast( collisionStart, -collisionDirEnd.normalized, out hit, collisionDirEnd.magnitude, m_levelMask ) ) {
			end = hit.point;
		}
		Vector3 insurance = pos * m_insurance;
		end += insurance;
		end.y += m_wlHeight;

		transform.rotation = look;
		transform.position = end;
		camera.fieldOfView = m_startFov;

		Vector3 dirStart = m_toController.GetStart() - m_start;
		float dirRot = Quaternion.Angle( m_to.transform.rotation, transform.rotation );

		float dist = Mathf.Abs( m_toController.GetDistance() - m_distance );

		float cmHeight = Mathf.Abs( m_toController.GetCmHeight() - m_cmHeight );
		float wlHeight = Mathf.Abs( m_toController.GetWlHeight() - m_wlHeight ); 

		// All five differences must fall under 0.01 before the handover.
		if( dirStart.magnitude < 0.01f && dirRot < 0.01f && dist < 0.01f && cmHeight < 0.01f && wlHeight < 0.01f  )
		{
			SingletonManual<CameraManager>.Instance.SetMainCamera( m_to, true );
		}
	}
}
