/*
 * Mace that mounts on the right- or left-hand mace tag with matching hit markers. On a hit it may
 * set a stunning power on the owner's outgoing punch, equal to ability power times damage.
 */
using UnityEngine;

[AddComponentMenu("Weapons/WeaponMace")]
public class WeaponMace : WeaponOffensive
{
	private WeaponMace() : base(Type.Mace)
	{
	}

	public override void Attach(Character character)
	{
		base.Attach(character);
		
		Transform root = GetOwner().GetLocomotion().GetRootBone();

		Transform tag = Utils.FindChildRecursive(root, "tag_mace");

		if(IsRightHand())
		{
			tag = Utils.FindChildRecursive(root, "tag_mace");
			m_mrkHitStart = "mrk_attack_right_start";
			m_mrkHitEnd = "mrk_attack_right_end";
		}
		else
		{
			tag = Utils.FindChildRecursive(root, "tag_mace_left_hand");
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

		// A berserker boss doing this named combo stuns every time, skipping the punch-kind check,
		// the immunity check and the roll.
		if(GetOwner().IsBossBerserker() && CharacterTaskHelper.GetName(m_curTask) == "Axe Combo 1 1")
		{
			GetOwner().SetSendPunchStunningPower(GetAbilityPower() * damage);
			return true;
		}
		else if(!GetOwner().GetSendPunch().IsRegular() && !GetOwner().GetSendPunch().IsFinal())
		{
			return false;
		}
		
		if((target.ArmsImmune & ArmsImmune.Stunning) != 0)
		{
			return false;
		}
		
		// For example, chance 0.5, power 0.5 and damage 40 stun with power 20 on about half the
		// hits.
		if(UnityEngine.Random.Range(0,1f) <= GetAbilityChance())
		{
			GetOwner().SetSendPunchStunningPower(GetAbilityPower() * damage);
			return true;
		}
		
		return false;
	}
}
