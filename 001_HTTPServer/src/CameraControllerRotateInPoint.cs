/*
 * Turns the camera in place, with yaw about world up and pitch about its own right axis. Input is
 * read each LateTick through the sibling CameraStateControllerFree and adds up into target angles.
 * The current angles ease toward those targets by a fraction of the gap, and only the eased delta
 * is applied to the transform. RotateToTarget feeds the same target angles, so a look-at request
 * eases in just like input. ResetCamera zeroes the tracking without moving the transform.
 */
using UnityEngine;

[RequireComponent(typeof(CameraStateControllerFree))]
[RequireComponent(typeof(Camera))]
public class CameraControllerRotateInPoint : CameraController
{
	private CameraStateControllerFree m_input;
	
	[SerializeField]
	private float m_limitAngleX = 150.0f;
	[SerializeField]
	private float m_limitAngleY = 45.0f;
	
	[SerializeField]
	protected float	m_cameraSensitivityX = 10.0f;
	[SerializeField]
	protected float	m_cameraSensitivityY = 10.0f;
	[SerializeField]
	private float m_rotationSpeedX = 0.05f;
	[SerializeField]
	private float m_rotationSpeedY = 0.005f;
	[SerializeField]
	private float m_angleAccuracy = 0.01f;
	
	private float m_currentAngleX;
	private float m_angleX;
	private float m_deltaAngleX;
	
	private float m_currentAngleY;
	private float m_angleY;
	private float m_deltaAngleY;
	
	public override void Init()
	{
        m_input = this.GetComponent<CameraStateControllerFree>();
        m_input.Init();
	} 
	
	
	public void ResetCamera()
	{
		// Only the tracked angles are cleared and the transform keeps its rotation, so the limits
		// are measured again from wherever the camera points now.
		m_angleX  = m_currentAngleX = m_deltaAngleX = 0.0f;
		m_angleY  = m_currentAngleY = m_deltaAngleY = 0.0f;
	}
	
	public override void LateTick()
	{
		m_input.Tick();
		
		// Horizontal
		m_directionOffsetX = m_input.State(CameraStateControllerFree.Action.MoveX) * m_cameraSensitivityX;
        m_angleX -= m_directionOffsetX;
        
        if(Mathf.Abs(m_currentAngleX - m_angleX) > m_angleAccuracy)
		{
			m_deltaAngleX = (m_angleX - m_currentAngleX) *  m_rotationSpeedX;
			
			// Yaw stays within ±75 and pitch within ±22.5 with the defaults 150 and 45. A rejected
			// step also discards the pending input.
			if(Mathf.Abs(m_currentAngleX + m_deltaAngleX) < m_limitAngleX * 0.5f)
			{
				m_currentAngleX += m_deltaAngleX;
			}
			else
			{
				m_angleX = m_currentAngleX;
				m_deltaAngleX = 0.0f;
			}
		}
		else
		{
			// Inside the accuracy band the target snaps to the current angle and the delta is
			// zeroed, ending the slow tail of the easing.
			m_angleX = m_currentAngleX;
			m_deltaAngleX = 0.0f;
		}
         
		// Vertical
        m_directionOffsetY = m_input.State(CameraStateControllerFree.Action.MoveY) * m_cameraSensitivityY;
        m_angleY -= m_directionOffsetY;
        
        if(Mathf.Abs(m_currentAngleY - m_angleY) > m_angleAccuracy)
		{
			m_deltaAngleY = (m_angleY - m_currentAngleY) *  m_rotationSpeedY;
        	
        	if(Mathf.Abs(m_currentAngleY + m_deltaAngleY) < m_limitAngleY * 0.5f)
			{
				m_currentAngleY += m_deltaAngleY;
			}
			else
			{
				m_angleY = m_currentAngleY;
				m_deltaAngleY = 0.0f;
			}
		}
		else
		{
			m_angleY = m_currentAngleY;
			m_deltaAngleY = 0.0f;
		}
        
       	// Yaw is applied in world space and pitch in self space, so the horizon stays level while
       	// the camera both turns and tilts.
       	this.transform.Rotate(Vector3.up, m_deltaAngleX, Space.World);
        this.transform.Rotate(Vector3.right, -m_deltaAngleY, Space.Self);

	}		
	
	public void RotateToTarget(Vector3 target)
	{
		Vector3 vector = target - this.transform.position;
		
		Quaternion targetRotation = Quaternion.LookRotation(vector, Vector3.up);
     	
		Quaternion currentRotation = this.transform.rotation;
		
		// Euler components are in [0,360), so the yaw difference can be off by 360 and is
		// wrapped into [-180,180].
		Vector3 delta = currentRotation.eulerAngles - targetRotation.eulerAngles;
		// Example: with current yaw 350 and target yaw 10, DeltaAngle gives -20. Then m_angleX
		// grows by 20, and LateTick turns the camera 20 degrees to reach 10 instead of 340 the
		// long way.
		delta.y = Mathf.DeltaAngle(targetRotation.eulerAngles.y, currentRotation.eulerAngles.y);
		
		m_angleX -= delta.y;
		
		// Pitch is wrapped the same way by hand: a current 350 minus a target 20 gives 330, which
		// becomes -30.
		if(delta.x < -180.0f)
			delta.x += 360.0f;
		else if(delta.x > 180.0f)
			delta.x -= 360.0f;
		
		// The LateTick limits still apply, so a target outside them is reached only up to the
		// limit.
		m_angleY += delta.x;		
	}
}
