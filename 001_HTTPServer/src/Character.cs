/*
 * Abstract base for a fighting character: it holds combat stats, equipment names, the current
 * opponent, a facing target and a trap timer, and passes received hits on to health and to paired
 * events. Init must run before most other methods, because it fetches the health, head-look, voice
 * and mesh controllers, loads attack info and sets the registered flag. DeInit clears the opponent
 * and that flag. Tick counts down the trap timer, ticks head look and, for a real-time multiplayer
 * client, eases the character toward a position set by SetHostPosition through the locomotion's
 * MovementCorrection. Subclasses supply locomotion, stamina and the state controller, and override
 * the StateIs queries.
 */
#define MP_CLIENT

using System;
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;

public abstract class Character : Punchable
{
    /// <summary>
    /// Number comes after every real kind and is the default of m_type, so a character left unset
    /// matches none of the IsAI, IsHuman, IsBoss or IsMP checks.
    /// </summary>
    public enum Type
    {
        Player_Standard = 0,
        AI_Thin,
        AI_Standard,
        AI_Fat,
        AI_Giant,
        AI_Boss_Druid,
        AI_Boss_Kolhid,
        AI_Boss_Berserker,
        AI_Boss_Spiculus,
        AI_Lion,
        
        MP_Standard,
        Number,
    }
 
    [SerializeField]
    Type m_type = Type.Number;
    /// <summary>
    /// Written only by Enable and Disable and read by IsEnabled; nothing else in this class checks
    /// it.
    /// </summary>
    [SerializeField]
    bool m_enabled = true;
    [SerializeField]
    Transform m_transformRotation;
    [SerializeField]
    Transform m_transformPosition;
    [SerializeField]
    float m_attackPoints = 5.0f;
    [SerializeField]
    float m_defencePoints = 5.0f;
    [SerializeField]
    float m_armorDefence = 20.0f;
    [SerializeField]
    float m_helmetDefence = 5.0f;
    /// <summary>
    /// A dead zone in degrees: once RotateToTargetDir has settled, it only starts turning again
    /// when the target direction is more than this far away.
    /// </summary>
    [SerializeField]
    float m_minAngleForRotateToTargetDir = 4.0f;
    /// <summary>
    /// The share of the host offset that TickHostPosition covers per second; the share is doubled
    /// while StateIsMoving is true.
    /// </summary>
    [SerializeField]
    float m_speedToPostLerp = 0.5f;
    /// <summary>
    /// SetHostPosition snaps straight to the host position at or beyond this distance, and eases in
    /// any smaller gap.
    /// </summary>
    [SerializeField]
    float m_maxDistanceToPosLerp = 3.0f;
    protected Weapon m_leftHand = null;
    protected Weapon m_rightHand = null;
    protected CharacterMeshController m_meshController;
    /// <summary>
    /// A cached copy of the position, refreshed by Init, GetPosition, Move and SetPosition.
    /// </summary>
    private Vector3 m_transformPos = Vector3.zero;
    /// <summary>
    /// A hysteresis flag for RotateToTargetDir: true while a turn is in progress, false once the
    /// angle has reached zero.
    /// </summary>
    private bool m_rotatingToTargetDir = true;
    /// <summary>
    /// Set by Init and cleared by DeInit; OnDestroy deregisters from CharacterManager only while it
    /// is set.
    /// </summary>
    private bool m_registered = false;
    private AttacksInfo m_attacksInfo;
    /// <summary>
    /// Created along with the character, but it is only usable after Init calls its Init and
    /// SwichMode(0).
    /// </summary>
    private CharacterComboController m_comboController = new CharacterComboController();
    /// <summary>
    /// Filled by Init with children found under "tag_effect".
    /// </summary>
    private List<Transform> m_effectPoints = new List<Transform>();
    private HealthController m_healthController;
    private HeadLookController m_headLookController;
    private Target m_opponent;
    /// <summary>
    /// The facing that RotateToTargetDir turns toward; Init sets it to the current forward, so
    /// nothing rotates at start.
    /// </summary>
    private Vector3 m_targetDir = Vector3.forward;
    /// <summary>
    /// The distance between the local and host positions, measured by SetHostPosition.
    /// </summary>
    private float m_posOffsetDistance;
    /// <summary>
    /// The part of m_posOffsetDistance already applied; TickHostPosition stops once it reaches the
    /// total.
    /// </summary>
    private float m_curPosOffsetDistance;
    private Vector3 m_posOffsetDirection = Vector3.zero;
    protected VoiceController m_voiceController;
    private ListenersContainer<ICharacterDiverseListener> m_diverseListeners = new ListenersContainer<ICharacterDiverseListener>();
    private ListenersContainer<ICrowdListener> m_crowdListeners = new ListenersContainer<ICrowdListener>();
    private ListenersContainer<ICharacterTrapListener> m_trapListeners = new ListenersContainer<ICharacterTrapListener>();
    /// <summary>
    /// -1 means no trap, a positive value counts down in Tick, and StateIsTrap is true only while
    /// it is above zero.
    /// </summary>
    private float m_trapTime = -1;
    /// <summary>
    /// True only on the tick where the trap timer drops below zero; the next Tick clears it.
    /// </summary>
    private bool m_trapEnd = false;
    private string m_helmetName;
    private string m_armorName;
    private ArmsImmune m_armsImmune;
    private ArmsImmune m_boosterArmsImmune;
    /// <summary>
    /// Subclasses provide these; the public GetLocomotion, GetStamina and GetStateController simply
    /// forward to them.
    /// </summary>
    protected abstract CharacterLocomotion GetLocomotionInside();
    protected abstract StaminaController GetStaminaInside();
    protected abstract CharacterStateController GetStateControllerInside();

