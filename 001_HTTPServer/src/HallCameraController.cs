/*
 * Moves the hall-of-fame camera between outside, inside, trophy-wall and select-on-wall states,
 * and turns clicks or taps on scene objects into an object-name event. Init must run first to find
 * the named camera and its components. Start then places the camera outside, swaps in the hall
 * ambient light and shadow distance, and stores the level getter; Hide puts the saved lighting
 * back. ChangeState only records the target state, turns raycasting off and raises
 * EventOnCameraTransit, and the camera moves when StartTransit runs. Tick, called each frame,
 * drives whichever camera controller the current state uses, updates pending clicks and notices
 * when the entry animation has finished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class HallCameraController
{
    /// <summary>
    /// Tracks one press on a named object from press to release. It fails when its lifetime runs
    /// out or when the pointer strays too far from where it started. It succeeds only if the ray
    /// from the release point hits an object with the same name.
    /// </summary>
    public class TrophyClicker
    {
        Camera m_camera;
        string m_targetName = string.Empty;
        Vector2 m_startPos = new Vector2();
        Vector2 m_terminateOffset = new Vector2();
        float m_lifeTime;
        float m_currentTime;
        /// <summary>
        /// Finger to follow for touch presses; mouse presses keep the default -1.
        /// </summary>
        int m_touchID = -1;
        
        public bool IsFinished
        {
            set;
            get;
        }
        
        public bool IsSuccess
        {
            set;
            get;
        }

        public string TargetName
        {
            get
            {
                return m_targetName;
            }
        }

        public TrophyClicker()
        { }

        public TrophyClicker(Camera c, Vector2 screenPos, string name, 
                                    Vector2 offset, float lifeTime, int touchID = -1)
        {
            m_camera = c;
            m_startPos = screenPos;
            m_targetName = name;
            m_terminateOffset = offset;
            // The offset arrives as a fraction of the screen and is converted to pixels here; e.g.
            // (0.1, 0.1) on a 1920x1080 screen allows 192 by 108 pixels of drift.
            m_terminateOffset.x *= Screen.width;
            m_terminateOffset.y *= Screen.height;
            m_lifeTime = lifeTime;
            m_currentTime = 0;
            m_touchID = touchID;
        }

        /// <summary>
        /// The lifetime check comes before input, so an expired click ends as a failure even on the
        /// frame it would have been released. With gamepad as the last input nothing else happens,
        /// so such a click can only time out.
        /// </summary>
        public void Tick(float deltaTime)
        {
            m_currentTime += deltaTime;
            if (m_currentTime >= m_lifeTime)
            {
                IsSuccess = false;
                IsFinished = true;
                return;
            }

            switch (SingletonGameObject<CursorController>.Instance.LastInputType)
            {
                case CursorController.InputType.Gamepad:
                    break;
                case CursorController.InputType.MouseKeyboard:
                    TickPC();
                    break;
                case CursorController.InputType.Touch:
                    TickTouch();
                    break;
                default:
                    Assert.Throw("Unknown inputType " + SingletonGameObject<CursorController>.Instance.LastInputType);
                    break;
            }
        }
        void TickPC()
        {
            if (Mathf.Abs(m_startPos.x - Input.mousePosition.x) > m_terminateOffset.x ||
                Mathf.Abs(m_startPos.y - Input.mousePosition.y) > m_terminateOffset.y)
            {
                IsSuccess = false;
                IsFinished = true;
                return;
            }

            // Released without drifting: success only if the ray from the release point hits
            // something whose transform name matches the pressed object's name.
            if (Input.GetMouseButtonUp(0))
            {
                var r = m_camera.ScreenPointToRay(Input.mousePosition);
                var hit = new RaycastHit();
                IsSuccess = Physics.Raycast(r, out hit, float.PositiveInfinity) && 
                                    hit.transform.name == m_targetName;
                IsFinished = true;
            }
        }

        void TickTouch()
        {
            // Only the touch with the stored fingerId is examined; if that finger is absent from
            // Input.touches this frame, nothing changes until the lifetime expires.
            foreach (var touch in Input.touches)
            {
                if (touch.fingerId == m_touchID)
                {
                    if (Mathf.Abs(m_startPos.x - touch.position.x) > m_terminateOffset.x ||
                        Mathf.Abs(m_startPos.y - touch.position.y) > m_terminateOffset.y)
                    {
                        IsSuccess = false;
                        IsFinished = true;
                        return;
                    }

                    if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                    {
                        var r = m_camera.ScreenPointToRay(touch.position);
                        var hit = new RaycastHit();
                        // On a miss IsSuccess is left untouched, which is false for a new clicker.
                        if (Physics.Raycast(r, out hit, float.PositiveInfinity) &&
                            hit.transform.name == m_targetName)
                        {
                            IsSuccess = true;
                        }
                        IsFinished = true;
                        return;
                    }
                    break;
                }
            }
        }
    }

    public Action<string> EventOnRaycast;
    public Action<HallOfFameController.CameraState> EventStateChanged;
    public Action EventOnCameraTransit;

    [SerializeField]
    string m_cameraName = "fe_hall_camera";

    [SerializeField]
    Transform m_insidePoint;
    [SerializeField]
    Transform m_outsidePoint;
    [SerializeField]
    Transform m_trophiesWallPoint;
    [SerializeField]
    Transform m_lookPoint;


    [SerializeField]
    Color m_hallAmbientLight = new Color();
    [SerializeField]
    float m_hallShadowDist = 45f;
    
    /// <summary>
    /// Allowed pointer drift as a fraction of screen width and height, passed to each
    /// TrophyClicker.
    /// </summary>
    [SerializeField]
    Vector2 m_clickTerminateOffset = new Vector2(0.1f, 0.1f);
    /// <summary>
    /// Lifetime of a pending click, in the same units as the delta given to Tick.
    /// </summary>
    [SerializeField]
    float m_clickLifeTime = 5f;

    /// <summary>
    /// Lighting values captured in Start so Hide can restore them.
    /// </summary>
    Color m_baseAmbientLight = new Color();
    float m_baseShadowDist;

    Camera m_camera;

    HallOfFameController.CameraState m_currentState;
    /// <summary>
    /// Set by ChangeState and applied by StartTransit.
    /// </summary>
    HallOfFameController.CameraState m_nextState;

    bool m_isTickRaycast;

    List<TrophyClicker> m_clicks = new List<TrophyClicker>();

    public CameraControllerRotateInPoint TrophyWallCamera
    {
        get
        {
            return m_trophyWallCamera;
        }
    }

    CameraControllerRotateAroundPoint m_cameraController;
    CameraControllerRotateInPoint m_trophyWallCamera;

    Animation m_cameraAnim;
    /// <summary>
    /// Set when the statue clip starts; Tick checks it against IsAnimationPlaying and
    /// OnAnimationEnd clears it, so that method runs once per clip.
    /// </summary>
    bool m_isAnimStarted;

    public bool IsAnimationPlaying
    {
        get
        {
            return m_cameraAnim.isPlaying;
        }
    }

    public bool IsTickRaycast
    {
        get { return m_isTickRaycast; }
        set
        {
            m_isTickRaycast = value;
        }
    }

    /// <summary>
    /// Supplied by Start; reading HallLevel before Start throws, since the delegate is still null.
    /// </summary>
    Func<int> GetHallLevel;


    public int HallLevel
    {
        get
        {
            return GetHallLevel.Invoke();
        }
    }

    /// <summary>
    /// The camera object found by name must carry Camera and both controller components, and its
    /// parent must carry the Animation used for the statue entry clip.
    /// </summary>
    public void Init()
    {
        GameObject cameraGO = GameObject.Find(m_cameraName);
        m_camera = cameraGO.GetComponent<Camera>();
        m_cameraController = cameraGO.GetComponent<CameraControllerRotateAroundPoint>();
        m_cameraController.Init();

        GameObject cameraParent = cameraGO.transform.parent.gameObject;
        m_cameraAnim = cameraParent.GetComponent<Animation>();

        m_trophyWallCamera = cameraGO.GetComponent<CameraControllerRotateInPoint>();
        m_trophyWallCamera.Init();

        m_cameraController.SetCenter(m_lookPoint.position);
    }

    public void Start(Func<int> getLevel)
    {
        m_currentState = HallOfFameController.CameraState.OutsideHall;
        m_camera.transform.position = m_outsidePoint.transform.position;
        m_camera.transform.rotation = m_outsidePoint.transform.rotation;
        m_cameraController.SetCamera(true, true, false, false);
        IsTickRaycast = false;
        m_baseAmbientLight = RenderSettings.ambientLight;
        RenderSettings.ambientLight = m_hallAmbientLight;
        m_baseShadowDist = QualitySettings.shadowDistance;
        QualitySettings.shadowDistance = m_hallShadowDist;

        GetHallLevel = getLevel;

        ActionExt.SafeInvoke(EventStateChanged, m_currentState);
    }

    public void StartTransit()
    {
        switch (m_nextState)
        {
            case HallOfFameController.CameraState.OutsideHall:
                m_camera.transform.position = m_outsidePoint.position;
                m_camera.transform.rotation = m_outsidePoint.rotation;
                m_cameraController.SetCamera(true, true, false, false);
                break;
            case HallOfFameController.CameraState.InsideHall:
                // Entering from outside plays a level-specific clip, e.g. level 3 plays
                // statue_camera_3, with the camera zeroed under its animated parent. The early
                // return leaves the current state as OutsideHall and skips the state event;
                // OnAnimationEnd does both once the clip stops.
                if (m_currentState == HallOfFameController.CameraState.OutsideHall)
                {
                    m_camera.transform.localPosition = Vector3.zero;
                    m_camera.transform.localRotation = Quaternion.Euler(0, -90, 0);

                    var animClip = m_cameraAnim.GetClip("statue_camera_" + HallLevel);
                    m_cameraAnim.Play(animClip.name);
                    m_isAnimStarted = true;
                    m_cameraController.SetActive(false);
                    return;
                }
                else if (m_currentState == HallOfFameController.CameraState.TrophiesWall ||
                        m_currentState == HallOfFameController.CameraState.SelectOnTrophiesWall)
                {
                    // Returning from the wall snaps straight to the inside point with no
                    // animation. If the current state is already InsideHall, neither branch runs:
                    // the camera stays put and raycasting stays off, since ChangeState cleared it.
                    m_camera.transform.position = m_insidePoint.position;
                    m_camera.transform.rotation = m_insidePoint.rotation;
                    m_cameraController.SetCamera(false, false, true, true);
                    IsTickRaycast = true;
                }
                break;
            // Both wall states share one viewpoint and reset the wall camera. Raycasting is
            // re-enabled here, while the outside case leaves it off.
            case HallOfFameController.CameraState.TrophiesWall:
            case HallOfFameController.CameraState.SelectOnTrophiesWall:
                m_camera.transform.position = m_trophiesWallPoint.position;
                m_camera.transform.rotation = m_trophiesWallPoint.rotation;
                m_trophyWallCamera.ResetCamera();
                IsTickRaycast = true;
                break;
            default:
                Assert.Throw("Unknown camera position : " + m_nextState);
                break;
        }

        m_currentState = m_nextState;
        ActionExt.SafeInvoke(EventStateChanged, m_currentState);
    }

    /// <summary>
    /// Finishes the outside-to-inside move that StartTransit began: it enables the orbit controller
    /// and raycasting and announces InsideHall.
    /// </summary>
    void OnAnimationEnd()
    {
        m_isAnimStarted = false;
        m_currentState = HallOfFameController.CameraState.InsideHall;
        m_cameraController.SetCamera(false, false, true, true);
        m_cameraController.SetActive(true);
        IsTickRaycast = true;
        ActionExt.SafeInvoke(EventStateChanged, m_currentState);
    }

    public void Tick(float delta)
    {
        switch (m_currentState)
        {
            case HallOfFameController.CameraState.InsideHall:
            case HallOfFameController.CameraState.OutsideHall:
                m_cameraController.LateTick();
                break;
            case HallOfFameController.CameraState.TrophiesWall:
            case HallOfFameController.CameraState.SelectOnTrophiesWall:
                m_trophyWallCamera.LateTick();
                break;
            default:
                break;
        }

        if (m_isTickRaycast)
            TickRaycast(delta);

        if (m_isAnimStarted && !IsAnimationPlaying)
            OnAnimationEnd();
    }

    /// <summary>
    /// New clickers start from touches that began this frame and, when the last input was mouse and
    /// keyboard, from a left-button press. Only presses whose ray hits something are tracked, keyed
    /// by the hit object's name.
    /// </summary>
    void TickRaycast(float deltaTime)
    {
        foreach (var touch in Input.touches)
        {
            if (touch.phase == TouchPhase.Began)
            {
                Ray r = m_camera.ScreenPointToRay(touch.position);
                RaycastHit hit = new RaycastHit();
                if (Physics.Raycast(r, out hit, Mathf.Infinity))
                {
                    TrophyClicker click = new TrophyClicker(m_camera, touch.position, hit.transform.name,
                            m_clickTerminateOffset, m_clickLifeTime, touch.fingerId);
                    m_clicks.Add(click);
                }
            }
        }

        if (SingletonGameObject<CursorController>.Instance.LastInputType == CursorController.InputType.MouseKeyboard &&
            Input.GetMouseButtonDown(0))
        {
            Ray r = m_camera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit = new RaycastHit();
            if (Physics.Raycast(r, out hit, Mathf.Infinity))
            {
                TrophyClicker click = new TrophyClicker(m_camera, Input.mousePosition, hit.transform.name,
                        m_clickTerminateOffset, m_clickLifeTime);
                m_clicks.Add(click);
            }
        }

        m_clicks.ForEach((c) =>
        {
            c.Tick(deltaTime);
        });

        // At most one EventOnRaycast per frame: the first finished, successful clicker in list
        // order wins. The removal below then discards it together with every other finished
        // clicker, successful or not.
        foreach (var click in m_clicks)
        {
            if (click.IsFinished && click.IsSuccess)
            {
                ActionExt.SafeInvoke<string>(EventOnRaycast, click.TargetName);
                break;
            }
        }

        m_clicks.RemoveAll((click) => 
        { 
            return click.IsFinished; 
        });
    }

    /// <summary>
    /// Raycasting stays off until StartTransit or OnAnimationEnd turns it back on for the inside
    /// and wall states.
    /// </summary>
    public void ChangeState(HallOfFameController.CameraState state)
    {
        IsTickRaycast = false;
        m_nextState = state;
        ActionExt.SafeInvoke(EventOnCameraTransit);
    }

    public HallOfFameController.CameraState GetState()
    {
        return m_currentState;
    }

    /// <summary>
    /// Restores the lighting saved by Start and parks the camera at the outside point; the stored
    /// state is not changed.
    /// </summary>
    public void Hide()
    {
        m_camera.transform.position = m_outsidePoint.transform.position;
        m_camera.transform.rotation = m_outsidePoint.transform.rotation;
        RenderSettings.ambientLight = m_baseAmbientLight;
        QualitySettings.shadowDistance = m_baseShadowDist;
    }
}
