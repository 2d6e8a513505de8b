/*
 * Orbits the camera horizontally around a center point, and can also tilt it vertically. Input is
 * read each LateTick from the sibling CameraStateControllerFree. Input adds up into target angles
 * (m_angleX, m_angleY), and each tick the current angle eases toward its target by a fraction of
 * the remaining gap. A step that would cross a limit is dropped, and the target snaps back to the
 * current angle. Init must run before LateTick so the input component is set. SetCamera picks the
 * modes and zeroes all angles. With back rotation on, the orbit eases back to its start angle
 * whenever touch is not held.
 */
using UnityEngine;

[RequireComponent(typeof(CameraStateControllerFree))]
[RequireComponent(typeof(Camera))]
public class CameraControllerRotateAroundPoint : CameraController
{
	private CameraStateControllerFree m_input;
	
	[SerializeField]
	private float m_limitAngleX = 150.0f;
	[SerializeField]
	private float m_limitAngleYDown = 15.0f;
	[SerializeField]
	private float m_limitAngleYUp = 35.0f;
	[SerializeField]
	protected float	m_cameraSensitivityX = 10.0f;
	[SerializeField]
	protected float	m_cameraSensitivityY = 10.0f;
	[SerializeField]
	private float m_rotationSpeedX = 0.05f;
	[SerializeField]
	private float m_rotationSpeedY = 0.005f;
	[SerializeField]
	private float m_backRotationSpeed = 0.02f;
	[SerializeField]
	private float m_angleAccuracy = 0.01f;
	
	
	private bool m_active = true;
	private bool m_isUseLimitHorizontal;
	private bool m_isUseLimitVertical;
	private bool m_isNeedBackRotation;
	private bool m_isUseVerticalRotation;
	
	private Vector3 m_center;

	private float m_currentAngleX;
	private float m_angleX;
	private float m_deltaAngleX;
	private float m_currentAngleY;
	private float m_angleY;
	

	public override void Init()
	{
        m_input = this.GetComponent<CameraStateControllerFree>();
        m_input.Init();
       	m_center = new Vector3(0.0f, 0.0f, 0.0f);
       	m_active = true;
	} 
	
	public void SetActive(bool value)
	{
		m_active = value;
	}
	
	public void SetCamera(bool isUseLimitHorizontal, bool isNeedBackRotation, bool vertical = false, bool isUseLimitVertical = false)
	{
		m_isUseLimitHorizontal = isUseLimitHorizontal;
		m_isNeedBackRotation = isNeedBackRotation;
		m_currentAngleX = 0;
		m_angleX = 0;
		m_isUseVerticalRotation = vertical;
		m_isUseLimitVertical = isUseLimitVertical;
		m_angleY = 0;
		m_currentAngleY = 0;
	}
	
	public void SetCenter(Vector3 center)
	{
		m_center = center;
	}

	
	private void RotateHorizontal()
	{
		// The step is a fixed fraction of the remaining gap: with target 20, current 0 and speed
		// 0.05, the step is 1 degree, then 0.95, and so on.
		m_deltaAngleX = (m_angleX - m_currentAngleX) * m_rotationSpeedX;
		
		// The limit is symmetric around the start angle, so the default 150 keeps the orbit inside
		// ±75. A step that would reach it is skipped, and input pushing past the limit is thrown
		// away instead of queued.
		if(m_isUseLimitHorizontal && Mathf.Abs(m_currentAngleX + m_deltaAngleX) >= m_limitAngleX * 0.5f)
		{
			m_angleX = m_currentAngleX;
			return;
		}
		
		// The transform turns by the negative of the change applied to m_currentAngleX, and
		// RotateBackHorizontal keeps the same convention, so the transform and the tracked angle
		// stay in step.
		this.transform.RotateAround(m_center, Vector3.up, m_deltaAngleX*-1);
		m_currentAngleX += m_deltaAngleX;
		
		// Without vertical rotation the camera is re-aimed straight at the center. With it, the
		// orientation from RotateAround is kept so the pitch applied in LateTick survives.
		if(!m_isUseVerticalRotation)
		{
			Vector3 relativePos = this.transform.position - m_center;
			this.transform.rotation = Quaternion.LookRotation(-relativePos);
		}		
	}
	
	private void RotateBackHorizontal()
	{
		// Each call removes a fixed share of the offset (default 0.02), so 10 degrees becomes 9.8,
		// then about 9.6. The angle nears zero but does not land on it exactly.
		m_deltaAngleX = m_currentAngleX * m_backRotationSpeed;
		
		this.transform.RotateAround(m_center, Vector3.up, m_deltaAngleX);
		m_currentAngleX -= m_deltaAngleX;
		
		// The target follows the current angle, so input from before the release cannot pull the
		// camera back out once touch resumes.
		m_angleX = m_currentAngleX;
		
		if(!m_isUseVerticalRotation)
		{
			Vector3 relativePos = this.transform.position - m_center;
			this.transform.rotation = Quaternion.LookRotation(-relativePos);
		}		
	}
	
	
	public override void LateTick()
	{
		if(!m_active) return;
		
		m_input.Tick();
		
		// Horizontal
		m_directionOffsetX = m_input.State(CameraStateControllerFree.Action.MoveX) * m_cameraSensitivityX;
        m_angleX -= m_directionOffsetX;	
		
		if(m_isNeedBackRotation)
		{
			if(m_input.IsTouch())
			{
				if(Mathf.Abs(m_currentAngleX - m_angleX) > m_angleAccuracy)
				{
					RotateHorizontal();
				}
			}
			else
			{
				RotateBackHorizontal();
			}
		}
		else
		{
			if(Mathf.Abs(m_currentAngleX - m_angleX) > m_angleAccuracy)
			{
				RotateHorizontal();
			}
		}
         
         
        // Vertical
        if(m_isUseVerticalRotation)
        {
        	m_directionOffsetY = m_input.State(CameraStateControllerFree.Action.MoveY) * m_cameraSensitivityY;
	        m_angleY += m_directionOffsetY;
	
	        if(Mathf.Abs(m_currentAngleY - m_angleY) > m_angleAccuracy)
			{
				// Here the current angle moves by minus delta toward m_angleY, the reverse of the
				// horizontal sign convention.
				float delta = (-m_angleY + m_currentAngleY) *  m_rotationSpeedY;
	        	
	        	if(m_isUseLimitVertical)
	        	{
	        		// The vertical range is asymmetric: by default the current angle may run from
	        		// -35 (m_limitAngleYUp) to 15 (m_limitAngleYDown). The return ends the tick,
	        		// and by then the horizontal part has already run.
	        		if(m_currentAngleY - delta > m_limitAngleYDown || m_currentAngleY - delta < -m_limitAngleYUp)
	        		{
	        			m_angleY = m_currentAngleY;
	        			return;
	        		}
	        	}
	        	
	        	this.transform.Rotate(Vector3.right, -delta);
	        	m_currentAngleY -= delta;	
	        }
        }
	}		
}
