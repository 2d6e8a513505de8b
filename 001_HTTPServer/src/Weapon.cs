/*
 * Runs one held weapon's melee attack from animation markers, and also handles how the weapon is
 * dropped, broken and given visual and sound effects. OnStartAttack accepts a character task only
 * if it carries both hit markers. It then caches the hit sector, amplifier, punch type and attack
 * power. Each Tick compares the task's current time with the markers. Inside the hit window it
 * calls TryToHit, which scans characters and cutters in a range-and-angle sector. For each target
 * it fills in the owner's outgoing punch (damage, block, gore, stun) and delivers it. OnEndAttack
 * clears the per-swing hit lists and flags. The current owner, set by Attach and cleared by
 * Detach, is used by nearly every attack path.
 */
#define MP_CLIENT
using System;
using System.Collections.Generic;

/// <summary>
/// Base for concrete weapons, which construct it with their Type and may override the ability,
/// attach and attack hooks.
/// </summary>
public abstract class Weapon : Breakable
{
	/// <summary>
	/// The last member of SourceType and of Type, Number, is a count sentinel; m_type and
	/// m_sourceType hold it until the constructor or SetSourceType assigns a real value.
	/// </summary>
	public enum Category
	{
		Normal,
		Rare,
		Unique
	}
	
	public enum SourceType
	{
		Native,
		Executor,
		Inventory,
		RespawnPointAI,
		RespawnPointPlayer,
		CrowdAward,
		MaclerShop,
		Number
	}

	public enum Type
	{
		Handfight,
		Sword,
		Mace,
		Spear,
		Shield,
		Staff,
		Chain,
		Number
	}

	//========================================================================================

	public Action<Weapon> EventWeaponDropped;

	/// <summary>
	/// Raised only in real-time multiplayer, and only on the server, when a hit would take
	/// durability to zero; the weapon is not broken at that point.
	/// </summary>
	public event Action<Weapon> EventMPWeaponBreak;
	
	//========================================================================================

	[UnityEngine.SerializeField]
	private Category m_category;

	[UnityEngine.SerializeField]
	protected List<string> m_penetratedAttacksName;
	
	[UnityEngine.SerializeField]
	protected string m_name;
	
	[UnityEngine.SerializeField]
	private int m_level = 1;
	
	[UnityEngine.SerializeField]
	private float m_power = 100.0f;
	
	[UnityEngine.SerializeField]
	private float m_minimalDamage = 50.0f;
	
	/// <summary>
	/// Base reach. OnStartAttack multiplies it by the attack's own range factor into
	/// m_sectorRangeCache, which FitsSector compares with the distance between owner and target.
	/// </summary>
	[UnityEngine.SerializeField]
	private float m_sectorRange = 0.6f;
	
	/// <summary>
	/// Full sector width in degrees (135). OnStartAttack halves it after scaling by the attack's
	/// angle factor, so a factor of 1 accepts targets up to 67.5 degrees either side of the owner's
	/// facing.
	/// </summary>
	[UnityEngine.SerializeField]
	private float m_sectorAngle = (3 * 45);

	[UnityEngine.SerializeField]
	private UnityEngine.Vector3 m_dropPosition = new UnityEngine.Vector3(0.0f, 1.0f, 0.0f);
	
	[UnityEngine.SerializeField]
	private UnityEngine.Vector3 m_dropRotation = UnityEngine.Vector3.zero;

	[UnityEngine.SerializeField]
	protected WeaponSoundController m_sounds = new WeaponSoundController();
	
	[UnityEngine.SerializeField]
	private float m_slowmoPower = 0.3f;
	
	[UnityEngine.SerializeField]
	private float m_slowmoStartSmooth = 0.3f;
	
	[UnityEngine.SerializeField]
	private float m_slowmoEndSmooth = 0.3f;
	
	/// <summary>
	/// Used only as BeDestroyed's last test: a random roll below this value keeps the weapon intact
	/// on the ground, so 0.5 means a one-in-two chance.
	/// </summary>
	[UnityEngine.SerializeField]
	private float m_dropChance = 0.5f;

	/// <summary>
	/// ProcessDrop spins the weapon about the vertical axis at this many degrees per second while
	/// it travels.
	/// </summary>
	[UnityEngine.SerializeField]
	private float m_rotVelocity = 460.0f;

	/// <summary>
	/// Travel speed in units per second toward the target of a Drop.
	/// </summary>
	[UnityEngine.SerializeField]
	private float m_posVelocity = 2.0f;

	//=================================================================================

	private Type m_type = Type.Number;

	/// <summary>
	/// Hit colliders. GetActiveCollider indexes this array through m_collidersMap, so index 0 must
	/// exist.
	/// </summary>
	protected UnityEngine.Transform[] m_colliders;
	/// <summary>
	/// Maps a character-task id to an index in m_colliders; tasks not in the map use index 0.
	/// </summary>
	protected Dictionary<int, int> m_collidersMap = new Dictionary<int, int>();
	protected CharacterTask m_curTask;
	/// <summary>
	/// Hit-window bounds, in the current task's time units, read from the m_mrkHitStart and
	/// m_mrkHitEnd markers; -1 means no attack is set up.
	/// </summary>
	protected float m_mrkAttackStartFrame = -1;
	protected float m_mrkAttackEndFrame = -1;
	protected string m_mrkHitStart;
	protected string m_mrkHitEnd;
	/// <summary>
	/// One-shot flags for the current swing: activation calls the owner's DoAttack once, and
	/// deactivation marks the send punch invalid once. OnEndAttack resets both.
	/// </summary>
	private bool m_alreadyActivated;
	private bool m_alreadyDeactivated;
	private Character m_owner;
	/// <summary>
	/// Set in Attach by comparing with the owner's right weapon. Detach uses it to choose which
	/// side of the owner the weapon lands on.
	/// </summary>
	private bool m_rightHand = true;
	/// <summary>
	/// True between Init and DeInit. While it is set, OnDestroy routes the destruction through
	/// WeaponManager.
	/// </summary>
	private bool m_registered;

	/// <summary>
	/// Targets already hit in this swing, so a target is hit at most once per attack. The lists
	/// also drive combo counting and are cleared in OnEndAttack.
	/// </summary>
	private List<Character> m_punched = new List<Character>();
	private List<Cutter> m_punchedCutters = new List<Cutter>();
	
	/// <summary>
	/// Reused punch that OnBreak sends to the owner when the weapon breaks.
	/// </summary>
	private Punchable.PunchInfo m_breakPunchInfo = new Punchable.PunchInfo();
	
	/// <summary>
	/// Slow-motion progress for the current swing. OnStartAttack sets both flags to true for anyone
	/// other than a player outside real-time multiplayer, so ProcessSlowMotion returns immediately
	/// for them.
	/// </summary>
	private bool m_slowMotionStarted;
	private bool m_slowMotionEnded;

	/// <summary>
	/// Per-attack sector limits computed in OnStartAttack; they are stale until the first
	/// OnStartAttack.
	/// </summary>
	private float m_sectorRangeCache;
	private float m_sectorAngleCache;
	private float m_attackAmplifier;
	/// <summary>
	/// Per-attack damage modifiers supplied to OnStartAttack; OnCharacterHit adds the support value
	/// to the base power and scales the result by the percent.
	/// </summary>
	private float m_percentOfSummaryAttackPower = 1.0f;
	private float m_otherWeaponPowerSupport = 0.0f;

	bool m_isSpun;

	/// <summary>
	/// Local offset of the "Normal/render" child, saved by Drop and restored when the drop lands.
	/// </summary>
	UnityEngine.Vector3 m_renderPos = UnityEngine.Vector3.zero;
	bool m_drop;

	/// <summary>
	/// Stamina snapshots for multiplayer players: taken when an attack starts while the attack is
	/// held, and when it ends after the hold is released or stamina runs out. ProcessSlowMotion
	/// uses their difference.
	/// </summary>
	float m_superStaminaStart = 0;
	float m_superStaminaEnd = 0;
	/// <summary>
	/// Base power scaled by the owner's attack points and the amplifier, computed in OnStartAttack
	/// and reset to 0 in OnEndAttack. TargetAnimationDetect compares it with the target's weapons.
	/// </summary>
	float m_attackPower;
	WeaponDurabilityController m_durablityController = new WeaponDurabilityController();

	/// <summary>
	/// Gore parts applied on a lethal hit; null means no dismemberment for this attack.
	/// </summary>
	CharacterComboControllerDesc.GoreGroup m_goreOnDead;

	Weapon.SourceType m_sourceType = SourceType.Number;

