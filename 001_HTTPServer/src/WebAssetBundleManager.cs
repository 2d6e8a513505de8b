/*
 * Loads asset bundles for a web player build from streaming assets, using two XML manifests: one
 * maps scenes to bundles, the other maps bundles to their assets and child bundles. Load parses
 * the manifests once, and PostInit then loads the main menu bundles as permanent, plus the
 * player's equipped items. LoadLevel and LoadCutscene walk each scene's bundle tree depth first,
 * record every asset path in the lookup that LoadSync uses, and start one download coroutine per
 * bundle on the StreamingManager. LoadLevel can first unload the non-permanent bundles that the
 * new scene and the equipment don't need. IsLoaded reports when every registered download has
 * finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Object = UnityEngine.Object;

public class WebAssetBundleManager : Singleton<WebAssetBundleManager>
{
	/// <summary>
	/// Progress counters for GetCountDownloadingAssets: loading rises when a download starts and
	/// loaded rises when one completes. Both reset to zero once IsLoaded holds.
	/// </summary>
	private int m_loadedAssetBundles;
	private int m_loadingAssetBundles;
	private string m_assetBundlesInSceneXmlPath = "Config/AssetBundles/AssetBundlesInScenes";
	private string m_assetsInAssetBundleXmlPath = "Config/AssetBundles/AssetsInAssetBundles";
	/// <summary>
	/// Maps a formatted, extension-less asset path to the container of the bundle that holds it.
	/// </summary>
	private Dictionary<string, AssetBundleContainer> m_assetsList = new Dictionary<string, AssetBundleContainer>();
	/// <summary>
	/// Bundles are registered here as soon as loading starts, before their download finishes; the
	/// key is the bundle's manifest path.
	/// </summary>
	private Dictionary<string, AssetBundleContainer> m_assetsBundleList = new Dictionary<string, AssetBundleContainer>();
	private Dictionary<string, AssetBundleContainer> m_sceneAssetsBundleList = new Dictionary<string, AssetBundleContainer>();


	#region Initialization
	/// <summary>
	/// Creates empty manifest maps. IsXmlLoaded stays false until Load fills them.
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
		Clear();
		AssetsInAssetBundle = null;
		AssetBundlesInScene = null;
		base.DeInit();
	}

	/// <summary>
	/// Needs a "mainmenu" scene entry in the manifest, or the dictionary indexer throws. Main menu
	/// bundles are loaded as permanent so that UnloadLevelAssets never drops them; equipment
	/// bundles are not permanent.
	/// </summary>
	public void PostInit()
	{
		Load();
		foreach (string mainMenuBundle in AssetBundlesInScene[MainMenuAssetBundleName])
		{
			LoadAssetBundlesWithChildren(mainMenuBundle, true);
		}
		LoadPlayerEquipment();
	} 
	#endregion
	
	#region Loading
	/// <summary>
	/// The path must omit the extension to match the keys built in LoadAssetBundle, e.g.
	/// "Prefabs/Sword" finds "prefabs/sword". The bundle is then asked for the unformatted path.
	/// </summary>
	public Object LoadSync(string path, Type type)
	{
		string correctPath = FormatString(path);
		if (!m_assetsList.ContainsKey(correctPath))
		{
			Assert.Throw("WebPlayerAssetBundleManager " + correctPath);
			return null;
		}
		AssetBundle assetBundle = m_assetsList[correctPath].AssetBundle;
		return assetBundle.Load(path, type);
	}

	public void LoadAssetBundleByAssetPath(List<string> assetPaths)
	{
		foreach (string assetPath in assetPaths)
		{
			string assetBundlePath = GetAssetBundle(assetPath);
			LoadAssetBundlesWithChildren(assetBundlePath, false);
		}
	}

	/// <summary>
	/// Unloading runs before the new scene's bundles are queued, so bundles the new level also uses
	/// are kept rather than fetched again. The scene bundle itself is queued last.
	/// </summary>
	public void LoadLevel(string levelName, bool needUnload = true)
	{
		string formatedLevelName = FormatString(levelName);
		if (needUnload)
		{
			UnloadLevelAssets(formatedLevelName);
		}
		foreach (string assetBundlePath in AssetBundlesInScene[formatedLevelName])
		{
			LoadAssetBundlesWithChildren(assetBundlePath, false);
		}
		LoadSceneAssetBundle(formatedLevelName);
	}

	/// <summary>
	/// Only unloads: every scene bundle is unloaded along with its loaded objects and then
	/// forgotten, so LoadSceneAssetBundle fetches it again next time. Regular bundles are
	/// untouched.
	/// </summary>
	public void LoadMainMenu()
	{
		foreach (KeyValuePair<string, AssetBundleContainer> sceneAssetsBundle in m_sceneAssetsBundleList)
		{
			if (sceneAssetsBundle.Value.AssetBundle != null)
			{
				sceneAssetsBundle.Value.AssetBundle.Unload(true);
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
		string formatedCutsceneName = FormatString(sutsceneName);
		
		foreach (string assetBundlePath in AssetBundlesInScene[formatedCutsceneName])
		{
			LoadAssetBundlesWithChildren(assetBundlePath, false);
		}
		LoadSceneAssetBundle(formatedCutsceneName);
	}

	public void LoadPlayerEquipment()
	{
		List<string> playerEquipments = GetPlayerEquipment();
		foreach (string assetBundlePath in playerEquipments)
		{
			LoadAssetBundlesWithChildren(assetBundlePath, false);
		}
	}
	#endregion

	#region Auxiliary Methods
	/// <summary>
	/// Recurses into children before the parent, so dependency downloads start first. For a parent
	/// P with child C, C is queued, then P. Already registered bundles are skipped inside
	/// LoadAssetBundle, so a shared child is queued only once.
	/// </summary>
	private void LoadAssetBundlesWithChildren(string assetBundlePath, bool isPermanent)
	{
		foreach (string childAsseBundle in AssetsInAssetBundle[assetBundlePath].Value)
		{
			LoadAssetBundlesWithChildren(childAsseBundle, isPermanent);
		}
		LoadAssetBundle(assetBundlePath, isPermanent);
	}

	/// <summary>
	/// A bundle already in the list is left untouched, so the first call to register it fixes its
	/// permanent flag. The download URL strips slashes from the bundle path: "weapons/sword"
	/// becomes "…/Assets/weaponssword.unity3d".
	/// </summary>
	private void LoadAssetBundle(string assetBundlePath, bool isPermanent)
	{
		if (!m_assetsBundleList.ContainsKey(assetBundlePath))
		{
			var abContainer = new AssetBundleContainer(assetBundlePath, isPermanent);
			m_assetsBundleList.Add(assetBundlePath, abContainer);

			string resourceFullPath = string.Format(StreamingWebPlayerAssets + "{0}.unity3d", abContainer.AssetBundleName.Replace("/", string.Empty));
			foreach (string assetPath in AssetsInAssetBundle[abContainer.AssetBundleName].Key)
			{
				// The extension is stripped and the path formatted to match LoadSync keys: "Prefabs/Sword.prefab" becomes
				// "prefabs/sword". The first bundle to claim an asset path keeps it.
				string correctPath = FormatString(assetPath.Substring(0, assetPath.Length - Path.GetExtension(assetPath).Length));
				if (!m_assetsList.ContainsKey(correctPath))
				{
					m_assetsList.Add(correctPath, abContainer);
				}
			}

			SingletonGameObject<StreamingManager>.Instance.StartCoroutine(LoadFromWWW(resourceFullPath, abContainer));
		}
	}

	/// <summary>
	/// A scene that is already registered is not fetched again until LoadMainMenu clears the list.
	/// </summary>
	private void LoadSceneAssetBundle(string sceneName)
	{
		if (!m_sceneAssetsBundleList.ContainsKey(sceneName))
		{
			string resourceFullPath = string.Format(StreamingWebPlayerScenes + "{0}.unity3d", sceneName);
			AssetBundleContainer sceneAsset = new AssetBundleContainer(sceneName, false);
			m_sceneAssetsBundleList.Add(sceneName, sceneAsset);

			SingletonGameObject<StreamingManager>.Instance.StartCoroutine(LoadFromWWW(resourceFullPath, sceneAsset));
		}
	}

	/// <summary>
	/// Gathers every bundle the target level and the current equipment need, with all their
	/// children. It then unloads each registered non-permanent bundle that is not in that set.
	/// </summary>
	private void UnloadLevelAssets(string levelName)
	{
		List<string> dependedAssetBundles = null;
		if (AssetBundlesInScene.ContainsKey(levelName))
		{
			dependedAssetBundles = GetAssetBundlesWithChildren(AssetBundlesInScene[levelName]);
			List<string> playerEquipments = GetPlayerEquipment();
			foreach (string pe in playerEquipments)
			{
				dependedAssetBundles.AddRange(GetChildAssetBundles(pe));
			}
		}

		// Keys are collected first because removing entries from m_assetsBundleList while
		// enumerating it would invalidate the enumerator.
		List<string> notDependedAssetBundles = new List<string>();
		foreach (KeyValuePair<string, AssetBundleContainer> assetBundle in m_assetsBundleList)
		{
			if (!assetBundle.Value.IsPermanemt && !dependedAssetBundles.Contains(assetBundle.Key))
			{
				notDependedAssetBundles.Add(assetBundle.Key);
			}
		}

		foreach (string notDependedAssetBundle in notDependedAssetBundles)
		{
			UnLoadAssetBundle(notDependedAssetBundle);
		}
		notDependedAssetBundles.Clear();
	}

	/// <summary>
	/// Drops every asset path pointing at this container so LoadSync can no longer resolve them,
	/// then unloads the bundle if it has arrived. Removing the container from the list also makes a
	/// LoadFromWWW that is still running discard the bundle when it arrives.
	/// </summary>
	private void UnLoadAssetBundle(string assetBundlePath)
	{
		AssetBundleContainer abContainer = m_assetsBundleList[assetBundlePath];
		List<string> assetPathes = new List<string>();
		foreach (KeyValuePair<string, AssetBundleContainer> assetListItem in m_assetsList)
		{
			if (assetListItem.Value == abContainer)
			{
				assetPathes.Add(assetListItem.Key);
			}
		}
		foreach (string pathes in assetPathes)
		{
			m_assetsList.Remove(pathes);
		}
		assetPathes.Clear();

		if (abContainer.AssetBundle != null)
		{
			abContainer.AssetBundle.Unload(true);
			abContainer.AssetBundle = null;
		}
		m_assetsBundleList.Remove(assetBundlePath);
	}

	/// <summary>
	/// Attaches the downloaded bundle only if its container is still registered in either list;
	/// otherwise the new bundle is unloaded at once. On an error it asserts and starts a fresh
	/// attempt for the same container. Once IsLoaded holds, both counters reset, so the next
	/// batch's percentage starts from zero.
	/// </summary>
	private IEnumerator LoadFromWWW(string url, AssetBundleContainer assetBundleContainer)
	{
		m_loadingAssetBundles++;
		using (WWW www = new WWW(url))
		{
			yield return www;

			if (!string.IsNullOrEmpty(www.error))
			{
				Assert.Throw("WWW download had an error:" + www.error);
				SingletonGameObject<StreamingManager>.Instance.StartCoroutine(LoadFromWWW(url, assetBundleContainer));
				yield break;
			}
			
			if (m_assetsBundleList.ContainsValue(assetBundleContainer) || m_sceneAssetsBundleList.ContainsValue(assetBundleContainer))
			{
				assetBundleContainer.AssetBundle = www.assetBundle;
			}
			else if (www.assetBundle != null)
			{
				www.assetBundle.Unload(true);
			}
			m_loadedAssetBundles++;
			if (IsLoaded)
			{
				m_loadedAssetBundles = 0;
				m_loadingAssetBundles = 0;
			}
		}
	}

	/// <summary>
	/// Returns bundle keys for the right hand, left hand, armor and helmet prefabs, in that order,
	/// skipping any slot whose prefab string is empty.
	/// </summary>
	public List<string> GetPlayerEquipment()
	{
		List<string> playerEquipments = new List<string>();
		string rightHandPrefab = SingletonGameObject<Profile>.Instance.GetInventory().GetRightHandPrefab();
		if (rightHandPrefab != string.Empty)
		{
			playerEquipments.Add(FormatString(StringUtils.ToResourcePath(rightHandPrefab)));
		}
		string leftHandPrefab = SingletonGameObject<Profile>.Instance.GetInventory().GetLeftHandPrefab();
		if (leftHandPrefab != string.Empty)
		{
			playerEquipments.Add(FormatString(StringUtils.ToResourcePath(leftHandPrefab)));
		}
		string armorPrefab = SingletonGameObject<Profile>.Instance.GetInventory().GetArmorPrefab();
		if (armorPrefab != string.Empty)
		{
			playerEquipments.Add(FormatString(StringUtils.ToResourcePath(armorPrefab)));
		}
		string helmetPrefab = SingletonGameObject<Profile>.Instance.GetInventory().GetHelmetPrefab();
		if (helmetPrefab != string.Empty)
		{
			playerEquipments.Add(FormatString(StringUtils.ToResourcePath(helmetPrefab)));
		}
		return playerEquipments;
	}

	/// <summary>
	/// Merges several parents' bundle trees into one list without duplicates, keeping children
	/// ahead of their parents in first-seen order.
	/// </summary>
	private List<string> GetAssetBundlesWithChildren(List<string> parentAssetBundles)
	{
		List<string> assetBundles = new List<string>();
		foreach (string parentAssetBundle in parentAssetBundles)
		{
			List<string> parentAssetBundleWithChildren = GetChildAssetBundles(parentAssetBundle);
			foreach (string parentBundleWithChild in parentAssetBundleWithChildren)
			{
				if (!assetBundles.Contains(parentBundleWithChild))
				{
					assetBundles.Add(parentBundleWithChild);
				}
			}
		}
		return assetBundles;
	}
		
	/// <summary>
	/// Returns the bundle and all its descendants in post-order. If P has children A and B that
	/// both have child C, the result is [C, A, C, B, P].
	/// </summary>
	private List<string> GetChildAssetBundles(string parentAssetBundle)
	{
		List<string> parentAssetDependList = new List<string>();
		foreach (string childAssetBundle in AssetsInAssetBundle[parentAssetBundle].Value)
		{
			parentAssetDependList.AddRange(GetChildAssetBundles(childAssetBundle));
		}
		parentAssetDependList.Add(parentAssetBundle);
		return parentAssetDependList;
	}
	#endregion

	#region Load/Unload
	/// <summary>
	/// Runs once per Clear. A missing manifest leaves its map empty but still sets IsXmlLoaded. A
	/// duplicate Name or Path makes Dictionary.Add throw before the flag is set.
	/// </summary>
	public void Load()
	{
		if (IsXmlLoaded)
		{
			return;
		}
		XmlDocument doc = new XmlDocument();
		
		TextAsset textAsset = (TextAsset)ResourcesProvider.LoadSync(m_assetBundlesInSceneXmlPath, typeof(TextAsset));
		if (textAsset != null)
		{
			doc.LoadXml(textAsset.text);
			foreach (XmlElement element in doc.DocumentElement.ChildNodes)
			{
				List<string> assets = new List<string>();
				string key = element.GetAttribute("Name");
				foreach (XmlElement assetBundle in element.ChildNodes)
				{
					assets.Add(assetBundle.GetAttribute("Path"));
				}
				AssetBundlesInScene.Add(key, assets);
			}
		}

		textAsset = (TextAsset)ResourcesProvider.LoadSync(m_assetsInAssetBundleXmlPath, typeof(TextAsset));
		if (textAsset != null)
		{
			doc.LoadXml(textAsset.text);
			foreach (XmlElement element in doc.DocumentElement.ChildNodes)
			{
				List<string> assets = new List<string>();
				List<string> dependencies = new List<string>();
				string key = element.GetAttribute("Path");
				foreach (XmlElement asset in element.ChildNodes)
				{
					// Child elements with any other name are ignored.
					if (asset.Name == "Asset")
					{
						string assetPath = asset.GetAttribute("Path");
						assets.Add(assetPath);
					}
					else if (asset.Name == "AssetBundle") 
					{
						string dependePath = asset.GetAttribute("Path");
						dependencies.Add(dependePath);
					}
				}
				AssetsInAssetBundle.Add(key, new KeyValuePair<List<string>, List<string>>(assets, dependencies));
			}
		}
		IsXmlLoaded = true;
	}

	/// <summary>
	/// Turns backslashes into slashes and lower-cases the text, so "Levels\Arena" becomes
	/// "levels/arena". Asset and scene lookups go through it.
	/// </summary>
	public string FormatString(string str)
	{
		return str.Replace("\\", "/").ToLower();
	}
	#endregion

	#region Assets Array
	/// <summary>
	/// Clears only the manifests; registered bundles and running downloads are kept, and the next
	/// Load parses the XML again.
	/// </summary>
	public void Clear()
	{
		AssetBundlesInScene.Clear();
		AssetsInAssetBundle.Clear();
		IsXmlLoaded = false;
	}
	#endregion
	
	/// <summary>
	/// Returns the first bundle with an asset path equal to the formatted path, with or without its
	/// extension, else the first with one containing it as a substring, in dictionary enumeration
	/// order. Returns an empty string when none matches.
	/// </summary>
	public string GetAssetBundle(string path)
	{
		string correctPath = FormatString(path);
		foreach (KeyValuePair<string, KeyValuePair<List<string>, List<string>>> assetBundleItem in AssetsInAssetBundle)
		{
			foreach (string assetItem in assetBundleItem.Value.Key)
			{
				if (assetItem == correctPath || assetItem.Substring(0, assetItem.Length - Path.GetExtension(assetItem).Length) == correctPath)
				{
					return assetBundleItem.Key;
				}
			}
		}
		// Only if no exact match exists, a short query such as "sword" can return the bundle of
		// "prefabs/longsword.prefab".
		foreach (KeyValuePair<string, KeyValuePair<List<string>, List<string>>> assetBundleItem in AssetsInAssetBundle)
		{
			foreach (string assetItem in assetBundleItem.Value.Key)
			{
				if (assetItem.Contains(correctPath))
				{
					return assetBundleItem.Key;
				}
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Integer percentage since the last reset: 3 of 8 gives "37%". Returns an empty string when no
	/// download is counted.
	/// </summary>
	public string GetCountDownloadingAssets()
	{
		if (m_loadingAssetBundles == 0)
		{
			return string.Empty;
		}
		return (100 * m_loadedAssetBundles / m_loadingAssetBundles) + "%";
	}

	/// <summary>
	/// With no bundles registered, All returns true, so this is true as well.
	/// </summary>
	public bool IsLoaded 
	{ 
		get
		{
			return IsResourcesLoaded && IsScenesLoaded;
		}
	}

	public bool IsResourcesLoaded
	{
		get
		{
			return m_assetsBundleList.All(ab => ab.Value.IsLoaded);
		}
	}

	public bool IsScenesLoaded
	{
		get
		{
			return m_sceneAssetsBundleList.All(ab => ab.Value.IsLoaded);
		}
	}

	public bool IsXmlLoaded { get; private set; }
	/// <summary>
	/// Key is a bundle's manifest path; the pair holds its asset paths (Key) and its child bundle
	/// paths (Value).
	/// </summary>
	public Dictionary<string, KeyValuePair<List<string>, List<string>>> AssetsInAssetBundle { get; private set; }
	public Dictionary<string, List<string>> AssetBundlesInScene { get; private set; }

	public string StreamingAssetBundlePath { get { return Application.streamingAssetsPath; } }
	public string ResourcesSourceFolderName { get { return "WebPlayerAssets"; } }
	public string AssetBundlesResourcesSourceFolderName { get { return "Assets"; } }
	public string ResourcesSourceFolderPath { get { return "Assets/" + ResourcesSourceFolderName + "/"; } }
	
	public string StreamingWebPlayerAssets { get { return StreamingAssetBundlePath + "/AssetBundles/WebPlayer/" + AssetBundlesResourcesSourceFolderName + "/"; } }
	public string StreamingWebPlayerScenes { get { return StreamingAssetBundlePath + "/AssetBundles/WebPlayer/Scenes/"; } }

	public string MainMenuAssetBundleName { get { return "mainmenu"; } }

	public string AssetsInAssetBundleXmlPath { get { return Application.dataPath + "/Resources/" + m_assetsInAssetBundleXmlPath + ".xml"; } }
	public string AssetBundlesInSceneXmlPath { get { return Application.dataPath + "/Resources/" + m_assetBundlesInSceneXmlPath + ".xml"; } }

	private class AssetBundleContainer
	{
		public AssetBundleContainer(string assetBundleName, bool isPermanent)
		{
			SetAssetBundleName(assetBundleName);
			IsPermanemt = isPermanent;
		}

		public void SetAssetBundleName(string assetBundleName)
		{
			AssetBundleName = assetBundleName;
			AssetBundle = null;
		}

		public string AssetBundleName { get; private set; }
		public AssetBundle AssetBundle { get; set; }
		public bool IsPermanemt { get; private set; }
		/// <summary>
		/// A container with an empty name counts as loaded even without a bundle.
		/// </summary>
		public bool IsLoaded { get { return AssetBundle != null || AssetBundleName.Equals(string.Empty); } }
	}
}
