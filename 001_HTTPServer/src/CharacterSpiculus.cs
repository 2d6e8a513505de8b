/*
 * Boss character that takes its fighting mode from what its hands hold and updates its own
 * components each tick. Init creates a handfight weapon and puts a spear in the left hand.
 * Detaching the spear puts a sword in the right hand, and detaching the sword leaves only the
 * handfight. UpdateArmingType maps the hands to Spear, Sword or Handfight and, on a change,
 * switches the combo controller mode and the locomotion animations by the enum's integer value. A
 * lightning timer counts down in Tick, and IsLightning is true while it is positive.
 */
using System;
using UnityEngine;



public class CharacterSpiculus : Character
{
	public enum ArmingType : int
	{
		Spear,
		Sword,
		Handfight,

		Number
	}



	[SerializeField]
	private SoundControllerBoss m_sounds;

	private CharacterLocomotionSpiculus m_locomotion;
	private CharacterStateControllerSpiculus m_stateController;

	private StaminaController m_staminaController;

	/// <summary>
	/// Starts at Number, so the first UpdateArmingType call in Init always sees a change and sets
	/// the combo mode and animations for Spear.
	/// </summary>
	private ArmingType m_armingType = ArmingType.Number;

	private WeaponHandfightSpiculus m_handfight;
    
	private CharacterHuman m_human;
	private CharacterHuman m_daggerHuman;
	
	private float m_lightningTime = 0.0f;

	public override void DeInit()
	{
		base.DeInit();

		m_stateController.DeInit();
		m_stateController = null;

		m_sounds.DeInit();
	}

	/// <summary>
	/// Only a spear or a sword may be detached; any other weapon type raises an assertion. The mode
	/// is recomputed afterwards from the hands.
	/// </summary>
	public override void DetachWeapon(Weapon weapon)
	{
		base.DetachWeapon(weapon);

		if (weapon.IsSpear())
		{
			weapon.Detach();

			m_leftHand = null;

			m_rightHand = SingletonManual<WeaponManager>.Instance.CreateWeapon("Prefabs/Weapons/Bosses/SpiculusSword", Weapon.SourceType.Native);
			m_rightHand.Attach(this);
		}
		else if (weapon.IsSword())
		{
			weapon.Detach();

			m_rightHand = null;
		}
		else Assert.Throw("logic error! you are trying detach " + weapon.GetWeaponType());
		
		UpdateArmingType();
	}

	public ArmingType GetArmingType()
	{
		return m_armingType;
	}

	public static int GetArmingTypeByName(string name)
	{
		// Searches linearly by enum name. An unknown name asserts, and the method falls through to
		// return Number.
		for (ArmingType type = ArmingType.Spear; type < ArmingType.Number; ++type)
		{
			if (type.ToString() == name) return (int)type;
		}

		Assert.Throw("Unknown arming type name '" + name + "'!");

		return (int)ArmingType.Number;
	}

	public static int GetArmingTypeNumber()
	{
		return (int)ArmingType.Number;
	}

	public override WeaponHandfight GetHandfight()
	{
		return m_handfight;
	}

	public CharacterLocomotionSpiculus GetLocomotion()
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

	public CharacterStateControllerSpiculus GetStateController()
	{
		return m_stateController;
	}

	protected override CharacterStateController GetStateControllerInside()
	{
		return GetStateController();
	}

	public override Weapon GetWeaponMain()
	{
		// The right hand comes first, then the left hand, then the handfight weapon that Init
		// creates.
		if (m_rightHand != null) return m_rightHand;
		if (m_leftHand != null) return m_leftHand;
		return m_handfight;
	}

	public override void Init()
	{
		base.Init();

		m_locomotion = GetComponent<CharacterLocomotionSpiculus>();
		m_staminaController = GetComponent<StaminaController>();
		m_stateController = GetComponent<CharacterStateControllerSpiculus>();

		m_locomotion.Init();
		m_stateController.Init();

		m_sounds.Init(this);

		m_handfight = SingletonManual<WeaponManager>.Instance.CreateWeapon("Prefabs/Weapons/Bosses/SpiculusHandfight", Weapon.SourceType.Native) as WeaponHandfightSpiculus;
		m_handfight.Attach(this);

		m_leftHand = SingletonManual<WeaponManager>.Instance.CreateWeapon("Prefabs/Weapons/Bosses/SpiculusSpear", Weapon.SourceType.Native);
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
	
	public override bool StateIsBlocking()
	{
		// A punch received this frame decides blocking by its own flag. Otherwise blocking means
		// the Block input state is nonzero.
		if( GetReceivePunch().m_valid) 
			return GetReceivePunch().m_beBlocked;
				
		return ( GetStateController().StateBlock() != 0f );
	}

	public override bool StateIsFrenzy()
	{
		return GetLocomotion().StateIsInsult();
	}

	public override bool StateIsWarmUp()
	{
		return GetLocomotion().StateIsWarmingUp();
	}
	
	public override bool StateIsDeceptiveStrike()
	{
		return GetLocomotion().StateIsDeceptiveStrike();
	}

	public override bool StateIsSandAttack()
	{
		return GetLocomotion().StateIsSandAttack();
	}
	
	public override void Tick()
	{
		// On each tick, health is updated first, then the state controller, then locomotion.
		base.Tick();

		GetHealth().Tick();

		m_stateController.Tick();
		m_locomotion.Tick();

		// The received punch is marked invalid at the end of each tick, so StateIsBlocking uses it
		// only within the tick it arrived in.
		GetReceivePunch().m_valid = false;
		
		if( m_lightningTime > 0f ) m_lightningTime -= Time.deltaTime;
	}

	private void UpdateArmingType()
	{
		var oldType = m_armingType;

		Weapon.Type leftHand = m_leftHand != null ? m_leftHand.GetWeaponType() : Weapon.Type.Number;
		Weapon.Type rightHand = m_rightHand != null ? m_rightHand.GetWeaponType() : Weapon.Type.Number;

		// A spear in the left hand gives Spear. An empty left hand gives Sword if the right hand
		// holds a sword, and Handfight otherwise. Any other left-hand weapon asserts.
		switch (leftHand)
		{
			case Weapon.Type.Spear:
				m_armingType = ArmingType.Spear;
				break;

			case Weapon.Type.Number:
				m_armingType = rightHand == Weapon.Type.Sword ? ArmingType.Sword : ArmingType.Handfight;
				break;

			default:
				Assert.Throw("WTF!?");
				break;
		}
		
		// The combo mode and the animation set are both selected by the ArmingType integer, and
		// they change only when the type changes.
		if (m_armingType != oldType)
		{
			GetComboController().SwichMode((int)GetArmingType());
			GetLocomotion().SwitchAnimationsInSwitchTask((int)GetArmingType());
		}
	}
	
	public void SetQTEHuman( CharacterHuman human )
	{
		m_human = human;
	}
	
	public CharacterHuman GetQTEHuman()
	{
		return m_human;
	}
	
	public void SetDaggerQTEHuman( CharacterHuman human )
	{
		m_daggerHuman = human;
	}
	
	public CharacterHuman GetDaggerQTEHuman()
	{
		return m_daggerHuman;
	}
	
	public void SetLightningTime( float time )
	{
		m_lightningTime = time;
	}
	
	public override bool StateIsLightning()
	{
		return GetLocomotion().StateIsLightning();	
	}
	
	public bool IsLightning()
	{
		return m_lightningTime > 0f;
	}
}
