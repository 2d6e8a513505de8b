/*
 * Reference-counts groups of character and weapon assets (meshes, textures, materials, audio
 * clips, an asset bundle) under integer IDs hashed from names and type names, and unloads a group
 * when its count drops to zero. When assets are locked, game start pre-counts every scenario
 * respawn point through CollectRespawnPoint. Otherwise CollectResourceReferences does the counting
 * as characters and weapons appear. In both cases CollectResourceReferences fills each group's
 * object lists from the first character or weapon seen, and deregistration events decrement the
 * counts. At game end UnlockAssets drops the stream references still held, and all three maps are
 * cleared.
 */
#define DEBUG_PREDICTION
#undef DEBUG_PREDICTION

using UnityEngine;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public class PredictionManager : SingletonGameObject<PredictionManager>
{
	/// <summary>
	/// Raised through ActionExt.SafeInvoke with each Material that DecAssetsRefCount unloads.
	/// </summary>
	public static Action<Material> EventMaterialUnload;

	/// <summary>
	/// Asset groups keyed by ID. Being a SortedDictionary, it is walked in ascending ID order by
	/// UnlockAssets and PrintStatus.
	/// </summary>
	SortedDictionary<int, AssetsToUnload> m_assets = new SortedDictionary<int, AssetsToUnload>();
	/// <summary>
	/// IDs stored for each collected character, so OnCharacterDeregistered decrements the same
	/// groups that CollectResourceReferences counted.
	/// </summary>
	Dictionary<Character, RespawnPointAssetsIDs> m_rpAssetsIDs = new Dictionary<Character, RespawnPointAssetsIDs>();
	/// <summary>
	/// IDs computed once per respawn point by CollectRespawnPoint. CollectResourceReferences reuses
	/// them, and for points missing here it computes fresh IDs without caching them.
	/// </summary>
	Dictionary<RespawnPoint, RespawnPointAssetsIDs> m_rpAssetsIDsCache = new Dictionary<RespawnPoint, RespawnPointAssetsIDs>();

	/// <summary>
	/// One asset group holds its count plus the objects and stream references gathered for it. Each
	/// list stays null until the first CollectResourceReferences for the group fills it, so later
	/// characters or weapons with the same ID only change m_refCount.
	/// </summary>
	class AssetsToUnload
	{
		/// <summary>
		/// DecAssetsRefCount releases the group when this reaches exactly 0.
		/// </summary>
		public int m_refCount;
		public HashSet<StreamAssetFromResources<AudioClip>> m_audioList;
		public StreamAssetBundle m_assetBundle;
		public HashSet<Object> m_list;
	}

	/// <summary>
	/// DEBUG_PREDICTION is undefined right after being defined, so the compiler drops every call to
	/// this method.
	/// </summary>
	[Conditional("DEBUG_PREDICTION")]
	void Log(string msg, Object obj = null)
	{
	}

	/// <summary>
	/// Calls are compiled only when UNITY_EDITOR is defined.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	void CheckUniqueIDs(int id)
	{
	}

	/// <summary>
	/// True outside the multiplayer time-shift and real-time modes. In that locked case the counts
	/// come from the respawn-point pre-count at game start, so CollectResourceReferences fills
	/// lists for respawn-point assets but does not count them again.
	/// </summary>
	bool NeedLockAssets
	{
		get
		{
			return (!SingletonGameObject<GameManager>.Instance.IsMPTimeShiftMode())
				&&(!SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
				;
		}
	}

	#region Init & DeInit
	/// <summary>
	/// Hooks game begin and end, which attach and detach the per-game character and weapon
	/// handlers.
	/// </summary>
	protected override void Init()
	{
		base.Init();

		SingletonGameObject<GameManager>.Instance.EventGameBegin += OnGameBegin;
		SingletonGameObject<GameManager>.Instance.EventGameEnded += OnGameEnded;
	}

	protected override void DeInit()
	{
		// Unsubscribes only when TryInstance is true, so teardown does not go through Instance
		// when no GameManager is reported.
		if (SingletonGameObject<GameManager>.TryInstance)
		{
			SingletonGameObject<GameManager>.Instance.EventGameBegin -= OnGameBegin;
			SingletonGameObject<GameManager>.Instance.EventGameEnded -= OnGameEnded;
		}

		base.DeInit();
	}
	#endregion

	/// <summary>
	/// Group IDs for one respawn point, where 0 means the point has no group of that kind and the
	/// counting code skips it. Because IDs are string hashes, points that produce the same string
	/// share a group: a Player point and a Standard AI point both yield the AI_Standard sound and
	/// asset-bundle IDs.
	/// </summary>
	public class RespawnPointAssetsIDs
	{
		public int ArmorMaterialID { get; private set; }
		public int ArmorMeshID { get; private set; }

		public int WeaponRightRenderID { get; private set; }
		public int WeaponRightSoundID { get; private set; }
		public int WeaponLeftRenderID { get; private set; }
		public int WeaponLeftSoundID { get; private set; }

		public int HelmetID { get; private set; }

		public int CharacterSoundID { get; private set; }

		public int AssetBundleID { get; private set; }

		public RespawnPointAssetsIDs(RespawnPoint rp)
		{
			WeaponRightRenderID = GetWeaponRenderID(rp, true);
			WeaponRightSoundID = GetWeaponSoundID(rp, true);
			WeaponLeftRenderID = GetWeaponRenderID(rp, false);
			WeaponLeftSoundID = GetWeaponSoundID(rp, false);
			CharacterSoundID = GetCharacterSoundID(rp);
			ArmorMeshID = GetArmorMeshID(rp);
			ArmorMaterialID = GetArmorMaterialID(rp);
			HelmetID = GetHelmetID(rp);
			AssetBundleID = GetAssetBundleID(rp);
		}

		/// <summary>
		/// Returns an empty string when the point has no configured weapon: a Player point using
		/// its profile, a Boss or a Lion. An empty path turns both weapon IDs into 0.
		/// </summary>
		public static string GetWeaponPath(RespawnPoint rp, bool rightWeapon)
		{
			string path = string.Empty;

			switch (rp.RespawnType)
			{
			case RespawnPoint.CharacterRespawnType.Player:
				if (!rp.PlayerPoint.UseProfile)
				{
					if (rightWeapon)
						path = rp.PlayerPoint.RWeaponPath;
					else
						path = rp.PlayerPoint.LWeaponPath;
				}
				break;

			case RespawnPoint.CharacterRespawnType.Boss:
				// boss respawns with default weapons in MainHand
				break;

			case RespawnPoint.CharacterRespawnType.Lion:
				// the lion respawns without weapons
				break;

			case RespawnPoint.CharacterRespawnType.AI:
				if (rightWeapon)
					path = rp.AIPoint.RWeaponPath;
				else
					path = rp.AIPoint.LWeaponPath;
				break;

			case RespawnPoint.CharacterRespawnType.Multi:
				if (rightWeapon)
					path = rp.MultiPoint.RWeaponPath;
				else
					path = rp.MultiPoint.LWeaponPath;
				break;

			case RespawnPoint.CharacterRespawnType.PlayerMP:
				if (rightWeapon)
					path = rp.MPPoint.RWeaponPath;
				else
					path = rp.MPPoint.LWeaponPath;
				break;

			default:
				Assert.Throw("Unknown RespawnType " + rp.RespawnType);
				break;
			}

			return path;
		}

		public static int GetWeaponRenderID(RespawnPoint rp, bool rightWeapon)
		{
			return GetWeaponRenderID(GetWeaponPath(rp, rightWeapon));
		}

		/// <summary>
		/// Only the text after the last slash is hashed, so "A/B/Sword" and "C/Sword" share one ID.
		/// With no slash, LastIndexOf gives -1 and the whole string is hashed. A live weapon's
		/// object name goes through this same function, so it meets a respawn-point pre-count in
		/// one group only when the path's last segment equals that name.
		/// </summary>
		public static int GetWeaponRenderID(string path)
		{
			if (StringUtils.IsEmpty(path))
				return 0;

			path = path.Substring(path.LastIndexOf("/") + 1);
			return path.GetHashCode();
		}

		public static int GetWeaponSoundID(RespawnPoint rp, bool rightWeapon)
		{
			string path = GetWeaponPath(rp, rightWeapon);

			if (StringUtils.IsEmpty(path))
				return 0;

			// Drops the final segment together with its slash, then
			// keeps the new last segment. That segment must parse as a Weapon.Type name, or
			// Enum.Parse throws.
			path = path.Remove(path.LastIndexOf("/"));
			// For "A/B" the remove leaves "A", and LastIndexOf returns -1, so all of "A" is kept.
			// A path with no slash makes Remove(-1) throw ArgumentOutOfRangeException.
			path = path.Substring(path.LastIndexOf("/") + 1);

			Weapon.Type wtype = (Weapon.Type)Enum.Parse(typeof(Weapon.Type), path);
			return GetWeaponSoundID(wtype);
		}

		/// <summary>
		/// The ID depends only on the weapon type, so all weapons of one type share a single sound
		/// group.
		/// </summary>
		public static int GetWeaponSoundID(Weapon.Type wtype)
		{
			return (wtype.ToString() + "Sounds").GetHashCode();
		}

		/// <summary>
		/// Player and multiplayer characters are folded into AI_Standard before hashing, so they
		/// share a sound group with standard AIs. Every other listed type hashes its own name plus
		/// "Sound".
		/// </summary>
		public static int GetCharacterSoundID(RespawnPoint rp)
		{
			Character.Type ctype = GetCharacterType(rp);

			switch (ctype)
			{
			case Character.Type.Player_Standard:
			case Character.Type.MP_Standard:
				ctype = Character.Type.AI_Standard;
				break;

			case Character.Type.AI_Lion:
			case Character.Type.AI_Boss_Berserker:
			case Character.Type.AI_Boss_Druid:
			case Character.Type.AI_Boss_Kolhid:
			case Character.Type.AI_Boss_Spiculus:
			case Character.Type.AI_Fat:
			case Character.Type.AI_Giant:
			case Character.Type.AI_Standard:
			case Character.Type.AI_Thin:
				break;
			default:
				Assert.Throw("Unknown CharacterType " + ctype);
				break;
			}

			return (ctype + "Sound").GetHashCode();
		}

		/// <summary>
		/// Non-zero only for Lion and Boss points. Boss IDs hash the boss type, so Spiculus and
		/// SpiculusBare get separate armor groups even though GetCharacterType maps both to
		/// AI_Boss_Spiculus.
		/// </summary>
		public static int GetArmorMeshID(RespawnPoint rp)
		{
			switch (rp.RespawnType)
			{
			case RespawnPoint.CharacterRespawnType.Player:
			case RespawnPoint.CharacterRespawnType.AI:
			case RespawnPoint.CharacterRespawnType.Multi:
			case RespawnPoint.CharacterRespawnType.PlayerMP:
				return 0;

			case RespawnPoint.CharacterRespawnType.Lion:
				return (rp.RespawnType.ToString() + "Mesh").GetHashCode();

			case RespawnPoint.CharacterRespawnType.Boss:
				return (rp.BossPoint.BossType + "Mesh").GetHashCode();

			default:
				Assert.Throw("Unknown RespawnType " + rp.RespawnType);
				return 0;
			}
		}

		/// <summary>
		/// Splits cases the same way as GetArmorMeshID but adds a "Material" suffix, so the mesh
		/// and the material of a lion or boss fall into two separate groups.
		/// </summary>
		public static int GetArmorMaterialID(RespawnPoint rp)
		{
			switch (rp.RespawnType)
			{
			case RespawnPoint.CharacterRespawnType.Player:
			case RespawnPoint.CharacterRespawnType.AI:
			case RespawnPoint.CharacterRespawnType.Multi:
			case RespawnPoint.CharacterRespawnType.PlayerMP:
				return 0;

			case RespawnPoint.CharacterRespawnType.Lion:
				return (rp.RespawnType.ToString() + "Material").GetHashCode();

			case RespawnPoint.CharacterRespawnType.Boss:
				return (rp.BossPoint.BossType.ToString() + "Material").GetHashCode();

			default:
				Assert.Throw("Unknown RespawnType " + rp.RespawnType);
				return 0;
			}
		}

		/// <summary>
		/// Every listed respawn type yields 0, so the helmet steps in collecting and counting do
		/// nothing for them.
		/// </summary>
		public static int GetHelmetID(RespawnPoint rp)
		{
			switch (rp.RespawnType)
			{
			case RespawnPoint.CharacterRespawnType.Player:
			case RespawnPoint.CharacterRespawnType.AI:
			case RespawnPoint.CharacterRespawnType.Boss:
			case RespawnPoint.CharacterRespawnType.Lion:
			case RespawnPoint.CharacterRespawnType.Multi:
			case RespawnPoint.CharacterRespawnType.PlayerMP:
				return 0;

			default:
				Assert.Throw("Unknown RespawnType " + rp.RespawnType);
				return 0;
			}
		}

		/// <summary>
		/// Uses the same folding as GetCharacterSoundID, so Player and MP characters share an
		/// asset-bundle group with standard AIs.
		/// </summary>
		public static int GetAssetBundleID(RespawnPoint rp)
		{
			Character.Type characterType = GetCharacterType(rp);
			switch (characterType)
			{
			case Character.Type.Player_Standard:
			case Character.Type.MP_Standard:
				characterType = Character.Type.AI_Standard;
				break;
			case Character.Type.AI_Lion:
			case Character.Type.AI_Boss_Berserker:
			case Character.Type.AI_Boss_Druid:
			case Character.Type.AI_Boss_Kolhid:
			case Character.Type.AI_Boss_Spiculus:
			case Character.Type.AI_Fat:
			case Character.Type.AI_Giant:
			case Character.Type.AI_Standard:
			case Character.Type.AI_Thin:
				break;
			default:
				Assert.Throw("Unknown CharacterType " + characterType);
				break;
			}
			return (characterType + "AssetBundle").GetHashCode();
		}

		public static Character.Type GetCharacterType(RespawnPoint rp)
		{
			switch (rp.RespawnType)
			{
			case RespawnPoint.CharacterRespawnType.Player:
				return Character.Type.Player_Standard;

			case RespawnPoint.CharacterRespawnType.PlayerMP:
				return Character.Type.MP_Standard;

			case RespawnPoint.CharacterRespawnType.Lion:
				return Character.Type.AI_Lion;

			case RespawnPoint.CharacterRespawnType.Boss:
				switch (rp.BossPoint.BossType)
				{
				case BossRespawn.Type.Berserker:	return Character.Type.AI_Boss_Berserker;
				case BossRespawn.Type.Druid:		return Character.Type.AI_Boss_Druid;
				case BossRespawn.Type.Kolhid:		return Character.Type.AI_Boss_Kolhid;
				case BossRespawn.Type.SpiculusBare:
				case BossRespawn.Type.Spiculus:		return Character.Type.AI_Boss_Spiculus;

				default:
					Assert.Throw("Unknown BossType " + rp.BossPoint.BossType);
					break;
				}
				break;

			case RespawnPoint.CharacterRespawnType.Multi:
				switch (rp.MultiPoint.Type)
				{
				case AIRespawn.ViewType.Fat:		return Character.Type.AI_Fat;
				case AIRespawn.ViewType.Giant:		return Character.Type.AI_Giant;
				case AIRespawn.ViewType.Standard:	return Character.Type.AI_Standard;
				case AIRespawn.ViewType.Thin:		return Character.Type.AI_Thin;

				default:
					Assert.Throw("Unknown AIType " + rp.AIPoint.Type);
					break;
				}
				break;

			case RespawnPoint.CharacterRespawnType.AI:

				switch (rp.AIPoint.Type)
				{
				case AIRespawn.ViewType.Fat:		return Character.Type.AI_Fat;
				case AIRespawn.ViewType.Giant:		return Character.Type.AI_Giant;
				case AIRespawn.ViewType.Standard:	return Character.Type.AI_Standard;
				case AIRespawn.ViewType.Thin:		return Character.Type.AI_Thin;

				default:
					Assert.Throw("Unknown AIType " + rp.AIPoint.Type);
					break;
				}
				break;

			default:
				Assert.Throw("Unknown RespawnType " + rp.RespawnType);
				break;
			}

			// Reached only after an Assert.Throw branch, with Number returned as the fallback
			// type.
			return Character.Type.Number;
		}
	}

	#region Resources collecting
	/// <summary>
	/// For each non-zero group ID, gets or creates the group, counts it unless assets are locked,
	/// and gathers its objects from this character if the group has none yet. Does nothing in
	/// multiplayer real-time mode.
	/// </summary>
	public void CollectResourceReferences(Character c, RespawnPoint rp)
	{
		if (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
			return;

		RespawnPointAssetsIDs ids;
		if (!m_rpAssetsIDsCache.TryGetValue(rp, out ids))
			ids = new RespawnPointAssetsIDs(rp);

		// A repeated collect for the same character replaces its stored IDs.
		if (m_rpAssetsIDs.ContainsKey(c))
			m_rpAssetsIDs.Remove(c);
		m_rpAssetsIDs.Add(c, ids);

		AssetsToUnload asset;

		// armor mesh & material
		{
			// The mesh group holds shared meshes and their bump-map textures. Main textures and
			// the materials themselves go into the material group below.
			int armorMeshID = ids.ArmorMeshID;
			if (0 != armorMeshID)
			{
				asset = GetAssetsToUnload(armorMeshID);
				if (!NeedLockAssets)
					++asset.m_refCount;
				if (null == asset.m_list)
				{
					asset.m_list = new HashSet<Object>();
					foreach (StreamSkinnedMeshRenderer ssmr in c.GetMeshController().GetSolidMeshRenderers())
					{
						asset.m_list.Add(ssmr.SkinnedMeshRenderer.sharedMesh);
						foreach (Material m in ssmr.SkinnedMeshRenderer.sharedMaterials)
						{
							if (m.HasProperty("_BumpMap"))
							{
								Texture t = m.GetTexture("_BumpMap");
								asset.m_list.Add(t);
							}
						}
					}
				}
			}

			int armorMaterialID = ids.ArmorMaterialID;
			if (0 != armorMaterialID)
			{
				asset = GetAssetsToUnload(armorMaterialID);
				if (!NeedLockAssets)
					++asset.m_refCount;
				if (null == asset.m_list)
				{
					asset.m_list = new HashSet<Object>();
					foreach (StreamSkinnedMeshRenderer ssmr in c.GetMeshController().GetSolidMeshRenderers())
						foreach (Material m in ssmr.SkinnedMeshRenderer.sharedMaterials)
						{
							asset.m_list.Add(m.mainTexture);
							asset.m_list.Add(m);
						}
				}
			}
		}

		// helmet
		{
			int helmetID = ids.HelmetID;
			if (0 != helmetID)
			{
				asset = GetAssetsToUnload(helmetID);
				if (!NeedLockAssets)
					++asset.m_refCount;
				if (null == asset.m_list)
				{
					asset.m_list = new HashSet<Object>();
					foreach (StreamMeshRenderer smr in c.GetMeshController().GetHelmetMeshRenderers())
					{
						asset.m_list.Add(smr.MeshFilter.sharedMesh);
						foreach (Material m in smr.MeshRenderer.sharedMaterials)
						{
							asset.m_list.Add(m.mainTexture);
							if (m.HasProperty("_BumpMap"))
							{
								Texture t = m.GetTexture("_BumpMap");
								asset.m_list.Add(t);
							}
							asset.m_list.Add(m);
						}
					}
				}
			}

		}

		// sound
		{
			int soundID = ids.CharacterSoundID;
			if (0 != soundID)
			{
				asset = GetAssetsToUnload(soundID);
				if (!NeedLockAssets)
					++asset.m_refCount;
				// Clips are gathered once per group, from whichever character fills it first, and
				// each gets one IncRefCount. The matching DecRefCount comes when the group is
				// released or unlocked.
				if (null == asset.m_audioList)
				{
				    // Picks the sound source by character kind. Any character that is not human or
				    // one of the four bosses is cast to CharacterLion.
				    if (c.IsHuman()) {
				        asset.m_audioList = (c as CharacterHuman).GetSounds().GetAudioClipsForLock();
				    }
				    else if (c.IsBossBerserker()) {
				        asset.m_audioList = (c as CharacterBerserker).GetSounds().GetAudioClipsForLock();
				    }
				    else if (c.IsBossDruid()) {
				        asset.m_audioList = (c as CharacterDruid).GetSounds().GetAudioClipsForLock();
				    }
				    else if (c.IsBossKolhid()) {
				        asset.m_audioList = (c as CharacterKolhid).GetSounds().GetAudioClipsForLock();
				    }
				    else if (c.IsBossSpiculus()) {
				        asset.m_audioList = (c as CharacterSpiculus).GetSounds().GetAudioClipsForLock();
				    }
				    else {
				        asset.m_audioList = (c as CharacterLion).GetSounds().GetAudioClipsForLock();
				    }
					// increase reference
					foreach (StreamAssetFromResources<AudioClip> aefr in asset.m_audioList)
						aefr.IncRefCount();
				}
			}

		}

		// AssetBundle
		{
			int assetBundleID = ids.AssetBundleID;
			if (0 != assetBundleID)
			{
				asset = GetAssetsToUnload(assetBundleID);
				if (!NeedLockAssets)
					++asset.m_refCount;
				if (null == asset.m_assetBundle)
				{
					// Taken from the character's locomotion and held with one IncRefCount per
					// group.
					asset.m_assetBundle = CharacterLocomotionHelper.GetAssetBundle(c.GetLocomotion());
					asset.m_assetBundle.IncRefCount();
				}
			}
		}
	}
	
	/// <summary>
	/// Native and Executor weapons are skipped both here and in OnWeaponDeregistered, which keeps
	/// increments and decrements matched.
	/// </summary>
	public void CollectResourceReferences(Weapon w)
	{
		// weapon from profile
		if (Weapon.SourceType.Native == w.GetSourceType())
			return;

		bool useRefCount = false;
		switch (w.GetSourceType())
		{
		case Weapon.SourceType.RespawnPointAI:
		case Weapon.SourceType.RespawnPointPlayer:
			// Respawn-point weapons are counted here only when assets aren't locked, because in
			// locked mode CollectRespawnPoint already counted them. Weapons from the other sources
			// get no pre-count, so they are always counted.
			useRefCount = (!NeedLockAssets);
			break;
		case Weapon.SourceType.Inventory:
		case Weapon.SourceType.CrowdAward:
		case Weapon.SourceType.MaclerShop:
			useRefCount = true;
			break;
		case Weapon.SourceType.Executor:
			// no need to collect references for imitator's weapons
			return;
		case Weapon.SourceType.Native:
		default:
			Assert.Throw("Unknown Weapon SourceType " + w.GetSourceType());
			break;
		}

		int weaponRenderID = RespawnPointAssetsIDs.GetWeaponRenderID(w.name);
		AssetsToUnload asset = GetAssetsToUnload(weaponRenderID);

		if (useRefCount)
			++asset.m_refCount;

		if (null == asset.m_list)
		{
			asset.m_list = new HashSet<Object>();
			// Passing true includes inactive children in the collected meshes and renderers.
			foreach (MeshFilter mf in w.GetComponentsInChildren<MeshFilter>(true))
				asset.m_list.Add(mf.sharedMesh);
			foreach (Renderer r in w.GetComponentsInChildren<Renderer>(true))
				foreach (Material m in r.sharedMaterials)
				{
					asset.m_list.Add(m.mainTexture);
					if (m.HasProperty("_BumpMap"))
					{
						Texture t = m.GetTexture("_BumpMap");
						asset.m_list.Add(t);
					}
					asset.m_list.Add(m);
				}
		}

		int weaponSoundID = RespawnPointAssetsIDs.GetWeaponSoundID(w.GetWeaponType());
		asset = GetAssetsToUnload(weaponSoundID);

		if (useRefCount)
			++asset.m_refCount;

		if (null == asset.m_audioList)
		{
			asset.m_audioList = w.GetSounds().GetAudioClipsForLock();
			foreach (StreamAssetFromResources<AudioClip> aefr in asset.m_audioList)
				aefr.IncRefCount();
		}
	}

	/// <summary>
	/// Adds 1 to each non-zero ID of the point and caches the IDs. Dictionary.Add throws
	/// ArgumentException if the same point is passed twice.
	/// </summary>
	void CollectRespawnPoint(RespawnPoint rp)
	{
		RespawnPointAssetsIDs ids = new RespawnPointAssetsIDs(rp);
		m_rpAssetsIDsCache.Add(rp, ids);

		// weapons
		{
			int rightRenderID = ids.WeaponRightRenderID;
			// When the right and left weapons share an ID, that group gets 2, one for each weapon
			// deregistration that later subtracts from it.
			IncAssetsRefCount(rightRenderID);
			int leftRenderID = ids.WeaponLeftRenderID;
			IncAssetsRefCount(leftRenderID);
			if (rightRenderID != leftRenderID)
			{}

			int rightSoundID = ids.WeaponRightSoundID;
			IncAssetsRefCount(rightSoundID);
			int leftSoundID = ids.WeaponLeftSoundID;
			IncAssetsRefCount(leftSoundID);
			if (rightSoundID != leftSoundID)
			{}
		}

		// sound
		{
			// Character groups counted here are decremented by OnCharacterDeregistered, and weapon
			// groups by OnWeaponDeregistered.
			int soundID = ids.CharacterSoundID;
			IncAssetsRefCount(soundID);
		}

		// armed
		{
			int armorMeshID = ids.ArmorMeshID;
			IncAssetsRefCount(armorMeshID);
			int armorMaterialID = ids.ArmorMaterialID;
			IncAssetsRefCount(armorMaterialID);
		}

		// helmet
		{
			int helmetID = ids.HelmetID;
			IncAssetsRefCount(helmetID);
		}

		// asset bundle
		{
			int assetBundleID = ids.AssetBundleID;
			IncAssetsRefCount(assetBundleID);
		}
	}
	#endregion

	#region Resources unloading
	/// <summary>
	/// The entry for a non-zero ID must exist, or the indexer throws KeyNotFoundException. Example:
	/// a group pre-counted by three respawn points reaches 0, and is released and removed, when the
	/// third of its characters deregisters.
	/// </summary>
	void DecAssetsRefCount(int id, string rootName)
	{
		if (0 == id)
			return;

		AssetsToUnload asset = m_assets[id];
		--asset.m_refCount;

		if (0 == asset.m_refCount)
		{
			if (null != asset.m_assetBundle)
			{
				asset.m_assetBundle.DecRefCount();
				asset.m_assetBundle = null;
			}

			if (null != asset.m_audioList)
			{
				foreach (StreamAssetFromResources<AudioClip> aefr in asset.m_audioList)
					aefr.DecRefCount();

				asset.m_audioList.Clear();
				asset.m_audioList = null;
			}

			if (null != asset.m_list)
			{
				foreach (Object o in asset.m_list)
				{
					ResourcesProvider.UnloadAsset(o);

					// Material unloading exceptional cases
					Material m = o as Material;
                    if (m != null) ActionExt.SafeInvoke(EventMaterialUnload, m);
				}

				asset.m_list.Clear();
				asset.m_list = null;
			}

			m_assets.Remove(id);
		}
	}

	/// <summary>
	/// Releases the audio and bundle references of every group regardless of its count, and nulls
	/// them so a later DecAssetsRefCount cannot release them twice. Object lists are not unloaded
	/// here, and entries stay in m_assets.
	/// </summary>
	public void UnlockAssets()
	{
		foreach (KeyValuePair<int, AssetsToUnload> p in m_assets)
		{
			HashSet<StreamAssetFromResources<AudioClip>> sounds = p.Value.m_audioList;

			if (null != sounds)
			{
				foreach (StreamAssetFromResources<AudioClip> aefr in sounds)
					aefr.DecRefCount();

				sounds.Clear();
				p.Value.m_audioList = null;
			}

			if (null != p.Value.m_assetBundle)
			{
				p.Value.m_assetBundle.DecRefCount();
				p.Value.m_assetBundle = null;
			}
		}
	}

	/// <summary>
	/// Gets or creates the group without touching its count, leaving the increment to the caller.
	/// </summary>
	AssetsToUnload GetAssetsToUnload(int id)
	{
		AssetsToUnload asset;
		if (m_assets.TryGetValue(id, out asset))
			return asset;

		asset = new AssetsToUnload();
		m_assets[id] = asset;
		return asset;
	}

	/// <summary>
	/// Gets or creates the group and adds one. ID 0 is ignored.
	/// </summary>
	void IncAssetsRefCount(int id)
	{
		if (0 == id)
			return;

		AssetsToUnload asset;
		if (!m_assets.TryGetValue(id, out asset))
		{
			asset = new AssetsToUnload();
			m_assets[id] = asset;
		}

		++asset.m_refCount;
	}
	#endregion

	#region Events
	void OnCharacterDeath(Character c, CharacterDeadInfo deadInfo)
	{
		c.GetLocomotion().FreeAnimStatesFromTasks();
	}

	/// <summary>
	/// Each stored group is decremented once and the entry is removed, so a second deregistration
	/// of the same character does nothing. Weapon groups are handled by OnWeaponDeregistered.
	/// </summary>
	void OnCharacterDeregistered(Character c)
	{
		if (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
			return;

		RespawnPointAssetsIDs ids;
		if (!m_rpAssetsIDs.TryGetValue(c, out ids))
			return;

		DecAssetsRefCount(ids.CharacterSoundID, c.GetName());
		DecAssetsRefCount(ids.ArmorMeshID, c.GetName());
		DecAssetsRefCount(ids.ArmorMaterialID, c.GetName());
		DecAssetsRefCount(ids.HelmetID, c.GetName());
		DecAssetsRefCount(ids.AssetBundleID, c.GetName());

		m_rpAssetsIDs.Remove(c);
	}

	/// <summary>
	/// Attaches the per-game handlers, then pre-counts respawn points only when assets are locked.
	/// </summary>
	void OnGameBegin(GameOptions go)
	{
		CharacterManager cm = SingletonManual<CharacterManager>.Instance;
		WeaponManager wm = SingletonManual<WeaponManager>.Instance;

		cm.EventCharacterDeath += OnCharacterDeath;
		cm.EventCharacterDeregistered += OnCharacterDeregistered;

		wm.EventWeaponDeregistered += OnWeaponDeregistered;

		// No need collecting if game mode is time shift or realtime.
		if (NeedLockAssets) {
			foreach (RespawnPoint rp in SingletonManual<ScenarioManager>.Instance.GetRespawnPoints())
				CollectRespawnPoint(rp);
		}
	}

	/// <summary>
	/// Handlers are detached first. UnlockAssets must run before the maps are cleared, or the
	/// stream references would be dropped without their DecRefCount.
	/// </summary>
	void OnGameEnded(GameEndOptions geo)
	{
		CharacterManager cm = SingletonManual<CharacterManager>.Instance;
		WeaponManager wm = SingletonManual<WeaponManager>.Instance;

		cm.EventCharacterDeath -= OnCharacterDeath;
		cm.EventCharacterDeregistered -= OnCharacterDeregistered;

		wm.EventWeaponDeregistered -= OnWeaponDeregistered;

		UnlockAssets();

		m_assets.Clear();
		m_rpAssetsIDs.Clear();
		m_rpAssetsIDsCache.Clear();
	}

	/// <summary>
	/// Decrements the render and sound groups that CollectResourceReferences(Weapon) counts, for
	/// the same source types.
	/// </summary>
	void OnWeaponDeregistered(Weapon w)
	{
		// weapon from profile
		if (Weapon.SourceType.Native == w.GetSourceType())
			return;

		// imitator's weapons were never counted
		if (Weapon.SourceType.Executor == w.GetSourceType())
			return;

		DecAssetsRefCount(RespawnPointAssetsIDs.GetWeaponRenderID(w.name), w.name);
		DecAssetsRefCount(RespawnPointAssetsIDs.GetWeaponSoundID(w.GetWeaponType()), w.name);
	}
	#endregion

	#region Debug
	/// <summary>
	/// Builds a report of the group count and, for each group, its ID, its count and a numbered
	/// list of bundle, clips and objects, in that order.
	/// </summary>
	[ContextMenu("Print status")]
	public void PrintStatus()
	{
		string log = "Asset count: " + m_assets.Count;
		foreach (KeyValuePair<int, AssetsToUnload> p in m_assets)
		{
			log += "\nAsset ID: " + p.Key + "; RefCount: " + p.Value.m_refCount;
			int assetCounter = 0;
			if (null != p.Value.m_assetBundle)
			{
				StreamAssetBundle sab = p.Value.m_assetBundle;
				++assetCounter;
				log += "\n" + assetCounter + ") " + sab.GetAssetType().Name + "-asset '" + sab.GetName() + "'";
			}
			if (null != p.Value.m_audioList)
			{
				foreach (StreamAssetFromResources<AudioClip> afr in p.Value.m_audioList)
				{
					++assetCounter;
					log += "\n" + assetCounter + ") " + afr.GetAssetType().Name + "-asset '" + afr.GetName() + "'";
				}
			}
			if (null != p.Value.m_list)
			{
				foreach (Object o in p.Value.m_list)
				{
					++assetCounter;
					log += "\n" + assetCounter + ") " + o.GetType().Name + "-asset '" + o.name + "'";
				}
			}
		}
		log += "\nDone!";
	}
	#endregion
}
