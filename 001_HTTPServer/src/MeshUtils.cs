/*
 * Moves meshes, materials and bone bindings between Unity renderers found by name under a root
 * transform, and clears them again. Most public methods come in pairs. One overload resolves a
 * child with root.Find and returns quietly when it is absent, then passes the transform to an
 * overload that does the work. ISkinnedMesh carries a mesh plus its bone names from a source
 * SkinnedMeshRenderer to a target. SkinnedMesh holds the Mesh itself, while SkinnedMeshPath holds
 * a resource path instead. Bones travel as names and are rebound to the target hierarchy's
 * transforms by SetBonesOrder, so the names must exist in that hierarchy.
 */
using System;
using UnityEngine;

public class MeshUtils : object
{
	[Serializable]
	public class SkinnedMesh : ISkinnedMesh
	{
		public Mesh m_mesh;

		public string[] m_bonesOrder;

		public SkinnedMesh()
		{
		}

		public Mesh GetMesh()
		{
			return this.m_mesh;
		}

		public string[] GetBonesOrder()
		{
			return this.m_bonesOrder;
		}

		public void SetMesh(Mesh mesh)
		{
			this.m_mesh = mesh;
		}

		public void SetBonesOrder(string[] bonesOrder)
		{
			this.m_bonesOrder = bonesOrder;
		}
	}

	[Serializable]
	public class SkinnedMeshPath : ISkinnedMesh
	{
		public string m_meshPath;

		public string[] m_bonesOrder;

		public SkinnedMeshPath()
		{
			this.m_meshPath = string.Empty;
		}

		public Mesh GetMesh()
		{
			return ResourcesProvider.LoadSync(this.m_meshPath) as Mesh;
		}

		public string[] GetBonesOrder()
		{
			return this.m_bonesOrder;
		}

		public void SetMesh(Mesh mesh)
		{
			this.m_meshPath = MeshUtils.SaveMeshAsResource(mesh);
		}

		public void SetBonesOrder(string[] bonesOrder)
		{
			this.m_bonesOrder = bonesOrder;
		}

		/// <summary>
		/// Removes the resource only when deleteMeshFromResource is true, and does so before the
		/// path is cleared, since the path is lost afterwards.
		/// </summary>
		public void Clear(bool deleteMeshFromResource)
		{
			if (deleteMeshFromResource)
			{
				MeshUtils.DeleteMeshFromResource(this.m_meshPath);
			}
			this.m_meshPath = string.Empty;
			this.m_bonesOrder = null;
		}
	}

	public interface ISkinnedMesh
	{
		Mesh GetMesh();

		string[] GetBonesOrder();

		void SetMesh(Mesh mesh);

		void SetBonesOrder(string[] bonesOrder);
	}

	/// <summary>
	/// Calls Assert.Throw with an editor-only message; if execution continues, callers such as
	/// SkinnedMeshPath.SetMesh receive string.Empty as the path.
	/// </summary>
	public static string SaveMeshAsResource(Mesh mesh)
	{
		Assert.Throw("Only for EDITOR!", null);
		return string.Empty;
	}

	public static void DeleteMeshFromResource(string meshPath)
	{
		Assert.Throw("Only for EDITOR!", null);
	}

	/// <summary>
	/// Does nothing when the path does not load as a Mesh, so the target renderer is left
	/// untouched.
	/// </summary>
	public static void CopyToMeshRenderer(Transform root, string srcMeshPath, Material srcMaterial, Material srcMaterial2, string dest)
	{
		Mesh mesh = ResourcesProvider.LoadSync(srcMeshPath, typeof(Mesh)) as Mesh;
		if (mesh == null)
		{
			return;
		}
		MeshUtils.CopyToMeshRenderer(root, mesh, srcMaterial, srcMaterial2, dest);
	}

	public static void CopyToMeshRenderer(Transform root, Mesh srcMesh, Material srcMaterial, Material srcMaterial2, string dest)
	{
		Transform transform = root.Find(dest);
		if (transform == null)
		{
			return;
		}
		MeshUtils.CopyToMeshRenderer(srcMesh, srcMaterial, srcMaterial2, transform);
	}

	/// <summary>
	/// A missing MeshFilter or MeshRenderer on dest is skipped, so a transform with only one of
	/// them gets only that half of the update.
	/// </summary>
	public static void CopyToMeshRenderer(Mesh srcMesh, Material srcMaterial, Material srcMaterial2, Transform dest)
	{
		MeshFilter component = dest.GetComponent<MeshFilter>();
		if (component != null)
		{
			component.sharedMesh = srcMesh;
		}
		else
		{
		}
		MeshRenderer meshRenderer = dest.GetComponent<MeshRenderer>();
		if (meshRenderer != null)
		{
			Material[] array;
			// The array has two slots only when a second material is given; with srcMaterial2 null
			// it is { srcMaterial }. A whole new array is assigned because changing the array that
			// sharedMaterials returns would not reach the renderer.
			if (srcMaterial2 != null)
			{
				array = new Material[2];
				array[0] = srcMaterial;
				array[1] = srcMaterial2;
			}
			else
			{
				array = new Material[1];
				array[0] = srcMaterial;
			}
			meshRenderer.sharedMaterials = array;
		}
		else
		{
		}
	}