    public System.Action<Character> EventAttackEnd;
    /// <summary>
    /// Raised by SetTargetDir in real-time multiplayer mode in place of storing the direction,
    /// unless the caller forces it.
    /// </summary>
    public event System.Action<Character, Vector3> EvenMPChangeTargetDir;
    public System.Action<Character, PunchType> EventAttackStarted;
    public System.Action<Character, CharacterDeadInfo> EventCharacterDead;
    public System.Action<Character, Character, Punchable.PunchInfo> EventDeadCharacterPunch;
    /// <summary>
    /// OnTakeHit raises the attacker forms (Punch, Block, Bleed, Stun, BlockPenetrat, Gore) on the
    /// enemy and the -ed forms on the victim; EventBlockPenetrat can fire twice for one punch, once
    /// for a Druid's bleeding hit and once for penetration power.
    /// </summary>
    public System.Action<Character, Character, Punchable.PunchInfo> EventCharacterPunch;
    public System.Action<Character, Character, Punchable.PunchInfo> EventCharacterPunched;
    public System.Action<Character, Character, Punchable.PunchInfo> EventCharacterHitted;
    public System.Action<Character, Character, Punchable.PunchInfo> EventBleed;
    public System.Action<Character, Character, Punchable.PunchInfo> EventBleeded;
    public System.Action<Character, Character, Punchable.PunchInfo> EventBlock;
    public System.Action<Character, Character, Punchable.PunchInfo> EventBlocked;
    public System.Action<Character, Character, Punchable.PunchInfo> EventBlockPenetrat;
    public System.Action<Character, Character, Punchable.PunchInfo> EventBlockPenetrated;
    public System.Action<Character, Character, Punchable.PunchInfo> EventCharacterMaceStun;
    public System.Action<Character, Character, Punchable.PunchInfo> EventCharacterMaceStuned;
    public System.Action<Character, Character, Punchable.PunchInfo> EventCharacterStun;
    public System.Action<Character, Character, Punchable.PunchInfo> EventCharacterStuned;
    public System.Action<Character, Character, Punchable.PunchInfo> EventGore;
    public System.Action<Character, Character> EventSuccessfulPlayerDodge;
    public System.Action EventFreedFromTrap;
    public System.Action<bool, bool, int> EventTriumph;
    public System.Action<Character> EventLoad;

    /// <summary>
    /// Because of the Conditional attribute, calls to this method are removed unless
    /// DEBUG_CHARACTER is defined.
    /// </summary>
    [Conditional("DEBUG_CHARACTER")]
    private void Log(string msg)
    {
        if (GetName() == "AI_08")
        {
        }
    }

    /// <summary>
    /// Clears the opponent and the registered flag, so OnDestroy will no longer deregister; the
    /// health and mesh controllers are left as they are.
    /// </summary>
    public virtual void DeInit()
    {
        GetLocomotion().DeInit();
        if (IsHaveVoice())
        {
            m_voiceController.DeInit();
        }
        m_opponent = null;
        m_registered = false;
    }

    [Conditional("UNITY_EDITOR")]
    public virtual void DebugDraw()
    {
    }

    public virtual void DetachWeapon(Weapon weapon)
    {
    }

    public void Disable()
    {
        m_enabled = false;
    }

    public void Enable()
    {
		m_enabled = true;
    }

    public float GetArmorDefence()
    {
        return m_armorDefence;
    }

    public float GetAttackPoints()
    {
        return m_attackPoints;
    }

    public VoiceController GetVoice()
    {
        return m_voiceController;
    }

    public AttacksInfo GetAttacksInfo()
    {
        return m_attacksInfo;
    }

    public Type GetCharacterType()
    {
        return m_type;
    }

    public CharacterComboController GetComboController()
    {
        return m_comboController;
    }

	public float GetDefencePoints()
    {
        return m_defencePoints;
    }

