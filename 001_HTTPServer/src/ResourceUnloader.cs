/*
 * Unloads, through ResourcesProvider.UnloadAsset, the assets used by its own GameObject. These are
 * the clips of its Animation components, plus the textures, materials and meshes of
 * SkinnedMeshRenderers on the direct children "mesh_solid" and "mesh_solid_LOD_01" through "_03".
 * Each of the four children is looked up separately and skipped when it or its renderer is
 * missing, so a model with fewer LOD levels still works. The unload methods do not call one
 * another; Unload is an empty virtual hook for subclasses.
 */
using UnityEngine;

public class ResourceUnloader : MonoBehaviour
{
	/// <summary>
	/// Does nothing here; a subclass decides which of the unload methods to call.
	/// </summary>
	public virtual void Unload()
	{
	}

	public void UnloadAnims()
	{
		Animation[] components = base.GetComponents<Animation>();
		for (int i = 0; i < components.Length; i++)
		{
			// Enumerating an Animation yields an AnimationState for each clip it holds, so every
			// clip of every Animation on the object is unloaded.
			foreach (AnimationState animationState in components[i])
			{
				ResourcesProvider.UnloadAsset(animationState.clip);
			}
		}
	}

	/// <summary>
	/// Reads the textures through the renderers' sharedMaterials, so those materials must still be
	/// assigned; only the _MainTex and _BumpMap slots are released.
	/// </summary>
	public void UnloadTextures()
	{
		// FindChild checks only direct children by name, so a "mesh_solid" deeper in the hierarchy
		// is not found.
		Transform transform = base.transform.FindChild("mesh_solid");
		if (transform != null)
		{
			SkinnedMeshRenderer component = transform.GetComponent<SkinnedMeshRenderer>();
			if (component != null)
			{
				Material[] sharedMaterials = component.sharedMaterials;
				for (int i = 0; i < sharedMaterials.Length; i++)
				{
					// The HasProperty check passes over materials whose shader lacks the slot.
					if (sharedMaterials[i].HasProperty("_MainTex"))
					{
						ResourcesProvider.UnloadAsset(sharedMaterials[i].GetTexture("_MainTex"));
					}
					if (sharedMaterials[i].HasProperty("_BumpMap"))
					{
						ResourcesProvider.UnloadAsset(sharedMaterials[i].GetTexture("_BumpMap"));
					}
				}
			}
		}
		// The same steps repeat for each LOD child by name; a model missing any of them just skips
		// that block.
		Transform lod1Transform = base.transform.FindChild("mesh_solid_LOD_01");
		if (lod1Transform != null)
		{
			SkinnedMeshRenderer lod1Renderer = lod1Transform.GetComponent<SkinnedMeshRenderer>();
			if (lod1Renderer != null)
			{
				Material[] lod1Materials = lod1Renderer.sharedMaterials;
				for (int j = 0; j < lod1Materials.Length; j++)
				{
					if (lod1Materials[j].HasProperty("_MainTex"))
					{
						ResourcesProvider.UnloadAsset(lod1Materials[j].GetTexture("_MainTex"));
					}
					if (lod1Materials[j].HasProperty("_BumpMap"))
					{
						ResourcesProvider.UnloadAsset(lod1Materials[j].GetTexture("_BumpMap"));
					}
				}
			}
		}
		Transform lod2Transform = base.transform.FindChild("mesh_solid_LOD_02");
		if (lod2Transform != null)
		{
			SkinnedMeshRenderer lod2Renderer = lod2Transform.GetComponent<SkinnedMeshRenderer>();
			if (lod2Renderer != null)
			{
				Material[] lod2Materials = lod2Renderer.sharedMaterials;
				for (int k = 0; k < lod2Materials.Length; k++)
				{
					if (lod2Materials[k].HasProperty("_MainTex"))
					{
						ResourcesProvider.UnloadAsset(lod2Materials[k].GetTexture("_MainTex"));
					}
					if (lod2Materials[k].HasProperty("_BumpMap"))
					{
						ResourcesProvider.UnloadAsset(lod2Materials[k].GetTexture("_BumpMap"));
					}
				}
			}
		}
		Transform lod3Transform = base.transform.FindChild("mesh_solid_LOD_03");
		if (lod3Transform != null)
		{
			SkinnedMeshRenderer lod3Renderer = lod3Transform.GetComponent<SkinnedMeshRenderer>();
			if (lod3Renderer != null)
			{
				Material[] lod3Materials = lod3Renderer.sharedMaterials;
				for (int l = 0; l < lod3Materials.Length; l++)
				{
					if (lod3Materials[l].HasProperty("_MainTex"))
					{
						ResourcesProvider.UnloadAsset(lod3Materials[l].GetTexture("_MainTex"));
					}
					if (lod3Materials[l].HasProperty("_BumpMap"))
					{
						ResourcesProvider.UnloadAsset(lod3Materials[l].GetTexture("_BumpMap"));
					}
				}
			}
		}
	}

