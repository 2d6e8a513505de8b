/*
 * Sells a potion that heals the buyer at once and logs the purchase to Flurry with the current
 * scene name. The potion type is the only field added to the base shop item. It is read from XML
 * with a garlic fallback and stored as one byte in binary.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

public class ShopItemPotion : ShopItem
{
    Potion.PotionType m_type;

    public ShopItemPotion()
        : base(Group.Potion)
    {
    }

    public static string sm_paramType = "PotionType";
    public bool IsSalviaPotion() { return m_type == Potion.PotionType.SalviaPotions; }
    public bool IsGarlicPotion() { return m_type == Potion.PotionType.GarlicPotion; }
    public Potion.PotionType GetPotionType() { return m_type; }

    public override XmlNode GetXmlNode(XmlDocument doc)
    {
        XmlNode node = base.GetXmlNode(doc);
        XmlUtils.AppendChild(node, sm_paramType, m_type.ToString());
        return node;
    }

    public override void WriteToBin(BinaryWriter file)
    {
        base.WriteToBin(file);
        file.Write((byte)m_type);
    }

    public override void ReadFromBin(BinaryReader file)
    {
        base.ReadFromBin(file);
        m_type = (Potion.PotionType)file.ReadByte();
    }

    public override void Buy(CharacterHuman owner)
    {
        // Max health is read before healing, so both potions heal by an amount based on the
        // maximum rather than on the current value.
        float maxHealth = owner.GetHealth().GetMaxHealth();
        // OnPickUp runs for every type, including a type that has no case below.
        SingletonManual<PotionManager>.Instance.OnPickUp();
        Dictionary<string, string> flurryParams = new Dictionary<string, string>();
        switch (m_type)
        {
            case Potion.PotionType.GarlicPotion:
                {
                    // Garlic adds 30% of max health, so it restores 60 points when the maximum is
                    // 200.
                    owner.GetHealth().IncreaseHealth(maxHealth * 0.3f, false);
                    
                    // Add tracking information about the player location
                    flurryParams.Add("OnArena_", SingletonGameObject<GameManager>.Instance.GetScenes()[SingletonGameObject<GameManager>.Instance.GetCurrentLevel()]);                    
                    // The scene name comes from the scene list at the current level index.
                    Flurry.LogParams("BuyGarlicPotion", flurryParams);                    
                }
                break;
            case Potion.PotionType.SalviaPotions:
                {
                    // Salvia adds an amount equal to the full max health.
                    owner.GetHealth().IncreaseHealth(maxHealth, false);
                    
                    // Add tracking information about the player location
                    flurryParams.Add("OnArena_", SingletonGameObject<GameManager>.Instance.GetScenes()[SingletonGameObject<GameManager>.Instance.GetCurrentLevel()]);
                    
                    Flurry.LogParams("BuySalviaPotions", flurryParams);
                }
                break;
        }
    }

    /// <summary>
    /// Items without a valid type element become garlic potions.
    /// </summary>
    public override void LoadFromNode(XmlNode node)
    {
        base.LoadFromNode(node);
        if (!XmlUtils.GetEnumParam(node, sm_paramType, out m_type, true))
        {
            m_type = Potion.PotionType.GarlicPotion;
        }
    }

    public void SetPotionType(Potion.PotionType type)
    {
        m_type = type;
    }
}
