/*
 * Loads an asset of type T synchronously from the Resources folder by its full path, keeping the
 * last path segment as its name. Loading is only immediate, so IsLoading always reports false.
 */
using System;
using System.Collections;
using UnityEngine;

public class StreamAssetFromResources<T> : StreamAsset<T> where T : UnityEngine.Object
{
    private string m_path;

    public StreamAssetFromResources(string path) : base(ExtractAssetName(path))
    {
        this.m_path = path;
    }

    public string GetPath()
    {
        return this.m_path;
    }

    public override bool IsLoading()
    {
        return false;
    }

    protected override IEnumerator LoadAsyncInside()
    {
        Assert.Throw("Not implemented yet! Unity3D 3.5.6f4 does not have the necessary functionality!");
        yield break;
    }

    public override void LoadImmediate()
    {
        T asset;

        UnityEngine.Object data = ResourcesProvider.LoadSync(GetPath());

        {
            // An animation clip stored as a prefab comes back as a GameObject, so the clip is
            // taken from its legacy Animation component. Other types are cast directly, and a cast
            // to the wrong type yields null.
            if (data is GameObject)
            {
                if (typeof(T) == typeof(AnimationClip))
                {
                    asset = (data as GameObject).animation.clip as T;
                }
                else
                {
                    asset = data as T;
                }
            }
            else
            {
                asset = data as T;
            }
        }

        // For a missing or mistyped asset nothing is stored, and IsLoaded stays false.
        if (asset == null)
        {
            Assert.Throw("" + typeof(T).Name + "-Asset '" + GetPath() + "' isn't found in Resources-folder!");
            return;
        }

        SetData(asset);
    }

    protected override void Unload()
    {
        ResourcesProvider.UnloadAsset(this.m_data);
        this.m_data = null;
    }
}
