/*
 * Spear that mounts on the right- or left-hand spear tag with matching hit markers. On a hit it
 * may set penetration power on the owner's punch, equal to ability power times damage. It does not
 * when the target holds a left-hand shield or is immune to penetrating.
 */
using UnityEngine;

[AddComponentMenu("Weapons/WeaponSpear")]
public class WeaponSpear : WeaponOffensive
{
	private WeaponSpear() : base(Type.Spear)
	{
	}
	
	public override void Attach(Character character)
	{
		base.Attach(character);
		
		Transform root = GetOwner().GetLocomotion().GetRootBone();
		Transform tag;
		
		if(IsRightHand())
		{
			tag = Utils.FindChildRecursive(root, "tag_spear");
			m_mrkHitStart = "mrk_attack_right_start";
			m_mrkHitEnd = "mrk_attack_right_end";
		}
		else
		{
			tag = Utils.FindChildRecursive(root, "tag_spear_left_hand");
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

		if(target.GetWeaponLeft() != null && target.GetWeaponLeft().IsShield())
		{
			return false;
		}
		else if((target.ArmsImmune & ArmsImmune.Penetrating) != 0)
		{
			return false;
		}
		else
		{
			bool isBlock = target.GetWeaponLeft() != null && target.GetWeaponLeft().IsShield();
			if(isBlock)
			{
				return false;
			}
		}
		
		// For example, chance 0.5, power 0.5 and damage 30 give penetration 15 on about half the
		// hits.
		if(UnityEngine.Random.Range(0,1f) <= GetAbilityChance())
		{
			GetOwner().SetSendPunchPenetrationPower(GetAbilityPower() * damage);
			return true;
		}
		
		return false;
	}
}