	protected UnityEngine.Transform m_tailTag;
	protected int m_effectIdTail = -1;
	int m_effectIdSuperTail = -1;
	bool m_trailAlreadyActivated = false;
	protected float m_mrkTrailStartFrame = -1;
	protected float m_mrkTrailEndFrame = -1;
	protected float m_mrkSlowmoStartFrame = -1;
	protected float m_mrkSlowmoEndFrame = -1;
	/// <summary>
	/// Trail effect instance spawned by Tick; it is deactivated and dropped when the trail window
	/// ends, at OnEndAttack, or on Detach.
	/// </summary>
	UnityEngine.GameObject m_tail;

	public uint WeaponUID
	{ get; set; }

	//========================================================================================
	
	public Weapon(Type type)
	{
		// Fixes the weapon kind; every Is* type check reads this value.
		m_type = type;
	}
	
	/// <summary>
	/// The Conditional attribute removes calls to this method unless DEBUG_WEAPON is defined, and
	/// the body is empty in any case.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG_WEAPON")]
	void Log(string msg)
	{
	}
	
	//========================================================================================
	// DESC: Destruction
	
	public override void Init()
	{
		// Base initialisation runs first, then sounds and the durability controller. The
		// controller receives this weapon. The renderers, including inactive ones, get the dynamic
		// material quality. Audio sources are muted when sound is off in the profile. The tail tag
		// and the two trail effect ids are looked up once here for Tick.
		base.Init();
		
		m_sounds.Init();
		
		m_registered = true;

		m_durablityController.Init(this);

		SingletonGameObject<QualityManager>.Instance.ApplyDynamicHighMaterialQuality(gameObject.GetComponentsInChildren<UnityEngine.Renderer>(true));
        UnityEngine.AudioSource[] audios = gameObject.GetComponents<UnityEngine.AudioSource>();
        for (int i = 0; i < audios.Length; ++i)
        {
            audios[i].mute = !SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsSoundOn();
        }

		m_tailTag = Utils.FindChildRecursive(transform, "tag_tail");
		m_effectIdTail = SingletonGameObject<EffectManager>.Instance.GetEffectId("Tail");
		m_effectIdSuperTail = SingletonGameObject<EffectManager>.Instance.GetEffectId("TailSpecCombat");
	}
	
	/// <summary>
	/// Decides whether a weapon leaving its owner breaks (true) or stays on the ground (false). A
	/// living owner always keeps it. Multiplayer time-shift mode, or real-time mode with a dead
	/// owner, always breaks it, and so does a punch whose enemy is the owner itself. In a handfight
	/// session with no kills recorded it survives. Otherwise it breaks when another weapon lies in
	/// reach of the owner (radius -1). Failing that, it survives with probability m_dropChance.
	/// </summary>
	bool BeDestroyed()
	{
		if (m_owner.GetHealth().IsAlive())
		{
			return false;
		}

		if (SingletonGameObject<GameManager>.Instance.IsMPTimeShiftMode() ||
			(SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode() && m_owner.GetHealth().IsDead()))
		{
			return true;
		}

		if (m_owner.GetReceivePunch().m_enemy == m_owner)
		{
			return true;
		}

		if (SingletonGameObject<GameManager>.Instance.IsHandfight() && 
			SingletonGameObject<GameManager>.Instance.GetCurrentSession().GetStatistics()[StGoodFighting.Key.st_kill_all] == 0)
		{
			return false;
		}

		if (SingletonManual<WeaponManager>.Instance.GetNearestWeaponInRadius(m_owner, -1.0f) != null)
		{
			return true;
		}

		if (UnityEngine.Random.Range(0.0f, 1.0f) < m_dropChance)
		{
			return false;
		}

		return true;
	}
	
	/// <summary>
	/// Clearing the flag keeps OnDestroy from asking WeaponManager to destroy the weapon again.
	/// m_sounds is null from here on.
	/// </summary>
	public override void DeInit()
	{
		base.DeInit();
		
		m_sounds.DeInit();
		m_sounds = null;
		
		m_registered = false;
	}
	
	/// <summary>
	/// Unity destruction callback; only a weapon still registered is handed to WeaponManager.
	/// </summary>
	void OnDestroy()
	{
		if (IsRegistered())
		{
			SingletonManual<WeaponManager>.Instance.DestroyWeapon(this, false, true);
		}
	}

	//========================================================================================
	// DESC: States control
	
	public virtual void Attach(Character character)
	{
		// The right-hand test compares with the owner's right weapon, so the owner must already
		// hold this weapon in that slot for m_rightHand to become true.
		m_owner = character;
		m_rightHand = m_owner.GetWeaponRight() == this;
	}
	
	public virtual void Detach()
	{
		// A drop during a slow-motion swing restores normal time, unless the game is paused or
		// time is already normal, and marks the slow motion as ended.
		if (m_slowMotionStarted)
		{
            if (!SingletonManual<PauseManager>.Instance.IsPause() && !SingletonManual<SlowmotionManager>.Instance.IsNormal())
            {
			    SingletonManual<SlowmotionManager>.Instance.SetTimeScale(1.0f, m_slowmoEndSmooth);
            }
			m_slowMotionEnded = true;
		}
		
		// BreakDead runs only for an intact weapon that BeDestroyed condemns; the following block
		// then sees it as broken and skips placement.
		if (IsBroken() == false && BeDestroyed())
		{
			BreakDead();
		}

		// An intact weapon raises EventWeaponDropped and is placed beside the owner. Its rotation
		// is m_dropRotation with the yaw replaced by the owner's yaw.
		if (!IsBroken())
		{
			ActionExt.SafeInvoke(EventWeaponDropped, this);

			// A Stake of Vengeance trap lowers the landing height by the trap's delta.
			float deltaY = 0.0f;
			UnityEngine.Vector3 euler = m_dropRotation;
			euler.y = m_owner.GetRotation().eulerAngles.y;
			transform.rotation = UnityEngine.Quaternion.Euler(euler);
			if (m_owner.GetReceivePunch().IsTrap() && m_owner.GetLastTrap().GetTrapType() == Trap.Type.StakeOfVengence)
			{
				TrapStakeOfVengeance trap = m_owner.GetLastTrap() as TrapStakeOfVengeance;
				deltaY = trap.GetDeltaY();
			}

			UnityEngine.Vector3 weaponDirection;
			UnityEngine.Vector3 CharacterPosition = m_owner.GetPosition();
			// The left hand drops on the owner's left by negating the owner's right vector.
			if (m_rightHand)
			{
				weaponDirection = m_owner.GetRight(); 

			}
			else
			{
				weaponDirection = -m_owner.GetRight();
			}
			UnityEngine.Vector3 weaponPosition = transform.position;
			// Only the y of m_dropPosition is used here. Example: owner at (0,0,0), right vector
			// (1,0,0), drop y 1 and no trap put the weapon at (1,1,0).
			weaponPosition.Set(CharacterPosition.x + weaponDirection.x, 
			                   CharacterPosition.y + m_dropPosition.y - deltaY, 
			                   CharacterPosition.z + weaponDirection.z);

			transform.position = weaponPosition;
		}

		// Unparents the weapon and forgets the owner and task, so Tick stops running attack logic
		// until the next Attach and OnStartAttack.
		m_owner = null;
		m_curTask = null;
		transform.parent = null;

		if (m_tail != null)
		{
			m_tail.SetActive(false);
			m_tail = null;
		}
	}

	/// <summary>
	/// Does nothing without a living owner. Otherwise it plays a reaction voice if the owner's
	/// current opponent is alive. The owner then takes a DamageSword hit from the reused break
	/// punch and detaches the weapon.
	/// </summary>
	protected override void OnBreak()
	{
		if (m_owner == null || m_owner.GetHealth().IsDead())
		{
			return;
		}

		// The opponent is read from the owner's last received punch.
		Character enemy = m_owner.GetReceivePunch().m_enemy;
		if (enemy != null && !enemy.GetHealth().IsDead())
		{
			if (m_owner.IsPlayer())
            {
                // Counts the owner's filled hands before the detach, so 1 means the breaking
                // weapon was the player's only one and the player is left bare-handed.
                int numWeapons = (m_owner.GetWeaponLeft() == null ? 0 : 1) + (m_owner.GetWeaponRight() == null ? 0 : 1);
                if (numWeapons == 1)
                {
                    enemy.PlayVoice(VoiceController.VoiceType.PlayerLeftWithHandfight, m_owner);
                }
				else if (enemy.IsBoss())
				{
                    enemy.PlayVoice(VoiceController.VoiceType.WeaponBroken);
				}
				else
				{
                    enemy.PlayVoice(VoiceController.VoiceType.WeaponBroken, m_owner);
				}
			}
			else
			{
				m_owner.PlayVoice(VoiceController.VoiceType.TargetWeaponBroken, enemy);
			}
		}

		// The break punch carries only validity and type; its other fields keep whatever values
		// they already hold.
		m_breakPunchInfo.m_valid = true;
		m_breakPunchInfo.m_type = PunchType.DamageSword;
		m_owner.TakeHit(m_breakPunchInfo, false);
		
		m_owner.DetachWeapon(this);
	}