    public Vector3 GetDirection()
    {
        return m_transformRotation.forward;
    }

    public List<Transform> GetEffectPoints()
    {
        return m_effectPoints;
    }

    public virtual bool GetGodMode()
    {
        return m_healthController.GetGodMode();
    }

	public HeadLookController GetHeadLookController()
    {
        return m_headLookController;
    }
    
	public HealthController GetHealth()
    {
        return m_healthController;
    }

    public float GetHelmetDefence()
    {
        return m_helmetDefence;
    }

    public string GetHelmetName()
    {
        return m_helmetName;
    }

    public string GetArmorName()
    {
        return m_armorName;
    }

    /// <summary>
    /// The getter ORs the base immunity with the booster immunity, but the setter stores only the
    /// base, so booster bits stay in effect until BoosterArmsImmune itself is changed.
    /// </summary>
    public ArmsImmune ArmsImmune
    {
        get
        {
            return m_armsImmune | BoosterArmsImmune;
        }
        set
        {
            m_armsImmune = value;
        }
    }

    public ArmsImmune BoosterArmsImmune
    {
        get
        {
            return m_boosterArmsImmune;
        }
        set
        {
            m_boosterArmsImmune = value;
        }
    }

    public CharacterLocomotion GetLocomotion()
    {
        return GetLocomotionInside();
    }

    public string GetName()
    {
        return gameObject.name;
    }

    public Target GetOpponent()
    {
        return m_opponent;
    }

	/// <summary>
	/// Reads the position transform and also refreshes the cached m_transformPos.
	/// </summary>
	public Vector3 GetPosition()
    {
       m_transformPos = m_transformPosition.position;
       return m_transformPos;
    }

	public Vector3 GetRight()
    {
        return m_transformRotation.right;
    }

	public Quaternion GetRotation()
    {
        return m_transformRotation.rotation;
    }

    public StaminaController GetStamina()
    {
        return GetStaminaInside();
    }

    /// <summary>
    /// Returns the earliest non-negative attack start among the hand fight, left weapon and right
    /// weapon, or -1 when none has started. For example, hand fight -1, left 0.4 and right 0.2
    /// gives 0.2.
    /// </summary>
    public virtual float GetAttackTimeStart()
    {
        float result = -1.0f;
        float attackStart;
        if (GetHandfight())
        {
            attackStart = GetHandfight().GetAttackTimeStart();
            if (attackStart >= 0.0f)
            {
                if (result < 0.0f || attackStart < result)
                {
                    result = attackStart;
                }
            }
        }
        if (GetWeaponLeft())
        {
            attackStart = GetWeaponLeft().GetAttackTimeStart();
            if (attackStart >= 0.0f)
            {
                if (result < 0.0f || attackStart < result)
                {
                    result = attackStart;
                }
            }
        }
        if (GetWeaponRight())
        {
            attackStart = GetWeaponRight().GetAttackTimeStart();
            if (attackStart >= 0.0f)
            {
                if (result < 0.0f || attackStart < result)
                {
                    result = attackStart;
                }
            }
        }
        return result;
    }

    public virtual void SetLevel(int level)
    {

    }

    public virtual void SetLevelForShow(int level)
    {

    }

    public CharacterStateController GetStateController()
    {
        return GetStateControllerInside();
    }

    public ListenersContainer<ICharacterDiverseListener> GetDiverseListeners()
    {
        return m_diverseListeners;
    }

    public ListenersContainer<ICrowdListener> GetCrowdListeners()
    {
        return m_crowdListeners;
    }

    public ListenersContainer<ICharacterTrapListener> GetTrapListeners()
    {
        return m_trapListeners;
    }

    public Vector3 GetTargetDirection()
    {
        return m_targetDir;
    }

    public Transform GetTransform()
    {
        return m_transformRotation;
    }

    public float GetTrapTime()
    {
        return m_trapTime;
    }

    public Weapon GetWeaponLeft()
    {
        return m_leftHand;
    }

    /// <summary>
    /// Prefers the right hand and falls back to the left; null when both hands are empty.
    /// </summary>
    public virtual Weapon GetWeaponMain()
    {
        if (m_rightHand != null)
        {
            return m_rightHand;
        }
        if (m_leftHand != null)
        {
            return m_leftHand;
        }
        return null;
    }

    public Weapon GetWeaponRight()
    {
        return m_rightHand;
    }

    public virtual WeaponHandfight GetHandfight()
    {
        return null;
    }