	public static void CopyToSkinnedMeshRenderer(Transform root, ISkinnedMesh srcMesh, Material srcMaterial, string dest, bool applyMesh = true)
	{
		Transform transform = root.Find(dest);
		if (transform == null)
		{
			return;
		}
		MeshUtils.CopyToSkinnedMeshRenderer(root, srcMesh, srcMaterial, transform, applyMesh);
	}

	/// <summary>
	/// root is the hierarchy searched for bones and dest is the renderer's own transform. The
	/// materials are replaced by srcMaterial alone, and with applyMesh false the current mesh stays
	/// but the bones are still rebound from srcMesh's names.
	/// </summary>
	public static void CopyToSkinnedMeshRenderer(Transform root, ISkinnedMesh srcMesh, Material srcMaterial, Transform dest, bool applyMesh = true)
	{
		SkinnedMeshRenderer component = dest.GetComponent<SkinnedMeshRenderer>();
		if (component == null)
		{
			return;
		}
		component.sharedMaterials = new Material[]
		{
			srcMaterial
		};
		if (applyMesh)
		{
			component.sharedMesh = srcMesh.GetMesh();
		}
		MeshUtils.SetBonesOrder(root, component, srcMesh.GetBonesOrder());
	}

	/// <summary>
	/// Finds the skeleton start among root's children by trying "Hips", then "Dummy01", then root's
	/// name plus ":Hips" (a root named "Hero" gives "Hero:Hips"), and falls back to root itself.
	/// Each bone name is then resolved beneath that start.
	/// </summary>
	public static void SetBonesOrder(Transform root, SkinnedMeshRenderer r, string[] bonesOrder)
	{
		Transform transform = root.Find("Hips");
		if (!transform)
		{
			transform = root.Find("Dummy01");
		}
		if (!transform)
		{
			transform = root.Find(root.name + ":Hips");
		}
		if (!transform)
		{
			transform = root;
		}
		// One slot per name, in the same order, so the indices in bones stay aligned with the
		// mesh's bone weights; a null list gives an empty array.
		Transform[] array = new Transform[(bonesOrder != null) ? bonesOrder.Length : 0];
		for (int i = 0; i < array.Length; i++)
		{
			if (transform.name == bonesOrder[i])
			{
				array[i] = transform;
			}
			else
			{
				array[i] = Utils.FindChildRecursive(transform, bonesOrder[i]);
			}
			// A missing "Bone_Upper_Lip" is mapped to a "Bip001 Ponytail1Nub" transform when one
			// exists.
			if (!array[i] && bonesOrder[i] == "Bone_Upper_Lip")
			{
				array[i] = Utils.FindChildRecursive(transform, "Bip001 Ponytail1Nub");
			}
			// Destroyed Unity objects test false yet are not null references, so this stores a
			// real null in every slot that found nothing.
			if (!array[i])
			{
				array[i] = null;
			}
		}
		r.bones = array;
	}

	/// <summary>
	/// For "mesh_solid" and then for each bone name, the level that Utils.GetChildLevel reports
	/// under rootSrc is passed with the name to Utils.FindChildApproximately under rootDest. The
	/// mesh goes on the renderer found for "mesh_solid", and the transforms found become its bones
	/// in srcMesh order.
	/// </summary>
	public static void CopySkinnedMeshRendererToFBX(SkinnedMesh srcMesh, Transform rootDest, Transform rootSrc)
	{
		int childLevel = Utils.GetChildLevel(rootSrc, "mesh_solid", 0);
		Transform transform = Utils.FindChildApproximately(rootDest, "mesh_solid", childLevel, 0);
		SkinnedMeshRenderer component = transform.GetComponent<SkinnedMeshRenderer>();
		component.sharedMesh = srcMesh.m_mesh;
		Transform[] array = new Transform[srcMesh.m_bonesOrder.Length];
		for (int i = 0; i < array.Length; i++)
		{
			childLevel = Utils.GetChildLevel(rootSrc, srcMesh.m_bonesOrder[i], 0);
			array[i] = Utils.FindChildApproximately(rootDest, srcMesh.m_bonesOrder[i], childLevel, 0);
		}
		component.bones = array;
	}

	public static void ClearMeshRenderer(Transform root, string dest)
	{
		Transform transform = root.Find(dest);
		if (transform == null)
		{
			return;
		}
		MeshUtils.ClearMeshRenderer(transform);
	}

