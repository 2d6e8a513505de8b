/*
 * Sword that mounts on the right- or left-hand sword tag with matching hit markers. Unless the
 * target is bleeding-immune, it may set bleeding power on the owner's punch.
 */
using UnityEngine;

[AddComponentMenu("Weapons/WeaponSword")]
public class WeaponSword : WeaponOffensive
{
	private WeaponSword() : base(Type.Sword)
	{
	}

	public override void Attach(Character character)
	{
		base.Attach(character);
		
		Transform root = GetOwner().GetLocomotion().GetRootBone();
		Transform tag = null;
		
		if(IsRightHand())
		{
			tag = Utils.FindChildRecursive(root, "tag_sword");
			m_mrkHitStart = "mrk_attack_right_start";
			m_mrkHitEnd = "mrk_attack_right_end";
		}
		else
		{
			tag = Utils.FindChildRecursive(root, "tag_sword_left_hand");
			m_mrkHitStart = "mrk_attack_left_start";
			m_mrkHitEnd = "mrk_attack_left_end";
		}
		
		transform.position = tag.position;
		transform.rotation = tag.rotation;
		transform.parent = tag;	
	}

	protected override bool ApplyWeaponAbility(Character target, float damage)
	{
		if(GetAbilityChance() <= 0)
		{
			return false;
		}
		
		if((target.ArmsImmune & ArmsImmune.Bleeding) != 0)
		{
			return false;
		}
		
		// Range(0,1f) can return 1 and the test is <=, so chance 1 always succeeds; power 0.5 on
		// 20 damage gives bleeding 10.
		if(UnityEngine.Random.Range(0,1f) <= GetAbilityChance())
		{			
			GetOwner().SetSendPunchBleedingPower(GetAbilityPower() * damage);
			return true;
		}
		
		return false;
	}	
}
