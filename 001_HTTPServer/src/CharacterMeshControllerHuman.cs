/*
 * Manages a human character's meshes: the solid armour renderers, the helmet renderers and six
 * severable gore parts. For in-game characters, Init(Character) collects the helmet mesh and its
 * LOD meshes and records the helmet's parent and local pose. ApplyArmor and ApplyHelmet then
 * stream new meshes and materials into the existing renderers whenever the equipped name changes.
 * When a part is cut off or reattached, the helmet follows the head, and shoulder cuts drop
 * weapons and report them to the weapon manager's listeners. A separate Init(CharacterFrontend)
 * path sets up one solid and one helmet renderer with no gore parts, for use by the
 * ApplyCharacterFrontend methods.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterMeshControllerHuman : CharacterMeshController
{
	protected Transform m_helmetRoot;

	protected Orientation m_helmetRootOrient;

	protected Transform m_helmetRootParent;

	private List<StreamMeshRenderer> m_helmetMeshRenderers = new List<StreamMeshRenderer>();

	private CharacterFrontend m_charFrontend;

	/// <summary>
	/// Six gore parts: head, both shoulders, both boots and entrails. Only the head uses the
	/// BloodSliceHead effect.
	/// </summary>
	public CharacterMeshControllerHuman()
		: base()
	{
		Part part = new Part(CharacterPart.Head, "BloodSliceHead", 4f, 20f);
		Part part2 = new Part(CharacterPart.LeftShoulder, "BloodSliceEnds", 3f, 20f);
		Part part3 = new Part(CharacterPart.RightShoulder, "BloodSliceEnds", 3f, 20f);
		Part part4 = new Part(CharacterPart.LeftBoot, "BloodSliceEnds", 3f, 20f);
		Part part5 = new Part(CharacterPart.RightBoot, "BloodSliceEnds", 3f, 20f);
		Part part6 = new Part(CharacterPart.Entrails, "BloodSliceEnds", 3f, 20f);
		m_parts = new Part[] { part, part2, part3, part4, part5, part6 };
	}

	public override void Init(Character c)
	{
		base.Init(c);
		// Requires a child named Helmet. Its parent and local pose are saved at the end so
		// OnAssemblePart can restore them after the head is reattached.
		m_helmetRoot = Utils.FindChildRecursive(base.Character.GetTransform(), "Helmet");
		Transform transform = m_helmetRoot.FindChild("Helmet_mesh");
		if (transform != null)
		{
			m_helmetMeshRenderers.Add(new StreamMeshRenderer(transform));
		}
		// LOD meshes are looked up as Helmet_mesh_LOD_01 to _04, stopping at the first missing
		// one, so a gap hides every later LOD.
		for (int i = 1; i < 5; i++)
		{
			transform = m_helmetRoot.FindChild("Helmet_mesh_LOD_0" + i);
			if (!(transform != null))
			{
				break;
			}
			m_helmetMeshRenderers.Add(new StreamMeshRenderer(transform));
		}
		m_helmetRootParent = m_helmetRoot.parent;
		m_helmetRootOrient = new Orientation(m_helmetRoot);
	}

	/// <summary>
	/// Helmet renderers are unloaded and dropped from the list before the base tears down the rest.
	/// </summary>
	public override void DeInit()
	{
		UnloadHelmetMeshes();
		m_helmetMeshRenderers.Clear();
		base.DeInit();
	}

	/// <summary>
	/// Frontend setup: no gore parts, and exactly one solid renderer from mesh_solid plus one
	/// helmet renderer. The ApplyCharacterFrontend methods address both as index 0.
	/// </summary>
	public void Init(CharacterFrontend cf)
	{
		m_parts = new Part[0];
		m_charFrontend = cf;
		m_rootMesh = m_charFrontend.transform.Find("Mesh");
		Transform transform = Utils.FindChildRecursive(m_rootMesh, "mesh_solid");
		m_solidMeshRenderers.Add(new StreamSkinnedMeshRenderer(transform));
		Transform helmetTransform = Utils.FindChildRecursive(m_rootMesh, "Helmet");
		m_helmetMeshRenderers.Add(new StreamMeshRenderer(helmetTransform));
	}

	public void UnloadCharacterFrontend()
	{
		m_solidMeshRenderers.ForEach(delegate(StreamSkinnedMeshRenderer r)
		{
			r.Unload();
		});
		m_helmetMeshRenderers.ForEach(delegate(StreamMeshRenderer r)
		{
			r.Unload();
		});
	}

	/// <summary>
	/// Swaps only the armour's first solid mesh and material into renderer 0, reloads it, sets an
	/// outline width of 0.002 through a property block and leaves the renderer disabled.
	/// </summary>
	public void ApplyCharacterFrontendArmor(Armor arm)
	{
		StreamSkinnedMeshRenderer streamSkinnedMeshRenderer = m_solidMeshRenderers[0];
		streamSkinnedMeshRenderer.Unload();
		MeshUtils.SkinnedMeshPath[] solidMeshes = arm.GetSolidMeshes();
		StreamAssetFromResources<Mesh> mesh = SingletonGameObject<StreamingManager>.Instance.GetMesh(solidMeshes[0].m_meshPath, true);
		QualityManager instance = SingletonGameObject<QualityManager>.Instance;
		string[] solidMaterialPathes = arm.GetSolidMaterialPathes();
		string materialPathByPath = instance.GetMaterialPathByPath(solidMaterialPathes[0]);
		StreamAssetMaterial material = SingletonGameObject<StreamingManager>.Instance.GetMaterial(materialPathByPath, true);
		streamSkinnedMeshRenderer.SetData(m_rootMesh, solidMeshes[0].GetBonesOrder(), mesh, material);
		streamSkinnedMeshRenderer.Load();
		MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
		materialPropertyBlock.AddFloat("_Outline", 0.002f);
		streamSkinnedMeshRenderer.SkinnedMeshRenderer.SetPropertyBlock(materialPropertyBlock);
		streamSkinnedMeshRenderer.SkinnedMeshRenderer.enabled = false;
	}

	/// <summary>
	/// Same pattern for the helmet; a second material is used only if the helmet lists at least
	/// one.
	/// </summary>
	public void ApplyCharacterFrontendHelmet(Helmet helm)
	{
		StreamMeshRenderer streamMeshRenderer = m_helmetMeshRenderers[0];
		streamMeshRenderer.Unload();
		string text = helm.GetMeshPathes()[0];
		StreamAssetFromResources<Mesh> mesh = SingletonGameObject<StreamingManager>.Instance.GetMesh(text, true);
		QualityManager instance = SingletonGameObject<QualityManager>.Instance;
		string materialPath = instance.GetMaterialPathByPath(helm.GetMaterialPathes()[0]);
		StreamAssetMaterial material = SingletonGameObject<StreamingManager>.Instance.GetMaterial(materialPath, true);
		StreamAssetMaterial streamAssetMaterial = null;
		if (helm.GetMaterial2Pathes().Length > 0)
		{
			string materialPathByPath = instance.GetMaterialPathByPath(helm.GetMaterial2Pathes()[0]);
			streamAssetMaterial = SingletonGameObject<StreamingManager>.Instance.GetMaterial(materialPathByPath, true);
		}
		streamMeshRenderer.SetData(mesh, material, streamAssetMaterial);
		streamMeshRenderer.Load();
		MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
		materialPropertyBlock.AddFloat("_Outline", 0.002f);
		streamMeshRenderer.MeshRenderer.SetPropertyBlock(materialPropertyBlock);
		streamMeshRenderer.MeshRenderer.enabled = false;
	}

	protected void UnloadHelmetMeshes()
	{
		m_helmetMeshRenderers.ForEach(delegate(StreamMeshRenderer r)
		{
			r.Unload();
		});
	}

	/// <summary>
	/// Does nothing when the armour name already matches. Otherwise, gore and solid meshes are
	/// unloaded first, defence and name are stored, and new data is set on the renderers before any
	/// Load.
	/// </summary>
	public void ApplyArmor(Armor arm, bool loadGore = false)
	{
		if (!(base.Character.GetArmorName() == arm.name))
		{
			UnloadGore();
			UnloadSolidMeshes();
			base.Character.SetArmorDefence(arm.Defence);
			base.Character.SetArmorName(arm.name);
			string[] solidMaterialPathes = arm.GetSolidMaterialPathes();
			MeshUtils.SkinnedMeshPath[] solidMeshes = arm.GetSolidMeshes();
			QualityManager instance = SingletonGameObject<QualityManager>.Instance;
			// The armour's meshes are aligned to the end of the renderer list. With 3 meshes and 2
			// renderers, meshOffset is 1 and meshes 1 and 2 fill renderers 0 and 1. With fewer meshes
			// than renderers, meshOffset is negative and the loop starts at zero.
			int meshOffset = solidMeshes.Length - m_solidMeshRenderers.Count;
			for (int i = Mathf.Max(meshOffset, 0); i < solidMeshes.Length; i++)
			{
				int index = i - meshOffset;
				StreamAssetFromResources<Mesh> mesh = SingletonGameObject<StreamingManager>.Instance.GetMesh(solidMeshes[i].m_meshPath, true);
				string materialPathByPath = instance.GetMaterialPathByPath(solidMaterialPathes[i]);
				StreamAssetMaterial material = SingletonGameObject<StreamingManager>.Instance.GetMaterial(materialPathByPath, true);
				m_solidMeshRenderers[index].SetData(m_rootMesh, solidMeshes[i].GetBonesOrder(), mesh, material);
			}
			string cutoffMaterialPath = instance.GetMaterialPathByPath(arm.GetCutoffMaterialPath());
			StreamAssetMaterial cutoffMaterial = SingletonGameObject<StreamingManager>.Instance.GetMaterial(cutoffMaterialPath, true);
			// Read after the loop has called SetData, so precut parts share whatever material
			// renderer 0 now holds.
			StreamAssetMaterial precutMaterial = m_solidMeshRenderers[0].Material;
			MeshUtils.SkinnedMeshPath meshPath;
			string cutoffMeshPath;
			// For each gore part, the armour supplies a precut mesh path and a cutoff mesh path.
			// An empty cutoff path leaves that part's cutoff renderer unchanged.
			foreach (Part part in m_parts)
			{
				arm.SetParts(part.m_partType, out meshPath, out cutoffMeshPath);
				if (cutoffMeshPath != string.Empty)
				{
					part.m_cutoffRenderer.SetData(SingletonGameObject<StreamingManager>.Instance.GetMesh(cutoffMeshPath, true), cutoffMaterial, null);
				}
				if (part.m_precutRenderer != null)
				{
					part.m_precutRenderer.SetData(m_rootMesh, meshPath.GetBonesOrder(), SingletonGameObject<StreamingManager>.Instance.GetMesh(meshPath.m_meshPath, true), precutMaterial);
				}
			}
			m_solidMeshRenderers.ForEach(delegate(StreamSkinnedMeshRenderer r)
			{
				r.Load();
			});
			// Gore meshes are loaded only on request; otherwise they keep the data set above for a
			// later load.
			if (loadGore)
			{
				Part[] parts = m_parts;
				foreach (Part gorePart in parts)
				{
					gorePart.LoadCutoff();
					gorePart.LoadPrecut();
				}
			}
		}
	}

	/// <summary>
	/// Skips when the helmet name already matches. Meshes are aligned to the end of the renderer
	/// list, as in ApplyArmor. A second material is set only where the material2 list is long
	/// enough to reach index i.
	/// </summary>
	public void ApplyHelmet(Helmet h)
	{
		if (!(base.Character.GetHelmetName() == h.name))
		{
			UnloadHelmetMeshes();
			base.Character.SetHelmetDefence(h.Defence);
			base.Character.SetHelmetName(h.name);
			string[] meshPathes = h.GetMeshPathes();
			string[] materialPathes = h.GetMaterialPathes();
			string[] material2Pathes = h.GetMaterial2Pathes();
			QualityManager instance = SingletonGameObject<QualityManager>.Instance;
			int meshOffset = meshPathes.Length - m_helmetMeshRenderers.Count;
			for (int i = meshOffset; i < meshPathes.Length; i++)
			{
				int index = i - meshOffset;
				StreamAssetFromResources<Mesh> mesh = SingletonGameObject<StreamingManager>.Instance.GetMesh(meshPathes[i], true);
				string materialPathByPath = instance.GetMaterialPathByPath(materialPathes[i]);
				StreamAssetMaterial material = SingletonGameObject<StreamingManager>.Instance.GetMaterial(materialPathByPath, true);
				StreamAssetMaterial secondMaterial = null;
				if (material2Pathes.Length > i)
				{
					materialPathByPath = instance.GetMaterialPathByPath(material2Pathes[i]);
					secondMaterial = SingletonGameObject<StreamingManager>.Instance.GetMaterial(materialPathByPath, true);
				}
				m_helmetMeshRenderers[index].SetData(mesh, material, secondMaterial);
			}
			m_helmetMeshRenderers.ForEach(delegate(StreamMeshRenderer r)
			{
				r.Load();
			});
		}
	}

	/// <summary>
	/// Reattaching the head puts the helmet back under its saved parent with the local pose
	/// captured in Init.
	/// </summary>
	protected override void OnAssemblePart(Part part)
	{
		base.OnAssemblePart(part);
		if (part.m_partType == CharacterPart.Head)
		{
			m_helmetRoot.parent = m_helmetRootParent;
			m_helmetRoot.localPosition = m_helmetRootOrient.m_position;
			m_helmetRoot.localRotation = m_helmetRootOrient.m_rotation;
		}
	}

	/// <summary>
	/// Precut gore leaves weapons and helmet alone. A left shoulder cut drops the left weapon. A
	/// right shoulder cut, when a right weapon exists, drops it and also any left sword. A head cut
	/// moves the helmet onto the severed head's cutoff transform at zero offset.
	/// </summary>
	protected override void OnDisassemblePart(Part part)
	{
		base.OnDisassemblePart(part);
		if (part.m_goreType == GoreType.Precut)
		{
			return;
		}
		if (part.m_partType == CharacterPart.LeftShoulder)
		{
			Weapon leftWeapon = base.Character.GetWeaponLeft();
			if (leftWeapon != null)
			{
				base.Character.DetachWeapon(leftWeapon);
				// Each dropped weapon is passed through CallMethod to the weapon manager's drop
				// listeners, after it has been detached from the character.
				SingletonManual<WeaponManager>.Instance.GetListeners().CallMethod(delegate(IWeaponDropListener i)
				{
					i.OnWeaponDropOnDeath(leftWeapon);
				});
			}
		}
		else if (part.m_partType == CharacterPart.RightShoulder)
		{
			Weapon rw = base.Character.GetWeaponRight();
			if (rw != null)
			{
				Weapon leftWeapon = base.Character.GetWeaponLeft();
				if (leftWeapon != null && leftWeapon.IsSword())
				{
					base.Character.DetachWeapon(leftWeapon);
					SingletonManual<WeaponManager>.Instance.GetListeners().CallMethod(delegate(IWeaponDropListener i)
					{
						i.OnWeaponDropOnDeath(leftWeapon);
					});
				}
				base.Character.DetachWeapon(rw);
				SingletonManual<WeaponManager>.Instance.GetListeners().CallMethod(delegate(IWeaponDropListener i)
				{
					i.OnWeaponDropOnDeath(rw);
				});
			}
		}
		else if (part.m_partType == CharacterPart.Head)
		{
			m_helmetRoot.parent = part.m_cutoff;
			m_helmetRoot.localRotation = Quaternion.identity;
			m_helmetRoot.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// Only the helmet renderers are toggled here; the base method is not called.
	/// </summary>
	protected override void OnSetVisible(bool isVisible)
	{
		foreach (StreamMeshRenderer helmetMeshRenderer in m_helmetMeshRenderers)
		{
			helmetMeshRenderer.MeshRenderer.enabled = isVisible;
		}
	}

	public Part[] GetParts()
	{
		return m_parts;
	}

	public override List<StreamMeshRenderer> GetHelmetMeshRenderers()
	{
		return m_helmetMeshRenderers;
	}
}
