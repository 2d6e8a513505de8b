/*
 * Loads per-character attack settings into a table keyed by locomotion task id, so attack code can
 * look up the punch type, the camera and graphic effects and the sector zone for a task. Init
 * reads the packed binary resource, while InitFromXml reads the same data from an XML resource
 * whose task names are resolved through the character's locomotion description. Both loaders fill
 * the same dictionary, and a later entry with an existing task id replaces the earlier one.
 * GetInfo only finds entries after one of the loaders has succeeded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// Useful information about sector attacks (enemy AI)
/// </summary>
public class AttacksInfo
{
    /// <summary>
    /// Settings for one attack. The Number values and -1 mean that no camera effect, punch type or
    /// graphic effect is set, and both sector values start at 1.
    /// </summary>
    public class Info
    {
        public CameraEffect.Type m_cameraEffect = CameraEffect.Type.Number;
        public int m_graphicEffect = -1;
        public PunchType m_punchType = PunchType.Number;
        public float m_sectorAngle = 1;
        public float m_sectorRange = 1;
    }

    /// <summary>
    /// Sector attacks for attack task identifier in locomotion
    /// with additional attack settings:
    ///     - punch type (side punch or AOE (area of effect))
    ///     - attack zone (range and sector angle)
    ///     - enabled camera effect on attack
    ///     - enabled graphic effect on attack (for example, glow eyes)
    /// </summary>
    private Dictionary<int, Info> m_attacks = new Dictionary<int, Info>();

    public AttacksInfo()
    {
    }

    /// <summary>
    /// Unknown ids are reported through Assert.Throw; if that call returns, the caller gets null.
    /// </summary>
    public Info GetInfo(int taskId)
    {
        Info info = null;
        if (m_attacks.TryGetValue(taskId, out info))
            return info;

        Assert.Throw(string.Format("Unknown attack with task id '{0}'!", taskId));
        return null;
    }

    /// <summary>
    /// Keeps only the text after the last underscore of the enum name, so a name like A_B gives
    /// "Config/Characters/B/AttacksInfo". A name with no underscore is used whole, because
    /// LastIndexOf returns -1 and the substring then starts at 0.
    /// </summary>
    private string GetXmlPath(Character.Type charType)
    {
        string charTypeName = charType.ToString();
        charTypeName = charTypeName.Substring(charTypeName.LastIndexOf("_") + 1);
        return "Config/Characters/" + charTypeName + "/AttacksInfo";
    }

    /// <summary>
    /// Only the binary resource is read here; the XML loader is a separate entry point.
    /// </summary>
    public bool Init(Character.Type charType)
    {
        return InitFromBin(charType);
    }

    public bool InitFromXml(Character.Type charType)
    {
        var loc = Singleton<CharacterLocomotionManager>.Instance.GetLocomotionDesc(charType);

        UnityEngine.Object asset = ResourcesProvider.LoadSync(GetXmlPath(charType));
        if (asset == null)
            return false;

        TextAsset xmlFile = asset as TextAsset;
        if (xmlFile == null)
            return false;

        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xmlFile.text);

        XmlNode rootNode = doc["AttacksInfo"];
        // Every element child must carry a TaskName attribute and the children PunchType,
        // CameraEffect, GraphicEffect, SectorRange and SectorAngle, each with a Value attribute.
        // If one is missing, the indexer yields null and the Value access throws.
        foreach (XmlNode attack in rootNode)
        {
            if (attack.NodeType != XmlNodeType.Element)
                continue;

            Info attackInfo = new Info();

            string xmlValue = attack.Attributes["TaskName"].Value;
            int taskId = loc.GetTaskIDByName(xmlValue);

            xmlValue = attack["PunchType"].Attributes["Value"].Value;
            attackInfo.m_punchType = Punchable.GetPunchTypeByName(xmlValue);

            xmlValue = attack["CameraEffect"].Attributes["Value"].Value;
            // An empty value keeps the Info default, which is Number for the camera effect and -1
            // for the graphic effect.
            if (xmlValue != string.Empty)
            {
                attackInfo.m_cameraEffect = CameraEffect.GetEffectTypeByName(xmlValue);
            }

            xmlValue = attack["GraphicEffect"].Attributes["Value"].Value;
            if (xmlValue != string.Empty)
            {
                attackInfo.m_graphicEffect = SingletonGameObject<EffectManager>.Instance.GetEffectId(xmlValue);
            }

            xmlValue = attack["SectorRange"].Attributes["Value"].Value;
            // Invariant culture makes a value like "1.5" parse the same under every system locale.
            attackInfo.m_sectorRange = Convert.ToSingle(xmlValue, System.Globalization.CultureInfo.InvariantCulture);

            xmlValue = attack["SectorAngle"].Attributes["Value"].Value;
            attackInfo.m_sectorAngle = Convert.ToSingle(xmlValue, System.Globalization.CultureInfo.InvariantCulture);

            m_attacks[taskId] = attackInfo;
        }

        // The asset is released only after parsing; the early false returns happen before any
        // entry is added.
        ResourcesProvider.UnloadAsset(asset);
        asset = null;
        xmlFile = null;

        return true;
    }

    public bool InitFromBin(Character.Type charType)
    {
        var loc = Singleton<CharacterLocomotionManager>.Instance.GetLocomotionDesc(charType);

        // The binary resource uses the same path with "Bin" appended. It holds one count byte (0
        // to 255), then 12 bytes per record: a task id byte, a punch type byte, a camera effect
        // byte, a graphic effect byte, and two little-endian 32-bit floats for range and angle.
        // Task ids are stored directly, so they must fit in 0 to 255.
        UnityEngine.Object asset = ResourcesProvider.LoadSync(GetXmlPath(charType) + "Bin");
        if (asset == null)
            return false;

        TextAsset binFile = asset as TextAsset;

        MemoryStream stream = new MemoryStream(binFile.bytes);
        BinaryReader reader = new BinaryReader(stream);

        int attacksNum = reader.ReadByte();
        for (int i = 0; i < attacksNum; ++i)
        {
            Info attackInfo = new Info();

            int taskId = reader.ReadByte();
            attackInfo.m_punchType = (PunchType)reader.ReadByte();
            attackInfo.m_cameraEffect = (CameraEffect.Type)reader.ReadByte();
            // Byte range cannot hold the -1 "no effect" default: it is stored as 255, read back as -1.
            attackInfo.m_graphicEffect = reader.ReadByte();
            if (attackInfo.m_graphicEffect == byte.MaxValue)
                attackInfo.m_graphicEffect = -1;
            attackInfo.m_sectorRange = reader.ReadSingle();
            attackInfo.m_sectorAngle = reader.ReadSingle();

            m_attacks[taskId] = attackInfo;
        }
        reader.Close();
        reader = null;

        ResourcesProvider.UnloadAsset(asset);
        asset = null;
        binFile = null;

        return true;
    }

    /// <summary>
    /// The Conditional attribute removes calls to this method from builds where UNITY_EDITOR is not
    /// defined.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public void SaveAsBin(Character.Type charType)
    {
    }
}
