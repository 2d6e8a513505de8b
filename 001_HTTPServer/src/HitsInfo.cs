/*
 * Maps a character's task IDs to settings for each hit, currently a camera effect, loaded from a
 * resource under Config/Characters. Init reads the binary variant, while InitFromXML reads the XML
 * one and resolves task names to IDs through the character's locomotion description. Both return
 * false only when the asset fails to load, and a later entry with the same task ID overwrites an
 * earlier one. GetInfo then looks up an ID.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

public class HitsInfo
{
    // ---------------------------
    // Nested
    //
    // Info

    public class Info
    {
        // ---------------------------
        // Data

        // Camera effect
        public CameraEffect.Type m_cameraEffect = CameraEffect.Type.Number;
    }

    // ---------------------------
    // Methods
    //
    // Public

    // Returns info by the given id
    public Info GetInfo(int taskId)
    {
        Info info;
        bool found = m_hits.TryGetValue(taskId, out info);
        if (!found)
        {
            // An unknown ID reaches Assert.Throw, and null is returned if execution continues.
            Assert.Throw(string.Format("Unknown hit with task id '{0}'!", taskId), null);
            return null;
        }

        return info;
    }

    // Inits manager
    public bool Init(Character.Type charType)
    {
        return InitFromBin(charType);
    }

    public bool InitFromXML(Character.Type charType)
    {
        // Load asset
        Object asset = ResourcesProvider.LoadSync(GetXmlPath(charType));
        if (asset == null)
            return false;
        TextAsset text = asset as TextAsset;

        // Load document
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.LoadXml(text.text);

        // Get root
        XmlNode nodeHitsInfo = xmlDocument["HitsInfo"];

        foreach (XmlNode nodeHit in nodeHitsInfo)
        {
            Info hit = new Info();

            // Get task name and locomotion
            string name = nodeHit.Attributes["TaskName"].Value;
            CharacterLocomotionDesc loco = Singleton<CharacterLocomotionManager>.Instance.GetLocomotionDesc(charType);
            int task = loco.GetTaskIDByName(name);

            // LockRangeEffect
            name = nodeHit["CameraEffect"].Attributes["Value"].Value;
            // An empty Value leaves the camera effect at Number.
            if (name != string.Empty)
                hit.m_cameraEffect = CameraEffect.GetEffectTypeByName(name);

            // Save info
            m_hits[task] = hit;
        }

        ResourcesProvider.UnloadAsset(asset);
        asset = null;
        text = null;

        return true;
    }

    public bool InitFromBin(Character.Type charType)
    {
        // Load asset
        Object asset = ResourcesProvider.LoadSync(GetXmlPath(charType) + "Bin");
        if (asset == null)
            return false;
        TextAsset textAsset = asset as TextAsset;

        // Load document
        BinaryReader br = new BinaryReader(new MemoryStream(textAsset.bytes));
        // Binary layout: one count byte, then for each hit a task ID byte and a camera effect
        // byte, so counts and IDs range from 0 to 255.
        int numHits = br.ReadByte();
        for (int i = 0; i < numHits; ++i)
        {
            int taskId = br.ReadByte();
            Info hit = new Info();
            hit.m_cameraEffect = (CameraEffect.Type) br.ReadByte();

            // Save info
            m_hits[taskId] = hit;
        }
        br.Close();
        br = null;

        ResourcesProvider.UnloadAsset(asset);
        asset = null;
        textAsset = null;

        return true;
    }

    /// <summary>
    /// Calls to this method are compiled only when UNITY_EDITOR is defined.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void SaveAsBin(Character.Type charType)
    {
    }

    // PRIVATE

    // Returns document
    private string GetXmlPath(Character.Type charType)
    {
        string str = charType.ToString();
        // Keeps the text after the last underscore, so a type named A_B gives B. With no
        // underscore, LastIndexOf returns -1 and the whole name is kept.
        str = str.Substring(str.LastIndexOf("_") + 1);
        return "Config/Characters/" + str + "/HitsInfo";
    }
	
	// PRIVATE
    // Hits data
    private Dictionary<int, Info> m_hits = new Dictionary<int, Info>();
}
