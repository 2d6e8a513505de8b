/*
 * Drives the character shown on a menu screen. It decides which hand each equipped weapon goes to,
 * builds a copy of each weapon's mesh under a named bone, derives an arming type from the two
 * hands and plays the matching animation clip, and lets the player spin the model around its
 * vertical axis. Init must run before the other calls, because it fills the clip table and sets up
 * the mesh controller. Each frame, Update reads one input source into a per-frame rotation delta,
 * lets any release velocity decay, applies the rotation and ticks the head-look controller, whose
 * LateTick follows in LateUpdate.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterFrontend : MonoBehaviour
{
    /// <summary>
    /// Degrees of yaw per unit of drag, where one unit is a full screen width; dragging 0.1 of the
    /// width in one frame turns the model 35 degrees.
    /// </summary>
    [SerializeField] private float m_slideSensitivity = 350.0f;

    /// <summary>
    /// Bottom-left and top-right corners of the drag zone, as fractions of screen width and height;
    /// see IsSlideZone.
    /// </summary>
    [SerializeField] private Vector2 m_leftSlideZone  = new Vector2(0.0f, 0.0f);
    [SerializeField] private Vector2 m_rightSlideZone = new Vector2(0.3f, 0.5f);

    [SerializeField] private Armor m_armor;
    [SerializeField] private Helmet m_helmet;

    /// <summary>
    /// m_kineticImpuls scales the last drag into a release velocity, and m_kineticDamper is how
    /// much that velocity loses per second.
    /// </summary>
    [SerializeField] private float m_kineticImpuls = 0.7f;
    [SerializeField] private float m_kineticDamper = 0.15f;

    /// <summary>
    /// Model positions for narrow screens and for wide ones (aspect ratio at least 1.6), picked
    /// once in Init.
    /// </summary>
    [SerializeField] private Vector3 m_position = Vector3.zero;
    [SerializeField] private Vector3 m_widePositon = Vector3.zero;

    /// <summary>
    /// Alternate positions that SetPositionsForFree copies over the two above.
    /// </summary>
    [SerializeField] private Vector3 m_positionFree = Vector3.zero;
    [SerializeField] private Vector3 m_widePositonFree = Vector3.zero;

    [SerializeField] private bool m_slideZone = false;

    [SerializeField] private HeadLookControllerFrontend m_headLookController = null;

    /// <summary>
    /// Scale from gamepad axis value to per-frame delta; a full deflection of 1 gives 0.015, which
    /// Update turns into 5.25 degrees.
    /// </summary>
    [SerializeField] private float m_gamePadSensitivity = 0.015f;

    /// <summary>
    /// Animation clip name per arming type, filled in Init. Number, the starting value of
    /// m_currentArmingType, has no entry, so UpdateArmingType must run before PlayAnimation.
    /// </summary>
    private Dictionary<CharacterHuman.ArmingType, string> m_weaponAnimation = new Dictionary<CharacterHuman.ArmingType, string>();
    private CharacterHuman.ArmingType m_currentArmingType = CharacterHuman.ArmingType.Number;

    /// <summary>
    /// Weapons currently held, as passed to AttachWeapon; every hand lookup below compares them by
    /// reference.
    /// </summary>
    private Weapon m_leftHand;
    private Weapon m_rightHand;

    /// <summary>
    /// Mesh copies built by UpdateWeaponRender for each hand; destroyed whenever that hand is
    /// emptied.
    /// </summary>
    private GameObject m_leftRender;
    private GameObject m_rightRender;

    private Vector2 m_prevMousePosition = Vector2.zero;

    private bool m_visible = false;

    /// <summary>
    /// m_charSlideMouse marks a mouse drag in progress, and m_charSlideTouchID is the finger being
    /// tracked, or -1 for none.
    /// </summary>
    private bool m_charSlideMouse = false;
    private int  m_charSlideTouchID = -1;

    /// <summary>
    /// m_charVelocity is the speed left after a drag is released, in screen widths per frame.
    /// m_charDeltaPos is the rotation input for the current frame, and Update zeroes it after
    /// applying it.
    /// </summary>
    private float m_charVelocity = 0.0f;
    private float m_charDeltaPos = 0.0f;

    CharacterMeshControllerHuman m_meshController = new CharacterMeshControllerHuman();

    private bool m_inited = false;

    /// <summary>
    /// Derives the arming type from the right hand first, then the left, with Number standing for
    /// an empty hand. For example, a sword on the right with a shield on the left gives
    /// SwordShield, and an empty right hand with a shield on the left gives Shield.
    /// </summary>
    public void UpdateArmingType()
    {
        Weapon.Type left = (m_leftHand != null) ? m_leftHand.GetWeaponType() : Weapon.Type.Number;
        Weapon.Type right = (m_rightHand != null) ? m_rightHand.GetWeaponType() : Weapon.Type.Number;

        switch (right)
        {
            case Weapon.Type.Mace:
                m_currentArmingType = 
                    (left == Weapon.Type.Shield) ? 
                    CharacterHuman.ArmingType.MaceShield 
                    : CharacterHuman.ArmingType.Mace;
                break;
            // A spear sets Spear whatever the left hand holds; AttachWeapon empties both hands
            // before placing one.
            case Weapon.Type.Spear:
                m_currentArmingType = CharacterHuman.ArmingType.Spear;
                break;
            case Weapon.Type.Sword:
                if (left == Weapon.Type.Sword)
                {
                    m_currentArmingType = CharacterHuman.ArmingType.SwordSword;
                }
                else
                {
                    m_currentArmingType = 
                        (left == Weapon.Type.Shield) ? 
                        CharacterHuman.ArmingType.SwordShield 
                        : CharacterHuman.ArmingType.Sword;
                }
                break;
            // A shield is only valid in the left hand, so finding one on the right is asserted
            // against.
            case Weapon.Type.Shield:
                Assert.Throw("Shield must be in left hand!");
                break;
            case Weapon.Type.Number:
                if (left == Weapon.Type.Shield)
                {
                    m_currentArmingType = CharacterHuman.ArmingType.Shield;
                }
                else
                {
                    m_currentArmingType = CharacterHuman.ArmingType.Handfight;
                }
                break;
            default:
                Assert.Throw("Unknown weapon type " + right);
                break;
        }
    }

    /// <summary>
    /// Picks the model position from the aspect ratio: 1920x1080 gives 1.78 and the wide position,
    /// while 1024x768 gives 1.33 and the normal one.
    /// </summary>
    public void Init()
    {
        float width = (float)Screen.width / Screen.height;
        if(width >= 1.6f)
        {
            transform.position = m_widePositon;            
        }
        else
        {
            transform.position = m_position;
        }

        m_weaponAnimation[CharacterHuman.ArmingType.Handfight] = "Handfight";
        m_weaponAnimation[CharacterHuman.ArmingType.Mace] = "Mace";
        // MaceShield and SwordShield share the same clip.
        m_weaponAnimation[CharacterHuman.ArmingType.MaceShield] = "Sword_Shield";
        m_weaponAnimation[CharacterHuman.ArmingType.Shield] = "Shield";
        m_weaponAnimation[CharacterHuman.ArmingType.Spear] = "Spear";
        m_weaponAnimation[CharacterHuman.ArmingType.Sword] = "Sword";
        m_weaponAnimation[CharacterHuman.ArmingType.SwordShield] = "Sword_Shield";
        m_weaponAnimation[CharacterHuman.ArmingType.SwordSword] = "Swords";

        // m_inited lets DeInit run the mesh controller's teardown at most once per Init, even when
        // DeInit is called twice.
        m_meshController.Init(this);
        m_inited = true;
    }

    public void DeInit()
    {
        if (m_inited)
        {
            m_meshController.DeInit();
            m_inited = false;
        }
    }

    /// <summary>
    /// Tests a screen point against the drag zone scaled to the current screen, with strict bounds.
    /// With the default corners on a 1920x1080 screen, x must lie in (0, 576) and y in (0, 540),
    /// measured from the bottom-left as Unity's mouse and touch positions are.
    /// </summary>
    bool IsSlideZone(Vector2 pos)
    {
        if (pos.x > Screen.width  * m_leftSlideZone.x && pos.x < Screen.width  * m_rightSlideZone.x &&
            pos.y > Screen.height  * m_leftSlideZone.y && pos.y < Screen.height  * m_rightSlideZone.y)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Places a weapon by type and evicts whatever it can't share the hands with, then builds its
    /// render, reorders dual swords and refreshes the arming type. Evictions use the private
    /// overload, so nothing is reshuffled mid-placement.
    /// </summary>
    public void AttachWeapon(Weapon weapon)
    {
        switch(weapon.GetWeaponType())
        {
            case Weapon.Type.Spear:
                {
                    // A spear takes both hands, so any shield or second weapon is dropped too.
                    DetachWeapon(m_leftHand, false);
                    DetachWeapon(m_rightHand, false);
                    m_rightHand = weapon;
                    break;
                }
            case Weapon.Type.Sword:
                {
                    // A second sword goes to the left hand only when the right already holds a
                    // sword and the left is empty or holds a sword. With a shield on the left, the
                    // right-hand sword is replaced instead.
                    if (m_rightHand != null && m_rightHand.IsSword())
                    {
                        if (m_leftHand == null || m_leftHand.IsSword())
                        {
                            DetachWeapon(m_leftHand, false);
                            m_leftHand = weapon;
                        }
                        else
                        {
                            DetachWeapon(m_rightHand, false);
                            m_rightHand = weapon;
                        }
                    }
                    else
                    {
                        DetachWeapon(m_rightHand, false);
                        m_rightHand = weapon;
                    }
                    break;
                }
            case Weapon.Type.Mace:
                {
                    // A mace can't be paired with a left-hand sword, but a shield on the left
                    // stays.
                    if (m_leftHand != null && m_leftHand.IsSword())
                    {
                        DetachWeapon(m_leftHand, false);
                    }
                    DetachWeapon(m_rightHand, false);
                    m_rightHand = weapon;
                    break;
                }
            case Weapon.Type.Shield:
                {
                    // A spear occupies both hands, so adding a shield drops it.
                    if (m_rightHand != null && m_rightHand.IsSpear())
                    {
                        DetachWeapon(m_rightHand, false);
                    }
                    DetachWeapon(m_leftHand, false);
                    m_leftHand = weapon;
                    break;
                }
            case Weapon.Type.Handfight:
            default:
                {
                    Assert.Throw("Logic error!");
                    break;
                }
        }
        // The comparison tells which hand just received the weapon, so only that hand's render is
        // built.
        UpdateWeaponRender(m_rightHand == weapon);
        NormalizeSwords();
        UpdateArmingType();
    }

    /// <summary>
    /// Public removal also moves a left-hand sword into the emptied right hand and recomputes the
    /// arming type.
    /// </summary>
    public void DetachWeapon(Weapon weapon)
    {
        DetachWeapon(weapon, true);
    }

    /// <summary>
    /// noFreeHand true gives the public behavior. AttachWeapon passes false because it recomputes
    /// the arming type itself after placing the new weapon.
    /// </summary>
    private void DetachWeapon(Weapon weapon, bool noFreeHand)
    {
        if (weapon == null)
        {
            return;
        }

        if (m_rightHand == weapon)
        {
            Destroy(m_rightRender);
            m_rightRender = null;
            m_rightHand = null;
            // Detaching the left sword and attaching it again sends it to the now-empty right
            // hand, because AttachWeapon puts a sword on the right whenever the right has none.
            if (noFreeHand && m_leftHand != null && m_leftHand.IsSword())
            {
                Weapon temp = m_leftHand;
                DetachWeapon(temp);
                AttachWeapon(temp);
            }
        }
        else if (m_leftHand == weapon)
        {
            Destroy(m_leftRender);
            m_leftRender = null;
            m_leftHand = null;
        }
        else
        {
            Assert.Throw("You try detach wrong weapon " + weapon.name);
        }

        if (noFreeHand)
        {
            UpdateArmingType();
        }
    }

    public CharacterHuman.ArmingType GetArmingType()
    {
        return m_currentArmingType;
    }

    public Weapon GetRightHand()
    {
        return m_rightHand;
    }

    public Weapon GetLeftHand()
    {
        return m_leftHand;
    }
    
    /// <summary>
    /// Builds a render object for one hand. The parent bone is found by a tag name chosen from the
    /// hand and the weapon type, and the mesh, material, local rotation and position are copied
    /// from the weapon's child named render.
    /// </summary>
    public void UpdateWeaponRender(bool rightHand)
    {
        string parentTag = string.Empty;
        Weapon target;

        if (rightHand)
        {
            target = m_rightHand;
            switch (target.GetWeaponType())
            {
                case Weapon.Type.Spear:
                    {
                        parentTag = "tag_spear";
                        break;
                    }
                case Weapon.Type.Sword:
                    {
                        parentTag = "tag_sword";
                        break;
                    }
                case Weapon.Type.Mace:
                    {
                        parentTag = "tag_mace";
                        break;
                    }
                default:
                    {
                        Assert.Throw("Unknown weapon type " + target.GetWeaponType());
                        break;
                    }

            }

        }
        else
        {
            target = m_leftHand;
            switch (target.GetWeaponType())
            {
                case Weapon.Type.Sword:
                    {
                        parentTag = "tag_sword_left_hand";
                        break;
                    }
                case Weapon.Type.Shield:
                    {
                        parentTag = "tag_shield";
                        break;
                    }
                default:
                    {
                        Assert.Throw("Unknown weapon type " + target.GetWeaponType());
                        break;
                    }

            }
        }

        Transform parent = transform.FindChildRecursive(parentTag);

        GameObject render = new GameObject();
        render.name = target.name;
		Transform t = target.transform.FindChildRecursive("render");
        Material m = t.GetComponent<MeshRenderer>().sharedMaterial;
        MeshRenderer meshR = render.AddComponent<MeshRenderer>();
        meshR.sharedMaterial = m;
        Renderer[] renderers = render.GetComponents<Renderer>();
        SingletonGameObject<QualityManager>.Instance.ApplyDynamicHighMaterialQuality(renderers);
        
        MeshFilter meshF = render.AddComponent<MeshFilter>();
        // Reading material gives this renderer its own material instance, so the outline width is
        // set without touching the shared material.
        if (meshR.material.HasProperty("_Outline"))
        {
            meshR.material.SetFloat("_Outline", 0.002f);
        }

        // Starts hidden. The manager's OnOffVisible also switches renderers on inactive children,
        // so the weapon appears together with the rest of the model.
        meshR.enabled = false;
        meshF.mesh = t.GetComponent<MeshFilter>().sharedMesh;
        render.transform.parent = parent;
        render.transform.localRotation = t.transform.localRotation;
        // The copy is scaled to one hundredth, and the prefab's offset is divided the same way, so
        // (0, 50, 0) becomes (0, 0.5, 0).
        render.transform.localScale = Vector3.one / 100.0f;
        render.transform.localPosition = t.transform.localPosition / 100.0f;
        
        if (rightHand)
        {
            m_rightRender = render;
        }
        else
        {
            m_leftRender = render;
        }
    }

    /// <summary>
    /// Keeps dual swords ordered so the right-hand sword is not the lesser one by WeaponComparer.
    /// With right A and left B where A compares lower, detaching A moves B to the right hand, and
    /// re-attaching A sends it to the left.
    /// </summary>
    private void NormalizeSwords()
    {
        if (m_rightHand != null && m_leftHand != null &&
            m_rightHand.IsSword() && m_leftHand.IsSword())
        {
            if (WeaponComparer.CompareWeapon(m_rightHand, m_leftHand) < 0)
            {
                Weapon right = m_rightHand;
                DetachWeapon(m_rightHand);
                AttachWeapon(right);                
            }
        }
    }

    public void PlayAnimation()
    {
        // Plays the clip for the current arming type on the legacy Animation component of the Mesh
        // child.
        transform.Find("Mesh").animation.Play(m_weaponAnimation[m_currentArmingType]);
    }

    public void Reset()
    {
        // Empties both hands and destroys their renders, then unloads the model from the mesh
        // controller.
        m_leftHand = null;
        m_rightHand = null;
        
        Destroy(m_leftRender);
        m_leftRender = null;
        
        Destroy(m_rightRender);
        m_rightRender = null;

        m_meshController.UnloadCharacterFrontend();
    }
	
	private void Start ()
    {
        m_headLookController.Init();
    }

    public void SetVisible(bool visible)
    {
        m_headLookController.SetActive(visible);
        m_visible = visible;
    }

    void Update ()
    {
        // The input handlers only fill m_charDeltaPos or m_charVelocity; the rotation itself is
        // applied below, once per frame.
        switch (SingletonGameObject<CursorController>.Instance.LastInputType)
        {
            case CursorController.InputType.Gamepad:
                UpdateGamepad();
                break;
            case CursorController.InputType.MouseKeyboard:
                UpdateKeyboard();
                break;
            case CursorController.InputType.Touch:
                UpdateTouch();
                break;
            default:
                Assert.Throw("Unknown inputType " + SingletonGameObject<CursorController>.Instance.LastInputType);
                break;
        }
        
        // After a release, the velocity becomes this frame's delta and shrinks toward zero without
        // crossing it. For example, a velocity of 0.07 turns the model 24.5 degrees this frame
        // and, with a damper of 0.15, reaches zero in about 0.47 seconds.
        if (m_charVelocity != 0.0f)
        {
            m_charDeltaPos = m_charVelocity;
            if (m_charVelocity > 0.0f)
            {
                m_charVelocity -= m_kineticDamper * Time.deltaTime;
                if (m_charVelocity < 0.0f)
                {
                    m_charVelocity = 0.0f;
                }
            }
            else
            {
                m_charVelocity += m_kineticDamper * Time.deltaTime;
                if (m_charVelocity > 0.0f)
                {
                    m_charVelocity = 0.0f;
                }
            }
        }

        // A leftward move yields a positive delta and a positive yaw. Zeroing the delta stops one
        // frame's input from being applied twice.
        if (m_charDeltaPos != 0.0f)
        {
            transform.rotation *= Quaternion.Euler(0.0f, m_slideSensitivity * m_charDeltaPos, 0.0f);
            m_charDeltaPos = 0.0f;
        }
        m_headLookController.Tick();
    }
    /// <summary>
    /// A mouse drag starts on a press inside the zone, but only while the model is visible and
    /// neither the message board nor the waiting manager is active; starting a drag stops any
    /// coasting. While the button is held, the delta is the horizontal move since the last frame
    /// divided by screen width, positive when moving left.
    /// </summary>
    void UpdateKeyboard()
    {
        

        if (!m_charSlideMouse && Input.GetMouseButtonDown(0) && IsSlideZone(Input.mousePosition) && m_visible &&
            !SingletonGameObject<MessageBoardManager>.Instance.IsActive() && !SingletonGameObject<WaitingManager>.Instance.IsActive()
            )
        {
            m_charVelocity = 0.0f;
            m_charSlideMouse = true;
            m_prevMousePosition = Input.mousePosition;
            m_charDeltaPos = 0.0f;
        }
        else if (m_charSlideMouse && Input.GetMouseButton(0))
        {
            m_charDeltaPos = (m_prevMousePosition.x - Input.mousePosition.x) / Screen.width;
            m_prevMousePosition = Input.mousePosition;
        }
        else if (m_charSlideMouse && Input.GetMouseButtonUp(0))
        {
            // On release, the velocity is the impulse times the sum of the last held delta and the
            // release frame's move: two frames of 0.05 each with an impulse of 0.7 give 0.07.
            m_charVelocity = m_kineticImpuls * (m_charDeltaPos + (m_prevMousePosition.x - Input.mousePosition.x) / Screen.width);
            m_charDeltaPos = (m_prevMousePosition.x - Input.mousePosition.x) / Screen.width;

            m_charSlideMouse = false;
        }
    }

    /// <summary>
    /// Follows one finger, stored by fingerId, and ignores other fingers until that one ends or is
    /// canceled, which resets the ID to -1. Deltas come from each touch's deltaPosition, negated so
    /// a leftward swipe is positive, as with the mouse.
    /// </summary>
    void UpdateTouch()
    {
        foreach(Touch touch in Input.touches)
        {
            switch(touch.phase)
            {
                case TouchPhase.Began:
                    if (m_charSlideTouchID == -1 && IsSlideZone(touch.position) && m_visible &&
                        !SingletonGameObject<MessageBoardManager>.Instance.IsActive() && !SingletonGameObject<WaitingManager>.Instance.IsActive())
                    {
                        m_charVelocity = 0.0f;
                        m_charSlideTouchID = touch.fingerId;
                        m_charDeltaPos = -touch.deltaPosition.x / Screen.width;
                    }
                    break;
                case TouchPhase.Moved:
                    if (touch.fingerId == m_charSlideTouchID)
                    {
                        m_charDeltaPos = -touch.deltaPosition.x / Screen.width;
                    }
                    break;
                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                    if (touch.fingerId == m_charSlideTouchID)
                    {
                        m_charVelocity = m_kineticImpuls * ((m_charDeltaPos + (-touch.deltaPosition.x / Screen.width)));
                        m_charDeltaPos = -touch.deltaPosition.x / Screen.width;
                        m_charSlideTouchID = -1;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// The gamepad axis adds to the delta rather than replacing it, and Update zeroes it after use.
    /// The delta is only changed when InputUtils.GetAxisInt reports a nonzero value for the same
    /// axis.
    /// </summary>
    void UpdateGamepad()
    {
        if (InputUtils.GetAxisInt("RotateCharacterFrontend") != 0)
        {
            m_charDeltaPos += Input.GetAxis("RotateCharacterFrontend") * m_gamePadSensitivity;
        }
    }

    void LateUpdate()
    {
        // Runs after every Update of the frame, following the Tick made in Update.
        m_headLookController.LateTick();
    }

    public CharacterMeshControllerHuman GetMeshController()
    {
        return m_meshController;
    }

    public bool IsVisible
    {
        get { return m_visible; }
    }

    private void SetPositionsForFree()
    {
        m_widePositon = m_widePositonFree;
        m_position = m_positionFree;
    }
}
