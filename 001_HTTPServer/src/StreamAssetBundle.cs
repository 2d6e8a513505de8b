/*
 * Loads an AssetBundle through the WWW cache, using the path StreamingManager gives for its name,
 * and raises EventLoad once the base load finishes.
 */
using System;
using UnityEngine;

public class StreamAssetBundle : StreamAssetFromWWW<AssetBundle>
{
    public event Action<StreamAssetBundle> EventLoad;

    public StreamAssetBundle(string name) : base(name)
    {
    }

    protected override string GetWWWPath()
    {
        return SingletonGameObject<StreamingManager>.Instance.GetAssetBundlePath(this.GetName());
    }

    protected override void Unload()
    {
        // Unload(true) also unloads every object loaded from the bundle, so assets taken from it
        // become invalid.
        m_data.Unload(true);
        m_data = null;
    }

    protected override void SetData(WWW loader)
    {
        this.SetData(loader.assetBundle);
    }

    protected override void OnLoad()
    {
        if (EventLoad != null)
            EventLoad(this);
    }
}
