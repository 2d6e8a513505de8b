/*
 * Unarmed weapon that uses the owner's own body parts as hitboxes. On attach it finds one bone per
 * Colliders entry by that entry's name. It then maps each configured task name to a collider index
 * in m_collidersMap, and Detach clears that map. The weapon is parented to the character itself,
 * and IsNeedTakeDamage reports false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Weapons/WeaponHandfight")]
public class WeaponHandfight : Weapon
{
	[Serializable]
	public class Pair
	{
		public string m_name = "CharacterTaskName";
		public Colliders m_collider = Colliders.Number;
	}
	
	public enum Colliders
	{
		RightHand,
		LeftHand,
		RightForeArm,
		LeftForeArm,
		RightToeBase,
		LeftToeBase,
		/// <summary>
		/// Number counts the real entries: it sizes the collider array, ends the lookup loop, and
		/// is the default in Pair.
		/// </summary>
		Number,
	}
	
	[SerializeField]
	private List<Pair> m_taskToColliderMap;
	
	public WeaponHandfight() : base(Type.Handfight)
	{
	}

	public override void Init()
	{
		base.Init();
		
		m_mrkHitStart = "mrk_attack_flesh_start";
		m_mrkHitEnd = "mrk_attack_flesh_end";
		
		m_colliders = new Transform[(int)Colliders.Number];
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
		
		for(Colliders collider = 0; collider < Colliders.Number; ++collider)
		{
			m_colliders[(int)collider] = Utils.FindChildRecursive(root, collider.ToString());
		}
		
		foreach(Pair pair in m_taskToColliderMap)
		{
			m_collidersMap[GetOwner().GetLocomotion().GetTaskIDByName(pair.m_name)] = (int)pair.m_collider;
		}
		
		transform.parent = character.GetTransform();
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
	}

	public override void Detach()
	{
		m_collidersMap.Clear();
		
		base.Detach();
	}
	
	protected override bool IsNeedTakeDamage()
	{
		return false;
	}
}
