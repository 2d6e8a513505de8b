/*
 * Runs a boss character. Init gathers its locomotion, state controller and stamina components from
 * the same GameObject. It then creates a handfight weapon, puts a shield in the right-hand slot
 * and a club in the left-hand slot, and derives the arming type. The arming type depends only on
 * whether the right hand holds a shield, and each change switches the combo controller mode and
 * the locomotion animations to that type's index. Tick advances health, the state controller and
 * locomotion in that order, then clears the received-punch flag that blocking queries read.
 */
using UnityEngine;
using System;

public class CharacterKolhid : Character
{
	public enum ArmingType
	{
		ClubShield,
		Club,
		Number
	}

	CharacterLocomotionKolhid	m_locomotion;
	CharacterStateControllerKolhid	m_stateController;
	StaminaController			m_staminaController;
	WeaponHandfight				m_handfight;

	[SerializeField]
	SoundControllerBoss			m_sounds;

	/// <summary>
	/// Starts at Number, which UpdateArmingType never assigns, so the first call that resolves a
	/// type registers a change and pushes the initial mode to the combo controller and animations.
	/// </summary>
	ArmingType					m_armingType = ArmingType.Number;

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
		// A shield lives in m_rightHand (see Init), and any other weapon is taken to be the
		// left-hand club. Clearing the slot lets UpdateArmingType see an empty hand.
		if (weapon.IsShield())
		{
			weapon.Detach();
			m_rightHand = null;
		}
		else
		{
			weapon.Detach();
			m_leftHand = null;
		}

		UpdateArmingType();
	}

	public ArmingType GetArmingType()
	{
		return m_armingType;
	}

	/// <summary>
	/// This is the count of real arming types (2), because Number is the last enum member.
	/// </summary>
	public static int GetArmingTypeNumber()
	{
		return (int)ArmingType.Number;
	}

	/// <summary>
	/// Linear, case-sensitive scan of enum names: "Club" returns 1. An unknown name hits the
	/// assertion and, if that returns, yields Number (2).
	/// </summary>
	public static int GetArmingTypeByName(string name)
	{
		for (ArmingType type = ArmingType.ClubShield; type != ArmingType.Number; type++)
		{
			if (type.ToString() == name)
			{
				return (int)type;
			}
		}
		
		Assert.Throw("Unknown arming type name '" + name + "'!");
		return (int)ArmingType.Number;
	}	

	public override WeaponHandfight GetHandfight()
	{
		return m_handfight;
	}

	public CharacterLocomotionKolhid GetLocomotion()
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

	public CharacterStateControllerKolhid GetStateController()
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

		m_locomotion = GetComponent<CharacterLocomotionKolhid>();
		
		m_staminaController = GetComponent<StaminaController>();
		m_stateController = GetComponent<CharacterStateControllerKolhid>();

		m_locomotion.Init();
		m_stateController.Init();

		m_sounds.Init(this);

		// init hadfight
		m_handfight = SingletonManual<WeaponManager>.Instance.CreateWeapon("Prefabs/Weapons/Bosses/KolhidHandfight", Weapon.SourceType.Native) as WeaponHandfight;
		m_handfight.Attach(this);

		// init arming
		m_rightHand = SingletonManual<WeaponManager>.Instance.CreateWeapon("Prefabs/Weapons/Bosses/KolhidShield", Weapon.SourceType.Native);
		m_rightHand.Attach(this);

		m_leftHand = SingletonManual<WeaponManager>.Instance.CreateWeapon("Prefabs/Weapons/Bosses/KolhidClub", Weapon.SourceType.Native);
		m_leftHand.Attach(this);

		UpdateArmingType();
	}

	protected override void OnDoAttack ()
	{
		base.OnDoAttack ();

		m_sounds.PlaySound(SoundControllerBoss.SoundType.attack);
	}

	protected override void OnTakeHit()
	{
		base.OnTakeHit();
		
		m_sounds.PlaySound(SoundControllerBoss.SoundType.hit);
	}

	private CharacterHuman m_human;
	public void SetQTEHuman(CharacterHuman human) {m_human = human;}
	public CharacterHuman GetQTEHuman() {return m_human;}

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
	/// A punch received this tick decides by its blocked flag. Otherwise a nonzero block or
	/// counter-attack state counts as blocking.
	/// </summary>
	public override bool StateIsBlocking()
	{ 
		if (GetReceivePunch().m_valid)
		{
			return GetReceivePunch().m_beBlocked;
		}

		return GetStateController().StateBlock() != 0 || GetStateController().StateCounterAttack() != 0; 
	}
	
	public override bool StateIsFrenzy()
	{
		return GetLocomotion().StateIsFrenzy();
	}

	public override bool StateIsWarmUp()
	{
		return GetLocomotion().StateIsWarmingUp();
	}

	public override void Tick()
	{
		base.Tick();

		GetHealth().Tick();

		m_stateController.Tick();

		m_locomotion.Tick();

		// Cleared after every subsystem has ticked, so StateIsBlocking falls back to the state
		// controller until another punch marks the data valid.
		GetReceivePunch().m_valid = false;
	}

	void UpdateArmingType()
	{
		ArmingType prevType = m_armingType;
		// Number stands for an empty hand here.
		Weapon.Type lefthand = m_leftHand != null ? m_leftHand.GetWeaponType() : Weapon.Type.Number;
		Weapon.Type rightHand = m_rightHand != null ? m_rightHand.GetWeaponType() : Weapon.Type.Number;
		// Only the right hand decides. A shield gives ClubShield and an empty hand (Number) gives
		// Club. Any other weapon type hits the assertion and leaves the previous type.
		switch (rightHand)
		{
		case Weapon.Type.Shield:
			m_armingType = ArmingType.ClubShield;
			break;
		case Weapon.Type.Number:
			m_armingType = ArmingType.Club;
			break;
		default:
			Assert.Throw("WTF!?");
			break;
		}
		if (m_armingType != prevType)
		{
			// The enum value doubles as the mode index: ClubShield is 0 and Club is 1.
			GetComboController().SwichMode((int)GetArmingType());
			GetLocomotion().SwitchAnimationsInSwitchTask((int)GetArmingType());
		}
	}
}
