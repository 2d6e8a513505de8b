/*
 * Skinned counterpart of the mesh renderer binding: SetData applies the bone order and records one
 * mesh and one material, Load loads, references and assigns them, and Unload detaches and releases
 * them.
 */
using System.Diagnostics;
using UnityEngine;

public class StreamSkinnedMeshRenderer
{
	public GameObject GameObject => SkinnedMeshRenderer.gameObject;

	public SkinnedMeshRenderer SkinnedMeshRenderer { get; private set; }

	public bool Used => SkinnedMeshRenderer.sharedMesh != null;

	public bool Inited => Mesh != null && Material != null;

	public StreamAssetFromResources<Mesh> Mesh { get; private set; }

	public StreamAssetMaterial Material { get; private set; }

	public StreamSkinnedMeshRenderer(Transform transform)
	{
		SkinnedMeshRenderer = transform.GetComponent<SkinnedMeshRenderer>();
	}

	public void SetData(Transform root, string[] bonesOrder, StreamAssetFromResources<Mesh> mesh, StreamAssetMaterial material)
	{
		// The bone order is applied here rather than in Load, so it is still set when Load is
		// compiled out without MP_CLIENT.
		MeshUtils.SetBonesOrder(root, SkinnedMeshRenderer, bonesOrder);
		Mesh = mesh;
		Material = material;
	}

	[Conditional("MP_CLIENT")]
	public void Load()
	{
		if (!Used)
		{
			if (!Mesh.IsLoaded())
			{
				Mesh.LoadImmediate();
			}
			Mesh.IncRefCount();
			if (!Material.IsLoaded())
			{
				Material.LoadImmediate();
			}
			Material.IncRefCount();
			SkinnedMeshRenderer.sharedMaterials = new Material[1] { Material.GetData() };
			// Assigning the mesh sets Used, which stops a second Load from taking more references.
			SkinnedMeshRenderer.sharedMesh = Mesh.GetData();
		}
	}

	public void Unload()
	{
		if (Used)
		{
			SkinnedMeshRenderer.sharedMaterials = new Material[0];
			SkinnedMeshRenderer.sharedMesh = null;
			Mesh.DecRefCount();
			Material.DecRefCount();
		}
	}
}
