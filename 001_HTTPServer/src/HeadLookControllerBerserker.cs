/*
 * Makes the berserker's head look at the player only while it is within m_camLookAngle degrees of
 * the main camera's view and within m_camLookDist of the camera, and is neither fighting nor dead;
 * otherwise the head target is cleared.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterBerserker))]
public class HeadLookControllerBerserker : HeadLookController
{
	private CharacterBerserker m_berserker;

	[SerializeField]
	private float m_camLookDist = 8f;

	[SerializeField]
	private float m_camLookAngle = 45f;

	public override void Init()
	{
		base.Init();
		m_berserker = GetComponent<CharacterBerserker>();
	}

	public override void Tick()
	{
		base.Tick();
		CharacterHuman player = SingletonManual<CharacterManager>.Instance.GetPlayer();
		if (!(player == null))
		{
			Camera mainCamera = SingletonManual<CameraManager>.Instance.GetMainCamera();
			Vector3 vector = base.transform.position - mainCamera.transform.position;
			Vector3 forward = mainCamera.transform.forward;
			// The chained assignment zeroes y on both vectors, so the angle and distance checks
			// are horizontal only.
			vector.y = (forward.y = 0f);
			if (Vector3.Angle(vector.normalized, forward.normalized) > m_camLookAngle || vector.magnitude > m_camLookDist)
			{
				SetTarget(null);
			}
			else if (!m_berserker.IsFighting() && !m_berserker.GetHealth().IsDead())
			{
				SetTarget(player.GetTransform());
			}
			else
			{
				SetTarget(null);
			}
		}
	}
}
