/*
 * Each LateTick, circles the tracked character at a steady yaw rate. The view slowly tilts from a
 * point ahead of the character toward its head. The camera is then pulled back by the inherited
 * distance, stopped short of level geometry by a raycast, and given its position, rotation and
 * field of view. It reads m_direction, m_distance, m_levelMask and m_startFov from the base
 * controller and writes m_start, m_cmHeight and m_wlHeight back. Nothing happens while m_character
 * is unset.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraControllerWin : CameraController {
	[SerializeField]
	protected float m_cameraDistance;
	[SerializeField]
	protected float m_targetDistance = 3.0f;
	[SerializeField]
	protected float m_cameraHeight = 1.5f;
	[SerializeField]
	protected float m_targetHeight = 1.0f;
	[SerializeField]
	protected float m_headHeight = 1.8f;
	[SerializeField]
	protected float m_rotVelocity = 40.0f;
	[SerializeField]
	protected float m_lookDownVelocity = 0.1f;

	protected float m_timePassed;
	protected float m_height;

	public CameraControllerWin() {
		base.m_smart = true;
	}

	public override void Init() {
		base.Init();
	}

	public override void DebugDraw() {}

	public override void LateTick() {
		if (!m_character)
			return;
		
		// The yaw keeps growing with time: at the default 40 degrees per second, the camera makes
		// a full circle every 9 seconds.
		m_directionOffsetX += Time.deltaTime * m_rotVelocity;
		Quaternion rot = Quaternion.Euler(0, m_directionOffsetX, 0);

		Vector3 nextDir = rot * m_direction;
		nextDir.y = 0.0f;
		nextDir.Normalize();

		Vector3 curPos = m_character.GetPosition();
		Vector3 targetPoint = curPos + nextDir * m_targetDistance;
		// startPoint lies behind the character and targetPoint ahead of it, both along the same
		// flattened direction.
		Vector3 startPoint = curPos - nextDir * m_cameraDistance;
		nextDir = targetPoint - startPoint;
		nextDir.y = 0.0f;

		targetPoint.y += m_targetHeight;
		startPoint.y += m_cameraHeight;
		Vector3 headTarget = curPos;
		headTarget.y += m_headHeight;

		m_timePassed += Time.deltaTime;
		Quaternion rotDir = Quaternion.LookRotation(targetPoint - startPoint);
		Quaternion headRot = Quaternion.LookRotation(headTarget - startPoint);
		// The blend factor grows with elapsed time, and Slerp clamps it at 1. At 0.1 the view
		// settles fully on the head after 10 seconds.
		Quaternion nextRot = Quaternion.Slerp(rotDir, headRot, m_timePassed * m_lookDownVelocity);
		nextDir = nextRot * Vector3.forward;
		
		Vector3 endPoint = startPoint - nextDir * m_distance;
		
		m_start = startPoint;
		m_cmHeight = m_cameraHeight;
		m_wlHeight = 0.0f;
		
		Vector3 nextTarget = curPos;
		nextTarget.y += m_cmHeight;
		
		Vector3 vector = nextTarget - endPoint;
		Vector3 insurance = nextDir * CameraController.m_insurance;
		
		RaycastHit hit;
		// The ray is cast from the raised point on the character toward the camera. The first
		// level hit replaces endPoint, so geometry does not sit between them.
		if(Physics.Raycast(nextTarget, -vector.normalized, out hit, vector.magnitude, m_levelMask))
		{
			endPoint = hit.point;
		}
		
		// The insurance offset moves the camera forward along its view, back off any surface the
		// ray hit.
		endPoint += insurance;
		
		transform.position = endPoint;
		transform.rotation = nextRot;
		
		camera.fieldOfView = m_startFov;
	}
}
