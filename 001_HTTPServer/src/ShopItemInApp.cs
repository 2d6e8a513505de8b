/*
 * Holds the shared data of shop items sold for real money: a set of per-store product ids and a
 * dollar price used for conversion to local currency, plus the save step that ends a purchase.
 * LoadFromNode and GetXmlNode map each field to a named XML child. WriteToBin and ReadFromBin
 * store the same fields in one fixed order after the base ShopItem data. The subclasses shown
 * override Buy to apply their effect and then call this Buy, so the profile is saved after the
 * change. CopyFrom fills every field from any other IInApp.
 */
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// Срубать продукт который имеет цену от страны
/// </summary>
// обобщение для всех предметов, которые продаються по региональной цене
public abstract class ShopItemInApp : ShopItem, IInApp
{
    /// <summary>
    /// Kept as a number rather than a string, so the XML form goes through text and LoadFromNode
    /// parses it back.
    /// </summary>
    private ulong m_steamStoreId;
    public float m_realPrice = 4.99f;// цена в долларах для перевода в местную валюту (используется для StreampAPI)

    public string m_storeId = string.Empty;
    public string m_samsungStoreId = string.Empty;
    public string m_googlePlayId = string.Empty;
    string m_amazonId = string.Empty;
    string m_winPhone8Id = string.Empty;
    string m_winMetroId = string.Empty;

    public ShopItemInApp(Group group) : base(group)
    {
    }

    // IInApp
    public float RealPrice
    {
        get { return m_realPrice; }
    }

    public string AppleStoreId
    {
        get { return m_storeId; }
        private set { m_storeId = value; }
    }

    public string SamsungStoreId
    {
        get { return m_samsungStoreId; }
        private set { m_samsungStoreId = value; }
    }

    public string GooglePlayID
    {
        get { return m_googlePlayId; }
        private set { m_googlePlayId = value; }
    }

    public string AmazonID
    {
        get { return m_amazonId; }
        private set { m_amazonId = value; }
    }

    public string WinPhone8Id
    {
        get { return m_winPhone8Id; }
        private set { m_winPhone8Id = value; }
    }

    public string WinMetroId
    {
        get { return m_winMetroId; }
        private set { m_winMetroId = value; }
    }

    public ulong SteamStoreId
    {
        get { return m_steamStoreId; }
        set { m_steamStoreId = value; }
    }

    /// <summary>
    /// Element names shared by LoadFromNode and GetXmlNode; renaming one changes which XML child
    /// both of them read and write.
    /// </summary>
    private static string sm_paramStoreId = "StoreId";
    private static string sm_paramSamsungStoreId = "SamsungStoreId";
    private static string sm_paramGooglePlayId = "GooglePlayId";
    private static string sm_paramAmazonId = "AmazonId";
    private static string sm_paramWinPhone8Id = "WinPhone8Id";
    private static string sm_paramWinMetroId = "WinMetroId";
    private static string sm_paramSteamStoreId = "SteamStoreId";
    private static string sm_paramRealPrice = "RealPrice";
    public override void LoadFromNode(XmlNode node)
    {
        base.LoadFromNode(node);
        m_storeId = XmlUtils.GetStringParam(node, sm_paramStoreId);
        m_samsungStoreId = XmlUtils.GetStringParam(node, sm_paramSamsungStoreId);
        m_googlePlayId = XmlUtils.GetStringParam(node, sm_paramGooglePlayId);
        m_amazonId = XmlUtils.GetStringParam(node, sm_paramAmazonId);
        m_winPhone8Id = XmlUtils.GetStringParam(node, sm_paramWinPhone8Id);
        m_winMetroId = XmlUtils.GetStringParam(node, sm_paramWinMetroId);
        // ulong.TryParse sets the id to 0 when the text is not a valid unsigned number, so "abc"
        // and "-5" both load as 0.
        string tempId = XmlUtils.GetStringParam(node, sm_paramSteamStoreId);
        ulong.TryParse(tempId, out m_steamStoreId);
        m_realPrice = XmlUtils.GetFloatParam(node, sm_paramRealPrice);
    }

    public override XmlNode GetXmlNode(XmlDocument doc)
    {
        XmlNode node = base.GetXmlNode(doc);
        XmlUtils.AppendChild(node, sm_paramStoreId, m_storeId);
        XmlUtils.AppendChild(node, sm_paramSamsungStoreId, m_samsungStoreId);
        XmlUtils.AppendChild(node, sm_paramGooglePlayId, m_googlePlayId);
        XmlUtils.AppendChild(node, sm_paramAmazonId, m_amazonId);
        XmlUtils.AppendChild(node, sm_paramWinPhone8Id, m_winPhone8Id);
        XmlUtils.AppendChild(node, sm_paramWinMetroId, m_winMetroId);
        XmlUtils.AppendChild(node, sm_paramSteamStoreId, m_steamStoreId.ToString());
        XmlUtils.AppendChild(node, sm_paramRealPrice, m_realPrice.ToString());
        return node;
    }

    /// <summary>
    /// The write order here must match ReadFromBin field for field, because the binary form carries
    /// no names; a subclass appends its own fields after this block.
    /// </summary>
    public override void WriteToBin(BinaryWriter file)
    {
        base.WriteToBin(file);
        file.Write(m_storeId);
        file.Write(m_samsungStoreId);
        file.Write(m_googlePlayId);
        file.Write(m_amazonId);
        file.Write(m_winPhone8Id);
        file.Write(m_winMetroId);
        file.Write(m_steamStoreId);
        file.Write(m_realPrice);
    }

    public override void ReadFromBin(BinaryReader file)
    {
        base.ReadFromBin(file);
        m_storeId = file.ReadString();
        m_samsungStoreId = file.ReadString();
        m_googlePlayId = file.ReadString();
        m_amazonId = file.ReadString();
        m_winPhone8Id = file.ReadString();
        m_winMetroId = file.ReadString();
        m_steamStoreId = file.ReadUInt64();
        m_realPrice = file.ReadSingle();
    }

    /// <summary>
    /// Only persists the profile; the purchased effect comes from subclass overrides, which call
    /// this afterwards.
    /// </summary>
    public override void Buy(CharacterHuman owner)
    {
        SingletonGameObject<Profile>.Instance.SaveAll();
    }

    public float GetRealPrice()
    {
        return m_realPrice;
    }

    /// <summary>
    /// Copies the price and every store id, overwriting any values loaded earlier.
    /// </summary>
    public void CopyFrom(IInApp inApp)
    {
        m_realPrice = inApp.RealPrice;
        AppleStoreId = inApp.AppleStoreId;
        SamsungStoreId = inApp.SamsungStoreId;
        GooglePlayID = inApp.GooglePlayID;
        AmazonID = inApp.AmazonID;
        WinPhone8Id = inApp.WinPhone8Id;
        WinMetroId = inApp.WinMetroId;
        SteamStoreId = inApp.SteamStoreId;
    }
}
