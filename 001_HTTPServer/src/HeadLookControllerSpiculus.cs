/*
 * Each tick, points the head-look target at the player only when the camera, measured on the
 * ground plane, is within m_camLookDist of this character and faces it within m_camLookAngle, and
 * the boss is not fighting, dead, in lightning or in frenzy. Otherwise it clears the target,
 * except that it returns without changing anything when there is no player.
 */
using UnityEngine;



[RequireComponent(typeof(CharacterSpiculus))]
public class HeadLookControllerSpiculus : HeadLookController
{
	private CharacterSpiculus m_spicul;
	
	[SerializeField] private float m_camLookDist = 5f;
	[SerializeField] private float m_camLookAngle = 30f;
	
	public override void Init()
	{
		base.Init();

		m_spicul = GetComponent<CharacterSpiculus>();
	}
	
	public override void Tick()
	{
		base.Tick();

		Character player = SingletonManual<CharacterManager>.Instance.GetPlayer();
		
		if( player == null ) return;
		
		Camera cam = SingletonManual<CameraManager>.Instance.GetMainCamera();
		
		Vector3 toTarget = (transform.position - cam.transform.position);
		Vector3 camDir = cam.transform.forward;
		
		toTarget.y = camDir.y = 0f;
		
		if( ( Vector3.Angle( toTarget.normalized, camDir.normalized ) > m_camLookAngle )
		    || toTarget.magnitude > m_camLookDist )
		{
			SetTarget(null);
			return;
		}
		
		if(!m_spicul.IsFighting() && !m_spicul.GetHealth().IsDead() && !m_spicul.IsLightning()
          && !m_spicul.StateIsFrenzy() )
		{
			SetTarget(player.GetTransform());
			return;
		}
		
		SetTarget(null);
	}
}
