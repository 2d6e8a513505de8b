/*
 * Hand-fight variant that also creates a Spicul_Trail effect group in Init. After the base attach,
 * it moves onto the tag_right_hand bone.
 */
using UnityEngine;

[AddComponentMenu("Weapons/WeaponHandfight")]
public class WeaponHandfightSpiculus : WeaponHandfight
{
	public WeaponHandfightSpiculus()
	{
	}
	
	public override void Init()
	{
		base.Init();
		m_effectIdTail = SingletonGameObject<EffectManager>.Instance.CreateEffectGroup("Spicul_Trail", 1, false);
	}
	
	public override void Attach(Character character)
	{
		base.Attach(character);
		
		Transform root = GetOwner().GetLocomotion().GetRootBone();
		
		Transform tag = Utils.FindChildRecursive(root, "tag_right_hand");
		
		transform.position = tag.position;
		transform.rotation = tag.rotation;
		transform.parent = tag;
	}
}
