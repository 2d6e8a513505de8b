/*
 * Mirrors the UnityEngine.Resources API as a global class named Resources. Every load, search and
 * unload method passes its arguments straight to the matching UnityEngine.Resources call and
 * returns that result unchanged, so a failed load yields whatever Unity returns. The logging
 * helpers are compiled in only under their debug symbols.
 */
using System;
using UnityEngine;

public class Resources
{
	/// <summary>
	/// With two Conditional attributes, calls to this method are kept when either symbol is defined
	/// and removed otherwise.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG_LOG_START_RESOURCES_LOAD")]
	[System.Diagnostics.Conditional("DEBUG_LOG_END_RESOURCES_LOAD")]
	static void LogResourcesLoad( string msg, UnityEngine.Object context = null )
	{
	}


    /// <summary>
    /// Wraps the message in a start banner for LogResourcesLoad. Calls vanish unless
    /// DEBUG_LOG_START_RESOURCES_LOAD is defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_LOG_START_RESOURCES_LOAD")]
	static void LogStartResourcesLoad( string msg, UnityEngine.Object context = null )
	{
		LogResourcesLoad( "Resources.Load --------------- " + msg + " -----------------", context );
	}


    /// <summary>
    /// Same as the start banner but marks a finished load, gated by DEBUG_LOG_END_RESOURCES_LOAD.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_LOG_END_RESOURCES_LOAD")]
	static void LogEndResourcesLoad( string msg, UnityEngine.Object context = null )
	{
		LogResourcesLoad( "Resources.Load ****************** loaded [" + msg + "] ******************", context );
	}


	public static UnityEngine.Object[] FindObjectsOfTypeAll( System.Type type )
	{
		UnityEngine.Object[] s_objects = UnityEngine.Resources.FindObjectsOfTypeAll(type);
		return s_objects;
	}

	public static T[] FindObjectsOfTypeAll<T>()where T:UnityEngine.Object
	{
		// The generic form returns T[] directly, so callers need no cast.
		T[] s_objects = UnityEngine.Resources.FindObjectsOfTypeAll<T>();
		return s_objects;
	}


    public static UnityEngine.Object Load( string path )
    {
		UnityEngine.Object s_object = UnityEngine.Resources.Load( path );
		return s_object;
    }

	public static T Load<T>( string path )where T:UnityEngine.Object
	{
		return UnityEngine.Resources.Load<T>( path );
	}


	public static UnityEngine.Object Load( string path, System.Type systemTypeInstance )
    {
		UnityEngine.Object s_object = UnityEngine.Resources.Load( path, systemTypeInstance );
		return s_object;
    }


	public static UnityEngine.Object[] LoadAll( string path, System.Type systemTypeInstance )
	{
		UnityEngine.Object[] objs = UnityEngine.Resources.LoadAll( path, systemTypeInstance );
		return objs;
	}


	public static UnityEngine.Object[] LoadAll( string path )
	{
		UnityEngine.Object[] objs = UnityEngine.Resources.LoadAll( path );
		return objs;
	}

	public static T[] LoadAll<T>( string path )where T:UnityEngine.Object
	{
		T[] s_objects = UnityEngine.Resources.LoadAll<T>( path );
		return s_objects;
	}


	public static UnityEngine.Object LoadAssetAtPath(string assetPath, System.Type type)
	{
		UnityEngine.Object asset = UnityEngine.Resources.LoadAssetAtPath(assetPath, type);
		return asset;
	}


	public static T LoadAssetAtPath<T>(string assetPath)where T:UnityEngine.Object
	{
		return UnityEngine.Resources.LoadAssetAtPath<T>( assetPath );
	}


	public static void UnloadAsset(UnityEngine.Object assetToUnload)
	{
		UnityEngine.Resources.UnloadAsset(assetToUnload);
	}


	public static AsyncOperation UnloadUnusedAssets()
	{
		// Hands back Unity's AsyncOperation so callers can wait for the unload to finish.
		return UnityEngine.Resources.UnloadUnusedAssets();
	}
}
