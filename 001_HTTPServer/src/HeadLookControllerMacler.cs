/*
 * Points the merchant's head at the player only while the merchant is near the main camera and in
 * front of it. Distance and angle are measured on the horizontal plane; otherwise the look target
 * is cleared.
 */
using UnityEngine;

public class HeadLookControllerMacler : HeadLookController
{
    private float m_camLookDist = 8f;
    [SerializeField]
    private float m_camLookAngle = 45f;

    public override void Init()
    {
        base.Init();
    }    

    public override void Tick()
    {
        base.Tick();

        Character player = SingletonManual<CharacterManager>.Instance.GetPlayer();
        if (player == null)
            return;

        Camera cam = SingletonManual<CameraManager>.Instance.GetMainCamera();

        Vector3 camToMacler = this.transform.position - cam.transform.position;
        Vector3 camFwd = cam.transform.forward;        
        // Zeroing y compares directions in the XZ plane only: with the defaults, 30° off-axis at 5
        // units looks at the player, while 50° or 9 units clears the target.
        camToMacler.y = camFwd.y = 0f;
        
        if (Vector3.Angle(camToMacler.normalized, camFwd.normalized) > m_camLookAngle || camToMacler.magnitude > m_camLookDist)
            base.SetTarget(null);
        else base.SetTarget(player.GetTransform());
    }
}
