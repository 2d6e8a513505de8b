/*
 * Fight camera that frames the player and the opponent from one side of their midpoint.
 * BeforeUpdate must run first: it finds the player's root bone and the opponent's root bone (or
 * the cutter's "center" child) and seeds two smoothed heights. LateTick builds a candidate
 * position for each side at plus or minus m_angleX and eases the current angle toward the chosen
 * side. It hides characters standing between the player and the camera and flips sides when the
 * other side's view is clearly less blocked. UpdateSide picks the starting side from two
 * directions and snaps the angle to it.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent( typeof( Camera ) )]
public class CameraControllerFight : CameraController 
{
	[SerializeField]
	protected float m_targetHeight = 0.0f;
	[SerializeField]
	protected float m_playerHeight = 0.0f;
	[SerializeField]
	protected float m_cameraHeight = 0.0f;
	[SerializeField]
	protected float m_angleX = 0.0f;
	[SerializeField]
	protected float m_distancePart = 0.0f;
	[SerializeField]
	protected float m_lerpVelocity = 0.0f;
	[SerializeField]
	protected float m_dumping = 0.0f;

	protected float m_currentAngle = 0.0f;
	protected Character m_player = null;
	protected Target m_opponent = null;
	protected float m_prevOpHipsY = 0.0f;
	protected float m_prevPlHipsY = 0.0f;
	protected Transform m_playerHips = null;
	protected Transform m_oponentHips = null;

	protected List<Character> m_newCharacters = new List<Character>();
	protected List<Character> m_oldCharacters = new List<Character>();

	public CameraControllerFight() { m_smart = true; }

	public void BeforeUpdate()
	{
		if(!m_character) return;

		m_player = m_character;
		m_opponent = m_player.GetOpponent();
		
		m_playerHips = m_player.GetLocomotion().GetRootBone();

		if( m_opponent.GetCharacter() != null ) {			
			m_oponentHips = m_opponent.GetCharacter().GetLocomotion().GetRootBone();
		} else {
			m_oponentHips = m_opponent.GetCutter().transform.FindChildRecursive( "center" );
		}

		Vector3 op = m_playerHips.position;
		Vector3 pl = m_oponentHips.position;
		// m_prevOpHipsY is seeded from the player's root bone and m_prevPlHipsY from the
		// opponent's; LateTick then smooths each one toward the other bone.
		m_prevOpHipsY = op.y;
		m_prevPlHipsY = pl.y;
	}

	public override void LateTick()
	{	
		if(!m_character) return;
		
		Vector3 pos1 = m_player.GetPosition();
		Vector3 pos2 = m_opponent.GetPosition();
		
		Vector3 start = pos1 + ( pos2 - pos1 ) / 2.0f;
		
		Vector3 dir = start - pos1;
		float distance = dir.magnitude;
		dir.Normalize();

		Vector3 opHips = m_playerHips.position;
		Vector3 plHips = m_oponentHips.position;
		
		float opY = plHips.y - m_prevOpHipsY;
		float plY = opHips.y - m_prevPlHipsY;
		
		// Moves each height 1/m_dumping of the remaining gap per frame: with m_dumping 4 and a gap
		// of 0.8, it moves 0.2. m_dumping must be nonzero.
		m_prevOpHipsY = m_prevOpHipsY + opY / m_dumping;
		m_prevPlHipsY = m_prevPlHipsY + plY / m_dumping;
		
		pos2.y = m_prevOpHipsY + m_targetHeight;
		pos1.y = m_prevPlHipsY + m_playerHeight;

		// The aim point: the midpoint between the two fighters at their smoothed heights.
		Vector3 plCenter = pos1 + ( pos2 - pos1 ) / 2.0f;
		
		// RIGHT
		
		Vector3 r = Quaternion.Euler( 0.0f, m_angleX, 0.0f ) * dir;
		// Starts from the midpoint and steps back half the fighters' separation along the rotated
		// direction, then backs away from the aim point by m_distance.
		Vector3 end = start - r * distance;
		end.y += m_cameraHeight;
		r = plCenter - end;
		end -= r.normalized * m_distance;

		r = pos1 - end;
		RaycastHit hit = new RaycastHit();
		// The ray runs from the player's point toward the candidate, so this candidate ends at the
		// first level hit. Its length later measures how open this side is.
		if( Physics.Raycast( pos1, -r.normalized, out hit, r.magnitude, m_levelMask ) ) {
			end = hit.point;
		}
		
		// LEFT
		
		r = Quaternion.Euler( 0.0f, -m_angleX, 0.0f ) * dir;
		Vector3 _end = start - r * distance;
		_end.y += m_cameraHeight;
		r = plCenter - _end;
		_end -= r.normalized * m_distance;
		
		r = pos1 - _end;
		RaycastHit _hit = new RaycastHit();
		if( Physics.Raycast( pos1, - r.normalized, out _hit, r.magnitude, m_levelMask ) ) {
			_end = _hit.point;
		}
		
		// Eases toward the angle of the chosen side; at m_lerpVelocity 5 and 60 fps, each frame
		// covers about 1/12 of the remaining angle.
		m_currentAngle = Mathf.Lerp( m_currentAngle, m_sign ? m_angleX : -m_angleX, Time.deltaTime * m_lerpVelocity );

		r = Quaternion.Euler( 0.0f, m_currentAngle, 0.0f ) * dir;
		Vector3 pos = start - r * distance;
		pos.y += m_cameraHeight;
		
		m_start = pos;	
		m_cmHeight = m_cameraHeight;
		m_wlHeight = 0.0f;

		r = plCenter - pos;
		pos -= r.normalized * m_distance;
		r = pos1 - pos;

		m_newCharacters.Clear();
		// Walks the hits from the player toward the camera. Characters other than the own one are
		// collected; the first non-trigger level collider moves the camera to the hit, stores the
		// distance moved in m_wlHeight (added later as lift), and stops the walk.
		RaycastHit[] hitsLocation = Physics.RaycastAll( pos1, -r.normalized, r.magnitude, m_charMask );	
		for( int i = 0; i < hitsLocation.Length; ++ i )
		{
			if( hitsLocation[i].collider.gameObject.layer == m_chararactersLayer )
			{
				Character character = hitsLocation[i].collider.gameObject.GetComponent<Character>();
				if( character != m_character )
				{
					m_newCharacters.Add( character );
				}
			}
			else
			{
				if( !hitsLocation[i].collider.isTrigger )
				{
					m_wlHeight = Vector3.Distance( pos, hitsLocation[i].point );
					pos = hitsLocation[i].point;		
					break;
				}
			}
		}	

		// Hides characters that just began blocking and remembers them. The next loop shows again
		// any that stopped blocking, and i-- keeps the index valid after Remove.
		for( int i = 0; i < m_newCharacters.Count; ++ i ) 
		{
			if( !m_oldCharacters.Contains( m_newCharacters[i] ) ) {
				m_oldCharacters.Add( m_newCharacters[i] );
				SetDrawn( m_newCharacters[i], false );
			}
		}
		
		for( int i = 0; i < m_oldCharacters.Count; ++ i ) 
		{
			if( !m_newCharacters.Contains( m_oldCharacters[i] )) {
				SetDrawn( m_oldCharacters[i], true );
				m_oldCharacters.Remove( m_oldCharacters[i--] );
			}
		}
		
		r = end - pos1;		
		Vector3 rEnd = _end - pos1;		
		
		// Hysteresis: the side changes only when the other candidate is longer by a factor of 1 +
		// 1/m_distancePart. For example, with m_distancePart 4 and the current side at 8, the
		// other side must exceed 10.
		if( m_sign && ( r.magnitude + r.magnitude / m_distancePart ) < rEnd.magnitude ) {
			m_sign = false;
		} else if( !m_sign && ( rEnd.magnitude + rEnd.magnitude / m_distancePart ) < r.magnitude ) {
			m_sign = true;
		}
		
		Vector3 insurance = ( plCenter - pos ).normalized * m_insurance;
		pos += insurance;
		pos.y += m_wlHeight;

		transform.position = pos;
		transform.rotation = Quaternion.LookRotation( plCenter - pos );
		camera.fieldOfView = m_startFov;
	}

	public void UpdateSide( Vector3 opDir, Vector3 plDir )
	{
		if(!m_character) return;

		m_player = m_character;
		m_opponent = m_player.GetOpponent();


		if( m_opponent != null ) {
			// For a flat plDir, (z, -y, -x) is plDir turned a quarter turn in the horizontal
			// plane. The dot product's sign tells which side opDir lies on, and a negative signed
			// angle selects m_sign true.
			float sign = Vector3.Angle( opDir, plDir );
			sign *= Mathf.Sign(Vector3.Dot(opDir, new Vector3(plDir.z, -plDir.y, -plDir.x)));
			m_sign = sign < 0.0f ? true : false;
			// One LateTick runs before the snap, so m_start is current before the angle jumps to
			// the chosen side.
			LateTick();
			m_currentAngle = m_sign ? m_angleX : -m_angleX;
		}
	}

	public override void ClearInvisible()
	{
		// Shows every character hidden by LateTick and empties the list; i-- offsets the removal.
		for( int i = 0; i < m_oldCharacters.Count; ++ i ) 
		{
			SetDrawn( m_oldCharacters[i], true );
			m_oldCharacters.Remove( m_oldCharacters[i--] );
		}
	}

}
