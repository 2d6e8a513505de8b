/*
 * Kolhid head-look that aims the head at the player only when the Kolhid is close in front of the
 * main camera and is not fighting, dead, in frenzy or warming up.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterKolhid))]
public class HeadLookControllerKolhid : HeadLookController
{
  [SerializeField]
  float m_camLookDist = 5.0f;
  [SerializeField]
  float m_camLookAngle = 30.0f;
  CharacterKolhid m_kolhid;

  public override void Init()
  {
    base.Init();
    m_kolhid = GetComponent<CharacterKolhid>();
  }

  public override void Tick()
  {
    base.Tick();


    Character player = SingletonManual<CharacterManager>.Instance.GetPlayer();

    if (player == null)
    {
      return;
    }

    Camera cam = SingletonManual<CameraManager>.Instance.GetMainCamera();
    Vector3 d1 = transform.position - cam.transform.position;
    Vector3 d2 = cam.transform.forward;
    // Both vectors are flattened, so only the horizontal angle and distance count. For example, a
    // Kolhid 6 units away gets no target.
    d1.y = d2.y = 0;
    if (Vector3.Angle(d1.normalized, d2.normalized) > m_camLookAngle || d1.magnitude > m_camLookDist)
    {
      SetTarget(null);
    }
    else if (!m_kolhid.IsFighting() && !m_kolhid.GetHealth().IsDead() && !m_kolhid.StateIsFrenzy() && !m_kolhid.StateIsWarmUp())
    {
      SetTarget(player.GetTransform());
    }
    else
    {
      SetTarget(null);
    }
  }
}
