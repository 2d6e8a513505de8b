/*
 * Free-flying camera driven by CameraStateControllerFree. Init fetches and initialises that input
 * component, and halves the X and Y sensitivity unless the device model reads "iPad". Each
 * LateTick ticks the input, turns the camera from the look axes, and moves it along its own
 * forward, left and right from the move axes. It uses no character and casts no rays.
 */
using UnityEngine;

[RequireComponent( typeof( Camera ) )]
[RequireComponent( typeof( CameraStateControllerFree ) )]
public class CameraControllerFree : CameraController 
{
	[SerializeField]
	protected float m_cameraSensitivityX = 10.0f;
	[SerializeField]
	protected float m_cameraSensitivityY = 10.0f;
	[SerializeField]
	protected float m_cameraSensitivityZ = 10.0f;
	[SerializeField]
	protected float m_cameraSensitivityL = 10.0f;
	[SerializeField]
	protected float m_cameraSensitivityR = 10.0f;

	protected CameraStateControllerFree m_input;

	public CameraControllerFree() { m_smart = true; }

	public override void Init()
	{		
		base.Init();

		m_input = gameObject.GetComponent<CameraStateControllerFree>();
		m_input.Init();

		if(SystemInfo.deviceModel != "iPad")
		{
			m_cameraSensitivityX /= 2;
			m_cameraSensitivityY /= 2;
		}
	}
	
	public override void LateTick()
	{
		m_input.Tick();

		float mx = m_input.State( CameraStateControllerFree.Action.MoveX ) * m_cameraSensitivityX;
		float my = m_input.State( CameraStateControllerFree.Action.MoveY ) * m_cameraSensitivityY;
		float mz = m_input.State( CameraStateControllerFree.Action.MoveZ ) * m_cameraSensitivityZ;
		float ml = m_input.State( CameraStateControllerFree.Action.MoveL ) * m_cameraSensitivityL;
		float mr = m_input.State( CameraStateControllerFree.Action.MoveR ) * m_cameraSensitivityR;

		Quaternion rotX = Quaternion.Euler( -my, 0.0f, 0.0f );
		Quaternion rotY = Quaternion.Euler( 0.0f, mx, 0.0f );

		// Yaw is applied in world space (left multiply) and pitch in local space (right multiply),
		// which keeps the horizon level as both accumulate.
		transform.rotation = rotY * transform.rotation;		
		transform.rotation *= rotX;

		transform.position += transform.rotation * Vector3.forward * mz;
		// MoveL and MoveR are added separately, so a positive value on each moves left and right
		// respectively.
		transform.position += transform.rotation * Vector3.left * ml;
		transform.position += transform.rotation * Vector3.right * mr;
	}
}
