/*
 * Chain weapon component. On attach it snaps to the owner's tag_chain bone and uses the left-hand
 * hit markers. It then looks up its one collider and a tail tag under that bone.
 */
using UnityEngine;

[AddComponentMenu("Weapons/WeaponChain")]
public class WeaponChain : Weapon
{
	private WeaponChain() : base(Type.Chain)
	{
	}
	
	public override void Init()
	{
		base.Init();
		
		// Init must run before Attach, because Attach writes this single slot.
		m_colliders = new Transform[1];
	}
	
	public override void DeInit()
	{
		base.DeInit();
		
		m_colliders = null;
	}
	
	public override void Attach(Character character)
	{
		base.Attach(character);
		
		Transform root = GetOwner().GetLocomotion().GetRootBone();
		
		m_mrkHitStart = "mrk_attack_left_start";
		m_mrkHitEnd = "mrk_attack_left_end";
		
		Transform tag = Utils.FindChildRecursive(root, "tag_chain");
		
		transform.position = tag.position;
		transform.rotation = tag.rotation;
		transform.parent = tag;
		
		m_colliders[0] = Utils.FindChildRecursive(tag, "collider");	
		
		m_tailTag = Utils.FindChildRecursive(tag, "tag_tail");
	}
}