    /// <summary>
    /// The order matters here: health needs the mesh controller to exist, and the combo controller
    /// needs attack info loaded first. Health is told to use multiplayer time-shift handling only
    /// for the local player type.
    /// </summary>
    public virtual void Init()
    {
        m_transformPos = m_transformPosition.position;
        m_healthController = GetComponent<HealthController>();

        // A subclass may have created its own mesh controller already; a default one is made only
        // if it has not.
        if (m_meshController == null)
        {
            m_meshController = new CharacterMeshController();
        }

        m_healthController.Init(this, IsPlayer() && SingletonGameObject<GameManager>.Instance.IsMPTimeShiftMode());

        QualityManager.Instance.ApplyHeadLookController(gameObject);
        m_headLookController = GetComponent<HeadLookController>();

        m_targetDir = GetDirection();

        Utils.FindChildsRecursive(GetTransform(), "tag_effect", m_effectPoints);
        TagHead = Utils.FindChildRecursive(GetTransform(), "tag_head");
        

        // Attack info is looked up by character type, so m_type must be set before Init.
        m_attacksInfo = Singleton<CharacterLocomotionManager>.Instance.GetAttacksInfo(GetCharacterType());
        m_comboController.Init(this);
        m_comboController.SwichMode(0);
        if (m_headLookController)
        {
            m_headLookController.Init();
        }
        m_registered = true;

        AudioSource[] audioSorces = GetComponents<AudioSource>();
        for (int i = 0; i < audioSorces.Length; ++i)
        {
            // Every AudioSource on the object starts muted when sound is off in the current
            // profile settings.
            audioSorces[i].mute = !SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsSoundOn();
        }

        // A VoiceController is fetched and initialised only when
        // QualityManager.ApplyVoiceController returns false; otherwise the field is left as it is.
        if (!QualityManager.Instance.ApplyVoiceController(this))
        {
        	m_voiceController = GetComponent<VoiceController>();
        	m_voiceController.Init(this);
        }

        GeometrySwitchingOptions[] geometrySwitchingOptions = GetComponentsInChildren<GeometrySwitchingOptions>();
        for (int i = 0; i < geometrySwitchingOptions.Length; ++i)
        {
            // Only LOD options not yet registered are registered, so an option is not registered
            // twice.
            if (geometrySwitchingOptions[i].IsRegistered() == false)
            {
                SingletonManual<LODManager>.Instance.Register(geometrySwitchingOptions[i]);
            }
        }

        m_meshController.Init(this);
    }

    public bool IsActive()
    {
        return Helper.activeInHierarchy(gameObject);
    }

    public bool IsMP()
    {
        return m_type == Type.MP_Standard;
    }

    /// <summary>
    /// True for the single-player player type as well as the multiplayer one.
    /// </summary>
    public bool IsMPPlayer()
    {
        return m_type == Type.MP_Standard || m_type == Type.Player_Standard;
    }

    /// <summary>
    /// Covers every AI kind, bosses and the lion included, while IsHuman leaves out the bosses and
    /// the lion.
    /// </summary>
    public bool IsAI()
    {
        return m_type == Type.AI_Thin || 
               m_type == Type.AI_Standard || 
               m_type == Type.AI_Fat || 
               m_type == Type.AI_Giant || 
               m_type == Type.AI_Boss_Druid || 
               m_type == Type.AI_Boss_Berserker || 
               m_type == Type.AI_Boss_Kolhid || 
               m_type == Type.AI_Boss_Spiculus ||
               m_type == Type.AI_Lion;
    }

    public bool IsAnimal()
    {
        return m_type == Type.AI_Lion;
    }
    
    public bool IsBoss()
    {
        return m_type == Type.AI_Boss_Druid || 
               m_type == Type.AI_Boss_Berserker || 
               m_type == Type.AI_Boss_Kolhid || 
               m_type == Type.AI_Boss_Spiculus;
    }

    public bool IsBossBerserker()
    {
        return m_type == Type.AI_Boss_Berserker;
    }

    public bool IsBossDruid()
    {
        return m_type == Type.AI_Boss_Druid;
    }

    public bool IsBossKolhid()
    {
        return m_type == Type.AI_Boss_Kolhid;
    }

    public bool IsBossSpiculus()
    {
        return m_type == Type.AI_Boss_Spiculus;
    }

    public bool IsEnabled()
    {
        return m_enabled;
    }

    public bool IsFat()
    {
        return m_type == Type.AI_Fat;
    }

    /// <summary>
    /// IsFighting and IsNormal are opposites: both depend only on whether an opponent is set.
    /// </summary>
    public bool IsFighting()
    {
        return !(m_opponent == null);
    }

    public bool IsGiant()
    {
        return m_type == Type.AI_Giant;
    }

    public bool IsHaveVoice()
    {
        return m_voiceController != null;
    }

	public bool IsHuman()
    {
        return m_type == Type.Player_Standard ||
               m_type == Type.MP_Standard ||
               m_type == Type.AI_Thin ||
               m_type == Type.AI_Standard ||
               m_type == Type.AI_Fat ||
               m_type == Type.AI_Giant;
    }

