/*
 * Routes resource loading and unloading through Unity's Resources API. The assets that LoadASync
 * finds are kept in a static list until UnloadAsset or UnloadUnusedAssets drops them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's one way to its resources. LoadASync loads the listed assets and runs the action
/// on the next frame, once they are in memory.
/// </summary>
public static class ResourcesProvider
{
    /// <summary>
    /// Holding these references keeps the loaded assets in memory until the callback has run and
    /// they are released.
    /// </summary>
    private static List<UnityEngine.Object> sm_asyncLoaded = new List<UnityEngine.Object>();

    public static UnityEngine.Object LoadSync(string path)
    {
        return Resources.Load(path);
    }

    public static UnityEngine.Object LoadSync(string path, Type type)
    {
        return Resources.Load(path, type);
    }

    public static void LoadASync(string path, Action onLoaded)
    {
        LoadASync(new List<string> { path }, onLoaded);
    }

    /// <summary>
    /// Each path is loaded through Resources.Load, and a missing path is skipped without an error.
    /// The callback goes to SceneHelper with zero delay instead of being called directly.
    /// </summary>
    public static void LoadASync(IEnumerable<string> paths, Action onLoaded)
    {
        foreach (string path in paths)
        {
            UnityEngine.Object asset = Resources.Load(path);
            if (asset != null)
            {
                sm_asyncLoaded.Add(asset);
            }
        }
        if (onLoaded != null)
        {
            SingletonGameObject<SceneHelper>.Instance.ScheduleAction(onLoaded, 0f, SceneHelper.ActionType.Simple);
        }
    }

    public static void UnloadAsset(UnityEngine.Object asset)
    {
        if (asset == null)
        {
            return;
        }
        sm_asyncLoaded.Remove(asset);
        // Resources.UnloadAsset works only on asset types, so GameObjects and Components are just
        // dropped from the list.
        if (!(asset is GameObject) && !(asset is Component))
        {
            Resources.UnloadAsset(asset);
        }
    }

    /// <summary>
    /// Clearing the list first drops the references it holds, so Unity may then free those assets
    /// as well.
    /// </summary>
    public static void UnloadUnusedAssets()
    {
        sm_asyncLoaded.Clear();
        Resources.UnloadUnusedAssets();
    }

    public static UnityEngine.Object[] FindObjectsOfTypeAll(Type type)
    {
        return Resources.FindObjectsOfTypeAll(type);
    }
}
