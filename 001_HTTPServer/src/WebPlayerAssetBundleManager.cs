/*
 * Maps game assets and scenes to web-player asset bundles described by two XML configs, and loads
 * or unloads those bundles from the streaming assets folder on demand. Load fills
 * AssetBundlesInScene and AssetsInAssetBundle. LoadAssetBundlesWithChildren walks child bundles
 * depth first, so each dependency is requested before its parent. LoadAssetBundle registers a
 * bundle's asset paths in m_assetsList and then starts a coroutine on StreamingManager to download
 * the file. LoadSync later resolves an asset path through m_assetsList to the bundle that holds
 * it. Load has to run before the other calls, because they index the two config maps directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;

public class WebPlayerAssetBundleManager : Singleton<WebPlayerAssetBundleManager>
{
    #region Definitions

    /// <summary>
    /// Tracks one bundle by name. AssetBundle stays null until the download coroutine fills it, and
    /// several keys in m_assetsList can point at the same container.
    /// </summary>
    private class AssetBundleContainer
    {
        public AssetBundleContainer(string assetBundleName, bool isPermanent)
        {
            SetAssetBundleName(assetBundleName);
            IsPermanemt = isPermanent;
        }

        /// <summary>
        /// Also resets AssetBundle, so the container counts as not loaded until a download assigns
        /// a bundle again.
        /// </summary>
        public void SetAssetBundleName(string assetBundleName)
        {
            AssetBundleName = assetBundleName;
            AssetBundle = null;
        }

        public string AssetBundleName { get; private set; }
        public AssetBundle AssetBundle { get; set; }
        public bool IsPermanemt { get; private set; }

        public bool IsLoaded
        {
            get
            {
                // A container with an empty name counts as loaded, so such an entry never holds
                // IsResourcesLoaded or IsScenesLoaded at false.
                return (AssetBundle != null) || (AssetBundleName.Equals(String.Empty));
            }
        }
    }

    #endregion

    #region Fields
    private string m_assetBundlesInSceneXmlPath = "Config/AssetBundles/AssetBundlesInScenes";
    private string m_assetsInAssetBundleXmlPath = "Config/AssetBundles/AssetsInAssetBundles";

    /// <summary>
    /// Key is a lowercased asset path with forward slashes and no extension, and the value is the
    /// container of the bundle holding it. The first bundle to register a path keeps it.
    /// </summary>
    private Dictionary<string, AssetBundleContainer> m_assetsList = new Dictionary<string, AssetBundleContainer>();
    /// <summary>
    /// Non-scene bundles keyed by config path. They are added as soon as loading starts, so a key
    /// here does not mean the download has finished.
    /// </summary>
    private Dictionary<string, AssetBundleContainer> m_assetsBundleList = new Dictionary<string, AssetBundleContainer>();
    /// <summary>
    /// Scene bundles keyed by the formatted scene name, filled by LoadSceneAssetBundle and emptied
    /// by LoadMainMenu.
    /// </summary>
    private Dictionary<string, AssetBundleContainer> m_sceneAssetsBundleList = new Dictionary<string, AssetBundleContainer>();
    #endregion

    #region Properties

    public bool IsLoaded {
        // True only when every requested bundle in both lists has arrived. With both lists empty,
        // All returns true.
        get { return (IsResourcesLoaded && IsScenesLoaded); }
    }
    public bool IsResourcesLoaded {
        get { return m_assetsBundleList.All( ab => ab.Value.IsLoaded); }
    }
    public bool IsScenesLoaded {
        get { return m_sceneAssetsBundleList.All( ab => ab.Value.IsLoaded); }
    }
    public bool IsXmlLoaded {get; private set;}

    /// <summary>
    /// Bundle path to a pair: Key lists the asset paths inside the bundle, and Value lists the
    /// child bundle paths that are loaded before it.
    /// </summary>
    public Dictionary<string, KeyValuePair<List<string>, List<string>>> AssetsInAssetBundle { get; private set; }
    /// <summary>
    /// Scene name to the bundle paths that scene needs, as read from the scenes config.
    /// </summary>
    public Dictionary<string, List<string>> AssetBundlesInScene { get; private set; }

    public string ResourcesSourceFolderName
    {
        get
        {
            return "WebPlayerAssets";
        }
    }
    public string AssetBundlesResourcesSourceFolderName
    {
        get
        {
            return ("Assets");
        }
    }
    public string ResourcesSourceFolderPath
    {
        get
        {
            return ("Assets/" + ResourcesSourceFolderName + "/");
        }
    }
    public string StreamingWebPlayerAssets
    {
        get
        {
            // With a streaming path S this yields S/AssetBundles/WebPlayer/Assets/, and
            // LoadAssetBundle appends the bundle file name.
            return Application.streamingAssetsPath + "/AssetBundles/WebPlayer/" + AssetBundlesResourcesSourceFolderName + "/";
        }
    }
    public string StreamingWebPlayerScenes
    {
        get
        {
            return Application.streamingAssetsPath + "/AssetBundles/WebPlayer/Scenes/";
        }
    }
    public string MainMenuAssetBundleName
    {
        get
        {
            return ("mainmenu");
        }
    }
    public string AssetsInAssetBundleXmlPath
    {
        get
        {
            return (Application.dataPath + "/Resources/" + m_assetsInAssetBundleXmlPath + ".xml");
        }
    }
    public string AssetBundlesInSceneXmlPath
    {
        get
        {
            return (Application.dataPath + "/Resources/" + m_assetBundlesInSceneXmlPath + ".xml");
        }
    }

    #endregion

    public WebPlayerAssetBundleManager()
    {
    }

    /// <summary>
    /// Creates the empty config maps. Load fills them later, and IsXmlLoaded false lets Load run
    /// once.
    /// </summary>
    protected override void Init()
    {
        IsXmlLoaded = false;

        AssetsInAssetBundle = new Dictionary<string, KeyValuePair<List<string>, List<string>>>();
        AssetBundlesInScene = new Dictionary<string, List<string>>();

        
        base.Init();
    }

    protected override void DeInit()
    {
        // Clear must run before the maps are set to null, because it calls Clear on both of them.
        Clear();

        AssetsInAssetBundle = null;
        AssetBundlesInScene = null;

        base.DeInit();
    }

    /// <summary>
    /// Loads the XML, then the mainmenu bundles and their children as permanent, so
    /// UnloadLevelAssets never drops them. Current equipment is then loaded as non-permanent. If
    /// the scenes config has no mainmenu entry, the dictionary indexer throws KeyNotFoundException.
    /// </summary>
    public void PostInit()
    {
        Load();

        foreach (string assetBundle in AssetBundlesInScene[MainMenuAssetBundleName])
        {
            LoadAssetBundlesWithChildren(assetBundle, true);
        }

        LoadPlayerEquipment();
    }

    public UnityEngine.Object LoadSync(string path, Type type)
    {
        // The lookup uses the formatted path, but AssetBundle.Load receives the path as passed. An
        // unregistered path calls Assert.Throw and then returns null if that call returns.
        string relPath = FormatString(path);
        if (!m_assetsList.ContainsKey(relPath))
        {
            Assert.Throw("WebPlayerAssetBundleManager " + relPath, null);
            return null;
        }

        AssetBundle assetBundle = m_assetsList[relPath].AssetBundle;
        
        return assetBundle.Load(path, type);
    }

    public void LoadAssetBundleByAssetPath(List<string> assetPaths)
    {
        foreach (string assetPath in assetPaths)
        {
            // Each asset's bundle is found by GetAssetBundle and loaded non-permanent together
            // with its children.
            string bundlePath = GetAssetBundle(assetPath);
            LoadAssetBundlesWithChildren(bundlePath, false);
        }
    }

    public void LoadLevel(string levelName, bool needUnload = true)
    {
        string relLevelName = FormatString(levelName);
        // Before the new level's bundles are requested, this drops every non-permanent bundle the
        // level and the current equipment do not need. Bundles shared with the previous level stay
        // loaded and are not downloaded again.
        if (needUnload)
        {
            UnloadLevelAssets(relLevelName);
        }

        foreach (string assetBundle in AssetBundlesInScene[relLevelName])
        {
            LoadAssetBundlesWithChildren(assetBundle, false);
        }

        // The scene bundle is requested last, after its resource bundles have started downloading.
        LoadSceneAssetBundle(relLevelName);
        
    }

    public void LoadMainMenu()
    {
        // Unloads every scene bundle, including objects loaded from it, and forgets them all.
        // Resource bundles in m_assetsBundleList are left as they are.
        foreach (var sceneAssetBundle in m_sceneAssetsBundleList)
        {
            if (sceneAssetBundle.Value.AssetBundle != null)
            {
                sceneAssetBundle.Value.AssetBundle.Unload(true);
            }
        }
        m_sceneAssetsBundleList.Clear();
    }

    /// <summary>
    /// Works like LoadLevel without the unload step, so the current level's bundles stay loaded
    /// alongside the cutscene's.
    /// </summary>
    public void LoadCutscene(string sutsceneName)
    {
        string relSceneName = FormatString(sutsceneName);

        foreach (string assetBundle in AssetBundlesInScene[relSceneName])
        {
            LoadAssetBundlesWithChildren(assetBundle, false);
        }

        LoadSceneAssetBundle(relSceneName);
    }

    public void LoadPlayerEquipment()
    {
        List<string> playerAssets = GetPlayerEquipment();
        foreach (string playerAsset in playerAssets)
        {
            LoadAssetBundlesWithChildren(playerAsset, false);
        }
    }

    /// <summary>
    /// Children recurse first, so for bundle A with child B, B is requested before A. A bundle that
    /// is already known keeps the isPermanent flag it was first loaded with, because
    /// LoadAssetBundle skips existing keys.
    /// </summary>
    private void LoadAssetBundlesWithChildren(string assetBundlePath, bool isPermanent)
    {
        foreach (string childAssetBundle in AssetsInAssetBundle[assetBundlePath].Value)
        {
            LoadAssetBundlesWithChildren(childAssetBundle, isPermanent);
        }
        LoadAssetBundle(assetBundlePath, isPermanent);
    }

    private void LoadAssetBundle(string assetBundlePath, bool isPermanent)
    {
        if (!m_assetsBundleList.ContainsKey(assetBundlePath))
        {
            AssetBundleContainer assetBundleContainer = new AssetBundleContainer(assetBundlePath, isPermanent);
            m_assetsBundleList.Add(assetBundlePath, assetBundleContainer);

            // Slashes are stripped to form the file name, so bundle path a/b becomes
            // StreamingWebPlayerAssets + ab.unity3d.
            string path = string.Format(StreamingWebPlayerAssets + "{0}.unity3d", assetBundleContainer.AssetBundleName.Replace("/", string.Empty));

            foreach (string assetPath in AssetsInAssetBundle[assetBundleContainer.AssetBundleName].Key)
            {
                // Assets are keyed without their extension, so Textures\Rock.png becomes
                // textures/rock. This matches how LoadSync formats its argument.
                string relAssetPath = FormatString(assetPath.Substring(0, assetPath.Length - Path.GetExtension(assetPath).Length));
                if (!m_assetsList.ContainsKey(relAssetPath))
                {
                    m_assetsList.Add(relAssetPath, assetBundleContainer);
                }
            }

            // The container is registered before the download finishes, so IsLoaded stays false
            // until LoadFromWWW assigns the bundle.
            SingletonGameObject<StreamingManager>.Instance.StartCoroutine(LoadFromWWW(path, assetBundleContainer));
        }
    }

    private void LoadSceneAssetBundle(string sceneName)
    {
        // Each scene name is requested once, until LoadMainMenu clears the list.
        if (!m_sceneAssetsBundleList.ContainsKey(sceneName))
        {
            string path = string.Format(StreamingWebPlayerScenes + "{0}.unity3d", sceneName);
            AssetBundleContainer assetBundleContainer = new AssetBundleContainer(sceneName, false);
            m_sceneAssetsBundleList.Add(sceneName, assetBundleContainer);

            SingletonGameObject<StreamingManager>.Instance.StartCoroutine(LoadFromWWW(path, assetBundleContainer));
        }
    }

    /// <summary>
    /// Builds the list of bundles still needed: the level's bundles with all their children, plus
    /// each equipment entry with its children. It then unloads every non-permanent bundle outside
    /// that list.
    /// </summary>
    private void UnloadLevelAssets(string levelName)
    {
        List<string> currentAssetBundles = null;
        if (AssetBundlesInScene.ContainsKey(levelName))
        {
            currentAssetBundles = GetAssetBundlesWithChildren(AssetBundlesInScene[levelName]);

            List<string> playerEquipment = GetPlayerEquipment();
            foreach (string attribute in playerEquipment)
            {
                // Duplicates in this list do no harm, because it is only queried with Contains.
                currentAssetBundles.AddRange(GetChildAssetBundles(attribute));
            }
        }

        

        // Keys are collected first because m_assetsBundleList cannot be modified while it is being
        // enumerated.
        List<string> assetsToRemove = new List<string>();

        foreach (var assetBundleCont in m_assetsBundleList)
        {
            if (!assetBundleCont.Value.IsPermanemt && !currentAssetBundles.Contains(assetBundleCont.Key))
            {
                assetsToRemove.Add(assetBundleCont.Key);
            }
        }

        foreach(string assetToRemove in assetsToRemove)
        {
            UnLoadAssetBundle(assetToRemove);
        }
        assetsToRemove.Clear();
    }

    private void UnLoadAssetBundle(string assetBundlePath)
    {
        // Removes every asset key that points at this container by reference. It then unloads the
        // bundle and its objects if the bundle has arrived, and finally drops the container.
        AssetBundleContainer assetBundleContainer = m_assetsBundleList[assetBundlePath];

        List<string> assetKeyList = new List<string>();
        foreach (var asset in m_assetsList)
        {
            if (asset.Value == assetBundleContainer)
            {
                assetKeyList.Add(asset.Key);
            }
        }

        foreach (string assetKey in assetKeyList)
        {
            m_assetsList.Remove(assetKey);
        }

        assetKeyList.Clear();
        
        if (assetBundleContainer.AssetBundle != null)
        {
            assetBundleContainer.AssetBundle.Unload(true);
            assetBundleContainer.AssetBundle = null;
        }

        m_assetsBundleList.Remove(assetBundlePath);
    }

    private IEnumerator LoadFromWWW(string url, AssetBundleContainer assetBundleContainer)
    {
        using (WWW www = new WWW(url))
        {
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Assert.Throw("WWW download had an error:" + www.error, null);
            }
            else if (m_assetsBundleList.ContainsValue(assetBundleContainer) || m_sceneAssetsBundleList.ContainsValue(assetBundleContainer))
            {
                assetBundleContainer.AssetBundle = www.assetBundle;
            }
            else if (www.assetBundle != null)
            {
                www.assetBundle.Unload(true);
            }

        }
    }

    /// <summary>
    /// Reads the right hand, left hand, armor and helmet prefabs in that order and converts each
    /// through ToResourcePath and FormatString. Empty slots are skipped, so the list holds zero to
    /// four entries.
    /// </summary>
    public List<string> GetPlayerEquipment()
    {
        List<string> playerAssets = new List<string>();

        string playerRightHandSocketAsset = SingletonGameObject<Profile>.Instance.GetInventory().GetRightHandPrefab();
        if (playerRightHandSocketAsset != string.Empty)
        {
            playerAssets.Add(FormatString(playerRightHandSocketAsset.ToResourcePath()));
        }

        string playerLeftHandSocketAsset = SingletonGameObject<Profile>.Instance.GetInventory().GetLeftHandPrefab();
        if (playerLeftHandSocketAsset != string.Empty)
        {
            playerAssets.Add(FormatString(playerLeftHandSocketAsset.ToResourcePath()));
        }

        string playerArmorAsset = SingletonGameObject<Profile>.Instance.GetInventory().GetArmorPrefab();
        if (playerArmorAsset != string.Empty)
        {
            playerAssets.Add(FormatString(playerArmorAsset.ToResourcePath()));
        }

        string playerHelmetAsset = SingletonGameObject<Profile>.Instance.GetInventory().GetHelmetPrefab();
        if (playerHelmetAsset != string.Empty)
        {
            playerAssets.Add(FormatString(playerHelmetAsset.ToResourcePath()));
        }

        return playerAssets;
    }

    /// <summary>
    /// Merges each parent's dependency list, keeping the first occurrence of each name. For A with
    /// child B and C with child B, the result is B, A, C.
    /// </summary>
    private List<string> GetAssetBundlesWithChildren(List<string> parentAssetBundles)
    {
        List<string> assetBundles = new List<string>();

        foreach (string parentAssetBundle in parentAssetBundles)
        {
            List<string> childAssetBundles = GetChildAssetBundles(parentAssetBundle);

            foreach (string childAssetBundle in childAssetBundles)
            {
                if (!assetBundles.Contains(childAssetBundle))
                {
                    assetBundles.Add(childAssetBundle);
                }
            }
        }

        return assetBundles;
    }
    /// <summary>
    /// Returns the children depth first and then the parent itself, so the parent is always last.
    /// Duplicates from shared children are kept.
    /// </summary>
    private List<string> GetChildAssetBundles(string parentAssetBundle)
    {
        List<string> assetBundles = new List<string>();

        foreach (string childAssetBundle in AssetsInAssetBundle[parentAssetBundle].Value)
        {
            assetBundles.AddRange(GetChildAssetBundles(childAssetBundle));
        }

        assetBundles.Add(parentAssetBundle);

        return assetBundles;
    }

    #region Xml

    public void Load()
    {
        // Runs once until Clear resets IsXmlLoaded. A missing TextAsset leaves its map empty, but
        // the XML is still marked as loaded.
        if (IsXmlLoaded)
        {
            return;
        }

        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, DTDs and external entities referenced by the XML are not fetched.
        xmlDoc.XmlResolver = null;

        TextAsset scenesData = (TextAsset)ResourcesProvider.LoadSync(m_assetBundlesInSceneXmlPath, typeof(TextAsset));
        if(scenesData != null)
        {
            xmlDoc.LoadXml(scenesData.text);

            // Each root child is a scene. Its Name attribute is the key, and the Path attribute of
            // each child element is one bundle path.
            foreach (XmlElement scene in xmlDoc.DocumentElement.ChildNodes)
            {
                List<string> assetBundlePaths = new List<string>();
                string assetBundlePath = scene.GetAttribute("Name");
                
                foreach (XmlElement statePaths in scene.ChildNodes)
                {
                    assetBundlePaths.Add(statePaths.GetAttribute("Path"));
                }

                // Names are stored as written, while LoadLevel and LoadCutscene look them up
                // through FormatString. They match only if the config already uses lowercase and
                // forward slashes. Dictionary.Add throws on a repeated name.
                AssetBundlesInScene.Add(assetBundlePath, assetBundlePaths);
            }
        }

        TextAsset assetBundleData = (TextAsset)ResourcesProvider.LoadSync(m_assetsInAssetBundleXmlPath, typeof(TextAsset));
        if(assetBundleData != null)
        {
            // The same XmlDocument is reused, and LoadXml replaces the scenes content with the
            // bundles file.
            xmlDoc.LoadXml(assetBundleData.text);

            foreach (XmlElement assetBundle in xmlDoc.DocumentElement.ChildNodes)
            {
                var assets = new List<string>();
                var assetBundles = new List<string>();
                string assetBundlePath = assetBundle.GetAttribute("Path");

                // Elements named Asset list the contained assets, and elements named AssetBundle
                // list dependencies. Any other element is ignored.
                foreach (XmlElement childElement in assetBundle.ChildNodes)
                {
                    if (childElement.Name == "Asset")
                    {
                        string asset = childElement.GetAttribute("Path");
                        assets.Add(asset);
                    }
                    else if (childElement.Name == "AssetBundle")
                    {
                        string childAssetBundle = childElement.GetAttribute("Path");
                        assetBundles.Add(childAssetBundle);
                    }
                }

                AssetsInAssetBundle.Add(assetBundlePath, new KeyValuePair<List<string>, List<string>>(assets, assetBundles));
            }
        }

       IsXmlLoaded = true;
    }

    public string FormatString(string str)
    {
        // For example, Art\Rock becomes art/rock.
        return str.Replace("\\", "/").ToLower();
    }

    public void Clear()
    {
        // Only the XML maps are reset. Loaded bundles and m_assetsList stay as they are.
        AssetBundlesInScene.Clear();
        AssetsInAssetBundle.Clear();
        IsXmlLoaded = false;
    }

    public string GetAssetBundle(string path)
    {
        // Bundles are searched in dictionary enumeration order. The query is formatted, but stored
        // asset paths are compared as written. When nothing matches, the method returns an empty
        // string.
        string relPath = FormatString(path);
        foreach (var assetBundle in AssetsInAssetBundle)
        {
            foreach (string asset in assetBundle.Value.Key)
            {
                // An asset path equal to the query, with or without its extension, wins first.
                if (asset == relPath || asset.Substring(0, asset.Length - Path.GetExtension(asset).Length) == relPath)
                {
                    return assetBundle.Key;
                }
            }
        }
        foreach (var assetBundle in AssetsInAssetBundle)
        {
            var assets = assetBundle.Value.Key;
            foreach (string asset in assets)
            {
                // Otherwise this is a substring match, so the first bundle whose asset path
                // contains the query wins.
                if (asset.Contains(relPath))
                {
                    return assetBundle.Key;
                }
            }
        }
        return string.Empty;
    }
    #endregion
}
