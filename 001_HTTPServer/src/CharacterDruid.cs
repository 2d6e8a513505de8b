/*
 * Runs a boss character that holds a sword in the right hand and a staff in the left, fetches its
 * locomotion, stamina and state components in Init, and advances health, state controller and
 * locomotion each Tick. Its arming type comes from the right-hand weapon alone. When that type
 * changes, the combo controller and the locomotion animations are switched to the matching index.
 * Detaching the sword moves the staff into the right hand. Init must run before Tick or
 * DetachWeapon, because both use the components and weapons it sets up.
 */
using UnityEngine;

public class CharacterDruid : Character
{
	[SerializeField]
	SoundControllerBoss m_sounds;
  
	CharacterLocomotionDruid m_locomotion;
	CharacterStateControllerDruid m_stateController;
	StaminaController m_staminaController;

  /// <summary>
  /// Starts at the Number sentinel, so the first UpdateArmingType call that resolves a real type
  /// counts as a change and pushes that mode to the combo controller and animations.
  /// </summary>
  ArmingType m_armingType = ArmingType.Number;

  /// <summary>
  /// The values are also used as combo-mode and animation-set indices in UpdateArmingType, and
  /// Number is the count rather than a real type.
  /// </summary>
  public enum ArmingType
  {
    SwordStaff = 0,
    Staff,
    Number,
  };

	public override void DeInit()
	{
		base.DeInit();
		m_stateController.DeInit();
		m_stateController = null;
		m_sounds.DeInit();
	}

  public override void DetachWeapon(Weapon weapon)
  {
    base.DetachWeapon(weapon);

    // When the sword is dropped, the staff is detached from the left hand and re-attached as the
    // right-hand weapon, so UpdateArmingType then reads the staff.
    if (weapon.IsSword())
    {
      weapon.Detach();
      m_rightHand = null;

      m_leftHand.Detach();
      m_rightHand = m_leftHand;
      m_leftHand = null;
      m_rightHand.Attach(this);

      UpdateArmingType();
    }
    else
    {
      // Any other weapon just empties the right hand, and the arming type is not recomputed on
      // this path.
      weapon.Detach();
      m_rightHand = null;
    }
  }

  public ArmingType GetArmingType()
  {
    return m_armingType;
  }

  /// <summary>
  /// Compares the name exactly against each real enum value, so "Staff" returns 1. An unmatched
  /// name goes to Assert.Throw, and the count is returned if that call comes back.
  /// </summary>
  public static int GetArmingTypeByName(string name)
  {
    ArmingType type;
    for (type = ArmingType.SwordStaff; type < ArmingType.Number; type++)
    {
      if (type.ToString() == name)
      {
        return (int)type;
      }
    }
    Assert.Throw("Unknown arming type name '" + name + "'!");
    return (int)ArmingType.Number;
  }

	public static int GetArmingTypeNumber()
	{
		return (int)ArmingType.Number;
	}

	public CharacterLocomotionDruid GetLocomotion()
	{
		return m_locomotion;
	}

	protected override CharacterLocomotion GetLocomotionInside()
	{
		return GetLocomotion();
	}

	public SoundControllerBoss GetSounds()
	{
		return m_sounds;
	}

	protected override StaminaController GetStaminaInside()
	{
		return m_staminaController;
	}

	public CharacterStateControllerDruid GetStateController()
	{
		return m_stateController;
	}

	protected override CharacterStateController GetStateControllerInside()
	{
		return GetStateController();
	}

	public override void Init()
	{
		base.Init();

		m_locomotion = GetComponent<CharacterLocomotionDruid>();
		m_staminaController = GetComponent<StaminaController>();
		m_stateController = GetComponent<CharacterStateControllerDruid>();

		m_locomotion.Init();
		m_stateController.Init();
		m_sounds.Init(this);
    
		// UpdateArmingType reads only the right-hand weapon, so the order of the weapons here
		// decides the starting type.
		m_rightHand = SingletonManual<WeaponManager>.Instance.CreateWeapon("Prefabs/Weapons/Bosses/DruidSword", Weapon.SourceType.Native);
		m_rightHand.Attach(this);

		m_leftHand = SingletonManual<WeaponManager>.Instance.CreateWeapon("Prefabs/Weapons/Bosses/DruidStaff", Weapon.SourceType.Native);
		m_leftHand.Attach(this);

	    UpdateArmingType();
	}

	protected override void OnDoAttack()
	{
		base.OnDoAttack();
		m_sounds.PlaySound(SoundControllerBoss.SoundType.attack);
	}

	protected override void OnTakeHit()
	{
		base.OnTakeHit();
		m_sounds.PlaySound(SoundControllerBoss.SoundType.hit);
	}
    
  public override bool StateIsDead()
  {
    return false;
  }

  public override bool StateIsAttacking()
  {
    return GetLocomotion().StateIsAttacking();
  }

  public override bool StateIsStanding()
  {
    return GetLocomotion().StateIsStanding();
  }

  /// <summary>
  /// A punch received this frame decides the answer through its blocked flag. Otherwise any
  /// non-zero block value from the state controller counts as blocking.
  /// </summary>
  public override bool StateIsBlocking()
  {
    if (GetReceivePunch().m_valid)
    {
      return GetReceivePunch().m_beBlocked;
    }
    return GetStateController().StateBlock() != 0f;
  }

	public override bool StateIsCastSpeed()
	{
		return GetLocomotion().GetModeFight().IsCastSpeedTask();
	}

	public override bool StateIsCastHealing()
	{
		return GetLocomotion().GetModeFight().IsCastHealthTask();
	}
    
	public override void Tick()
	{
        base.Tick();
        GetHealth().Tick();
		m_stateController.Tick();
		m_locomotion.Tick();
        // Clearing the flag after the state controller and locomotion have ticked keeps a received
        // punch valid for exactly this one Tick.
        GetReceivePunch().m_valid = false;
	}

  void UpdateArmingType()
  {
    var prev = m_armingType;

    var leftType = ((m_leftHand != null) ? m_leftHand.GetWeaponType() : Weapon.Type.Number);
    var rightType = ((m_rightHand != null) ? m_rightHand.GetWeaponType() : Weapon.Type.Number);

    // A Sword on the right gives SwordStaff and a Staff gives Staff. An empty hand or any other
    // type reaches the assert.
    switch (rightType)
    {
      case Weapon.Type.Sword:
      {
        m_armingType = ArmingType.SwordStaff;
      }
      break;

      case Weapon.Type.Staff:
      {
        m_armingType = ArmingType.Staff;
      }
      break;

    default:
      {
        Assert.Throw("WTF!?");
      }
      break;
    }

    // The combo and animation modes are switched only on a real change, so calling this again with
    // the same weapons has no effect.
    if (m_armingType != prev)
    {
      GetComboController().SwichMode((int)GetArmingType());
      GetLocomotion().SwitchAnimationsInSwitchTask((int)GetArmingType());
    }
  }
}