	public bool IsRegistered()
	{
		return m_registered;
	}
	
	//========================================================================================
	// DESC: Attack
	
	#region Attack
   
   public float GetAttackTimeStart()
   {
       // Returns -1 when no attack is running.
       if (m_curTask == null)
       {
           return -1;
       }

       // The marker-to-now gap is scaled by the animation length; a positive result means the hit
       // window is still ahead, a negative one that it has already opened.
       return (m_mrkAttackStartFrame - m_curTask.GetCurrentTime()) * m_curTask.GetAnimationLength();
   }
	
	/// <summary>
	/// Base weapons have no ability; subclasses return their own chance.
	/// </summary>
	public virtual float GetAbilityChance()
	{
		return 0;
	}
	
	public float GetAttackPower()
	{
		return m_attackPower;
	}

	#endregion
   
	//========================================================================================
	// DESC: Drop
	
	#region Drop
	public void Drop(UnityEngine.Vector3 pos)
	{
		// Starts an animated drop toward pos. The "Normal/render" child is zeroed so the weapon
		// pivots on its origin while spinning; its offset is kept in m_renderPos.
		m_drop = true;
		m_dropPosition = pos;
		UnityEngine.Transform render = transform.FindChild("Normal/render");
		m_renderPos = render.localPosition;
		render.localPosition = UnityEngine.Vector3.zero;
	}
	
	/// <summary>
	/// Called from Tick each frame.
	/// </summary>
	public void ProcessDrop()
	{
		if (m_drop)
		{
			// The remaining distance is compared against the frame's deltaTime value, so the drop
			// finishes once the gap shrinks to that size.
			UnityEngine.Vector3 dir = m_dropPosition - transform.position;

			// Movement continues only while the weapon's y is above 0; at or below 0 it snaps.
			bool lookAtWeapon = dir.magnitude > UnityEngine.Time.deltaTime;
			bool weaponOnGround = transform.position.y > 0.0f;

			// Example: speed 2, deltaTime 0.02 moves 0.04 units and turns 9.2 degrees (460 × 0.02)
			// this frame.
			if (lookAtWeapon && weaponOnGround)
			{
				transform.position += dir.normalized * m_posVelocity * UnityEngine.Time.deltaTime;
				transform.rotation *= UnityEngine.Quaternion.AngleAxis(m_rotVelocity * UnityEngine.Time.deltaTime, UnityEngine.Vector3.up);
			}
			else
			{
				// On arrival the weapon takes the exact target position and stored rotation, and
				// the render child gets its offset back.
				transform.position = m_dropPosition;
				transform.rotation = UnityEngine.Quaternion.Euler(m_dropRotation);
				UnityEngine.Transform render = transform.FindChild("Normal/render");
				render.localPosition = m_renderPos;
				m_drop = false;
			}
		}
	}

    #endregion

	//========================================================================================
	// DESC: Simple Gets
	
	public Category GetCategory()
	{
		return m_category;
	}
	
	public float GetDropChance()
	{
		return m_dropChance;
	}

	public UnityEngine.Vector3 GetDropRotation()
	{
		return m_dropRotation;
	}
	
	public UnityEngine.Vector3 GetDropPosition()
	{
		return m_dropPosition;
	}
	
	public int GetLevel()
	{
		return m_level;
	}

	public void SetMinimalDamage(float value)
	{
		m_minimalDamage = value;
	}

	public string GetName()
	{
		return m_name;
	}
	
	public Character GetOwner()
	{
		return m_owner;
	}
	
	public float GetPower()
	{
		return m_power;
	}

	public WeaponSoundController GetSounds()
	{
		return m_sounds;
	}

	public Weapon.SourceType GetSourceType()
	{
		return m_sourceType;
	}
	
	public Type GetWeaponType()
	{
		return m_type;
	}
	
	public int GetPunchedCount()
	{
		return m_punched.Count;
	}

	public List<Character> GetPunched()
	{
		return m_punched;
	}
	
	//========================================================================================
	// DESC: Simple Sets

	
	public bool IsHandfight()
	{
		return m_type == Type.Handfight;
	}
	
	public bool IsChain()
	{
		return m_type == Type.Chain;
	}
	
	public bool IsSword()
	{
		return m_type == Type.Sword;
	}

	public bool IsMace()
	{
		return m_type == Type.Mace;
	}

	public bool IsSpear()
	{
		return m_type == Type.Spear;
	}

	public bool IsSpun()
	{
		return m_isSpun;
	}

	public bool IsShield()
	{
		return m_type == Type.Shield;
	}

	public bool IsStaff()
	{
		return m_type == Type.Staff;
	}

	public bool IsRightHand()
	{
		return m_rightHand;
	}
	
	public void SetSpun(bool logic)
	{
		m_isSpun = logic;
	}
	
	/// <summary>
	/// Runs drop animation, durability and sounds every frame, even without an attack. Attack work
	/// needs m_curTask set by OnStartAttack. A finished task ends the attack through OnEndAttack.
	/// </summary>
	public void Tick()
	{
		ProcessDrop();

		m_durablityController.Tick();
		
		m_sounds.Tick();

		if (m_curTask == null)
		{
			return;
		}

		if (m_curTask.IsFinished())
		{
			OnEndAttack();
			return;
		}
		
		// Slow motion is evaluated before the hit test, for every frame of the attack.
		ProcessSlowMotion();

		float currentTime = m_curTask.GetCurrentTime();
		
		if (m_mrkAttackStartFrame <= currentTime)
		{
			// TryToHit runs at or after the start marker while the window is open. On the
			// activating frame it also runs even if the time has already passed the end marker, so
			// a frame that skips the whole window still tests for hits once.
			if (currentTime <= m_mrkAttackEndFrame || (!m_alreadyActivated))
			{
				TryToHit();
			}
		}

		// Activation happens on the first frame at or after the start marker, after that frame's
		// hit test. The else-if means deactivation can happen no earlier than the following frame.
		if ((!m_alreadyActivated) && (currentTime >= m_mrkAttackStartFrame))
		{
			m_alreadyActivated = true;
			GetOwner().DoAttack();
		}
		else if ((!m_alreadyDeactivated) && (currentTime > m_mrkAttackEndFrame))
		{	
			// Marks the owner's outgoing punch invalid once the window closes.
			m_owner.SetSendPunchValid(false);
			m_alreadyDeactivated = true;
		}

		// The trail starts once per swing inside the trail window and is switched off outside it.
		if (m_mrkTrailStartFrame <= currentTime && currentTime <= m_mrkTrailEndFrame)
		{
			if (!m_trailAlreadyActivated)
			{
				if (m_tailTag != null)
				{
					// For the Spiculus boss's bare hands the trail appears only in its lightning
					// state; every other owner and weapon gets a trail.
					if (!GetOwner().IsBossSpiculus() || !IsHandfight() || (GetOwner() as CharacterSpiculus).IsLightning())
					{
						int effId;
						// The stronger trail is chosen for a super punch, a penetrating attack, or
						// the Druid boss while its fight mode has increased speed.
						if (GetOwner().GetSendPunch().IsSuper() ||
							GetOwner().GetLocomotion().IsPenetrateTask(CharacterTaskHelper.GetID(m_curTask)) ||
							(GetOwner().IsBossDruid() && (GetOwner() as CharacterDruid).GetLocomotion().GetModeFight().IsIncreasedSpeed()))
						{
							effId = m_effectIdSuperTail;
						}
						else
						{
							effId = m_effectIdTail;
						}

						m_tail = SingletonGameObject<EffectManager>.Instance.PlayEffect(effId, m_tailTag);
						// The Spiculus handfight trail gets an unlimited lifetime; it is still
						// switched off when the window ends.
						if (m_tail != null && IsHandfight() && GetOwner().IsBossSpiculus())
						{
							EffectTimeLimiter limiter = m_tail.GetComponent<EffectTimeLimiter>();
							limiter.m_maxTime = float.PositiveInfinity;
						}
					}
				}

				// A super punch gets no whoosh sound.
				if (!GetOwner().GetSendPunch().IsSuper())
				{
					GetSounds().PlaySound(WeaponSoundController.SoundType.whoosh);
				}
				// Players also get the attack's camera effect from its attack info.
				if (m_owner.IsPlayer())
				{
					AttacksInfo.Info info = m_owner.GetAttacksInfo().GetInfo(CharacterTaskHelper.GetID(m_curTask));
					SingletonManual<CameraManager>.Instance.PlayCameraEffect(info.m_cameraEffect);
				}
				m_trailAlreadyActivated = true;
			}
		} else {
			if (m_tail != null)
			{
				m_tail.SetActive(false);
				m_tail = null;
			}
		}
	}

