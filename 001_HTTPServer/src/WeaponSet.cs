/*
 * Describes a weapon set as a Unity asset: rating and effect values, the ids of one or two items,
 * and an embedded config for each. GetDamage totals power either from those configs or from the
 * shop items the ids name. A second id of -1 means the set has only one item.
 */
using System;
using UnityEngine;

public class WeaponSet : ScriptableObject
{
    /// <summary>
    /// Ratings stored on the set and exposed through Power, Speed and Durability; GetDamage does
    /// not read them.
    /// </summary>
    public enum Rate
    {
        Low,
        Medium,
        Hight
    }

    public enum Effect
    {
        Bleeding,
        Stunning,
        Antiblocking
    }

    /// <summary>
    /// Per-item values; GetDamage reads only m_power.
    /// </summary>
    [Serializable]
    public class WeaponConfig
    {
        public float m_power = 1f;

        public float m_durability = 1f;

        public float m_abilityChance = 1f;

        public float m_abilityPower = 1f;

        public float m_minimalDamage = 1f;
    }

    [SerializeField]
    private WeaponSet.Rate m_power;

    [SerializeField]
    private WeaponSet.Rate m_speed;

    [SerializeField]
    private WeaponSet.Rate m_durability;

    [SerializeField]
    private WeaponSet.Effect m_effect;

    [SerializeField]
    private int m_firstWeaponId = -1;

    [SerializeField]
    private int m_secondWeaponId = -1;

    [SerializeField]
    private WeaponSet.WeaponConfig m_firstWeaponConfig = new WeaponSet.WeaponConfig();

    [SerializeField]
    private WeaponSet.WeaponConfig m_secondWeaponConfig = new WeaponSet.WeaponConfig();

    /// <summary>
    /// From the configs, the first power is always added and the second only when SecondWeaponId is
    /// not -1, so the defaults give 1 with one item and 2 with two. From the shop, the first id
    /// must name a weapon. The second may name a weapon or a shield, and any other item type is
    /// cast as a shield.
    /// </summary>
    public float GetDamage(bool fromConfig)
    {
        float totalPower = 0f;
        if (fromConfig)
        {
            totalPower += FirstWeaponConfigs.m_power;
            if (SecondWeaponId != -1)
            {
                totalPower += SecondWeaponConfigs.m_power;
            }
        }
        else
        {
            ShopManager instance = Singleton<ShopManager>.Instance;
            ShopItemWeapon itemById = instance.GetItemById<ShopItemWeapon>(FirstWeaponId);
            totalPower += itemById.m_power;
            if (SecondWeaponId != -1)
            {
                ShopItem secondItem = instance.GetItemById(SecondWeaponId);
                if (secondItem is ShopItemWeapon)
                {
                    totalPower += ((ShopItemWeapon)secondItem).m_power;
                }
                else
                {
                    totalPower += ((ShopItemShield)secondItem).m_power;
                }
            }
        }
        return totalPower;
    }

    public int FirstWeaponId
    {
        get
        {
            return m_firstWeaponId;
        }
        set
        {
            m_firstWeaponId = value;
        }
    }

    public int SecondWeaponId
    {
        get
        {
            return m_secondWeaponId;
        }
        set
        {
            m_secondWeaponId = value;
        }
    }

    public WeaponSet.Rate Power
    {
        get
        {
            return m_power;
        }
        set
        {
            m_power = value;
        }
    }

    public WeaponSet.Rate Speed
    {
        get
        {
            return m_speed;
        }
        set
        {
            m_speed = value;
        }
    }

    public WeaponSet.Rate Durability
    {
        get
        {
            return m_durability;
        }
        set
        {
            m_durability = value;
        }
    }

    public WeaponSet.Effect SetEffect
    {
        get
        {
            return m_effect;
        }
        set
        {
            m_effect = value;
        }
    }

    public WeaponSet.WeaponConfig FirstWeaponConfigs
    {
        get
        {
            return m_firstWeaponConfig;
        }
        set
        {
            m_firstWeaponConfig = value;
        }
    }

    public WeaponSet.WeaponConfig SecondWeaponConfigs
    {
        get
        {
            return m_secondWeaponConfig;
        }
        set
        {
            m_secondWeaponConfig = value;
        }
    }
}
