/*
 * Binds a streamed mesh and one or two streamed materials to the MeshRenderer and MeshFilter on a
 * transform. SetData must supply the assets before Load, which loads any missing ones, takes a
 * reference on each and assigns them; Unload detaches them and releases those references.
 */
using System.Diagnostics;
using UnityEngine;

public class StreamMeshRenderer
{
	public GameObject GameObject => MeshRenderer.gameObject;

	public MeshRenderer MeshRenderer { get; private set; }

	public MeshFilter MeshFilter { get; private set; }

	public bool Used => MeshFilter.sharedMesh != null;

	public bool Inited => Mesh != null && Material != null;

	public StreamAssetFromResources<Mesh> Mesh { get; set; }

	public StreamAssetMaterial Material { get; set; }

	public StreamAssetMaterial Material2 { get; set; }

	public StreamMeshRenderer(Transform transform)
	{
		MeshFilter = transform.GetComponent<MeshFilter>();
		MeshRenderer = transform.GetComponent<MeshRenderer>();
	}

	public void SetData(StreamAssetFromResources<Mesh> mesh, StreamAssetMaterial material, StreamAssetMaterial material2 = null)
	{
		Mesh = mesh;
		Material = material;
		Material2 = material2;
	}

	/// <summary>
	/// Calls to this method are removed at compile time unless MP_CLIENT is defined.
	/// </summary>
	[Conditional("MP_CLIENT")]
	public void Load()
	{
		// Used is true once a mesh is assigned, so a repeated Load takes no extra references, and
		// Unload checks the same flag to keep the counts paired.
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
			if (Material2 != null)
			{
				if (!Material2.IsLoaded())
				{
					Material2.LoadImmediate();
				}
				Material2.IncRefCount();
			}
			MeshRenderer.sharedMaterials = ((Material2 != null) ? new Material[2]
			{
				Material.GetData(),
				Material2.GetData()
			} : new Material[1] { Material.GetData() });
			// The mesh is assigned last, so Used turns true only after every reference has been
			// taken.
			MeshFilter.sharedMesh = Mesh.GetData();
		}
	}

	public void Unload()
	{
		if (Used)
		{
			MeshRenderer.sharedMaterials = new Material[0];
			MeshFilter.sharedMesh = null;
			Mesh.DecRefCount();
			Material.DecRefCount();
			if (Material2 != null)
			{
				Material2.DecRefCount();
			}
		}
	}
}