	public bool IsLion()
    {
        return m_type == Type.AI_Lion;
    }

    public bool IsNormal()
    {
        return m_opponent == null;
    }

    public bool IsPlayer()
    {
        return m_type == Type.Player_Standard;
    }

    public bool IsRegistered()
    {
        return m_registered;
    }

    public bool IsStandard()
    {
        return m_type == Type.AI_Standard || m_type == Type.Player_Standard || m_type == Type.MP_Standard;
    }

    public bool IsThin()
    {
        return m_type == Type.AI_Thin;
    }

    /// <summary>
    /// True once the asset bundle behind this character's locomotion has stopped loading.
    /// </summary>
    public bool IsLoaded()
    {
        return !CharacterLocomotionHelper.GetAssetBundle(GetLocomotion()).IsLoading();
    }

    public void LateTick()
    {
        GetLocomotion().LateTick();
        if (m_headLookController)
        {
            m_headLookController.LateTick();
        }
    }

    void OnDestroy()
    {
        if (IsRegistered())
        {
            SingletonManual<CharacterManager>.Instance.Deregister(this);
        }
    }

    /// <summary>
    /// Dead is read before any damage is applied. A punch on a character that is already dead only
    /// notifies the enemy through EventDeadCharacterPunch, while a punch that kills still takes the
    /// living branch and raises the death events further down.
    /// </summary>
    protected override void OnTakeHit()
    {
        base.OnTakeHit();

        Punchable.PunchInfo punchInfo = GetReceivePunch();
        Character enemy = punchInfo.m_enemy;
        Trap trap = punchInfo.m_trap;
        // Keeps the later of the two trap times, so a shorter trap hit does not cut short a longer
        // trap already running.
        if (m_trapTime < punchInfo.m_trapTime)
        {
            m_trapTime = punchInfo.m_trapTime;
        }

        float summaryImmediateDamage = punchInfo.GetSummaryImmediateDamage();
        bool isDied = GetHealth().IsDead();

        if (!isDied)
        {
            if (punchInfo.m_bleedingPower > 0f)
            {
                GetHealth().StartBleeding(punchInfo.m_bleedingPower, enemy);
            }
            
            if (summaryImmediateDamage > 0.0f)
            {
                bool isSuper = false;
                HealthController.HitType hitType = HealthController.HitType.Simple;
                isSuper |= punchInfo.IsSuper();
                isSuper |= punchInfo.IsSpecial();
                isSuper |= punchInfo.IsFinal();
                isSuper |= punchInfo.IsPreMasterHit();
                isSuper |= punchInfo.IsFinMasterHit();
                isSuper |= punchInfo.IsMasterHit();
                isSuper |= punchInfo.IsBleeding();
                // Any super, special, final, master or bleeding flag makes the hit Super;
                // otherwise a suicide hit is Suicide, and anything else stays Simple.
                if (isSuper)
                {
                    hitType = HealthController.HitType.Super;
                }
                else if (punchInfo.IsSuicide())
                {
                    hitType = HealthController.HitType.Suicide;
                }
                GetHealth().DecreaseHealth(summaryImmediateDamage, hitType);
            }
        }

        if (isDied)
        {
            if (enemy != null)
            {
                enemy.EventDeadCharacterPunch.SafeInvoke(enemy, this, punchInfo);
            }
        }
        else
        {
            EventCharacterHitted.SafeInvoke(this, enemy, punchInfo);
            if (enemy != null)
            {
                enemy.EventCharacterPunch.SafeInvoke(enemy, this, punchInfo);
                EventCharacterPunched.SafeInvoke(this, enemy, punchInfo);
                if (punchInfo.m_beBlocked)
                {
                    enemy.EventBlock.SafeInvoke(enemy, this, punchInfo);
                    EventBlocked.SafeInvoke(this, enemy, punchInfo);
                }
                else if (enemy.IsBossDruid() && punchInfo.m_bleedingPower > 0.0f)
                {
                    enemy.EventBlockPenetrat.SafeInvoke(enemy, this, punchInfo);
                }
            }
            // Unlike the block events above, this and the following stun and penetration events
            // still reach this character when there is no enemy.
            if (punchInfo.m_bleedingPower > 0.0f)
            {
                if (enemy != null) enemy.EventBleed.SafeInvoke(enemy, this, punchInfo);
                EventBleeded.SafeInvoke(this, enemy, punchInfo);
            }
            if (punchInfo.m_stunningPower > 0.0f)
            {
                if (enemy != null) enemy.EventCharacterMaceStun.SafeInvoke(enemy, this, punchInfo);
                EventCharacterMaceStuned.SafeInvoke(this, enemy, punchInfo);
            }
            if (punchInfo.m_stunningTime > 0.0f)
            {
                if (enemy != null) enemy.EventCharacterStun.SafeInvoke(enemy, this, punchInfo);
                EventCharacterStuned.SafeInvoke(this, enemy, punchInfo);
            }
            if (punchInfo.m_penetrationPower > 0.0f)
            {
                if (enemy != null) enemy.EventBlockPenetrat.SafeInvoke(enemy, this, punchInfo);
                EventBlockPenetrated.SafeInvoke(this, enemy, punchInfo);
            }
            // Gore needs an enemy and at least one body part hidden or cut off.
            if ((punchInfo.m_partHide | punchInfo.m_partCutoff) != 0 && enemy)
            {
                enemy.EventGore.SafeInvoke(enemy, this, punchInfo);
            }

            if (trap != null)
            {
                Character ctf = this;
                GetTrapListeners().CallMethod(i => i.OnTrapDamaged(ctf, trap, punchInfo));
            }

            // Health is checked again here, so only the hit that causes death raises
            // CharacterManager's death event and then this character's event; TrapManager fills in
            // the trap details first.
            if (GetHealth().IsDead())
            {
                CharacterDeadInfo info = new CharacterDeadInfo();
                info.m_punchInfo = punchInfo;
                info.m_victim = this;
                info.m_wasAlreadyDead = false;
                SingletonManual<TrapManager>.Instance.FillDeadInfo(info);
                SingletonManual<CharacterManager>.Instance.EventCharacterDeath.SafeInvoke(this, info);
                EventCharacterDead.SafeInvoke(this, info);
            }
        }
    
        // The rest plays sounds and effects: booster-invisibility hits and hits without a weapon
        // play nothing, and a weapon break plays only the breakable sound.
        if (punchInfo.m_type == PunchType.BoosterInvisibility)
        {
            return;
        }

        // custom weapon sounds
        if (punchInfo.m_weapon == null)
        {
            return;
        }

        if (punchInfo.m_type == PunchType.WeaponBreak)
        {
            punchInfo.m_weapon.GetSounds().PlaySound(WeaponSoundController.SoundType.breakable);
            return;
        }

        if (isDied)
        {
            punchInfo.m_weapon.PlayUnblockingSound(punchInfo);
            punchInfo.m_weapon.PlayUnblockingGraphicsEffects(this, punchInfo);
        }
        else
        {
            // Blocking sound and effects need the weapon to have an owner; a blocked hit from an
            // ownerless weapon only logs an error.
            if (punchInfo.m_beBlocked)
            {
                if (punchInfo.m_weapon.GetOwner() != null)
                {
                    punchInfo.m_weapon.PlayBlockingSound(this);
                    punchInfo.m_weapon.PlayBlockingGraphicsEffects(this);
                }
                else
                {
                    UnityEngine.Debug.LogError("Wrong punchInfo: " + punchInfo);
                }
            }
            else
            {
                punchInfo.m_weapon.PlayUnblockingSound(punchInfo);
                punchInfo.m_weapon.PlayUnblockingGraphicsEffects(this, punchInfo);
            }
        }
    }

