using UnityEngine;

// This class orients player to the camera when there is no combat
[RequireComponent(typeof(CharacterDruid))]
public class HeadLookControllerDruid: HeadLookController
{
    // ---------------------------
    // Methods
    //
    // PUBLIC

    // Inits
    public override void Init()
    {
        // Base
        base.Init();
		
		// Get
        m_druid = GetComponent<CharacterDruid>();
    }

    // Update view focus
    public override void Tick()
    {
		// Base
        base.Tick();

        // Get player
        Character player = SingletonManual<CharacterManager>.Instance.GetPlayer();
        if (player == null)
            return;

        // Get camera
        Camera cam = SingletonManual<CameraManager>.Instance.GetMainCamera();

        // Get out of angle
        Vector3 d1 = transform.position - cam.transform.position;
        // Distance and angle are measured flat on the XZ plane after clearing y.
        Vector3 d2 = cam.transform.forward;
        d1.y = d2.y = 0.0f;
		
        // Beyond 45 degrees off the camera's forward or 8 units away, the head-look target is
        // cleared.
        if (Vector3.Angle(d1.normalized, d2.normalized) > m_camLookAngle || d1.magnitude > m_camLookDist)
        {
            SetTarget(null);
            return;
        }

        // Set target
        if (!m_druid.IsFighting() && !m_druid.StateIsCastHealing() && !m_druid.StateIsCastSpeed() && !m_druid.GetHealth().IsDead())
            SetTarget(player.GetTransform());
        else
            SetTarget(null);
    }
    
    // ---------------------------
    // Data
    //
    // SERIALIZABLE

    // Print
    [SerializeField] private float m_camLookDist = 8.0f;
    [SerializeField] private float m_camLookAngle = 45.0f;

	// PRIVATE
    private CharacterDruid m_druid = null;
}
