/*
 * Owns the scene's cameras and a fixed set of camera effects, chooses which camera is active, and
 * moves to a new camera through a dedicated lerp camera. Init must run after CharacterManager has
 * a player, because every camera controller is bound to that player. It must also run before
 * SetCamera, FinishCameraEffectsAll or LateTick, which depend on the lerp controller and the
 * filled effect array. PlayCameraEffect restarts single serialized effects against the current
 * main camera. Each frame, LateTick has the main camera's controller update and then apply all
 * effects.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

[System.Serializable]
public class CameraManager : SingletonManual<CameraManager>
{
    [SerializeField]
    protected CameraEffectFovUp     m_superStart;
    [SerializeField]
    protected CameraEffectFovDown   m_superEnd;
    [SerializeField]
    protected CameraEffectAngle     m_hitLeft;
    [SerializeField]
    protected CameraEffectAngle     m_hitRight;
    [SerializeField]
    protected CameraEffectAngle     m_hitUp;
    [SerializeField]
    protected CameraEffectAngle     m_hitDown;
    [SerializeField]
    protected CameraEffectAngle     m_attackLeft;
    [SerializeField]
    protected CameraEffectAngle     m_attackRight;
    [SerializeField]
    protected CameraEffectAngle     m_attackUp;
    [SerializeField]
    protected CameraEffectAngle     m_attackDown;
    [SerializeField]
    protected CameraEffectRand      m_fallDown;
    [SerializeField]
    protected CameraEffectJolt      m_stun;
    [SerializeField]
    protected CameraEffectAngle     m_dodgeLeft;
    [SerializeField]
    protected CameraEffectAngle     m_dodgeRight;
    [SerializeField]
    protected CameraEffectRand      m_blockLeft;
    [SerializeField]
    protected CameraEffectRand      m_blockRight;
    [SerializeField]
    protected CameraEffectRand      m_blockUp;
    [SerializeField]
    protected CameraEffectRand      m_blockDown;
    [SerializeField]
    protected CameraEffectOperator  m_qte;

    [SerializeField]
    protected CameraEffect.Type m_runEffect = CameraEffect.Type.Number;

    /// <summary>
    /// The main camera and its two controllers are set together in SetMainCamera, which clears all
    /// three before picking the new camera.
    /// </summary>
    protected Camera                    m_mainCamera;
    protected CameraController          m_mainCameraController;
    protected CameraStateController     m_mainCameraStateController;
    protected CameraControllerLerp      m_lerpCameraController;

    /// <summary>
    /// Init fills this array with the 19 serialized effects in a fixed order, so ApplyEffects and
    /// FinishCameraEffectsAll can walk every effect without the switch. Its size must match the
    /// number of assignments in Init.
    /// </summary>
    protected CameraEffect[] m_effects = new CameraEffect[19];
    protected List<Camera> m_cameras = new List<Camera>();

    /// <summary>
    /// Every camera in the scene is expected to carry a CameraController; each one is bound to the
    /// player, initialised, reset and registered. Cameras named "CameraNeutral" and "CameraLerp"
    /// must be among them, since GetCamera asserts when a name is missing.
    /// </summary>
    public void Init()
    {
        List<Camera> camerasInScene = Utils.GetAllComponentsInScene<Camera>();
        foreach (Camera camera in camerasInScene)
        {
            CameraController cameraController = camera.GetComponent<CameraController>();
            cameraController.SetCharacter(SingletonManual<CharacterManager>.Instance.GetPlayer());
            cameraController.Init();
            cameraController.ResetControls();

            m_cameras.Add(camera);
        }

        Camera defaultCamera = GetCamera("CameraNeutral");
        // Making CameraNeutral the main camera also switches every other registered camera off,
        // CameraLerp included.
        SetMainCamera(defaultCamera, true);

        Camera lerp = GetCamera("CameraLerp");
        m_lerpCameraController = lerp.GetComponent<CameraControllerLerp>();

        m_effects[0] = m_superStart;
        m_effects[1] = m_superEnd;
        m_effects[2] = m_hitLeft;
        m_effects[3] = m_hitRight;
        m_effects[4] = m_hitUp;
        m_effects[5] = m_hitDown;
        m_effects[6] = m_attackLeft;
        m_effects[7] = m_attackRight;
        m_effects[8] = m_attackUp;
        m_effects[9] = m_attackDown;
        m_effects[10] = m_fallDown;
        m_effects[11] = m_stun;
        m_effects[12] = m_dodgeLeft;
        m_effects[13] = m_dodgeRight;
        m_effects[14] = m_blockLeft;
        m_effects[15] = m_blockRight;
        m_effects[16] = m_blockUp;
        m_effects[17] = m_blockDown;
        m_effects[18] = m_qte;
    }

    public void DeInit()
    {
    }

    /// <summary>
    /// Prepares a camera added after Init in the same way as Init does, but leaves it switched off
    /// until SetMainCamera picks it.
    /// </summary>
    public void AddCamera(Camera c)
    {
        CameraController cameraController = c.GetComponent<CameraController>();
        cameraController.SetCharacter(SingletonManual<CharacterManager>.Instance.GetPlayer());
        cameraController.Init();
        cameraController.ResetControls();

        m_cameras.Add(c);
        c.gameObject.SetActive(false);
    }

    public List<Camera> GetCameras()
    {
        return m_cameras;
    }

    public Camera GetMainCamera()
    {
        return m_mainCamera;
    }

    /// <summary>
    /// Deactivation callbacks run on the old controllers before any GameObject is toggled. Only the
    /// given camera may stay on, and only when active is true. The main camera is then whichever
    /// registered camera is active in the hierarchy, the last one if several are. OnActivate is
    /// then called on its controller, so at least one camera must end up active.
    /// </summary>
    public void SetMainCamera(Camera camera, bool active)
    {
        if (m_mainCameraController)
        {
            m_mainCameraController.OnDeactivate();
        }
        if (m_mainCameraStateController)
        {
            m_mainCameraStateController.OnDeactivate();
        }

        m_mainCamera = null;
        m_mainCameraController = null;
        m_mainCameraStateController = null;
        foreach (Camera c in m_cameras)
        {
            c.gameObject.SetActive(c == camera ? active : false);
            if (Helper.activeInHierarchy(c.gameObject))
            {
                m_mainCamera = c;
                m_mainCameraController = c.GetComponent<CameraController>();
                m_mainCameraStateController = c.GetComponent<CameraStateController>();
            }
        }

        m_mainCameraController.OnActivate();
        if (m_mainCameraStateController)
        {
            m_mainCameraStateController.OnActivate();
        }

        // change audio listener
        AudioListener audioListener = m_mainCamera.GetComponent<AudioListener>();
        // The player's AudioListener is enabled only when the new main camera has none of its own.
        SingletonManual<CharacterManager>.Instance.GetPlayer().GetComponent<AudioListener>().enabled = (audioListener == null);
    }

    /// <summary>
    /// A linear search by GameObject name. A missing name goes through Assert.Throw and yields
    /// null, which SetCamera(string) treats as nothing to do.
    /// </summary>
    public Camera GetCamera(string name)
    {
        foreach (Camera c in m_cameras)
        {
            if (c.gameObject.name == name)
            {
                return c;
            }
        }

        Assert.Throw("Camera '" + name + "' not found !!!");
		return null;
    }

    public void SetCamera(string name, bool force = false)
    {
        Camera camera = GetCamera(name);

        if (camera == null)
        {
            return;
        }

        SetCamera(camera, force);
    }

    /// <summary>
    /// Moving to a camera whose controller is not smart first finishes every running effect. The
    /// change itself goes to the lerp controller, which moves from the current main camera to the
    /// target; force is passed on unchanged.
    /// </summary>
    public void SetCamera(Camera camera, bool force)
    {
        if (!camera.GetComponent<CameraController>().IsSmart())
        {
            FinishCameraEffectsAll();
        }

        m_lerpCameraController.Lerp(GetMainCamera(), camera, force);
    }

    /// <summary>
    /// An effect restarts from the current main camera only once its last run has finished, so a
    /// trigger during a run is ignored. SuperStart and SuperEnd cut each other off: starting one
    /// finishes the other. Any type not listed here reaches Assert.Throw.
    /// </summary>
    public void PlayCameraEffect(CameraEffect.Type type)
    {
        switch (type)
        {
            case CameraEffect.Type.SuperStart:      if (m_superStart.IsFinished()) { m_superEnd.Finish();       m_superStart.Reset(GetMainCamera()); } break;
            case CameraEffect.Type.SuperEnd:        if (m_superEnd.IsFinished()) { m_superStart.Finish();     m_superEnd.Reset(GetMainCamera()); } break;
            case CameraEffect.Type.HitLeft:         if (m_hitLeft.IsFinished()) { m_hitLeft.Reset(GetMainCamera()); } break;
            case CameraEffect.Type.HitRight:        if (m_hitRight.IsFinished()) { m_hitRight.Reset(GetMainCamera()); } break;
            case CameraEffect.Type.HitUp:           if (m_hitUp.IsFinished()) { m_hitUp.Reset(GetMainCamera()); } break;
            case CameraEffect.Type.HitDown:         if (m_hitDown.IsFinished()) { m_hitDown.Reset(GetMainCamera()); } break;
            case CameraEffect.Type.AttackLeft:      if (m_attackLeft.IsFinished()) { m_attackLeft.Reset(GetMainCamera()); } break;
            case CameraEffect.Type.AttackRight:     if (m_attackRight.IsFinished()) { m_attackRight.Reset(GetMainCamera()); } break;
            case CameraEffect.Type.AttackUp:        if (m_attackUp.IsFinished()) { m_attackUp.Reset(GetMainCamera()); } break;
            case CameraEffect.Type.AttackDown:      if (m_attackDown.IsFinished()) { m_attackDown.Reset(GetMainCamera()); } break;
            case CameraEffect.Type.FallDown:        if (m_fallDown.IsFinished()) { m_fallDown.Reset(GetMainCamera()); } break;
            case CameraEffect.Type.Stun:            if (m_stun.IsFinished()) { m_stun.Reset(GetMainCamera()); } break;
            case CameraEffect.Type.DodgeLeft:       if (m_dodgeLeft.IsFinished()) { m_dodgeLeft.Reset(GetMainCamera()); } break;
            case CameraEffect.Type.DodgeRight:      if (m_dodgeRight.IsFinished()) { m_dodgeRight.Reset(GetMainCamera()); } break;
            case CameraEffect.Type.BlockLeft:       if (m_blockLeft.IsFinished()) { m_blockLeft.Reset(GetMainCamera()); } break;
            case CameraEffect.Type.BlockRight:      if (m_blockRight.IsFinished()) { m_blockRight.Reset(GetMainCamera()); } break;
            case CameraEffect.Type.BlockUp:         if (m_blockUp.IsFinished()) { m_blockUp.Reset(GetMainCamera()); } break;
            case CameraEffect.Type.BlockDown:       if (m_blockDown.IsFinished()) { m_blockDown.Reset(GetMainCamera()); } break;
            case CameraEffect.Type.Qte:             if (m_qte.IsFinished()) { m_qte.Reset(GetMainCamera()); } break;

            default:    Assert.Throw(string.Format("Unknown camera effect type '{0}'", type)); break;
        }
    }

    /// <summary>
    /// Only the QTE effect can be ended early by type; every other type is ignored here and runs
    /// until it ends or FinishCameraEffectsAll is called.
    /// </summary>
    public void FinishCameraEffect(CameraEffect.Type type)
    {
        switch (type)
        {
            case CameraEffect.Type.Qte: m_qte.Finish(); break;

            default: break;
        }
    }

    /// <summary>
    /// Calls Finish on all 19 slots, so Init must have filled m_effects first.
    /// </summary>
    public void FinishCameraEffectsAll()
    {
        for (int i = 0; i < m_effects.Length; ++i)
        {
            m_effects[i].Finish();
        }
    }

    public void Tick()
    {
    }

    [Conditional("UNITY_EDITOR")]
    public void DebugDraw()
    {
    }

    /// <summary>
    /// The controller's own LateTick runs before ApplyEffects adds the whole effect array on top.
    /// </summary>
    public void LateTick()
    {
        m_mainCameraController.LateTick();
        m_mainCameraController.ApplyEffects(m_effects);
    }

    /// <summary>
    /// Builds the ground-plane vector from the object to the player and compares it with the
    /// flattened camera forward. It returns true when that vector lies within 45 degrees of the
    /// view direction and is longer than 2 units. Example: with forward (0,0,1) and the player at z
    /// 5, an object at z 2 gives (0,0,3), angle 0 and length 3, so true. An object at z 4 gives
    /// length 1, so false.
    /// </summary>
    public bool ObjectIsInvisible(Vector3 objectPos)
    {
        Vector3 lion2Champion = SingletonManual<CharacterManager>.Instance.GetPlayer().GetPosition() - objectPos;
        Vector3 cameraForward = GetMainCamera().transform.forward;
        // Zeroing y on both vectors measures the angle and the distance on the ground plane only.
        lion2Champion.y = cameraForward.y = 0.0f;
        if (Vector3.Angle(lion2Champion.normalized, cameraForward.normalized) < 45.0f && lion2Champion.magnitude > 2.0f) { return true; }

        return false;
    }
}
