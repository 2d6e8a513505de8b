using UnityEngine;

/// <summary>
/// Helpers shared by the frontend screens.
/// </summary>
public static class FrontendUtils
{
    /// <summary>
    /// Drops the textures and data the screens loaded from the server and no longer hold, before a
    /// screen loads its own.
    /// </summary>
    public static void ClearCachedFrontendServerData()
    {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
}
