/*
 * Holds an armor and helmet pairing as a Unity asset and totals its defence, either from the two
 * embedded configs or from the shop items that the two ids point to. The ids start at -1 and each
 * config starts at a defence of 1, so an untouched asset reports 2 from its configs.
 */
using System;
using UnityEngine;

public class ArmorSet : ScriptableObject
{
    /// <summary>
    /// Per-piece settings stored inside the asset; ArmorConfig and HelmetConfig each hold one.
    /// </summary>
    [Serializable]
    public class ArmConfig
    {
        public ArmsImmune m_immune;

        public float m_defence = 1f;
    }

    [SerializeField]
    private int m_armorId = -1;

    [SerializeField]
    private int m_helmetId = -1;

    [SerializeField]
    private ArmorSet.ArmConfig m_armorConfig = new ArmorSet.ArmConfig();

    [SerializeField]
    private ArmorSet.ArmConfig m_helmetConfig = new ArmorSet.ArmConfig();

    /// <summary>
    /// With fromConfig true the result is ArmorConfig.m_defence plus HelmetConfig.m_defence, for
    /// example 1.5 + 0.5 = 2. Otherwise both ids are looked up in the ShopManager singleton and
    /// their m_defence values are summed, so both ids must name items of the matching armor and
    /// helmet types.
    /// </summary>
    public float GetDefence(bool fromConfig)
    {
        float defence = 0f;
        if (fromConfig)
        {
            defence += ArmorConfig.m_defence;
            defence += HelmetConfig.m_defence;
        }
        else
        {
            ShopManager instance = Singleton<ShopManager>.Instance;
            ShopItemArmor itemById = instance.GetItemById<ShopItemArmor>(ArmorId);
            defence += itemById.m_defence;
            ShopItemHelmet helmet = instance.GetItemById<ShopItemHelmet>(HelmetId);
            defence += helmet.m_defence;
        }
        return defence;
    }

    public int ArmorId
    {
        get
        {
            return m_armorId;
        }
        set
        {
            m_armorId = value;
        }
    }

    public int HelmetId
    {
        get
        {
            return m_helmetId;
        }
        set
        {
            m_helmetId = value;
        }
    }

    public ArmorSet.ArmConfig ArmorConfig
    {
        get
        {
            return m_armorConfig;
        }
        set
        {
            m_armorConfig = value;
        }
    }

    public ArmorSet.ArmConfig HelmetConfig
    {
        get
        {
            return m_helmetConfig;
        }
        set
        {
            m_helmetConfig = value;
        }
    }
}
