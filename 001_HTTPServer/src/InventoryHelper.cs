/*
 * Static checks that classify a ShopItem by its group, and for weapons also by their sub-type.
 */
using System;
using UnityEngine;

public class InventoryHelper
{
	public static bool IsShield(ShopItem item)
	{
		return item.m_group == ShopItem.Group.Shield;
	}
	public static bool IsSpear(ShopItem item)
	{
		return InventoryHelper.IsWeapon(item, Weapon.Type.Spear);
	}
	public static bool IsSword(ShopItem item)
	{
		return InventoryHelper.IsWeapon(item, Weapon.Type.Sword);
	}
	public static bool IsMace(ShopItem item)
	{
		return InventoryHelper.IsWeapon(item, Weapon.Type.Mace);
	}
	/// <summary>
	/// Items outside the Weapon group return false before the cast, so only weapon items are cast
	/// to ShopItemWeapon.
	/// </summary>
	public static bool IsWeapon(ShopItem item, Weapon.Type type)
	{
		if(item.m_group != ShopItem.Group.Weapon)
			return false;

		var weapon = item as ShopItemWeapon;
		return weapon.m_subType == type;
	}
	public static bool IsHelmet(ShopItem item)
	{
		return item.m_group == ShopItem.Group.Helmet;
	}
	public static bool IsArmor(ShopItem item)
	{
		return item.m_group == ShopItem.Group.Armor;
	}
}
