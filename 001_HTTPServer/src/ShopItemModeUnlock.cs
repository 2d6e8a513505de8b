/*
 * Sells the unlock of one time-shift game mode, kept as an integer mode number on top of the
 * in-app fields and applied to the profile's time-shift settings on purchase.
 */
using System.IO;
using System.Xml;
using UnityEngine;


// покупать режим в несколько операций
[SerializeField]
public class ShopItemModeUnlock : ShopItemInApp
{
    public ShopItemModeUnlock()
        : base(Group.ModeUnlock)
    {
    }

    int m_mode;

    private const string KeyMode = "UnlockMode";
    public override void LoadFromNode(XmlNode node)
    {
        base.LoadFromNode(node);
        m_mode = XmlUtils.GetIntParam(node, KeyMode);
    }

    public override XmlNode GetXmlNode(XmlDocument doc)
    {
        XmlNode node = base.GetXmlNode(doc);
        XmlUtils.AppendChild(node, KeyMode, m_mode.ToString());
        return node;
    }

    /// <summary>
    /// The mode is stored as one byte, so values above 255 wrap: 260 is read back as 4.
    /// </summary>
    public override void WriteToBin(BinaryWriter file)
    {
        base.WriteToBin(file);
        file.Write((byte)m_mode);
    }

    public override void ReadFromBin(BinaryReader file)
    {
        base.ReadFromBin(file);
        m_mode = file.ReadByte();
    }

    public override void Buy(CharacterHuman owner)
    {
        SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().SetModeUnlocked(m_mode, "Buy " + GetName());
        base.Buy(owner);
    }

    /// <summary>
    /// Valid only in the MP time-shift state; the return after Assert.Throw covers the case where
    /// that call returns.
    /// </summary>
    public bool IsValid(GameManager.State state, int mode)
    {
        if (state != GameManager.State.MPTimeShiftMode)
        {
            Assert.Throw("wrong state " + state);
            return false;
        }
        return mode == m_mode;
    }

    public TimeShiftManager.GameMode GetTSMode { get { return (TimeShiftManager.GameMode)m_mode; } }
}
