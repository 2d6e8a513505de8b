/*
 * Loads one asset of type T by name from an already loaded StreamAssetBundle, either through the
 * bundle's async request or synchronously. The asset's name is the last segment of the given path.
 * m_loader is non-null only while the async request is pending, and that is what IsLoading
 * reports.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StreamAssetFromBundle<T> : StreamAsset<T> where T : UnityEngine.Object, new()
{
    protected StreamAssetBundle m_assetBundle;
    protected AssetBundleRequest m_loader;

    public StreamAssetFromBundle(string path, StreamAssetBundle assetBundle) : base(ExtractAssetName(path))
    {
        this.m_assetBundle = assetBundle;
    }

    public StreamAssetBundle GetAssetBundle()
    {
        return this.m_assetBundle;
    }

    public override bool IsLoading()
    {
        return (this.m_loader != null);
    }

    protected override IEnumerator LoadAsyncInside()
    {
        m_loader = GetAssetBundle().GetData().LoadAsync(GetName(), typeof(T));
        yield return m_loader;

        // If LoadImmediate filled the data while the request was pending, the async result is
        // dropped and the existing object is kept.
        if (m_data != null)
        {
            Assert.Throw("Asset '" + GetName() + "' is already loaded immediate!");
            m_loader = null;

            yield break;
        }

        if (m_loader.asset == null)
        {
            m_loader = null;
            Assert.Throw("Asset '" + GetName() + "' is not found in AssetBundle '" + GetAssetBundle().GetName() + "'!");

            yield break;
        }

        SetData(m_loader.asset as T);
        m_loader = null;
    }

    public override void LoadImmediate()
    {
        // Requires the bundle to be loaded, since its data is read directly.
        T asset = GetAssetBundle().GetData().Load(GetName(), typeof(T)) as T;

        if (asset != null)
        {
            SetData(asset);
        }
        else
        {
            Assert.Throw("Asset '" + GetName() + "' is not found in AssetBundle '" + GetAssetBundle().GetName() + "'!");
        }
    }

    protected override void Unload()
    {
        ResourcesProvider.UnloadAsset(m_data);
        m_data = null;
    }
}