	/// <summary>
	/// Leaves both components in place but strips the mesh and all materials.
	/// </summary>
	public static void ClearMeshRenderer(Transform dest)
	{
		MeshFilter component = dest.GetComponent<MeshFilter>();
		if (component != null)
		{
			component.sharedMesh = null;
		}
		else
		{
		}
		MeshRenderer meshRenderer = dest.GetComponent<MeshRenderer>();
		if (meshRenderer != null)
		{
			meshRenderer.sharedMaterials = new Material[0];
			meshRenderer.sharedMaterial = null;
		}
		else
		{
		}
	}

	/// <summary>
	/// Copies through an in-memory SkinnedMesh. Bones are searched from to's parent, or from to
	/// itself when it has no parent, and to keeps only its first material.
	/// </summary>
	public static void CopySkinnedMeshFromTo(SkinnedMeshRenderer from, SkinnedMeshRenderer to)
	{
		SkinnedMesh skinnedMesh = new SkinnedMesh();
		MeshUtils.CopyFromSkinnedMeshRenderer(from.transform, skinnedMesh);
		Transform transform = to.transform.parent;
		if (transform == null)
		{
			transform = to.transform;
		}
		MeshUtils.CopyToSkinnedMeshRenderer(transform, skinnedMesh, to.sharedMaterial, to.transform, true);
	}

	public static void ClearSkinnedMeshRenderer(Transform root, string dest)
	{
		Transform transform = root.Find(dest);
		if (transform == null)
		{
			return;
		}
		MeshUtils.ClearSkinnedMeshRenderer(transform);
	}

	/// <summary>
	/// Clears the materials, mesh and bone list together, so the renderer keeps none of its
	/// previous bindings.
	/// </summary>
	public static void ClearSkinnedMeshRenderer(Transform dest)
	{
		SkinnedMeshRenderer component = dest.GetComponent<SkinnedMeshRenderer>();
		if (component != null)
		{
			component.sharedMaterials = new Material[0];
			component.sharedMaterial = null;
			component.sharedMesh = null;
			component.bones = new Transform[0];
		}
		else
		{
		}
	}

	public static void CopyFromMeshRenderer(Transform root, string src, out Mesh destMesh)
	{
		Transform transform = root.Find(src);
		if (transform == null)
		{
			destMesh = null;
			return;
		}
		MeshUtils.CopyFromMeshRenderer(transform, out destMesh);
	}

	/// <summary>
	/// destMesh is null when there is no MeshFilter; otherwise it is the filter's sharedMesh, which
	/// may itself be null.
	/// </summary>
	public static void CopyFromMeshRenderer(Transform src, out Mesh destMesh)
	{
		MeshFilter component = src.GetComponent<MeshFilter>();
		if (component != null)
		{
			if (component.sharedMesh == null)
			{
			}
			destMesh = component.sharedMesh;
		}
		else
		{
			destMesh = null;
		}
	}

	public static void CopyFromMeshRenderer(Transform root, string src, out string destMesh)
	{
		Transform transform = root.Find(src);
		if (transform == null)
		{
			destMesh = null;
			return;
		}
		MeshUtils.CopyFromMeshRenderer(transform, out destMesh);
	}

	/// <summary>
	/// Uses the same lookup, but passes the mesh to SaveMeshAsResource and returns the resulting
	/// path.
	/// </summary>
	public static void CopyFromMeshRenderer(Transform src, out string destMesh)
	{
		MeshFilter component = src.GetComponent<MeshFilter>();
		if (component != null)
		{
			if (component.sharedMesh == null)
			{
			}
			destMesh = MeshUtils.SaveMeshAsResource(component.sharedMesh);
		}
		else
		{
			destMesh = null;
		}
	}

	public static void CopyFromSkinnedMeshRenderer(Transform root, string src, ISkinnedMesh destMesh)
	{
		Transform transform = root.Find(src);
		if (transform == null)
		{
			return;
		}
		MeshUtils.CopyFromSkinnedMeshRenderer(transform, destMesh);
	}

	/// <summary>
	/// destMesh is left unchanged when there is no SkinnedMeshRenderer or when the renderer has no
	/// mesh.
	/// </summary>
	public static void CopyFromSkinnedMeshRenderer(Transform src, ISkinnedMesh destMesh)
	{
		SkinnedMeshRenderer component = src.GetComponent<SkinnedMeshRenderer>();
		if (component == null)
		{
			return;
		}
		if (component.sharedMesh != null)
		{
			destMesh.SetMesh(component.sharedMesh);
			string[] array = new string[component.bones.Length];
			for (int i = 0; i < component.bones.Length; i++)
			{
				// Null bones become empty names instead of being dropped, so the name list keeps
				// the renderer's bone indices.
				if (component.bones[i] != null)
				{
					array[i] = component.bones[i].name;
				}
				else
				{
					array[i] = string.Empty;
				}
			}
			destMesh.SetBonesOrder(array);
		}
		else
		{
		}
	}
}