	/// <summary>
	/// Unloads each material itself but not its textures, which UnloadTextures handles.
	/// </summary>
	public void UnloadMaterials()
	{
		Transform transform = base.transform.FindChild("mesh_solid");
		if (transform != null)
		{
			SkinnedMeshRenderer component = transform.GetComponent<SkinnedMeshRenderer>();
			if (component != null)
			{
				Material[] sharedMaterials = component.sharedMaterials;
				for (int i = 0; i < sharedMaterials.Length; i++)
				{
					ResourcesProvider.UnloadAsset(sharedMaterials[i]);
				}
			}
		}
		Transform lod1Transform = base.transform.FindChild("mesh_solid_LOD_01");
		if (lod1Transform != null)
		{
			SkinnedMeshRenderer lod1Renderer = lod1Transform.GetComponent<SkinnedMeshRenderer>();
			if (lod1Renderer != null)
			{
				Material[] lod1Materials = lod1Renderer.sharedMaterials;
				for (int j = 0; j < lod1Materials.Length; j++)
				{
					ResourcesProvider.UnloadAsset(lod1Materials[j]);
				}
			}
		}
		Transform lod2Transform = base.transform.FindChild("mesh_solid_LOD_02");
		if (lod2Transform != null)
		{
			SkinnedMeshRenderer lod2Renderer = lod2Transform.GetComponent<SkinnedMeshRenderer>();
			if (lod2Renderer != null)
			{
				Material[] lod2Materials = lod2Renderer.sharedMaterials;
				for (int k = 0; k < lod2Materials.Length; k++)
				{
					ResourcesProvider.UnloadAsset(lod2Materials[k]);
				}
			}
		}
		Transform lod3Transform = base.transform.FindChild("mesh_solid_LOD_03");
		if (lod3Transform != null)
		{
			SkinnedMeshRenderer lod3Renderer = lod3Transform.GetComponent<SkinnedMeshRenderer>();
			if (lod3Renderer != null)
			{
				Material[] lod3Materials = lod3Renderer.sharedMaterials;
				for (int l = 0; l < lod3Materials.Length; l++)
				{
					ResourcesProvider.UnloadAsset(lod3Materials[l]);
				}
			}
		}
	}

	/// <summary>
	/// Unloads only each renderer's sharedMesh and leaves materials and textures to the other
	/// methods.
	/// </summary>
	public void UnloadMeshes()
	{
		Transform transform = base.transform.FindChild("mesh_solid");
		if (transform != null)
		{
			SkinnedMeshRenderer component = transform.GetComponent<SkinnedMeshRenderer>();
			if (component != null)
			{
				ResourcesProvider.UnloadAsset(component.sharedMesh);
			}
		}
		Transform lod1Transform = base.transform.FindChild("mesh_solid_LOD_01");
		if (lod1Transform != null)
		{
			SkinnedMeshRenderer lod1Renderer = lod1Transform.GetComponent<SkinnedMeshRenderer>();
			if (lod1Renderer != null)
			{
				ResourcesProvider.UnloadAsset(lod1Renderer.sharedMesh);
			}
		}
		Transform lod2Transform = base.transform.FindChild("mesh_solid_LOD_02");
		if (lod2Transform != null)
		{
			SkinnedMeshRenderer lod2Renderer = lod2Transform.GetComponent<SkinnedMeshRenderer>();
			if (lod2Renderer != null)
			{
				ResourcesProvider.UnloadAsset(lod2Renderer.sharedMesh);
			}
		}
		Transform lod3Transform = base.transform.FindChild("mesh_solid_LOD_03");
		if (lod3Transform != null)
		{
			SkinnedMeshRenderer lod3Renderer = lod3Transform.GetComponent<SkinnedMeshRenderer>();
			if (lod3Renderer != null)
			{
				ResourcesProvider.UnloadAsset(lod3Renderer.sharedMesh);
			}
		}
	}
}
