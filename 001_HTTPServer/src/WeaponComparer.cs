/// <summary>
/// Weighs a weapon on the ground against what a character holds, using GetPower and weapon type.
/// NeedTakeWeapon is the entry point. CompareWeapons first picks a result from which hands are
/// empty and the types involved. Per-character-type rules can then veto that result, or for fat AIs
/// holding swords, recompute it. Results are 1, 0 or -1, where 0 means no pick-up. -1 arises only
/// when a shield is offered, or a sword is offered while the right hand holds a sword.
/// </summary>
public class WeaponComparer
{	
	/// <summary>
	/// Orders two weapons by power alone and fits the Comparison&lt;Weapon&gt; shape; for example,
	/// powers 5 and 3 give 1.
	/// </summary>
	public static int CompareWeapon(Weapon weapon1, Weapon weapon2)
	{
		if(weapon1.GetPower() > weapon2.GetPower())
		{
			return 1;
		}
		else if(weapon1.GetPower() < weapon2.GetPower())
		{
			return -1;
		}
		
		return 0;
	}

	/// <summary>
	/// True only when the second weapon is strictly stronger, so equal power keeps the held one.
	/// </summary>
	private static bool NeedChangeWeapon(Weapon weapon1, Weapon weapon2)//left or right, change
	{		
		if(weapon2.GetPower() > weapon1.GetPower())
		{
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// True when the candidate beats both held weapons combined; for example, powers 4 and 3 need
	/// more than 7.
	/// </summary>
	private static bool NeedChangeWeaponSum(Weapon right, Weapon left, Weapon change)
	{		
		if(change.GetPower() > right.GetPower() + left.GetPower())
		{
			return true;
		}
		
		return false;
	}
	
	public static int NeedTakeWeapon(Character character, Weapon weapon)
	{		
		// Null for non-human characters, and only the AI_Fat branch dereferences it.
		CharacterHuman characterHuman = character as CharacterHuman;

		int need = CompareWeapons(character.GetWeaponRight(), character.GetWeaponLeft(), weapon);
		
		// Type rules run after the general result and may only overwrite it. Thin AIs refuse
		// maces, and giants accept only maces and spears. Unlisted types keep the result.
		switch(character.GetCharacterType())
		{
			case Character.Type.Player_Standard:
			case Character.Type.AI_Standard:
			case Character.Type.MP_Standard:
			break;
			case Character.Type.AI_Thin:				
				if(weapon.GetWeaponType() == Weapon.Type.Mace)
				{
					need = 0;
				}
			break;
			case Character.Type.AI_Fat:

				// A sword-armed fat AI judges a new sword only against its right-hand weapon,
				// ignoring the general result; right 6 and offered 8 give 1.
				if(characterHuman.GetArmingType() == CharacterHuman.ArmingType.Sword || characterHuman.GetArmingType() == CharacterHuman.ArmingType.SwordShield)
				{
					if(weapon.GetWeaponType() == Weapon.Type.Sword)
					{	
						need = NeedChangeWeapon(characterHuman.GetWeaponRight(), weapon) ? 1 : 0;
					}
				}
			break;
			case Character.Type.AI_Giant:
				if(weapon.GetWeaponType() != Weapon.Type.Mace && weapon.GetWeaponType() != Weapon.Type.Spear)
				{
					need = 0;
				}
			break;
		}
		
		return need;
	}

	private static int CompareWeapons(Weapon right, Weapon left, Weapon change)
	{
		int compare = 0;

		// Empty hands: a sword, mace or spear is taken (1) and a shield gives -1; other types stay
		// 0.
		if(right == null && left == null)
		{
			switch(change.GetWeaponType())
			{
				case Weapon.Type.Sword:
				case Weapon.Type.Mace:
				case Weapon.Type.Spear:
					compare = 1;
					break;
				case Weapon.Type.Shield:
					compare = -1;
					break;
			}
		}
		else if(right == null && left != null)
		{
			// Only the left hand is filled: a sword or mace is taken outright, while a spear or
			// shield must outpower the left item.
			switch(change.GetWeaponType())
			{
				case Weapon.Type.Sword:
				case Weapon.Type.Mace:
					compare = 1;
				break;
				case Weapon.Type.Spear:
					compare = NeedChangeWeapon(left, change) ? 1 : 0;
				break;
				case Weapon.Type.Shield:
					compare = NeedChangeWeapon(left, change) ? -1 : 0;
				break;
			}
		}
		else if(right != null && left == null)
		{
			// Only the right hand is filled: a mace or spear must outpower it. A second sword
			// gives -1 with no power check. A shield is power-checked only against a right-hand
			// spear.
			switch(change.GetWeaponType())
			{
				case Weapon.Type.Mace:
				case Weapon.Type.Spear:
					compare = NeedChangeWeapon(right, change) ? 1 : 0;
				break;
				case Weapon.Type.Sword:
					if(right.GetWeaponType() != Weapon.Type.Sword)
						compare = NeedChangeWeapon(right, change) ? 1 : 0;
					else
						compare = -1;
				break;
				case Weapon.Type.Shield:
					if(right.GetWeaponType() == Weapon.Type.Spear)
						compare = NeedChangeWeapon(right, change) ? -1 : 0;
					else
						compare = -1;
				break;
			}
		}
		else
		{
			switch(change.GetWeaponType())
			{
				case Weapon.Type.Sword:
					if(right.GetWeaponType() == Weapon.Type.Sword && left.GetWeaponType() == Weapon.Type.Sword)
						compare = NeedChangeWeapon(left, change) ? -1 : 0;
					else if(right.GetWeaponType() == Weapon.Type.Sword && left.GetWeaponType() == Weapon.Type.Shield)
					{
						// Sword plus shield: if the sword is stronger, the newcomer is measured
						// against the shield. For example, sword 5, shield 2 and offered 3 give
						// -1.
						if(NeedChangeWeapon(left, right))
							compare = NeedChangeWeapon(left, change) ? -1 : 0;
						else
							compare = NeedChangeWeapon(right, change) ? 1 : 0;
					}
					else
						compare = NeedChangeWeapon(right, change) ? 1 : 0;
				break;
				case Weapon.Type.Mace:
					// Two swords must be beaten together (4 and 4 need a mace above 8); any other
					// pair only needs a mace stronger than the right item.
					if(right.GetWeaponType() == Weapon.Type.Sword && left.GetWeaponType() == Weapon.Type.Sword)
						compare = NeedChangeWeaponSum(right, left, change) ? 1 : 0;
					else
						compare = NeedChangeWeapon(right, change) ? 1 : 0;
				break;
				case Weapon.Type.Spear:
					compare = NeedChangeWeaponSum(right, left, change) ? 1 : 0;
				break;
				case Weapon.Type.Shield:
					compare = NeedChangeWeapon(left, change) ? -1 : 0;
				break;
			}
		}
		
		return compare;
	}
}
