/*
 * Builds the stat comparison shown for a shop item by filling up to three FrontendMultiParamLabel
 * lines, each with a value and its difference from the player's current gear. Init caches the
 * translated captions, the Handfight prefab's WeaponHandfight and the ShopManager, and it must run
 * before ItemInfoCalculate. Each ItemInfoCalculate call picks the comparison source, stores the
 * three labels in fields and resets them, and writes armor and helmet lines itself. It then hands
 * off by arming type to one private Set method. That method reads the shared fields and picks, by
 * the item's weapon subtype, which equipped hand or hands to subtract from.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// One shared instance serves every call. The fields below carry state from ItemInfoCalculate into
/// the Set methods, so they keep the last call's labels and comparison source until the next call
/// replaces them.
/// </summary>
public class CompareItemHelper : Singleton<CompareItemHelper> {
	/// <summary>
	/// Player character used for in-game comparisons. It is assigned only when m_ingameCompare is
	/// true, and only code on those paths reads it.
	/// </summary>
	Character m_character = null;
	ShopManager m_shopManager = null;
	/// <summary>
	/// Weapon component taken from the Handfight prefab. SetHandfightToWeapon uses its power as the
	/// baseline attack when the arming type is Handfight.
	/// </summary>
	WeaponHandfight m_handFight = null;
	
	FrontendMultiParamLabel m_multiParam1 = null;
	FrontendMultiParamLabel m_multiParam2 = null;
	FrontendMultiParamLabel m_multiParam3 = null;
	/// <summary>
	/// Captions translated once in Init and reused for every line written afterwards.
	/// </summary>
	string m_attackText;
	string m_strengthText;
	string m_defenceText;
	string m_bleedingText;
	string m_stunningText;
	string m_penetrationText;
	/// <summary>
	/// True when comparing against the live character's Weapon objects. False means comparing
	/// against catalogue entries found through the profile inventory's IDs.
	/// </summary>
	bool m_ingameCompare = false;
	
	/// <summary>
	/// Scale from durability to the shown strength number. For example, durability 250 shows as
	/// 2.5, and a durability difference of 40 shows as 0.4. SetStrengthMult changes it.
	/// </summary>
	float m_strengthMult = 0.01f;
	
	/// <summary>
	/// Maps the weapon subtype to its ability caption. Sword, Mace and Spear each have one, and any
	/// other subtype gets an empty caption.
	/// </summary>
	public string GetAbilityName(ShopItemWeapon weapon){
		string name = string.Empty;
		switch (weapon.m_subType)        {
			case Weapon.Type.Sword: name = m_bleedingText; break;
			case Weapon.Type.Mace:  name = m_stunningText; break;
			case Weapon.Type.Spear: name = m_penetrationText; break;
        }
		return name;
	}
	
	//------------------------------------------------------------------------
    protected override void Init() {
        // The base singleton setup runs first, then everything every comparison relies on is
        // cached.
        base.Init();
        m_attackText = "ATTACK".Translate();
		m_strengthText = "STRENGTH".Translate();
		m_defenceText = "DEFENCE".Translate();
		m_bleedingText = "BLEEDING".Translate();
		m_stunningText = "STUNNING".Translate();
		m_penetrationText = "PENETRATION".Translate();
		
		// Loads the Handfight prefab synchronously. Only its WeaponHandfight component is kept.
		GameObject m_handFightObject = ResourcesProvider.LoadSync("Prefabs/Weapons/Handfight") as GameObject;
		m_handFight = m_handFightObject.GetComponent<WeaponHandfight>();
		
		// Used for GetItemById lookups that turn inventory IDs into catalogue items carrying
		// m_power, m_durability, m_defence and similar fields.
		m_shopManager = Singleton<ShopManager>.Instance;
	}
	
    //------------------------------------------------------------------------
	public void ItemInfoCalculate(ShopItem item, FrontendMultiParamLabel multiParam1, FrontendMultiParamLabel multiParam2, FrontendMultiParamLabel multiParam3,  CharacterHuman.ArmingType armingType) {

		Profile profile = SingletonGameObject<Profile>.Instance;
		
		// Any of these four modes makes the Set methods read the live character's equipped
		// weapons. Outside them, the comparison uses catalogue data for the inventory's IDs.
		m_ingameCompare = SingletonGameObject<GameManager>.Instance.IsSingleMode() || 
							SingletonGameObject<GameManager>.Instance.IsTutorial() ||
							SingletonGameObject<GameManager>.Instance.IsMPTimeShiftMode() ||
							SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode();
		if(m_ingameCompare){
			m_character = SingletonManual<CharacterManager>.Instance.GetPlayer();
		}
		
		// Stored in fields so the Set methods, called at the end, write to these same labels.
		m_multiParam1 =  multiParam1;
        m_multiParam2 =  multiParam2;
        m_multiParam3 =  multiParam3;
		
		m_multiParam1.Reset();
        m_multiParam2.Reset();
        m_multiParam3.Reset();
		
		switch (item.m_group) {
            case ShopItem.Group.Armor:
                // The cast assumes the equipped armor's ID resolves to a ShopItemArmor and throws
                // otherwise. Example: defence 30 against a worn 22 gives a difference of 8.
                ShopItemArmor pl = (ShopItemArmor)m_shopManager.GetItemById(profile.GetInventory().GetArmor().GetID());
                ShopItemArmor arm = (ShopItemArmor)item;
                float dif = arm.m_defence - pl.m_defence;
        
            	m_multiParam1.SetShopLine(m_defenceText, arm.m_defence.ToString(), dif, false);
            break;
			
			case ShopItem.Group.Helmet:
                // Same rule as armor, against the equipped helmet, which must resolve to a
                // ShopItemHelmet.
                ShopItemHelmet ph = (ShopItemHelmet)m_shopManager.GetItemById(profile.GetInventory().GetHelmet().GetID());
                
                ShopItemHelmet helm = (ShopItemHelmet)item;
                float dif2 = helm.m_defence - ph.m_defence;
        
            	m_multiParam1.SetShopLine(m_defenceText, helm.m_defence.ToString(), dif2, false);
            break;
		}
		
		
        // The arming type says which hands hold the current gear. An arming type not listed here
        // leaves the weapon and shield lines empty.
        switch (armingType) {
            case CharacterHuman.ArmingType.Handfight:
                SetHandfightToWeapon(item);
            break;
            
            case CharacterHuman.ArmingType.Mace:
                SetMaceToWeapon(item);
            break;
            
            case CharacterHuman.ArmingType.MaceShield:
                SetMaceShieldToWeapon(item);
            break;
            
            case CharacterHuman.ArmingType.Shield:
                SetShieldToWeapon(item);
            break;
            
            case CharacterHuman.ArmingType.Spear:
                SetSpearToWeapon(item);
            break;
            
            case CharacterHuman.ArmingType.Sword:
                SetSwordToWeapon(item);
            break;
            
            case CharacterHuman.ArmingType.SwordShield:
                SetSwordShieldToWeapon(item);
            break;
            
            case CharacterHuman.ArmingType.SwordSword:
                SetSwordSwordToWeapon(item);
            break;
        }
    }

	//------------------------------------------------------------------------
	void SetHandfightToWeapon(ShopItem item) {
		// Differences start at zero and keep that value on any branch that does not set them.
		float dif = 0f;
		float difAbility = 0f;
		float difStrength = 0f;
        if (item.m_group == ShopItem.Group.Weapon) {
            ShopItemWeapon weapon = item as ShopItemWeapon;
            
			// With bare hands the baseline attack is the Handfight power. Ability chance and
			// durability have no equipped value to subtract, so their differences are the item's
			// own values.
			dif = weapon.m_power - m_handFight.GetPower();
			difAbility = weapon.m_abilityChance;
			difStrength = weapon.m_durability;
        
            m_multiParam1.SetShopLine(m_attackText, weapon.m_power.ToString(), dif, false);
            // Ability chance shows as a rounded percent: 0.25 shows as 25% with a difference of
            // 25. Only this line passes true as the last argument.
            m_multiParam2.SetShopLine(GetAbilityName(weapon), (Mathf.RoundToInt(weapon.m_abilityChance * 100)).ToString() + "%", Mathf.RoundToInt(difAbility * 100), true);
            // Durability 300 with the default scale shows as 3, and since nothing is subtracted
            // here the difference is also 3.
            m_multiParam3.SetShopLine(m_strengthText, (weapon.m_durability * m_strengthMult).ToString(), difStrength * m_strengthMult, false);
        } else if (item.m_group == ShopItem.Group.Shield) {
            ShopItemShield shield = item as ShopItemShield;
			dif = shield.m_power - m_handFight.GetPower();
			difStrength = shield.m_durability;
        
            m_multiParam1.SetShopLine(m_attackText, shield.m_power.ToString(), dif, false);
            m_multiParam2.SetShopLine(m_strengthText, (shield.m_durability * m_strengthMult).ToString(), difStrength * m_strengthMult, false);
        }
	}
	
	//------------------------------------------------------------------------
	void SetMaceToWeapon(ShopItem item) {
		// The held mace in the right hand is the baseline. A weapon whose subtype is not listed
		// below keeps all differences at zero.
		float dif = 0f;
		float difAbility = 0f;
		float difStrength = 0f;
        if (item.m_group == ShopItem.Group.Weapon) {
            ShopItemWeapon weapon = item as ShopItemWeapon;
            
            switch(weapon.m_subType){
            	case Weapon.Type.Mace:
            		if(m_ingameCompare){
						Weapon rightHand = m_character.GetWeaponRight();
						// In game, the same-item test compares names. The catalogue path compares
						// m_id instead. When the item matches what is held, every line shows a
						// difference of zero.
						if (weapon.m_name != rightHand.GetName())  {
							dif = weapon.m_power - rightHand.GetPower();
							difAbility = weapon.m_abilityChance - rightHand.GetAbilityChance();
							difStrength = weapon.m_durability - rightHand.GetDurability();
						}
            		} else {
						// Outside game modes, the right-hand inventory ID must resolve to a
						// ShopItemWeapon or the cast throws.
						ShopItemWeapon rightHand = (ShopItemWeapon)m_shopManager.GetItemById(SingletonGameObject<Profile>.Instance.GetInventory().GetRightHand().GetID());
						if (weapon.m_id != rightHand.m_id) {
							dif = weapon.m_power - rightHand.m_power;
							difAbility = weapon.m_abilityChance - rightHand.m_abilityChance;
							difStrength = weapon.m_durability - rightHand.m_durability;
						}
            		}
            		break;
            	case Weapon.Type.Sword:
            	case Weapon.Type.Spear:
            		if(m_ingameCompare){
						Weapon rightHand = m_character.GetWeaponRight();
						dif = weapon.m_power - rightHand.GetPower();
						difStrength = weapon.m_durability - rightHand.GetDurability();
            		} else {
						ShopItemWeapon rightHand = (ShopItemWeapon)m_shopManager.GetItemById(SingletonGameObject<Profile>.Instance.GetInventory().GetRightHand().GetID());
						dif = weapon.m_power - rightHand.m_power;
						difStrength = weapon.m_durability - rightHand.m_durability;
            		}
					// A sword or spear is compared with the mace on attack and strength only. Its
					// ability line shows its own percent, under its own caption, with a difference
					// of zero.
					difAbility = 0;
            		break;
            }
			
            
        
            m_multiParam1.SetShopLine(m_attackText, weapon.m_power.ToString(), dif, false);
            m_multiParam2.SetShopLine(GetAbilityName(weapon), (Mathf.RoundToInt(weapon.m_abilityChance * 100)).ToString() + "%", Mathf.RoundToInt(difAbility * 100), true);
            m_multiParam3.SetShopLine(m_strengthText, (weapon.m_durability * m_strengthMult).ToString(), difStrength * m_strengthMult, false);
        } else if (item.m_group == ShopItem.Group.Shield) {
            ShopItemShield shield = item as ShopItemShield;
			// No equipped value is subtracted here, so the shield's own numbers become the
			// differences. For example, power 5 and durability 200 give differences of 5 and 2.
			dif = shield.m_power;
			difStrength = shield.m_durability;
        
            m_multiParam1.SetShopLine(m_attackText, shield.m_power.ToString(), dif, false);
            m_multiParam2.SetShopLine(m_strengthText, (shield.m_durability * m_strengthMult).ToString(), difStrength * m_strengthMult, false);
        }
	}
	
	//------------------------------------------------------------------------
	void SetMaceShieldToWeapon(ShopItem item) {
		// The right hand holds the mace and the left hand the shield. A mace or sword is measured
		// against the right hand, and a spear against both hands together.
		float dif = 0f;
		float difAbility = 0f;
		float difStrength = 0f;
        if (item.m_group == ShopItem.Group.Weapon) {
            ShopItemWeapon weapon = item as ShopItemWeapon;
            
            switch(weapon.m_subType){
            	case Weapon.Type.Mace:
            		if(m_ingameCompare){
						Weapon rightHand = m_character.GetWeaponRight();
						if (weapon.m_name != rightHand.GetName())  {
							// A different mace shows all three differences, including ability,
							// since both use the stunning caption from GetAbilityName.
							dif = weapon.m_power - rightHand.GetPower();
							difAbility = weapon.m_abilityChance - rightHand.GetAbilityChance();
							difStrength = weapon.m_durability - rightHand.GetDurability();
						}
            		} else {
						ShopItemWeapon rightHand = (ShopItemWeapon)m_shopManager.GetItemById(SingletonGameObject<Profile>.Instance.GetInventory().GetRightHand().GetID());
						if (weapon.m_id != rightHand.m_id) {
							dif = weapon.m_power - rightHand.m_power;
							difAbility = weapon.m_abilityChance - rightHand.m_abilityChance;
							difStrength = weapon.m_durability - rightHand.m_durability;
						}
            		}
            		break;
            	case Weapon.Type.Sword:
            		if(m_ingameCompare){
						Weapon rightHand = m_character.GetWeaponRight();
						dif = weapon.m_power - rightHand.GetPower();
						difStrength = weapon.m_durability - rightHand.GetDurability();
            		} else {
						ShopItemWeapon rightHand = (ShopItemWeapon)m_shopManager.GetItemById(SingletonGameObject<Profile>.Instance.GetInventory().GetRightHand().GetID());
						dif = weapon.m_power - rightHand.m_power;
						difStrength = weapon.m_durability - rightHand.m_durability;
            		}
					difAbility = 0;
            		break;
            	case Weapon.Type.Spear:
            		if(m_ingameCompare){
						Weapon rightHand = m_character.GetWeaponRight();
						Weapon leftHand = m_character.GetWeaponLeft();
						// A spear is compared with the sum of both hands. Power 20 against a 12
						// mace and a 5 shield gives a difference of 3.
						dif = weapon.m_power - (rightHand.GetPower() + leftHand.GetPower());
						difStrength = weapon.m_durability - (rightHand.GetDurability() + leftHand.GetDurability());
            		} else {
						ShopItemWeapon rightHand = (ShopItemWeapon)m_shopManager.GetItemById(SingletonGameObject<Profile>.Instance.GetInventory().GetRightHand().GetID());
						// In this arming type the left-hand ID must resolve to a ShopItemShield,
						// or the cast throws.
						ShopItemShield leftHand = (ShopItemShield)m_shopManager.GetItemById(SingletonGameObject<Profile>.Instance.GetInventory().GetLeftHand().GetID());
						dif = weapon.m_power - (rightHand.m_power + leftHand.m_power);
						difStrength = weapon.m_durability - (rightHand.m_durability + leftHand.m_durability);
            		}
					difAbility = 0;
            		break;
            }
			
            
        
            m_multiParam1.SetShopLine(m_attackText, weapon.m_power.ToString(), dif, false);
            m_multiParam2.SetShopLine(GetAbilityName(weapon), (Mathf.RoundToInt(weapon.m_abilityChance * 100)).ToString() + "%", Mathf.RoundToInt(difAbility * 100), true);
            m_multiParam3.SetShopLine(m_strengthText, (weapon.m_durability * m_strengthMult).ToString(), difStrength * m_strengthMult, false);
        } else if (item.m_group == ShopItem.Group.Shield) {
            ShopItemShield shield = item as ShopItemShield;
            if(m_ingameCompare){
				Weapon leftHand = m_character.GetWeaponLeft();
				dif = shield.m_power - leftHand.GetPower();
				difStrength = shield.m_durability - leftHand.GetDurability();
            } else {
				ShopItemShield leftHand = (ShopItemShield)m_shopManager.GetItemById(SingletonGameObject<Profile>.Instance.GetInventory().GetLeftHand().GetID());
				dif = shield.m_power - leftHand.m_power;
				difStrength = shield.m_durability - leftHand.m_durability;
            }
			
			
        
            m_multiParam1.SetShopLine(m_attackText, shield.m_power.ToString(), dif, false);
            m_multiParam2.SetShopLine(m_strengthText, (shield.m_durability * m_strengthMult).ToString(), difStrength * m_strengthMult, false);
        }
	}

	//------------------------------------------------------------------------
	void SetShieldToWeapon(ShopItem item) {
		// Shield alone: a sword or mace is not subtracted from anything, so its own power, ability
		// and durability become the differences.
		float dif = 0f;
		float difAbility = 0f;
		float difStrength = 0f;
        if (item.m_group == ShopItem.Group.Weapon) {
            ShopItemWeapon weapon = item as ShopItemWeapon;
            
            switch(weapon.m_subType){
            	case Weapon.Type.Sword:
            	case Weapon.Type.Mace:
					dif = weapon.m_power;
					difAbility = weapon.m_abilityChance;
					difStrength = weapon.m_durability;
            		break;
            	case Weapon.Type.Spear:
            		// A spear is measured against the left-hand shield on attack and strength. Its
            		// full ability chance is kept as the ability difference.
            		if(m_ingameCompare){
						Weapon leftHand = m_character.GetWeaponLeft();
						dif = weapon.m_power - leftHand.GetPower();
						difStrength = weapon.m_durability - leftHand.GetDurability();
            		} else {
						// The catalogue path expects the left-hand ID to resolve to a
						// ShopItemShield.
						ShopItemShield leftHand = (ShopItemShield)m_shopManager.GetItemById(SingletonGameObject<Profile>.Instance.GetInventory().GetLeftHand().GetID());
						dif = weapon.m_power - leftHand.m_power;
						difStrength = weapon.m_durability - leftHand.m_durability;
            		}
            		difAbility = weapon.m_abilityChance;
            		break;
            }
            m_multiParam1.SetShopLine(m_attackText, weapon.m_power.ToString(), dif, false);
            m_multiParam2.SetShopLine(GetAbilityName(weapon), (Mathf.RoundToInt(weapon.m_abilityChance * 100)).ToString() + "%", Mathf.RoundToInt(difAbility * 100), true);
            m_multiParam3.SetShopLine(m_strengthText, (weapon.m_durability * m_strengthMult).ToString(), difStrength * m_strengthMult, false);
        } else if (item.m_group == ShopItem.Group.Shield) {
            ShopItemShield shield = item as ShopItemShield;
			// A new shield is compared with the left-hand item on attack and strength.
			if(m_ingameCompare){
				Weapon leftHand = m_character.GetWeaponLeft();
				dif = shield.m_power - leftHand.GetPower();
				difStrength = shield.m_durability - leftHand.GetDurability();
			} else {
				
			ShopItemShield leftHand = (ShopItemShield)m_shopManager.GetItemById(SingletonGameObject<Profile>.Instance.GetInventory().GetLeftHand().GetID());
				dif = shield.m_power - leftHand.m_power;
				difStrength = shield.m_durability - leftHand.m_durability;
			}
        
            m_multiParam1.SetShopLine(m_attackText, shield.m_power.ToString(), dif, false);
            m_multiParam2.SetShopLine(m_strengthText, (shield.m_durability * m_strengthMult).ToString(), difStrength * m_strengthMult, false);
        }
	}
	
	//------------------------------------------------------------------------
	void SetSpearToWeapon(ShopItem item) {
		// The held spear in the right hand is the baseline for every comparison in this method.
		float dif = 0f;
		float difAbility = 0f;
		float difStrength = 0f;
        if (item.m_group == ShopItem.Group.Weapon) {
            ShopItemWeapon weapon = item as ShopItemWeapon;
            
            switch(weapon.m_subType){
            	case Weapon.Type.Sword:
            	case Weapon.Type.Mace:
            		// A sword or mace is compared with the spear on attack and strength only. Its
            		// ability difference stays zero because the two abilities use different
            		// captions.
            		if(m_ingameCompare){
						Weapon rightHand = m_character.GetWeaponRight();
						dif = weapon.m_power - rightHand.GetPower();
						difStrength = weapon.m_durability - rightHand.GetDurability();
	           		} else {
						ShopItemWeapon rightHand = (ShopItemWeapon)m_shopManager.GetItemById(SingletonGameObject<Profile>.Instance.GetInventory().GetRightHand().GetID());
						dif = weapon.m_power - rightHand.m_power;
						difStrength = weapon.m_durability - rightHand.m_durability;
            		}
            		difAbility = 0;
            		break;
            	case Weapon.Type.Spear:
            		if(m_ingameCompare){
						Weapon rightHand = m_character.GetWeaponRight();
						// Holding the same spear, matched by name in game or by m_id otherwise,
						// leaves all differences at zero.
						if (weapon.m_name != rightHand.GetName())  {
							dif = weapon.m_power - rightHand.GetPower();
							difAbility = weapon.m_abilityChance - rightHand.GetAbilityChance();
							difStrength = weapon.m_durability - rightHand.GetDurability();
						}
            		} else {
						ShopItemWeapon rightHand = (ShopItemWeapon)m_shopManager.GetItemById(SingletonGameObject<Profile>.Instance.GetInventory().GetRightHand().GetID());
						if (weapon.m_id != rightHand.m_id) {
							dif = weapon.m_power - rightHand.m_power;
							difAbility = weapon.m_abilityChance - rightHand.m_abilityChance;
							difStrength = weapon.m_durability - rightHand.m_durability;
						}
            		}
            		break;
            }
			
            m_multiParam1.SetShopLine(m_attackText, weapon.m_power.ToString(), dif, false);
            m_multiParam2.SetShopLine(GetAbilityName(weapon), (Mathf.RoundToInt(weapon.m_abilityChance * 100)).ToString() + "%", Mathf.RoundToInt(difAbility * 100), true);
            m_multiParam3.SetShopLine(m_strengthText, (weapon.m_durability * m_strengthMult).ToString(), difStrength * m_strengthMult, false);
        } else if (item.m_group == ShopItem.Group.Shield) {
            ShopItemShield shield = item as ShopItemShield;
			// A shield is compared with the right-hand spear's attack and durability. Only the
			// attack and strength lines are written for it.
			if(m_ingameCompare){
				Weapon rightHand =  m_character.GetWeaponRight();
				dif = shield.m_power - rightHand.GetPower();
				difAbility = -rightHand.GetAbilityChance();
				difStrength = shield.m_durability - rightHand.GetDurability();
			} else {
				ShopItemWeapon rightHand = (ShopItemWeapon)m_shopManager.GetItemById(SingletonGameObject<Profile>.Instance.GetInventory().GetRightHand().GetID());
				dif = shield.m_power - rightHand.m_power;
				difAbility = -rightHand.m_abilityChance;
				difStrength = shield.m_durability - rightHand.m_durability;
			}
            m_multiParam1.SetShopLine(m_attackText, shield.m_power.ToString(), dif, false);
            m_multiParam2.SetShopLine(m_strengthText, (shield.m_durability * m_strengthMult).ToString(), difStrength * m_strengthMult, false);
        }
	}
	
	//------------------------------------------------------------------------
	void SetSwordToWeapon(ShopItem item) {
		// The single sword in the right hand is the baseline. A mace or spear is weighed against
		// it on attack and strength, with a zero ability difference.
		float dif = 0f;
		float difAbility = 0f;
		float difStrength = 0f;
        if (item.m_group == ShopItem.Group.Weapon) {
            ShopItemWeapon weapon = item as ShopItemWeapon;
            
            switch(weapon.m_subType){
            	case Weapon.Type.Mace:
            	case Weapon.Type.Spear:
            		if(m_ingameCompare){
						Weapon rightHand = m_character.GetWeaponRight();
						dif = weapon.m_power - rightHand.GetPower();
						difStrength = weapon.m_durability - rightHand.GetDurability();
	           		} else {
						ShopItemWeapon rightHand = (ShopItemWeapon)m_shopManager.GetItemById(SingletonGameObject<Profile>.Instance.GetInventory().GetRightHand().GetID());
						dif = weapon.m_power - rightHand.m_power;
						difStrength = weapon.m_durability - rightHand.m_durability;
            		}
            		difAbility = 0;
            		break;
            	case Weapon.Type.Sword:
            		if(m_ingameCompare){
						Weapon rightHand = m_character.GetWeaponRight();
						// Holding the same sword by name keeps every difference at zero.
						if (weapon.m_name != rightHand.GetName())  {
							// As in the other styles, a different sword here shows the difference
							// from the equipped sword. The same holds for the catalogue path below.
							dif = weapon.m_power - rightHand.GetPower();
							difAbility = weapon.m_abilityChance - rightHand.GetAbilityChance();
							difStrength = weapon.m_durability - rightHand.GetDurability();
						}
            		} else {
						ShopItemWeapon rightHand = (ShopItemWeapon)m_shopManager.GetItemById(SingletonGameObject<Profile>.Instance.GetInventory().GetRightHand().GetID());
						// The catalogue path makes the same check by m_id against the right-hand
						// entry.
						if (weapon.m_id != rightHand.m_id) {
							dif = weapon.m_power - rightHand.m_power;
							difAbility = weapon.m_abilityChance - rightHand.m_abilityChance;
							difStrength = weapon.m_durability - rightHand.m_durability;
						}
            		}
            		break;
            }
			
            m_multiParam1.SetShopLine(m_attackText, weapon.m_power.ToString(), dif, false);
            m_multiParam2.SetShopLine(GetAbilityName(weapon), (Mathf.RoundToInt(weapon.m_abilityChance * 100)).ToString() + "%", Mathf.RoundToInt(difAbility * 100), true);
            m_multiParam3.SetShopLine(m_strengthText, (weapon.m_durability * m_strengthMult).ToString(), difStrength * m_strengthMult, false);
        } else if (item.m_group == ShopItem.Group.Shield) {
            ShopItemShield shield = item as ShopItemShield;
			// As in the mace style, the shield's own power and durability are the differences,
			// with nothing subtracted.
			dif = shield.m_power;
			difStrength = shield.m_durability;
        
            m_multiParam1.SetShopLine(m_attackText, shield.m_power.ToString(), dif, false);
            m_multiParam2.SetShopLine(m_strengthText, (shield.m_durability * m_strengthMult).ToString(), difStrength * m_strengthMult, false);
        }
	}
	
	//------------------------------------------------------------------------
	void SetSwordShieldToWeapon(ShopItem item) {
		// The right hand holds the sword and the left hand the shield. A spear is weighed against
		// both hands together, while a mace or sword is weighed against the right hand only.
		float dif = 0f;
		float difAbility = 0f;
		float difStrength = 0f;
        if (item.m_group == ShopItem.Group.Weapon) {
            ShopItemWeapon weapon = item as ShopItemWeapon;
            
            switch(weapon.m_subType){
            	case Weapon.Type.Spear:
            		if(m_ingameCompare){
						Weapon rightHand = m_character.GetWeaponRight();
						Weapon leftHand = m_character.GetWeaponLeft();
						// Example: a spear with power 22 against a 10 sword and a 6 shield gives
						// an attack difference of 6.
						dif = weapon.m_power - (rightHand.GetPower() + leftHand.GetPower());
						difStrength = weapon.m_durability - (rightHand.GetDurability() + leftHand.GetDurability());
            		} else {
						ShopItemWeapon rightHand = (ShopItemWeapon)m_shopManager.GetItemById(SingletonGameObject<Profile>.Instance.GetInventory().GetRightHand().GetID());
						// The left-hand ID must resolve to a ShopItemShield here, or the cast
						// throws.
						ShopItemShield leftHand = (ShopItemShield)m_shopManager.GetItemById(SingletonGameObject<Profile>.Instance.GetInventory().GetLeftHand().GetID());
						dif = weapon.m_power - (rightHand.m_power + leftHand.m_power);
						difStrength = weapon.m_durability - (rightHand.m_durability + leftHand.m_durability);
						
            		}
					difAbility = 0;
            		break;
            	case Weapon.Type.Mace:
            		if(m_ingameCompare){
						Weapon rightHand =m_character.GetWeaponRight();
						dif = weapon.m_power - rightHand.GetPower();
						difStrength = weapon.m_durability - rightHand.GetDurability();
					} else {
						ShopItemWeapon rightHand = (ShopItemWeapon)m_shopManager.GetItemById(SingletonGameObject<Profile>.Instance.GetInventory().GetRightHand().GetID());
						dif = weapon.m_power - rightHand.m_power;
						difStrength = weapon.m_durability - rightHand.m_durability;
					}
					difAbility = 0;
            		break;
            	case Weapon.Type.Sword:
            		if(m_ingameCompare){
						Weapon rightHand =  m_character.GetWeaponRight();
						// Only a sword that differs from the held one by name gets nonzero
						// differences, including ability, since both share the bleeding caption.
						if (weapon.m_name != rightHand.GetName())  {
							dif = weapon.m_power - rightHand.GetPower();
							difAbility = weapon.m_abilityChance - rightHand.GetAbilityChance();
							difStrength = weapon.m_durability - rightHand.GetDurability();
						}
            		} else {
						ShopItemWeapon rightHand = (ShopItemWeapon)m_shopManager.GetItemById(SingletonGameObject<Profile>.Instance.GetInventory().GetRightHand().GetID());
						if (weapon.m_id != rightHand.m_id) {
							dif = weapon.m_power - rightHand.m_power;
							difAbility = weapon.m_abilityChance - rightHand.m_abilityChance;
							difStrength = weapon.m_durability - rightHand.m_durability;
						}
          		  	}
            		break;
            }
			
			
            m_multiParam1.SetShopLine(m_attackText, weapon.m_power.ToString(), dif, false);
            m_multiParam2.SetShopLine(GetAbilityName(weapon), (Mathf.RoundToInt(weapon.m_abilityChance * 100)).ToString() + "%", Mathf.RoundToInt(difAbility * 100), true);
            m_multiParam3.SetShopLine(m_strengthText, (weapon.m_durability * m_strengthMult).ToString(), difStrength * m_strengthMult, false);
        } else if (item.m_group == ShopItem.Group.Shield) {
            ShopItemShield shield = item as ShopItemShield;
			// A new shield is measured against the left-hand item only.
			if(m_ingameCompare){
				Weapon leftHand = m_character.GetWeaponLeft();
				dif = shield.m_power - leftHand.GetPower();
				difStrength = shield.m_durability - leftHand.GetDurability();
			} else {
				ShopItemShield leftHand = (ShopItemShield)m_shopManager.GetItemById(SingletonGameObject<Profile>.Instance.GetInventory().GetLeftHand().GetID());
				dif = shield.m_power - leftHand.m_power;
				difStrength = shield.m_durability - leftHand.m_durability;
			}
        
            m_multiParam1.SetShopLine(m_attackText, shield.m_power.ToString(), dif, false);
            m_multiParam2.SetShopLine(m_strengthText, (shield.m_durability * m_strengthMult).ToString(), difStrength * m_strengthMult, false);
        }
	}
	
	//------------------------------------------------------------------------
	void SetSwordSwordToWeapon(ShopItem item) {
		// Two swords: both hands cast to ShopItemWeapon on the catalogue path, unlike the shield
		// styles.
		float dif = 0f;
		float difAbility = 0f;
		float difStrength = 0f;
        if (item.m_group == ShopItem.Group.Weapon) {
            ShopItemWeapon weapon = item as ShopItemWeapon;
            
            switch(weapon.m_subType){
            	case Weapon.Type.Mace:
            	case Weapon.Type.Spear:
            		if(m_ingameCompare){
						Weapon rightHand =  m_character.GetWeaponRight();
						Weapon leftHand = m_character.GetWeaponLeft();
						// A mace or spear is compared with both swords together. Power 18 against
						// 8 and 7 gives a difference of 3.
						dif = weapon.m_power - (rightHand.GetPower() + leftHand.GetPower());
						difStrength = weapon.m_durability - (rightHand.GetDurability() + leftHand.GetDurability());
            		} else {
						ShopItemWeapon rightHand = (ShopItemWeapon)m_shopManager.GetItemById(SingletonGameObject<Profile>.Instance.GetInventory().GetRightHand().GetID());
						ShopItemWeapon leftHand = (ShopItemWeapon)m_shopManager.GetItemById(SingletonGameObject<Profile>.Instance.GetInventory().GetLeftHand().GetID());
						dif = weapon.m_power - (rightHand.m_power + leftHand.m_power);
						difStrength = weapon.m_durability - (rightHand.m_durability + leftHand.m_durability);
            		}
					difAbility = 0;
            		break;
            	case Weapon.Type.Sword:
            		if(m_ingameCompare){
						Weapon rightHand =  m_character.GetWeaponRight();
						Weapon leftHand = m_character.GetWeaponLeft();
						// A new sword must differ by name from both held swords. It is then
						// measured against the left-hand sword alone, and a match with either
						// sword keeps all three differences at zero.
						if (weapon.m_name != rightHand.GetName() && weapon.m_name != leftHand.GetName())  {
							dif = weapon.m_power - leftHand.GetPower();
							difAbility = weapon.m_abilityChance - leftHand.GetAbilityChance();
							difStrength = weapon.m_durability - leftHand.GetDurability();
						}
					} else {
						ShopItemWeapon rightHand = (ShopItemWeapon)m_shopManager.GetItemById(SingletonGameObject<Profile>.Instance.GetInventory().GetRightHand().GetID());
						ShopItemWeapon leftHand = (ShopItemWeapon)m_shopManager.GetItemById(SingletonGameObject<Profile>.Instance.GetInventory().GetLeftHand().GetID());
						// The catalogue path uses m_id for the same test against both hands.
						if (weapon.m_id != leftHand.m_id && weapon.m_id != rightHand.m_id) {
							dif = weapon.m_power - leftHand.m_power;
							difAbility = weapon.m_abilityChance - leftHand.m_abilityChance;
							difStrength = weapon.m_durability - leftHand.m_durability;
						}
					}
            		break;
            }
			
            
        
            m_multiParam1.SetShopLine(m_attackText, weapon.m_power.ToString(), dif, false);
            m_multiParam2.SetShopLine(GetAbilityName(weapon), (Mathf.RoundToInt(weapon.m_abilityChance * 100)).ToString() + "%", Mathf.RoundToInt(difAbility * 100), true);
            m_multiParam3.SetShopLine(m_strengthText, (weapon.m_durability * m_strengthMult).ToString(), difStrength * m_strengthMult, false);
        } else if (item.m_group == ShopItem.Group.Shield) {
            ShopItemShield shield = item as ShopItemShield;
            if(m_ingameCompare){
				// A shield is compared with the left-hand sword on attack and strength.
				Weapon leftHand = m_character.GetWeaponLeft();
				dif = shield.m_power - leftHand.GetPower();
				difStrength = shield.m_durability - leftHand.GetDurability();
			} else {
				// Here the left-hand entry must resolve to a ShopItemWeapon, because this arming
				// type holds a sword there.
				ShopItemWeapon leftHand = (ShopItemWeapon)m_shopManager.GetItemById(SingletonGameObject<Profile>.Instance.GetInventory().GetLeftHand().GetID());
				dif = shield.m_power - leftHand.m_power;
				difStrength = shield.m_durability - leftHand.m_durability;
			}
            m_multiParam1.SetShopLine(m_attackText, shield.m_power.ToString(), dif, false);
            m_multiParam2.SetShopLine(m_strengthText, (shield.m_durability * m_strengthMult).ToString(), difStrength * m_strengthMult, false);
        }
	}
	
	//------------------------------------------------------------------------
	public void SetStrengthMult(float mult) {
		// Sets the scale used by every strength line written afterwards. ItemInfoCalculate does
		// not restore the default, so a value set here stays until it is set again.
		m_strengthMult = mult;
	}
}