    /// <summary>
    /// Moves through the locomotion's CharacterController, so collisions apply, and then refreshes
    /// the cached position.
    /// </summary>
    public void Move(Vector3 movement)
    {
        GetLocomotionInside().GetCharacterController().Move(movement);
        m_transformPos = m_transformPosition.position;
    }

	/// <summary>
	/// Turns part of the way toward m_targetDir each frame and returns the signed angle turned, in
	/// degrees. The gain grows as the angle shrinks. With k=1, dt=0.02 and a 10° gap, k becomes
	/// (0.1+10)*0.02=0.202, so about 2° is turned. With a 90° gap it becomes about 0.04, about
	/// 3.6°. A gain of 1 or more snaps to the target and returns the whole angle.
	/// </summary>
	public float RotateToTargetDir(float k)
    {
        Vector3 curDir = GetDirection();
        if (curDir == m_targetDir)
        {
            return 0.0f;
        }

        float angle = Vector3.Angle(curDir, m_targetDir);
        
        // Hysteresis: a turn in progress continues until the angle reaches zero, and a finished
        // turn restarts only when the gap exceeds m_minAngleForRotateToTargetDir.
        if (m_rotatingToTargetDir)
        {
            if (angle == 0.0f)
            {
                m_rotatingToTargetDir = false;
                return 0.0f;
            }
        }
        else
        {
            if (angle <= m_minAngleForRotateToTargetDir)
            {
                return 0.0f;
            }
            m_rotatingToTargetDir = true;
        }

        k *= (angle*0.01f+100.0f/angle)*Time.deltaTime;
        Quaternion newRot;
        if (k < 1.0f)
        {
            newRot = Quaternion.LookRotation(Vector3.Slerp(curDir, m_targetDir, k));
            angle *= k;
        }
        else
        {
            newRot = Quaternion.LookRotation(m_targetDir);
        }
        // false keeps m_targetDir unchanged; otherwise the partial rotation would become the new
        // target and the turn would stop.
        SetRotation(newRot, false);

        // The sign comes from the x/y cross product of the old facing and the target; a positive
        // value gives a negative returned angle.
        if (curDir.x * m_targetDir.y - curDir.y * m_targetDir.x > 0.0f)
        {
            angle = -angle;
        }
        return angle;
    }

