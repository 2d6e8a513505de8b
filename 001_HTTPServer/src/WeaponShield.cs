/*
 * Shield with one collider found under itself in Init. Attach picks hit markers by hand but always
 * mounts on the tag_shield bone.
 */
using UnityEngine;

[AddComponentMenu("Weapons/WeaponShield")]
public class WeaponShield : Weapon
{
	private WeaponShield() : base(Type.Shield)
	{
	}
	
	public override void Init()
	{
		base.Init();
		
		m_colliders = new Transform[1];
		
		m_colliders[0] = Utils.FindChildRecursive(transform, "collider");
	}
	
	public override void DeInit()
	{
		base.DeInit();
		
		m_colliders = null;
	}
	
	public override void Attach(Character character)
	{
		base.Attach(character);
		
		if(IsRightHand())
		{
			m_mrkHitStart = "mrk_attack_right_start";
			m_mrkHitEnd = "mrk_attack_right_end";
		}
		else
		{
			m_mrkHitStart = "mrk_attack_left_start";
			m_mrkHitEnd = "mrk_attack_left_end";
		}
		
		Transform root = GetOwner().GetLocomotion().GetRootBone();
		
		Transform tag = Utils.FindChildRecursive(root, "tag_shield");
		
		// Copying the pose before parenting lines the shield up with the tag, since Unity keeps
		// world pose when the parent changes.
		transform.position = tag.position;
		transform.rotation = tag.rotation;
		transform.parent = tag;	
	}
}