	/// <summary>
	/// Tests whether a finishing strike may land on an already defeated character. The target must
	/// be a human and active. It must be waiting in the pre-master-hit state, with this weapon's
	/// owner as its enemy, and must not have fallen yet. It also must not have been hit this swing
	/// and must lie inside the sector.
	/// </summary>
	private bool CanDeadHit(Character c)
	{
        if (c.IsHuman() == false)
        {
            return false;
        }
        
        if(c.IsActive() == false)
		{
			return false;
		}

		if (c.GetReceivePunch().IsPreMasterHit() == false)
		{
			return false;
		}
		
		if (c.GetReceivePunch().m_enemy != GetOwner())
		{
			return false;
		}
		
		if ((c as CharacterHuman).GetLocomotion().GetModeDead().IsAlreadyFallDown())
		{
			return false;
		}

		if (m_punched.Contains(c))
		{
			return false;
		}
		
		if (FitsSector(c) == false)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Runs once per frame in the hit window. A finishing master hit first reaches dead characters
	/// that CanDeadHit accepts; in real-time multiplayer they are found by scanning all characters
	/// for dead ones, otherwise from the dead list. Living characters and then cutters follow.
	/// </summary>
	void TryToHit()
	{
		if (GetOwner().GetSendPunch().IsFinMasterHit())
		{
			if (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
			{
				foreach (Character c in SingletonManual<CharacterManager>.Instance.GetCharacters())
				{
					if (!c.GetHealth().IsDead())
						continue;

					if (!CanDeadHit(c))
						continue;

					OnCharacterDeadHit(c);
				}
			}
			else
			{
				foreach (Character c in SingletonManual<CharacterManager>.Instance.GetDeadCharacter())
				{
					if (!CanDeadHit(c))
						continue;
					
					OnCharacterDeadHit(c);
				}
			}
		}

		// Living targets are skipped if inactive, the owner, dead, already hit this swing, or out
		// of the sector.
		foreach (Character c in SingletonManual<CharacterManager>.Instance.GetCharacters())
		{
            if (c.IsActive() == false)
            {
                continue;
            }
            
			if (c == m_owner)
			{
				continue;
			}

			if (c.GetHealth().IsDead())
			{
				continue;
			}
			
			if (m_punched.Contains(c))
			{
				continue;
			}
			
			if (FitsSector(c) == false)
			{
				continue;
			}
            // A friendly human in side dodge gets its dodge reaction before the friendly filter
            // below; friends are never hit.
            if (c.IsHuman()) {
                CharacterHuman ch = c as CharacterHuman;

                if ((ch.InFriendlyList(m_owner)) && (ch.StateIsDodgeSide()))  {
                        ch.OnDodge(GetOwner()); // animation dodge side

                };
            };


            
			if (c.InFriendlyList(GetOwner()))
			{
				continue;
			}
			
			// Hit-immune targets are never damaged; with the immunity booster they are outlined
			// and told about the blocked hit.
			if (c.IsHitImmune())
			{
				if (c.BoosterHitImmune == true)
				{
					c.DrawOutline();
                    CharacterHuman h = c as CharacterHuman;
                    h.OnHitImmune(m_owner);
				}
				continue;
			}

			OnCharacterHit(c);
		}

		// Cutters are hit only when active, unbroken, not immune and standing up, not hit yet this
		// swing, and inside the sector.
		foreach (Cutter cutter in SingletonManual<CutterManager>.Instance.GetCutters())
		{
            if (cutter.IsActive() == false)
            {
                continue;
            }

			if (cutter.IsBroken())
			{
				continue;
			}
			
			if (cutter.IsHitImmune())
			{
				continue;
			}

			if (cutter.GetState() != Cutter.StatueStates.StatueUp)
			{
				continue;
			}

			if (m_punchedCutters.Contains(cutter))
			{
				continue;
			}
			
			if (FitsSector(cutter) == false)
			{
				continue;
			}

			// A player's weapon skips friendly cutters; other owners can still hit them.
			if (cutter.GetFriendlyType() == Cutter.FriendlyType.Friend && m_owner.IsPlayer())
			{
				continue;
			}

			OnCutterHit(cutter);
		}
	}
	
	/// <summary>
	/// Range-and-angle test using the caches from OnStartAttack. Example: range 0.6 × factor 1.5 =
	/// 0.9 and half-angle 67.5 degrees. A target 0.8 away at 60 degrees fits; one at 70 degrees or
	/// 1.0 away does not.
	/// </summary>
	public bool FitsSector(Character target)
	{
		if (CharacterHelper.Distance(m_owner, target) > m_sectorRangeCache)
		{
			return false;
		}
		UnityEngine.Vector3 ownerDir = m_owner.GetDirection();
		UnityEngine.Vector3 dir = target.GetPosition() - m_owner.GetPosition();
		// Only the offset to the target loses its vertical component; the owner's direction is
		// used as returned.
		dir.y = 0;
		return UnityEngine.Vector3.Angle(ownerDir, dir) <= m_sectorAngleCache;
	}
	
	/// <summary>
	/// Same test as the Character overload, for cutters.
	/// </summary>
	public bool FitsSector(Cutter target)
	{
		if (CharacterHelper.Distance(m_owner, target) > m_sectorRangeCache)
		{
			return false;
		}
		UnityEngine.Vector3 ownerDir = m_owner.GetDirection();
		UnityEngine.Vector3 dir = target.GetPosition() - m_owner.GetPosition();
		dir.y = 0;
		return UnityEngine.Vector3.Angle(ownerDir, dir) <= m_sectorAngleCache;
	}

	#region Process Hit
	
	/// <summary>
	/// Cutter damage ignores defence and the minimum. Example: power 100, attack points 20 and
	/// amplifier 1.5 give 100 × 1.2 × 1.5 = 180.
	/// </summary>
	protected void OnCutterHit(Cutter cutter)
	{
		m_punchedCutters.Add(cutter);
		
		float power = m_power + m_power * (m_owner.GetAttackPoints() * 0.01f);
		power *= m_attackAmplifier;
		float finalDamage = power;

		// The punch's enemy field is set to the owner, the attacker, and no parts are cut.
		m_owner.SetSendPunchEnemy(m_owner);
		m_owner.SetSendPunchWeapon(this);
		m_owner.SetSendPunchPower(finalDamage);
		m_owner.SetSendPunchBeBlocked(false);
		m_owner.SetSendPunchPartsCutoff(CharacterPart.None);
		m_owner.SetSendPunchPartsPrecut(CharacterPart.None);
		m_owner.SetSendPunchPartsHide(CharacterPart.None);
		m_owner.SetSendPunchValid(true);
		// The destroy level is read before and after the damage, so listeners hear only about a
		// part newly broken by this hit, and only for a player.
		int lastDestroyLevel = cutter.GetCurrentDestroyLevel();
		cutter.TakeDamage(finalDamage, GetActiveCollider());

		if (lastDestroyLevel < cutter.GetCurrentDestroyLevel() && GetOwner().IsPlayer())
		{
			GetOwner().GetDiverseListeners().CallMethod((ICharacterDiverseListener i) => { i.OnCutterBrokenPart(GetOwner(), cutter); });
		}

		if (cutter.GetDurability() <= 0.0f && GetOwner().IsPlayer())
		{
			GetOwner().GetDiverseListeners().CallMethod((ICharacterDiverseListener i) => { i.OnCutterBroken(GetOwner(), cutter); });
		}

		GetSounds().PlaySound(WeaponSoundController.SoundType.hitShield);
		
		// A metal spark plays at the cutter effect point that GetBestEffectPoint picks for this
		// weapon's active collider.
		List<UnityEngine.Transform> targetEffectPoints = GetEffectPoints();
		UnityEngine.Transform targetPoint = Utils.GetBestEffectPoint(GetActiveCollider(), targetEffectPoints);
		int effId = SingletonGameObject<EffectManager>.Instance.GetEffectId("SparcleBlockMetall");
		SingletonGameObject<EffectManager>.Instance.PlayEffect(effId, targetPoint);
	}

	/// <summary>
	/// Finishing strike on a defeated character. It carries zero power, penetration, stun and
	/// bleeding, and is never blocked; it mainly exists for the combo and gore.
	/// </summary>
	protected void OnCharacterDeadHit(Character target)
	{
		GetOwner().SetSendPunchPenetrationPower(0);
		GetOwner().SetSendPunchStunningPower(0);
		GetOwner().SetSendPunchBleedingPower(0);
		GetOwner().SetSendPunchBeBlocked(false);
		m_owner.SetSendPunchEnemy(m_owner);
		m_owner.SetSendPunchWeapon(this);
		m_owner.SetSendPunchPower(0);
		m_owner.SetSendPunchValid(true);
		m_owner.SetSendPunchWeaponEffectId(GetEffectIdForCharacterCurrentHit());
		
		m_punched.Add(target);
		// The cutoff is saved because UpdateGore resets it. When the head is in both the saved and
		// the new cutoff, the two sets are merged so earlier cuts are kept.
		CharacterPart curCutoff = m_owner.GetSendPunch().m_partCutoff;
		UpdateGore(target);
		var cutoffList = m_owner.GetSendPunch().m_partCutoff & curCutoff;
		if ((cutoffList & CharacterPart.Head) != 0)
		{
			m_owner.SetSendPunchPartsCutoff(m_owner.GetSendPunch().m_partCutoff | curCutoff);
		}
		// The combo counter rises only on the first target of the swing, since the target was just
		// added.
		if (GetPunchedCount() == 1)
		{
			GetOwner().GetComboController().IncComboCounter();
		}
		GetOwner().GetComboController().IncPunchCount(target);
		target.TakeHit(GetOwner().GetSendPunch(), false);
	}

	/// <summary>
	/// Damage formula. Example: power 100 with no support and 10 attack points gives 110. Defence
	/// 20+10 with 50 defence points gives 45, so 65 remains, kept above a minimum of 50. Amplifier
	/// 2 gives 130; extra attack 0.1 gives 143; target extra defence 0.2 gives 114.4.
	/// </summary>
	protected void OnCharacterHit(Character target)
	{
		float power = (m_power + m_otherWeaponPowerSupport) * (1.0f + m_owner.GetAttackPoints() * 0.01f);
		float defence = target.GetArmorDefence() + target.GetHelmetDefence();
		defence += defence * (target.GetDefencePoints() * 0.01f);
		float finalDamage = power - defence;
		finalDamage *= m_percentOfSummaryAttackPower;
		// The minimum is applied before the amplifier and the extra modifiers, so those can still
		// lower the final value below it.
		if (finalDamage < m_minimalDamage)
		{
			finalDamage = m_minimalDamage;
		}
		finalDamage *= m_attackAmplifier;

        finalDamage += finalDamage * m_owner.ExtraAttack;
        finalDamage -= finalDamage * target.ExtraDefence;

		// Penetration, stun and bleeding powers start at zero for each hit; the ability hook may
		// set them.
		GetOwner().SetSendPunchPenetrationPower(0);
		GetOwner().SetSendPunchStunningPower(0);
		GetOwner().SetSendPunchBleedingPower(0);
		
		// Check for blocking
		bool beBlocked = target.StateIsBlocking();
		// A block also counts if the target holds the block input, the owner's combo variability
		// check fails, and the target is not stunned.
		beBlocked |= target.GetStateController().StateBlock() != 0.0f && !GetOwner().GetComboController().CheckVariability() && !target.StateIsStunning();
		// A target whose main weapon is its bare hands can block only bare-handed attacks, unless
		// it is a boss.
		beBlocked &= target.GetWeaponMain() == null || !target.GetWeaponMain().IsHandfight() || IsHandfight() || (target.IsBoss() && target.GetWeaponMain().IsHandfight());
		// The & operator does not short-circuit, so TryPenetrateBlock, and its events, run on
		// every hit. Any penetration cancels the block.
		beBlocked &= !TryPenetrateBlock(target, finalDamage);
		
		// Spears use their ability only against a block: if it succeeds, the block is removed and
		// the damage zeroed. Other weapons use it only on unblocked hits.
		if (beBlocked)
		{
			if (IsSpear() && ApplyWeaponAbility(target, finalDamage))
			{
				finalDamage = 0;
				beBlocked = false;
			}
		}
		else
		{
			if (!IsSpear())
			{
				ApplyWeaponAbility(target, finalDamage);
			}
		}
		
		// A blocked hit damages the target's held weapon instead and carries no damage.
		GetOwner().SetSendPunchBeBlocked(beBlocked);
		if (GetOwner().GetSendPunch().m_beBlocked)
		{
			HitBlockedProcess(target);
			finalDamage = 0;
		}

		m_owner.SetSendPunchEnemy(m_owner);
		m_owner.SetSendPunchWeapon(this);
		m_owner.SetSendPunchPower(finalDamage);
		
		// Gore runs after the power is stored, so its lethality test sees this hit's damage.
		UpdateGore(target);

		// With both hands armed, the combo counter rises only while the other hand's weapon has
		// hit nothing this swing; with one weapon, only on its first target.
		if (!m_owner.GetSendPunch().m_beBlocked)
		{
			if ((m_owner.GetWeaponRight() == this) && m_owner.GetWeaponLeft())
			{
				if (m_owner.GetWeaponLeft().GetPunchedCount() == 0)
				{
					GetOwner().GetComboController().IncComboCounter();
				}
			}
			else if ((m_owner.GetWeaponLeft() == this) && m_owner.GetWeaponRight())
			{
				if (m_owner.GetWeaponRight().GetPunchedCount() == 0)
				{
					GetOwner().GetComboController().IncComboCounter();
				}
			}
			else if (GetPunchedCount() == 0)
			{
				GetOwner().GetComboController().IncComboCounter();
			}

			GetOwner().GetComboController().IncPunchCount(target);
		}

		// Stun applies only to human targets not immune to stunning.
		float stunTime = 0.0f;
		if (target.IsHuman() && (target.ArmsImmune & ArmsImmune.Stunning) == 0)
		{
			if (!m_owner.GetSendPunch().m_beBlocked && m_owner.GetSendPunch().IsFinal())
			{
				CharacterHuman humanTarget = target as CharacterHuman;
				CharacterLocomotionHuman.State desc = humanTarget.GetLocomotion().GetState();

				// The Spiculus boss stuns for a random time in the target's range. Others scale
				// with the punch count on the target, clamped at the maximum. Example: counts 3 to
				// 5, times 1 to 2, count 4 gives 1.5; below 3 there is no stun.
				if (m_owner.IsBossSpiculus())
				{
					stunTime = UnityEngine.Random.Range(desc.m_minStunTime, desc.m_maxStunTime);
				}
				else
				{
					int comboCount = m_owner.GetComboController().GetPunchCount(target);
					if (comboCount >= desc.m_minStunPunchCount)
					{
						if (comboCount > desc.m_maxStunPunchCount)
						{
							comboCount = desc.m_maxStunPunchCount;
						}
						stunTime = desc.m_minStunTime + (desc.m_maxStunTime - desc.m_minStunTime) * (comboCount - desc.m_minStunPunchCount) / (desc.m_maxStunPunchCount - desc.m_minStunPunchCount);
					}
				}
			}

			// Any stunning power, such as one set by an ability, forces at least 2.5.
			if (m_owner.GetSendPunch().m_stunningPower > 0.0f)
			{
				stunTime = UnityEngine.Mathf.Max(stunTime, 2.5f);
			}
		}
		m_owner.SetSendPunchStunningTime(stunTime);
		
		// The hit effect id travels with the punch and is later read by
		// PlayUnblockingGraphicsEffects.
		m_owner.SetSendPunchWeaponEffectId(GetEffectIdForCharacterCurrentHit());

		TargetAnimationDetect(target);

		m_owner.SetSendPunchValid(true);
		// The target is recorded before delivery, after the combo checks that rely on the count
		// excluding it.
		m_punched.Add(target);
		target.TakeHit(GetOwner().GetSendPunch(), false);
	}
	
	/// <summary>
	/// Sets whether the target's hit reaction animation may play. Non-human targets always allow
	/// it. A human target blocks it in several cases: it is at the end of a foothold, it is a giant
	/// mid-attack, or it is caught in a foothold trap. It also blocks it when it is attacking past
	/// its "mrk_cant_terminate" marker with more total weapon attack power than this weapon,
	/// provided the attacker is not a giant.
	/// </summary>
	private void TargetAnimationDetect(Character target)
	{
		bool animationCanStart = true;
		if (target.IsHuman())
		{
			CharacterModeControllerHuman activeMode = target.GetLocomotion().GetActiveModeController() as CharacterModeControllerHuman;
			animationCanStart &= !activeMode.IsFootholdEnd();
			animationCanStart &= !(target.IsGiant() && activeMode.IsAttack());
			animationCanStart &= !(target.StateIsTrap() && EnumHelpers.IsFoothold(target.GetLastTrap().GetTrapType()));

			CharacterTask curTargetTask = target.GetLocomotion().GetTaskDispather().GetCurrentTask();
			float markerTime;
			if (! m_owner.IsGiant()
                && target.StateIsAttacking() 
                && CharacterTaskHelper.GetMarkerFrameTry(curTargetTask, "mrk_cant_terminate", out markerTime) 
                && curTargetTask.GetCurrentTime() > markerTime)
			{
				float summaryDamage = 0f;
				if(target.GetWeaponRight()) summaryDamage += target.GetWeaponRight().GetAttackPower();
				if(target.GetWeaponLeft()) summaryDamage += target.GetWeaponLeft().GetAttackPower();
				if(target.GetHandfight()) summaryDamage += target.GetHandfight().GetAttackPower();

				if (summaryDamage > m_attackPower)
				{
					animationCanStart = false;
				}
			}
		}

		m_owner.SetSendPunchNeedPlayAnimation(animationCanStart);
	}

	/// <summary>
	/// Only human targets hit by a non-handfight weapon have a weapon damaged. The left weapon
	/// takes this weapon's base power; the right one is damaged only when the left hand is empty.
	/// </summary>
	private void HitBlockedProcess(Character target)
	{
		if (!target.IsHuman())
		{
			return;
		}
		if (IsHandfight())
		{
			return;
		}

		Weapon hand = target.GetWeaponLeft();
		if (hand)
		{
			if (hand.TakeDamage(GetPower(), GetActiveCollider()))
			{
			}
            return;
		}

		Weapon mainHand = target.GetWeaponRight();
		if (mainHand)
		{
			if (mainHand.TakeDamage(GetPower(), GetActiveCollider()))
			{
			}
            return;
		}
	}

	/// <summary>
	/// Clears the cut, precut and hide parts on every hit, then sets them only for a lethal hit.
	/// The hit must have a gore group and come from a non-handfight weapon. Its immediate damage
	/// must be at least the target's current health, and the target must be human.
	/// </summary>
	private void UpdateGore(Character target)
	{
		m_owner.SetSendPunchPartsCutoff(CharacterPart.None);
		m_owner.SetSendPunchPartsPrecut(CharacterPart.None);
		m_owner.SetSendPunchPartsHide(CharacterPart.None);

		if (m_goreOnDead == null)
		{
			return;
		}
		if (IsHandfight())
		{
			return;
		}

		if (m_owner.GetSendPunch().GetSummaryImmediateDamage() < target.GetHealth().GetCurrentHealth())
		{
			return;
		}

		if (!target.IsHuman())
		{
			return;
		}
		// A player target without player gore support raises an assertion and gets no gore.
		if (target.IsPlayer() && !SingletonGameObject<GameManager>.Instance.IsPossibleGorePlayer())
		{
			Assert.Throw("Gore of player must be available. Ask for Artist.", null);
			return;
		}

		CharacterHuman human = target as CharacterHuman;
		// A target in the Stake of Vengeance trap loses only its head, whatever the gore group
		// says.
		if (human.StateIsTrap() && human.GetLastTrap().GetTrapType() == Trap.Type.StakeOfVengence)
		{
			m_owner.SetSendPunchPartsCutoff(CharacterPart.Head);
			return;
		}

		m_owner.SetSendPunchPartsCutoff(m_goreOnDead.m_cutoff);
		m_owner.SetSendPunchPartsPrecut(m_goreOnDead.m_precut);
		m_owner.SetSendPunchPartsHide(m_goreOnDead.m_hide);
	}

	/// <summary>
	/// Override point for weapon abilities; the base has none. The return value matters only for
	/// spears, where true breaks a block.
	/// </summary>
	protected virtual bool ApplyWeaponAbility(Character target, float damage)
	{
        return false;
	}
	#endregion
	
	//========================================================================================
	// DESC: State Control
	
	public virtual bool IsAlreadyActivated()
	{
		return m_alreadyActivated;
	}

	public virtual bool IsAlreadyDeactivated()
	{
		return m_alreadyDeactivated;
	}
	
	public bool HasAttack()
	{
		return m_curTask != null;	
	}

	/// <summary>
	/// Checks that a task has both hit markers, the same condition OnStartAttack needs to accept
	/// it.
	/// </summary>
	public bool HasAttack(CharacterTask attackTask)
	{
		float attackStart = CharacterTaskHelper.GetMarkerFrame(attackTask, m_mrkHitStart, -1.0f);
		float attackEnd = CharacterTaskHelper.GetMarkerFrame(attackTask, m_mrkHitEnd, -1.0f);

		return (attackStart >= 0.0f && attackEnd >= 0.0f);
	}


	public void OnStartAttack(CharacterTask taskAttack, float attackAmplifier)
	{
		OnStartAttack(taskAttack, attackAmplifier, 1.0f, 0.0f, null);
	}

	/// <summary>
	/// Must run before Tick can process hits. Any running attack is ended first, so per-swing lists
	/// and flags are reset. If either hit marker is missing the method returns early, leaving no
	/// current task.
	/// </summary>
	public void OnStartAttack(CharacterTask taskAttack, float attackAmplifier, float percentOfSummaryAttackPower, float otherWeaponPowerSupport, CharacterComboControllerDesc.GoreGroup goreOnDead)
	{
		if (m_curTask != null)
		{
			OnEndAttack();
		}
		m_mrkAttackStartFrame = CharacterTaskHelper.GetMarkerFrame(taskAttack, m_mrkHitStart, -1.0f);
		m_mrkAttackEndFrame = CharacterTaskHelper.GetMarkerFrame(taskAttack, m_mrkHitEnd, -1.0f);
		
		if ((m_mrkAttackStartFrame < 0) || (m_mrkAttackEndFrame < 0))
		{
			return;
		}

		m_curTask = taskAttack;

		// Trail markers default to 0.2–0.4 when the task lacks them.
		m_mrkTrailStartFrame = CharacterTaskHelper.GetMarkerFrame(m_curTask, "mrk_trail_start", 0.2f);
		m_mrkTrailEndFrame = CharacterTaskHelper.GetMarkerFrame(m_curTask, "mrk_trail_end", 0.4f);

		// Slow motion is set up only for a player outside real-time multiplayer, with default
		// markers 0.2–1.0. Everyone else gets both flags set to true so ProcessSlowMotion skips.
		if (m_owner.IsPlayer() && (!SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode()))
		{
			m_mrkSlowmoStartFrame = CharacterTaskHelper.GetMarkerFrame(m_curTask, "mrk_slowmo_start", 0.2f);
			m_mrkSlowmoEndFrame = CharacterTaskHelper.GetMarkerFrame(m_curTask, "mrk_slowmo_end", 1.0f);
			m_slowMotionStarted = false;
			m_slowMotionEnded = false;
		}
		else
		{
			m_mrkSlowmoStartFrame = -1;
			m_mrkSlowmoEndFrame = -1;
			m_slowMotionStarted = true;
			m_slowMotionEnded = true;
		}
		
		m_attackAmplifier = attackAmplifier;
		m_percentOfSummaryAttackPower = percentOfSummaryAttackPower;
		m_otherWeaponPowerSupport = otherWeaponPowerSupport;
		
		m_goreOnDead = goreOnDead;

		AttacksInfo.Info attackInfo = m_owner.GetAttacksInfo().GetInfo(CharacterTaskHelper.GetID(m_curTask));
		// The sector caches combine this weapon's base values with the attack's own factors, and
		// the angle is halved into a half-width.
		m_sectorRangeCache = m_sectorRange * attackInfo.m_sectorRange;
		m_sectorAngleCache = (m_sectorAngle * attackInfo.m_sectorAngle) / 2;
		// A super attack by a multiplayer player becomes a super kick while a Stake of Vengeance
		// or Hands of Fate trap is active; every other case uses the attack's own punch type.
		if (attackInfo.m_punchType == PunchType.DamageSuper)
		{
			if (GetOwner().IsMPPlayer())
			{ 
				if (SingletonManual<TrapManager>.Instance.GetActiveTrap(Trap.Type.StakeOfVengence) ||
					SingletonManual<TrapManager>.Instance.GetActiveTrap(Trap.Type.HandsOfFate))
				{
					GetOwner().SetSendPunchType(PunchType.DamageSuperKick);
				}
				else
				{
					GetOwner().SetSendPunchType(attackInfo.m_punchType);
				}
			}
			else
			{
				GetOwner().SetSendPunchType(attackInfo.m_punchType);
			}
		}
		else
		{
			GetOwner().SetSendPunchType(attackInfo.m_punchType);
		}
		
		// Same base formula as cutter damage, and reset to 0 in OnEndAttack.
		m_attackPower = m_power + m_power * (m_owner.GetAttackPoints() * 0.01f);
		m_attackPower *= attackAmplifier;

        // Records starting stamina only while stamina is non-zero and the attack is being held.
        if (GetOwner().IsMPPlayer())
        {
            CharacterStateControllerHuman stateController = GetOwner().GetStateController() as CharacterStateControllerHuman;
            if ((GetOwner().GetStamina().GetCurrentStamina() != 0.0f) 
                && (stateController.State(CharacterStateControllerHuman.Action.AttackHold) != 0.0f))
            {
                m_superStaminaStart = GetOwner().GetStamina().GetCurrentStamina();
            }
        }

		// Penetrating attacks play the owner's penetrate effect at its offset, except for the
		// player's friend.
		int nowAttackId = CharacterTaskHelper.GetID(m_curTask);
		if (GetOwner().GetLocomotion().IsPenetrateTask(nowAttackId) && GetOwner() != SingletonManual<CharacterManager>.Instance.GetPlayerFriend())
		{
			int effectId = SingletonGameObject<EffectManager>.Instance.GetEffectId(GetOwner().GetLocomotion().GetPenetrateEffectName());
			SingletonGameObject<EffectManager>.Instance.PlayEffect(effectId, GetOwner().GetTransform(),
				                                     GetOwner().GetLocomotion().GetPenetrateOffset(), UnityEngine.Quaternion.identity, false, false, 0);
		}
	}
	
	/// <summary>
	/// Also called from Tick when the task finishes and from OnStartAttack. It needs an owner,
	/// since it queries it for the multiplayer branch.
	/// </summary>
	public virtual void OnEndAttack()
	{
		m_curTask = null;
		m_punchedCutters.Clear();
		m_punched.Clear();
		m_alreadyActivated = false;
		m_alreadyDeactivated = false;
		m_trailAlreadyActivated = false;
		m_attackPower = 0;

		if (m_tail != null)
		{
			m_tail.SetActive(false);
			m_tail = null;
		}
		
		// For multiplayer players it restores normal time unless the game is paused. It then
		// records the ending stamina when the hold has been released or stamina is empty.
		if (GetOwner().IsMPPlayer())
		{
            if (!SingletonManual<PauseManager>.Instance.IsPause())
            {
                SingletonManual<SlowmotionManager>.Instance.SetTimeScale(1.0f, m_slowmoEndSmooth);
		    }
			CharacterStateControllerHuman stateController = GetOwner().GetStateController() as CharacterStateControllerHuman;
			if ((stateController.State(CharacterStateControllerHuman.Action.AttackHold) == 0.0f) || (GetOwner().GetStamina().GetCurrentStamina() == 0.0f))
			{
				m_superStaminaEnd = GetOwner().GetStamina().GetCurrentStamina();
			}
		}
	}
	
	public virtual void OnPickUp()
	{
		m_sounds.PlaySound(WeaponSoundController.SoundType.pickUp);
	}

	public virtual void OnPutOff()
	{
		m_sounds.PlaySound(WeaponSoundController.SoundType.putOff);
	}

	public virtual void OnDropAwardWeapon()
	{
		m_sounds.PlaySound(WeaponSoundController.SoundType.dropAward);
	}

	
	//========================================================================================
	// DESC: Collision
	
	public UnityEngine.Transform GetActiveCollider()
	{
		return m_colliders[GetActiveColliderIndex()];
	}
	
	/// <summary>
	/// Without a running task, or for a task missing from the map, index 0 is used.
	/// </summary>
	private int GetActiveColliderIndex()
	{
		if (m_curTask == null)
		{
			return 0;
		}
		
		int result;
		if (!m_collidersMap.TryGetValue(CharacterTaskHelper.GetID(m_curTask), out result))
		{
			result = 0;
		}
		return result;
	}
	
	//========================================================================================
	// DESC: Physics
	
	public void PlayBlockingGraphicsEffects(Character target)
	{
		int effId = -1;

		EffectManager mng = SingletonGameObject<EffectManager>.Instance;

		System.Collections.Generic.List<UnityEngine.Transform> targetEffectPoints = null;
		Weapon leftHand = target.GetWeaponLeft();
		Weapon rightHand = target.GetWeaponRight();

		// Effect points come from the target's left weapon, else its right weapon, else the target
		// itself. The Spiculus boss always uses its own points and its handfight collider.
		if (leftHand && !target.IsBossSpiculus())
		{
			targetEffectPoints = leftHand.GetEffectPoints();
		}
		else if (rightHand && !target.IsBossSpiculus())
		{
			targetEffectPoints = rightHand.GetEffectPoints();
		}
		else
		{
			targetEffectPoints = target.GetEffectPoints();
		}

		UnityEngine.Transform targetPoint = Utils.GetBestEffectPoint(GetActiveCollider(), targetEffectPoints);
		if (target.IsBossSpiculus())
		{
			targetPoint = Utils.GetBestEffectPoint(target.GetHandfight().GetActiveCollider(), targetEffectPoints);
		}
		// A bare-handed attacker or defender gets a hand splash; two armed sides get metal sparks.
		if (IsHandfight() || target.GetWeaponMain().IsHandfight())
		{
			effId = mng.GetEffectId("SpalshBlockHand");
		}
		else
		{
			effId = mng.GetEffectId("SparcleBlockMetall");
		}
		mng.PlayEffect(effId, targetPoint);

		// Characters with an extra attack or defence modifier are outlined.
		if (m_owner.ExtraAttack != 0)
		{
			m_owner.DrawOutline();
		}
		if (target.ExtraDefence != 0)
		{
			target.DrawOutline();
		}
	}
	
	public void PlayUnblockingGraphicsEffects(Character target, Punchable.PunchInfo punchInfo)
	{
		int effId = -1;
		
		EffectManager mng = SingletonGameObject<EffectManager>.Instance;
		
		System.Collections.Generic.List<UnityEngine.Transform> targetEffectPoints = target.GetEffectPoints();
		UnityEngine.Transform targetPoint = Utils.GetBestEffectPoint(GetActiveCollider(), targetEffectPoints);
	
		// The hit effect id carried by the punch plays unless it is -1 or WeaponManager marks it
		// to be skipped; special punches add an extra splash.
		if (punchInfo.m_weaponEffectId != -1 && !SingletonManual<WeaponManager>.Instance.IsSkipEffect(punchInfo.m_weaponEffectId))
		{
			mng.PlayEffect(punchInfo.m_weaponEffectId, targetPoint);
		}
		
		if ( punchInfo.IsSpecial() )
		{
			effId = mng.GetEffectId("SplashOuch");
			mng.PlayEffect(effId, targetPoint);
		}
	}
	
	/// <summary>
	/// Chooses the block sound. It is silent during the Spiculus boss's sand attack, and an armed
	/// attack against the Spiculus boss rings as weapon on weapon. Otherwise a target's left-hand
	/// shield gives a shield sound. An armed attacker against bare hands gives a body sound, armed
	/// against armed gives weapon on weapon, and the rest a plain block.
	/// </summary>
	public void PlayBlockingSound(Character target)
	{
		if (GetOwner().IsBossSpiculus() && GetOwner().StateIsSandAttack())
		{
			return;
		}

		if (target.IsBossSpiculus() && !GetOwner().GetWeaponMain().IsHandfight())
		{
			m_sounds.PlaySound(WeaponSoundController.SoundType.hitWeapon);
			return;
		}

		if (target.GetWeaponLeft() && target.GetWeaponLeft().IsShield())
		{
			m_sounds.PlaySound(WeaponSoundController.SoundType.hitShield);
		}
		else if (!GetOwner().GetWeaponMain().IsHandfight() && target.GetWeaponMain().IsHandfight())
		{
			m_sounds.PlaySound(WeaponSoundController.SoundType.hitBody);
		}
		else if (!target.GetWeaponMain().IsHandfight() && !target.IsBossSpiculus())
		{
			m_sounds.PlaySound(WeaponSoundController.SoundType.hitWeapon);
		}
		else
		{
			m_sounds.PlaySound(WeaponSoundController.SoundType.hitBlock);
		}
	}

	/// <summary>
	/// The punch's enemy field is the attacker for punches built in this file, so the sand-attack
	/// check concerns the striking Spiculus boss.
	/// </summary>
	public void PlayUnblockingSound(Punchable.PunchInfo punchInfo)
	{
		if (punchInfo.m_enemy.IsBossSpiculus() && punchInfo.m_enemy.StateIsSandAttack())
		{
			return;
		}

		if (punchInfo.IsSuper())
		{
			m_sounds.PlaySound(WeaponSoundController.SoundType.superHit);
		}
		else
		{
			m_sounds.PlaySound(WeaponSoundController.SoundType.hitBody);
		}
	}
	
	/// <summary>
	/// Runs each frame of a player's swing until the slow motion ends. After the end marker it
	/// restores normal time, unless paused. Between the markers it decides once, on the first frame
	/// at or after the start, whether to slow time.
	/// </summary>
	void ProcessSlowMotion()
	{
		if (m_slowMotionEnded)
		{
			return;
		}

		if (m_curTask.GetCurrentTime() > m_mrkSlowmoEndFrame)
		{
            if (!SingletonManual<PauseManager>.Instance.IsPause())
            {
			    SingletonManual<SlowmotionManager>.Instance.SetTimeScale(1.0f, m_slowmoEndSmooth);
            }
			m_slowMotionEnded = true;

			return;
		}

		if (m_slowMotionStarted)
		{
			return;
		}
		
		if (m_curTask.GetCurrentTime() < m_mrkSlowmoStartFrame)
		{
			return;
		}

		m_slowMotionStarted = true;
		
		Character owner = GetOwner();
		// No slow motion without an opponent character that is not immune and lies inside the
		// sector.
		if (owner.GetOpponent()==null || owner.GetOpponent().GetCharacter() == null || owner.GetOpponent().GetCharacter().IsHitImmune() || !FitsSector(owner.GetOpponent().GetCharacter()))
		{
			return;
		}
		
		Character target = owner.GetOpponent().GetCharacter();
		// The estimate leaves out support, percent and extra modifiers, and is clamped at 0. It is
		// zeroed when the hit would be blocked by an armed target or land bare-handed on a
		// blocking target; the minimum applies only when not blocking.
		float power = m_power + m_power * (m_owner.GetAttackPoints() * 0.01f);
		float defence = target.GetArmorDefence() + target.GetHelmetDefence();
		defence += defence * (target.GetDefencePoints() * 0.01f);
		float finalDamage = power - defence;
		if (finalDamage < 0.0f)
		{
			finalDamage = 0.0f;
		}

		if (target.StateIsBlocking() || (target.GetStateController().StateBlock() != 0.0f && !owner.GetComboController().CheckVariability()))
		{
			if (!target.GetWeaponMain().IsHandfight() || IsHandfight())
			{
				finalDamage = 0.0f;
			}
		}
		else
		{
			if (finalDamage < m_minimalDamage)
			{
				finalDamage = m_minimalDamage;
			}
		}
		finalDamage *= m_attackAmplifier;

		// Only a hit estimated to kill the opponent may slow time.
		if (finalDamage < target.GetHealth().GetCurrentHealth())
		{
			return;
		}

		bool doSpecialSlowmo = false;
		bool doComboSlowmo = false;
		bool doMasterSlowmo = false;
		
		// Special slow motion needs a super punch and more than 30% of maximum stamina spent.
		// Example: start 80, end 20, max 100 gives 0.6, and a roll of 0.45 triggers it.
		float diffStamina = GetSuperStaminaStart() - GetSuperStaminaEnd();
		float maxStamina = owner.GetStamina().GetMaxStamina();
		float percentUsedStamina = diffStamina / maxStamina;
		float chanceToTimeslow = UnityEngine.Random.Range(0f, 1f);
		if (
			owner.GetSendPunch().IsSuper() && 
			(percentUsedStamina > 0.3f) && 
			(chanceToTimeslow < percentUsedStamina)
		)
		{
			doSpecialSlowmo = true; 
		}
		
		int comboCounter = owner.GetComboController().GetComboCounter();
		// The combo chance is 0 below 5 hits, then 0.25 + 0.05 per hit: 5 gives 0.5, 15 or more
		// gives 1. It reuses the same roll as the special check.
		float percentCombo = (comboCounter >= 5) ? 0.25f + comboCounter * 0.05f : 0f;
		if (chanceToTimeslow < percentCombo)
		{
			doComboSlowmo = true;  
		}
		
		// A fresh roll gives master hits a 40% chance against a target not yet dead.
		chanceToTimeslow = UnityEngine.Random.Range(0f, 1f);
		if (
			owner.GetSendPunch().IsMasterHit() && 
			(chanceToTimeslow < 0.4f) && 
			!target.GetHealth().IsDead()
		)
		{
			doMasterSlowmo = true;
		}
		
		// All three triggers apply the same time scale and smoothing.
		if (doSpecialSlowmo || doComboSlowmo || doMasterSlowmo)
		{
			SingletonManual<SlowmotionManager>.Instance.SetTimeScale(m_slowmoPower, m_slowmoStartSmooth);
		}
	}

	public void SetPower(float value)
	{
		m_power = value;
	}

	public float GetSuperStaminaStart()
	{
		return m_superStaminaStart;
	}

	public float GetSuperStaminaEnd()
	{
		return m_superStaminaEnd;
	}

	/// <summary>
	/// Outside real-time multiplayer the durability controller adjusts the damage, then Breakable
	/// applies it. In real time, damage that does not exceed the durability is subtracted.
	/// Otherwise the server only raises EventMPWeaponBreak. This path always returns false and
	/// never breaks here; FinishBreak zeroes durability and breaks the weapon.
	/// </summary>
	public override bool TakeDamage(float damage, UnityEngine.Transform hitTransform)
	{
		if (!SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
		{
			return base.TakeDamage(m_durablityController.TakeDamage(damage), hitTransform);
		}
		else
		{
			if (!IsNeedTakeDamage())
				return false;

			// Example: durability 80 and damage 30 leave 50; durability 30 and damage 50 leave
			// durability unchanged and raise the event on the server.
			if (Durability > damage)
				Durability -= damage;
			else
			{
				if (SingletonGameObject<MultiPlayerManager>.Instance.IsServer())
				{
					ActionExt.SafeInvoke(EventMPWeaponBreak, this);
				}
				return false;
			}
			
			return false;
		}
	}

	/// <summary>
	/// Zeroes durability and breaks at the active collider.
	/// </summary>
	public void FinishBreak()
	{
		Durability = 0f;
		Break(GetActiveCollider());
	}

	/// <summary>
	/// Needs a running task. Any penetrating attack breaks a block and notifies both sides through
	/// their events, with the owner's outgoing punch.
	/// </summary>
	public bool TryPenetrateBlock(Character target, float damage)
	{
		int currentAttackID = CharacterTaskHelper.GetID(m_curTask);
		if(GetOwner().GetLocomotion().IsPenetrateTask(currentAttackID))
		{
			if (GetOwner().EventBlockPenetrat != null) 
			{
				GetOwner().EventBlockPenetrat(GetOwner(), target, GetOwner().GetSendPunch());
			}
			if (target.EventBlockPenetrated != null)
            {
				target.EventBlockPenetrated(target, GetOwner(), GetOwner().GetSendPunch());
            }
			return true;
		}
		return false;
	}

	/// <summary>
	/// Final hits use the blood effect; others use the graphic effect from the current attack's
	/// info.
	/// </summary>
	int GetEffectIdForCharacterCurrentHit()
	{
		int effId = -1;

		EffectManager mng = SingletonGameObject<EffectManager>.Instance;
		if (GetOwner().GetSendPunch().IsFinal())
		{
			effId = mng.GetEffectId("BloodHitClub");
		}
		else
		{
			AttacksInfo.Info info = m_owner.GetAttacksInfo().GetInfo(CharacterTaskHelper.GetID(m_curTask));
			effId = info.m_graphicEffect;
		}

		return effId;
	}

	/// <summary>
	/// Base weapons ignore ability settings, so GetAbilityChance stays 0 unless a subclass
	/// overrides both.
	/// </summary>
	public virtual void SetAbilityChance(float value)
	{ 
        // Do nothing
	}

	public virtual void SetAbilityPower(float value)
	{
		// Do nothing
	}

	public void SetSourceType(Weapon.SourceType val)
	{
		m_sourceType = val;
	}

	/// <summary>
	/// Editor context action that stores the weapon's current transform as the drop target and drop
	/// rotation. Detach uses that rotation with the owner's yaw, and ProcessDrop restores it on
	/// landing.
	/// </summary>
	[UnityEngine.ContextMenu("Copy Drop Transform")]
	public void CopyDropTransform()
	{
		m_dropPosition = transform.position;
		m_dropRotation = this.transform.rotation.eulerAngles;
	}
};