    public void SetArmorDefence(float value)
    {
        m_armorDefence = value;
    }

    public void SetAttackPoints(float value)
    {
        m_attackPoints = value;
    }

    public void SetDefencePoints(float value)
    {
        m_defencePoints = value;
    }

    /// <summary>
    /// Applies the rotation at once and also sets the target, so RotateToTargetDir does not turn
    /// back. In real-time multiplayer mode, only the event is raised for the target.
    /// </summary>
    public void SetDirection(Vector3 dir)
    {
        m_transformRotation.rotation = Quaternion.LookRotation(dir);
        SetTargetDir(dir);
    }

    public virtual void SetGodMode(bool godMode)
    {
        m_healthController.SetGodMode(godMode);
    }

    public void SetHelmetDefence(float value)
    {
        m_helmetDefence = value;
    }

    public void SetHelmetName(string name)
    {
        m_helmetName = name;
    }

    public void SetArmorName(string name)
    {
        m_armorName = name;
    }
    
    public void SetOpponent(Target opponent)
    {
        m_opponent = opponent;
    }

    public void SetPosition(Vector3 pos)
    {
        m_transformPosition.position = pos;
		m_transformPos = pos;
    }

    /// <summary>
    /// Example with the default limit of 3: a host position 5 m away is snapped to and marked as
    /// fully applied, while one 1 m away stores the direction, resets progress to zero and is eased
    /// in by TickHostPosition.
    /// </summary>
    public void SetHostPosition(Vector3 pos)
    {
        m_posOffsetDistance = Vector3.Distance(pos, GetPosition());
        if (m_posOffsetDistance >= m_maxDistanceToPosLerp)
        {
            SetPosition(pos);
            m_curPosOffsetDistance = m_posOffsetDistance;
        }
        else
        {
            m_posOffsetDirection = (pos - GetPosition()).normalized;
            m_curPosOffsetDistance = 0.0f;
        }
    }

    /// <summary>
    /// By default the target direction follows the new facing; RotateToTargetDir passes false to
    /// keep its goal.
    /// </summary>
    public void SetRotation(Quaternion rot, bool needUpdateTargetDir = true)
    {
        m_transformRotation.rotation = rot;
        if (needUpdateTargetDir)
        {
            SetTargetDir(m_transformRotation.forward);
        }
    }

    public void SetScale(Vector3 scale)
    {
        m_transformPosition.localScale = scale;
    }

