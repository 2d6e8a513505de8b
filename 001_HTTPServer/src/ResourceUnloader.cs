using UnityEngine;

public class ResourceUnloader : MonoBehaviour
{
	public virtual void Unload()
	{
	}

	public void UnloadAnims()
	{
		Animation[] components = base.GetComponents<Animation>();
		for (int i = 0; i < components.Length; i++)
		{
			foreach (AnimationState animationState in components[i])
			{
				ResourcesProvider.UnloadAsset(animationState.clip);
			}
		}
	}

	public void UnloadTextures()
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
		Transform transform2 = base.transform.FindChild("mesh_solid_LOD_01");
		if (transform2 != null)
		{
			SkinnedMeshRenderer component2 = transform2.GetComponent<SkinnedMeshRenderer>();
			if (component2 != null)
			{
				Material[] sharedMaterials2 = component2.sharedMaterials;
				for (int j = 0; j < sharedMaterials2.Length; j++)
				{
					if (sharedMaterials2[j].HasProperty("_MainTex"))
					{
						ResourcesProvider.UnloadAsset(sharedMaterials2[j].GetTexture("_MainTex"));
					}
					if (sharedMaterials2[j].HasProperty("_BumpMap"))
					{
						ResourcesProvider.UnloadAsset(sharedMaterials2[j].GetTexture("_BumpMap"));
					}
				}
			}
		}
		Transform transform3 = base.transform.FindChild("mesh_solid_LOD_02");
		if (transform3 != null)
		{
			SkinnedMeshRenderer component3 = transform3.GetComponent<SkinnedMeshRenderer>();
			if (component3 != null)
			{
				Material[] sharedMaterials3 = component3.sharedMaterials;
				for (int k = 0; k < sharedMaterials3.Length; k++)
				{
					if (sharedMaterials3[k].HasProperty("_MainTex"))
					{
						ResourcesProvider.UnloadAsset(sharedMaterials3[k].GetTexture("_MainTex"));
					}
					if (sharedMaterials3[k].HasProperty("_BumpMap"))
					{
						ResourcesProvider.UnloadAsset(sharedMaterials3[k].GetTexture("_BumpMap"));
					}
				}
			}
		}
		Transform transform4 = base.transform.FindChild("mesh_solid_LOD_03");
		if (transform4 != null)
		{
			SkinnedMeshRenderer component4 = transform4.GetComponent<SkinnedMeshRenderer>();
			if (component4 != null)
			{
				Material[] sharedMaterials4 = component4.sharedMaterials;
				for (int l = 0; l < sharedMaterials4.Length; l++)
				{
					if (sharedMaterials4[l].HasProperty("_MainTex"))
					{
						ResourcesProvider.UnloadAsset(sharedMaterials4[l].GetTexture("_MainTex"));
					}
					if (sharedMaterials4[l].HasProperty("_BumpMap"))
					{
						ResourcesProvider.UnloadAsset(sharedMaterials4[l].GetTexture("_BumpMap"));
					}
				}
			}
		}
	}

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
		Transform transform2 = base.transform.FindChild("mesh_solid_LOD_01");
		if (transform2 != null)
		{
			SkinnedMeshRenderer component2 = transform2.GetComponent<SkinnedMeshRenderer>();
			if (component2 != null)
			{
				Material[] sharedMaterials2 = component2.sharedMaterials;
				for (int j = 0; j < sharedMaterials2.Length; j++)
				{
					ResourcesProvider.UnloadAsset(sharedMaterials2[j]);
				}
			}
		}
		Transform transform3 = base.transform.FindChild("mesh_solid_LOD_02");
		if (transform3 != null)
		{
			SkinnedMeshRenderer component3 = transform3.GetComponent<SkinnedMeshRenderer>();
			if (component3 != null)
			{
				Material[] sharedMaterials3 = component3.sharedMaterials;
				for (int k = 0; k < sharedMaterials3.Length; k++)
				{
					ResourcesProvider.UnloadAsset(sharedMaterials3[k]);
				}
			}
		}
		Transform transform4 = base.transform.FindChild("mesh_solid_LOD_03");
		if (transform4 != null)
		{
			SkinnedMeshRenderer component4 = transform4.GetComponent<SkinnedMeshRenderer>();
			if (component4 != null)
			{
				Material[] sharedMaterials4 = component4.sharedMaterials;
				for (int l = 0; l < sharedMaterials4.Length; l++)
				{
					ResourcesProvider.UnloadAsset(sharedMaterials4[l]);
				}
			}
		}
	}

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
		Transform transform2 = base.transform.FindChild("mesh_solid_LOD_01");
		if (transform2 != null)
		{
			SkinnedMeshRenderer component2 = transform2.GetComponent<SkinnedMeshRenderer>();
			if (component2 != null)
			{
				ResourcesProvider.UnloadAsset(component2.sharedMesh);
			}
		}
		Transform transform3 = base.transform.FindChild("mesh_solid_LOD_02");
		if (transform3 != null)
		{
			SkinnedMeshRenderer component3 = transform3.GetComponent<SkinnedMeshRenderer>();
			if (component3 != null)
			{
				ResourcesProvider.UnloadAsset(component3.sharedMesh);
			}
		}
		Transform transform4 = base.transform.FindChild("mesh_solid_LOD_03");
		if (transform4 != null)
		{
			SkinnedMeshRenderer component4 = transform4.GetComponent<SkinnedMeshRenderer>();
			if (component4 != null)
			{
				ResourcesProvider.UnloadAsset(component4.sharedMesh);
			}
		}
	}
}
