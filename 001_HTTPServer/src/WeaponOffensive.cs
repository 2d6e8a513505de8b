/*
 * Base for single-collider attack weapons: Init takes a child named collider, and the chance and
 * power feed each subclass's ApplyWeaponAbility roll.
 */
using UnityEngine;

public abstract class WeaponOffensive : Weapon
{
	[SerializeField]
	private float m_abilityChance = 0.5f;
	
	[SerializeField]
	private float m_abilityPower = 0.5f;		
	
	public WeaponOffensive(Type type) : base(type)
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
	
	public override float GetAbilityChance()
	{
		// A nonzero owner LuckyChance replaces the configured chance; for example, 0.8 overrides
		// the 0.5 default.
		if(GetOwner() != null && GetOwner().LuckyChance != 0)
		{
			return GetOwner().LuckyChance;
		}
		
		return m_abilityChance;
	}
	
	public float GetAbilityPower()
	{
		return m_abilityPower;
	}
	
	public override void SetAbilityChance(float value)
	{
		m_abilityChance = value;
	}
	
	public override void SetAbilityPower(float value)
	{
		m_abilityPower = value;
	}
}