    /// <summary>
    /// Nothing happens when the direction is unchanged, using Unity's approximate Vector3 equality.
    /// The direction is stored only when mpForce is set or when not in real-time multiplayer mode.
    /// </summary>
    public void SetTargetDir(Vector3 dir, bool mpForce = false)
    {
        if (m_targetDir == dir)
        {
            return;
        }

        if (!mpForce && SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
        {
            EvenMPChangeTargetDir.SafeInvoke(this, dir);
            return;
        }

        m_targetDir = dir;
    }

    public void SetTrapTime(Trap trap, float time)
    {
        m_trapTime = time;
    }

    /// <summary>
    /// Clears the trap at once and raises the freed event immediately, without waiting for Tick.
    /// </summary>
    public void ReSetTrapTime()
    {
        m_trapTime = -1;
        OnFreeFromTrap();
    }

    /// <summary>
    /// A value of zero is not counted as trapped, but the next Tick takes it below zero, which sets
    /// m_trapEnd and raises the freed event.
    /// </summary>
    public void EndTrapTime()
    {
        m_trapTime = 0;
    }

    public virtual Trap GetLastTrap()
    {
        return null;
    }

    public void PlayVoice(VoiceController.VoiceType type)
    {
        if (m_voiceController == null)
        {
            return;
        }
        m_voiceController.PlayVoiceSound(type);
    }

    public void PlayVoice(VoiceController.VoiceType type, Character character)
    {
        if (m_voiceController == null)
        {
            return;
        }
        m_voiceController.PlayVoiceSound(type, character);
    }

    public virtual void OnFreeFromTrap()
    {
        EventFreedFromTrap.SafeInvoke();
    }

    public virtual bool StateIsBreathing()
    {
        return false;
    }

    public virtual bool StateIsAttacking()
    {
        return false;
    }

    public virtual bool StateIsStunning()
    {
        return false;
    }

    public virtual bool StateIsBlocking()
    {
        return false;
    }

    public virtual bool StateIsMoving()
    {
        return false;
    }

    public virtual bool StateIsRun()
    {
        return false;
    }

    public virtual bool StateIsStanding()
    {
        return false;
    }

    public virtual bool StateIsFlying()
    {
        return false;
    }

    public virtual bool StateIsFunny()
    {
        return false;
    }

    public virtual bool StateIsCastSpeed()
    {
        return false;
    }

    public virtual bool StateIsAgressiveGrowl()
    {
        return false;
    }

    public virtual bool StateIsFrenzy()
    {
        return false;
    }

    public virtual bool StateIsWarmUp()
    {
        return false;
    }

    public virtual bool StateIsLightning()
    {
        return false;
    }

    public virtual bool StateIsDeceptiveStrike()
    {
        return false;
    }

    public virtual bool StateIsHittingAndBlockAllowed()
    {
        return false;
    }

    public virtual bool StateIsWin()
    {
        return false;
    }

    public virtual bool StateIsCastHealing()
    {
        return false;
    }

    public virtual bool StateIsSandAttack()
    {
        return false;
    }

    public bool StateIsTrap()
    {
        return m_trapTime > 0.0f;
    }

    public bool StateIsTrapEnd()
    {
        return m_trapEnd;
    }

    public virtual bool StateIsDead()
    {
        Assert.Throw("Warning, mrk_death not used !!!");
        return true;
    }

    public virtual void Tick()
    {
        // Example: a trap time of 0.05 with a delta of 0.1 becomes -0.05, so m_trapEnd is set and
        // the freed event fires; on the following tick the else branch clears m_trapEnd.
        if (m_trapTime >= 0.0f)
        {
            m_trapTime -= Time.deltaTime;
            if (m_trapTime < 0.0f)
            {
                m_trapEnd = true;
                OnFreeFromTrap();
            }
        }
        else
        {
            m_trapEnd = false;
        }

        if (m_headLookController)
        {
            m_headLookController.Tick();
        }

        TickHostPosition();
    }

    public void ChangeColor(Color color)
    {
    }

    public void ResetBaseColor()
    {
    }

    protected void SaveBaseColor()
    {
    }

    public void DrawOutline()
    {
        GetMeshController().OutlineControllers.ForEach(c => c.PlayPeriodicAnimationOnce());
    }

    /// <summary>
    /// Runs only for a real-time multiplayer client with offset still left to apply. Example: an
    /// offset of 2 m at speed 0.5 and a delta of 0.1 gives 0.1 m per frame (0.2 m while moving),
    /// with the final step cut so the total equals the offset. The step is passed to locomotion as
    /// MovementCorrection rather than moving the transform directly.
    /// </summary>
    void TickHostPosition()
    {
        if (!SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
        {
            return;
        }

        if (!SingletonGameObject<MultiPlayerManager>.Instance.IsClient())
        {
            return;
        }

        if (m_curPosOffsetDistance >= m_posOffsetDistance)
        {
            return;
        }

        float offsetDist = m_posOffsetDistance * Time.deltaTime * m_speedToPostLerp;
        if (StateIsMoving())
        {
            offsetDist *= 2.0f;
        }
        m_curPosOffsetDistance += offsetDist;
        if (m_curPosOffsetDistance > m_posOffsetDistance)
        {
            offsetDist -= (m_curPosOffsetDistance - m_posOffsetDistance);
            m_curPosOffsetDistance = m_posOffsetDistance;
        }
        Vector3 newOffset = m_posOffsetDirection * offsetDist;
       
       GetLocomotion().MovementCorrection = newOffset;
    }

    /// <summary>
    /// Set by Init to the child found under "tag_head".
    /// </summary>
    public UnityEngine.Transform TagHead
    {
        get;
        private set;
    }

    /// <summary>
    /// Any read throws, so callers must use the accessors, which read the rotation and position
    /// transforms separately.
    /// </summary>
    [Obsolete("Please for ReadOnly use GetTransform(), GetPosition(), GetDirection(), GetRotation(), GetRight()! For write-access use SetPosition(), SetRotation(), SetDirection()!")]
    public new Transform transform
    {
        get
        {
            throw new System.NotImplementedException();
        }
    }

    public float ExtraDefence { get; set; }

    public float ExtraAttack { get; set; }

    public float LuckyChance { get; set; }

    public CharacterMeshController GetMeshController()
    {
        return m_meshController;
    }

    /// <summary>
    /// Calls SetHitImmune before storing the flag, so the getter reports the value that was last
    /// applied.
    /// </summary>
    public bool BoosterHitImmune
    {
        get
        {
            return m_isBoosterHitImmune;
        }
        set
        {
            SetHitImmune(value);
            m_isBoosterHitImmune = value;
        }
    }
    private bool m_isBoosterHitImmune;
}
