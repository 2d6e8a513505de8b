/*
 * A material loaded from Resources whose main texture and optional bump map are also tracked as
 * shared texture assets from StreamingManager, so their reference counts follow the material. Each
 * LoadImmediate adds one reference to each tracked texture and Unload removes one, so a texture
 * can unload once no material uses it. EventUnload lets listeners react to a material before it is
 * released.
 */
using System;
using UnityEngine;

public class StreamAssetMaterial : StreamAssetFromResources<Material>
{
    private StreamAssetFromResources<Texture>[] m_textures;
    public static event Action<Material> EventUnload;

    public StreamAssetMaterial(string path) : base(path)
    { 
    }
	
	public override void LoadImmediate()
    {
        base.LoadImmediate();

        // The first load builds the list. Slot 0 holds the main texture and slot 1 the bump map,
        // and slot 1 exists only when the shader has _BumpMap with a texture set, so the array
        // length is 2 or 1.
        if (m_textures == null)
        {
            Texture mainTexture;
            StreamAssetFromResources<Texture> saTexture;

            if (GetData().HasProperty("_BumpMap") && GetData().GetTexture("_BumpMap") != null)
            {
                m_textures = new StreamAssetFromResources<Texture>[2];

                mainTexture = GetData().GetTexture("_BumpMap");
                saTexture = SingletonGameObject<StreamingManager>.Instance.GetTexture(mainTexture.name, true);
                // The shared texture asset may not be loaded yet; it is given the texture the
                // material already references instead of loading it again.
                if (!saTexture.IsLoaded())
                {
                    saTexture.SetData(mainTexture);
                }
                saTexture.IncRefCount();

                m_textures[1] = saTexture;
            }
            else
            {
                m_textures = new StreamAssetFromResources<Texture>[1];
            }

            mainTexture = GetData().mainTexture;
            saTexture = SingletonGameObject<StreamingManager>.Instance.GetTexture(mainTexture.name, true);
            if (!saTexture.IsLoaded())
            {
                saTexture.SetData(mainTexture);
            }
            saTexture.IncRefCount();

            m_textures[0] = saTexture;
        }
        else
        {
            StreamAssetFromResources<Texture> saTexture;

            // Later loads reuse the same texture assets, putting the material's textures back into
            // any that were unloaded in the meantime.
            if (m_textures.Length >= 2)
            {
                saTexture = m_textures[1];
                if (!saTexture.IsLoaded())
                {
                    Texture mainTexture = GetData().GetTexture("_BumpMap");
                    saTexture.SetData(mainTexture);
                }
                saTexture.IncRefCount();
            }

            saTexture = m_textures[0];
            if (!saTexture.IsLoaded())
            {
                Texture mainTexture = GetData().mainTexture;
                saTexture.SetData(mainTexture);
            }
            saTexture.IncRefCount();
        }
    }

    protected override void Unload()
    {
        // Raised before base.Unload so handlers still receive the material object and not null.
        if (EventUnload != null)
            EventUnload(GetData());

        base.Unload();

        // DecRefCount may auto-unload a texture when its count reaches zero.
        foreach (StreamAssetFromResources<Texture> tex in m_textures)
        {
            tex.DecRefCount();
        }
    }
}
