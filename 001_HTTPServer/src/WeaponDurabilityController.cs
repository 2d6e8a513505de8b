/*
 * Wraps a Weapon's durability. TakeDamage does not apply damage itself: it returns the amount to
 * apply and stamps the time of the hit. A hit that would use up all durability is trimmed to
 * current minus 1, unless durability is exactly 1. Tick, called repeatedly, regrows durability
 * after a pause that depends on how worn the weapon is. Init must run first; it binds the weapon
 * and takes shield or sword tuning from the WeaponManager.
 */
using System;
using UnityEngine;

public class WeaponDurabilityController
{
	[Serializable]
	public class Desc
	{
		public float m_minPauseBeforeRecovery = 0;
		public float m_maxPauseBeforeRecovery = 2.0f;
		public float m_recoverySpeedTo25 = 0.01f;
		public float m_recoverySpeedTo50 = 0.02f;
		public float m_recoverySpeedTo75 = 0.03f;
		public float m_recoverySpeedTo100 = 0.04f;
	}
	
	private Desc m_desc;
	
	private Weapon m_weapon;
	
	private float m_lastDecrease = 0;
	
	public float GetCurrentDurability()
	{
		return m_weapon.GetDurability();
	}
	
	public float GetMaxDurability()
	{
		return m_weapon.GetMaxDurability();
	}
	
	public void IncreaseDurability(float val)
	{
		m_weapon.IncreaseDurability(val);
	}
	
	public float TakeDamage(float damage)
	{
		if(damage >= GetCurrentDurability() && GetCurrentDurability() != 1f)
		{
			damage = GetCurrentDurability() - 1f;
		}
		
		m_lastDecrease = Time.time;
		
		return damage;
	}
	
	public void Tick()
	{
		
		if(GetCurrentDurability() == GetMaxDurability())
			return;
		
		// A weapon at zero durability never recovers here.
		if(GetCurrentDurability() == 0)
			return;
		
		// The pause grows linearly with missing durability: with min 0, max 2 and 25 of 100 left,
		// it is 2*75/100 = 1.5 seconds.
		float pause = m_desc.m_minPauseBeforeRecovery + (m_desc.m_maxPauseBeforeRecovery - m_desc.m_minPauseBeforeRecovery) * (GetMaxDurability() - GetCurrentDurability()) / GetMaxDurability();
		
		if(pause < Time.time - m_lastDecrease)
		{			
			// The per-second rate is a fraction of max durability chosen by quarter band and
			// scaled by deltaTime. With the defaults, durability below 25% regains 1% of max per
			// second, the slowest band.
			if(GetCurrentDurability() < 0.25f * GetMaxDurability())
			{
				IncreaseDurability(GetMaxDurability() * m_desc.m_recoverySpeedTo25 * Time.deltaTime);
			}
			else if(GetCurrentDurability() < 0.5f * GetMaxDurability())
			{
				IncreaseDurability(GetMaxDurability() * m_desc.m_recoverySpeedTo50 * Time.deltaTime);
			}
			else if(GetCurrentDurability() < 0.75f * GetMaxDurability())
			{
				IncreaseDurability(GetMaxDurability() * m_desc.m_recoverySpeedTo75 * Time.deltaTime);
			}
			else if(GetCurrentDurability() < GetMaxDurability())
			{
				IncreaseDurability(GetMaxDurability() * m_desc.m_recoverySpeedTo100 * Time.deltaTime);
			}
		}
	}
	
	public void Init(Weapon weapon)
	{
		m_weapon = weapon;
		
		if(m_weapon.IsShield())
			m_desc = SingletonManual<WeaponManager>.Instance.GetShieldDurabilityControllerDesc();
		else
			m_desc = SingletonManual<WeaponManager>.Instance.GetSwordDurabilityControllerDesc();
	}
}
