/*
 * Keeps inventory statistics: an integer counter for each Key and, for each weapon category, a
 * list of distinct weapon names. The constructor seeds every enum member, so indexing never misses
 * a key. AddWeapon files a weapon's name under its category. GetWeaponsCount merges these names
 * with those of the Profile singleton's inventory.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StInventory
{
    public enum Key
    {
        st_potion_water,
        st_potion_health,
        st_macler_items,
        st_how_many_times_buy_in_shop,
        st_how_many_times_buy_blue_potion,
        st_how_many_times_buy_salvia_potion,
    }

    public enum WeaponKey
    {
        st_used_sword,
        st_used_mace,
        st_used_spear,
        st_used_shield
    }

    private Dictionary<Key, int> m_values = new Dictionary<Key, int>();
    private Dictionary<WeaponKey, List<string>> m_weapons = new Dictionary<WeaponKey, List<string>>();

    public StInventory()
    {
        int count = Enum.GetValues(typeof(Key)).Length;
        for (int i = 0; i < count; i++)
        {
            // Casting indices 0..count-1 works only because the enum members keep their default
            // sequential values; each counter starts at 0.
            m_values.Add((Key)i, 0);
        }

        count = Enum.GetValues(typeof(WeaponKey)).Length;
        for (int i = 0; i < count; i++)
        {
            m_weapons.Add((WeaponKey)i, new List<string>());
        }
    }

    public Dictionary<Key, int> GetValues()
    {
        return m_values;
    }

    public Dictionary<WeaponKey, List<string>> GetWeapons()
    {
        return m_weapons;
    }

    /// <summary>
    /// Returns false for an unmapped type or a name already listed in that category. The same name
    /// can still be stored under two different categories.
    /// </summary>
    public bool AddWeapon(Weapon weapon)
    {
        Weapon.Type type = weapon.GetWeaponType();
        WeaponKey key = WeaponKey.st_used_sword;
        switch (type)
        {
            case Weapon.Type.Sword:
                key = WeaponKey.st_used_sword;
                break;
            case Weapon.Type.Mace:
                key = WeaponKey.st_used_mace;
                break;
            case Weapon.Type.Spear:
                key = WeaponKey.st_used_spear;
                break;
            case Weapon.Type.Shield:
                key = WeaponKey.st_used_shield;
                break;
            default:
                return false;
        }
        List<string> list = m_weapons[key];
        if (list.Contains(weapon.name))
        {
            return false;
        }
        list.Add(weapon.name);
        return true;
    }

    public int GetWeaponsCount()
    {
        // If the Profile's inventory is this same object, both loops add identical names, and the
        // set absorbs the duplicates.
        Dictionary<WeaponKey, List<string>> weapons = SingletonGameObject<Profile>.Instance.GetStatistics().
            GetInventory().GetWeapons();

        // Counts distinct names across all categories of both inventories: {sword: a, b} here plus
        // {mace: b, c} there gives 3.
        HashSet<string> names = new HashSet<string>();
        foreach (var element in m_weapons)
        {
            foreach (string weaponName in element.Value)
            {
                names.Add(weaponName);
            }            
        }
        foreach (var element in weapons)
        {
            foreach (string weaponName in element.Value)
            {
                names.Add(weaponName);
            }
        }

        return names.Count;
    }
};
