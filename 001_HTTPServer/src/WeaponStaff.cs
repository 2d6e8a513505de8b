/*
 * Staff that parents itself to the right- or left-hand staff tag and resets local scale, position
 * and rotation. Its ability rolls a bleeding power of ability power times damage.
 */
using UnityEngine;

[AddComponentMenu("Weapons/WeaponStaff")]
public class WeaponStaff : WeaponOffensive
{
	private WeaponStaff() : base(Type.Staff)
	{
	}
	
	public override void Attach(Character character)
	{
		base.Attach(character);
		
		Transform root = GetOwner().GetLocomotion().GetRootBone();
		
		Transform parent = null;
		
		if(IsRightHand())
		{
			parent = Utils.FindChildRecursive(root, "tag_staff");
			m_mrkHitStart = "mrk_attack_right_start";
			m_mrkHitEnd = "mrk_attack_right_end";
		}
		else
		{
			parent = Utils.FindChildRecursive(root, "tag_staff_left_hand");
			m_mrkHitStart = "mrk_attack_left_start";
			m_mrkHitEnd = "mrk_attack_left_end";
		}
		
		// Parenting first and then zeroing local offsets places the staff exactly on the tag,
		// rather than copying the tag's world pose.
		transform.parent = parent;	
		transform.localScale = Vector3.one;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
	}
	
	protected override bool ApplyWeaponAbility(Character target, float damage)
	{
		if(GetAbilityChance() <= 0)
		{
			return false;
		}
		
		// The staff ignores bleeding immunity.
		if(UnityEngine.Random.Range(0,1f) <= GetAbilityChance())
		{			
			GetOwner().SetSendPunchBleedingPower(GetAbilityPower() * damage);
			return true;
		}
		
		return false;
	}
}
