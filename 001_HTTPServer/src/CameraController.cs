/*
 * Base camera logic that every controller below builds on. Init caches the starting field of view
 * and builds the layer masks used for raycasts, and LateTick runs each frame to place the camera.
 * The direction and its X/Y offsets are static, so every controller instance reads and writes one
 * shared orientation, and so is m_insurance. ResetControls points that shared direction along the
 * character's horizontal facing. Each controller publishes m_start, m_distance, m_cmHeight and
 * m_wlHeight through getters, which is what lets CameraControllerLerp blend between two
 * controllers. The base LateTick recomputes m_start only for controllers whose m_smart flag is
 * false.
 */
using UnityEngine;

public class CameraController : MonoBehaviour 
{
	[SerializeField]
	protected float m_distance = 2.0f;

	protected Character m_character;
	/// <summary>
	/// Static: a turn applied by one controller is seen by every other controller, including the
	/// next one a transition hands over to.
	/// </summary>
	protected static float m_directionOffsetX = 0.0f;
	protected static float m_directionOffsetY = 0.0f;
	protected static Vector3 m_direction = Vector3.forward; 
	/// <summary>
	/// Step along the view direction that the controllers add to the final camera position, after
	/// any collision clip.
	/// </summary>
	protected static float m_insurance = 0.5f;
	protected Vector3 m_start = Vector3.zero;
	protected float m_startFov = 60.0f;
	protected int m_chararactersLayer = -1;
	protected int m_locationLayer = -1;
	protected int m_locationCameraLayer = -1;
	protected int m_doorsLayer = -1;
	protected int m_cuttersLayer = -1;
	protected int m_levelMask = -1;
	protected int m_charMask = -1;	
	public Character GetCharacter(){ return m_character; }
	public float GetDistance(){ return m_distance; }
	public Vector3 GetStart(){ return m_start; }
	public float GetDirectionOffsetX(){ return m_directionOffsetX; }
	public float GetDirectionOffsetY(){ return m_directionOffsetY; }
	public Vector3 GetDirection() { return m_direction; }

	protected float m_cmHeight = 0.0f;
	protected float m_wlHeight = 0.0f;
	protected bool m_sign = false;
	protected bool m_smart = false;
	public float GetCmHeight() { return m_cmHeight; }
	public float GetWlHeight() { return m_wlHeight; }
	public bool GetSign() { return m_sign; }
	public bool IsSmart() { return m_smart; }

	public void SetCharacter( Character val ){ m_character = val; }
	/// <summary>
	/// Makes a non-smart camera blendable: with distance and heights at zero, the lerp rebuilds end
	/// = m_start + forward * 0.5, which is exactly this camera's own position.
	/// </summary>
	public void PretendSmart() 
	{
		m_start = transform.position - transform.rotation * Vector3.forward * m_insurance;
		m_distance = 0.0f;
		m_cmHeight = 0.0f;
		m_wlHeight = 0.0f;
	}


	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public virtual void DebugDraw() { }


	public virtual void OnActivate(){}
	public virtual void OnDeactivate(){}

	public virtual void LateTick()
	{
		if( !m_smart ) {
			m_start = transform.position - transform.rotation * Vector3.forward * m_insurance;
		}
	}


	/// <summary>
	/// A null character is ignored. Besides the mesh, the renderer of a child named "render" under
	/// each weapon present is toggled too.
	/// </summary>
	public void SetDrawn( Character character, bool drawn )
	{
		if( character == null ) return;
		character.GetMeshController().SetVisible( drawn );
		if( (character.GetWeaponRight()) ) 
		{
			Transform r = character.GetWeaponRight().transform.FindChildRecursive( "render" );
			if( r != null ) {
				r.renderer.enabled = drawn;
			}
		}
		if( (character.GetWeaponLeft()) ) 
		{
			Transform r = character.GetWeaponLeft().transform.FindChildRecursive( "render" );
			if( r != null ) {
				r.renderer.enabled = drawn;
			}
		}
	}

	public void ResetControls()
	{
		m_directionOffsetX = 0.0f;
		m_directionOffsetY = 0.0f;
		// Falls back to world forward when no character is set; the height is dropped and the
		// result renormalised, so the view starts level.
		m_direction = m_character ? m_character.GetDirection() : Vector3.forward;
		m_direction.y = 0.0f;
		m_direction.Normalize();
	}

	public virtual void Init()
	{
		m_startFov = camera.fieldOfView;
		m_chararactersLayer = LayerMask.NameToLayer("Characters");
		m_locationLayer = LayerMask.NameToLayer("Location");
		m_locationCameraLayer = LayerMask.NameToLayer("LocationCamera");
		m_cuttersLayer = LayerMask.NameToLayer("Cutters");
		m_doorsLayer = LayerMask.NameToLayer("Doors");

		// Each layer index becomes one bit, for example layer 9 becomes 512. NameToLayer returns
		// -1 for an unknown name, so these layers must exist for the masks to mean what they name.
		m_levelMask = ( 1 << m_locationLayer ) | ( 1 << m_cuttersLayer ) | ( 1 << m_locationCameraLayer ) | ( 1 << m_doorsLayer );
		m_charMask = m_levelMask | ( 1 << m_chararactersLayer );
	}

	public void ApplyEffects( CameraEffect[] effects )
	{
		// While paused, effects neither advance nor apply, so they resume from the same point.
		if ( SingletonManual<PauseManager>.Instance.IsPause() ) return;

		// Effects run in array order, each ticked and then applied to this camera; finished
		// effects are skipped.
		for( int i = 0; i < effects.Length; ++ i )
		{
			if( !effects[ i ].IsFinished() ) {
				effects[ i ].Tick();
				effects[ i ].Apply( camera );			
			}
		}
	}
	public virtual void SetDirection( Vector3 dir, bool force ) { }
	public virtual void ClearInvisible() { }
}
