using System;
using UnityEngine;

/// <summary>
/// Lightweight handle to a shop item by ID; equality and hashing use only the ID, so distinct
/// instances with the same ID act as one dictionary key.
/// </summary>
public class InventoryItem
{
	private int m_itemID = -1;

	public InventoryItem(int id)
	{
		m_itemID = id;
	}

	public bool IsValid()
	{
		return m_itemID != -1;
	}
	public int GetID()
	{
		return m_itemID;
	}

	public override bool Equals(System.Object obj)
	{
		var item = obj as InventoryItem;
		if(item == null)
			return false;

		// Defers to the overloaded ==, which compares IDs.
		return (this == item);
	}
	public override int GetHashCode()
    {
        return m_itemID.GetHashCode();
    }
	/// <summary>
	/// Looks the item up each call; with ID -1 the result depends on ShopManager.
	/// </summary>
	public ShopItem GetShopItem()
	{
		return Singleton<ShopManager>.Instance.GetItemById(m_itemID);
	}
	public ShopItem GetShopItemTry()
	{
		if(this.IsValid())
			return this.GetShopItem();

		return null;
	}
	public override string ToString()
	{
		if(this.IsValid())
		{
			var item = this.GetShopItem();
			return item.m_name + " - " + item.m_group;
		}		
		return "None";
	}
	public string GetName()
	{
		if(this.IsValid())
		{			
			var item = this.GetShopItem();
			return item.m_name;
		}

		return string.Empty;
	}

	/// <summary>
	/// Reference checks come first, since calling i1 == null inside this operator would recurse.
	/// </summary>
	public static bool operator ==(InventoryItem i1, InventoryItem i2)
	{
		// If both are null, or both are same .
        if (System.Object.ReferenceEquals(i1, null) &&
            System.Object.ReferenceEquals(i2, null))
        {
            return true;
        }
		
        // If one is null, but not both, return false.
        if (((object)i1 == null) || ((object)i2 == null))
        {
            return false;
        }

		// Now we know neither are null.  Compare values and references.
        if (System.Object.ReferenceEquals(i1, i2))
            return true;
		
		return i1.GetID() == i2.GetID();
	}
	public static bool operator !=(InventoryItem i1, InventoryItem i2)
	{
		// If both are null, or both are same .
        if (System.Object.ReferenceEquals(i1, null) &&
            System.Object.ReferenceEquals(i2, null))
        {
            return false;
        }
		
        // If one is null, but not both, return true.
        if (((object)i1 == null) || ((object)i2 == null))
        {
            return true;
        }

		// Now we know neither are null.  Compare values and references.
        if (System.Object.ReferenceEquals(i1, i2))
            return false;
		
		return i1.GetID() != i2.GetID();
	}
}
