/*
 * Keeps one registry per kind of streamed asset (textures, meshes, audio clips, animation clips,
 * asset bundles and materials), each keyed by the hash of the asset path or bundle name. The Get
 * methods look a path up and, when autoCreate is set, create and store a new wrapper, so later
 * calls with the same path return the same object. Init builds the URL template that
 * GetAssetBundlePath fills in for each bundle. UnloadAllAssets walks every registry in a fixed
 * order, and DeInit runs it with force after stopping coroutines. StreamingRequirePause lets the
 * current game state decide whether streaming should wait.
 */
using System.Collections.Generic;
using UnityEngine;

public class StreamingManager : SingletonGameObject<StreamingManager>
{
	/// <summary>
	/// URL template holding a "{0}" placeholder for the bundle name; it is only valid after Init
	/// has run.
	/// </summary>
	private string m_streamingAssetsPath;

	// managed streamming assets:
	private Dictionary<int, StreamAssetFromResources<Texture>>    m_textures    = new Dictionary<int, StreamAssetFromResources<Texture>>(0);
	private Dictionary<int, StreamAssetFromResources<Mesh>>       m_meshes      = new Dictionary<int, StreamAssetFromResources<Mesh>>(0);
    /// <summary>
    /// The initial capacities only pre-size the dictionaries to limit rehashing as entries are
    /// added; they do not limit how many entries can be stored.
    /// </summary>
    private Dictionary<int, StreamAssetFromResources<AudioClip>>  m_audioClips  = new Dictionary<int, StreamAssetFromResources<AudioClip>>(150);
    
	/// <summary>
	/// Each entry pairs an AnimationClip with a CharacterArrow and is tied to the StreamAssetBundle
	/// it was created with; the key is the hash of the path with the "Animation/" prefix added.
	/// </summary>
	private Dictionary<int, StreamDoubleAssetFromBundle<AnimationClip, CharacterArrow>> m_animClips  = new Dictionary<int, StreamDoubleAssetFromBundle<AnimationClip, CharacterArrow>>(1500);

	private Dictionary<int, StreamAssetBundle> m_assetBundles = new Dictionary<int, StreamAssetBundle>(5);
	private Dictionary<int, StreamAssetMaterial> m_materials = new Dictionary<int, StreamAssetMaterial>();

    /// <summary>
    /// Because of the Conditional attribute, calls to Log and the evaluation of their arguments are
    /// removed unless DEBUG_STREAMING is defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_STREAMING")]
    protected void Log(string msg, UnityEngine.Object context = null)
    {
    }

	protected override void Init()
	{
		base.Init();
        // The template starts from Unity's streaming assets folder plus the AssetBundles
        // subfolder.
        m_streamingAssetsPath = Application.streamingAssetsPath + "/AssetBundles/";

        if ( !m_streamingAssetsPath.Contains( "://" ) )
            m_streamingAssetsPath = "file://" + m_streamingAssetsPath;

        m_streamingAssetsPath += "Android";
        m_streamingAssetsPath += "/{0}.unity3d";
	}

	protected override void DeInit()
	{
        // Coroutines on this object are stopped first, and then every registry is unloaded with
        // force set, before the base class tears down the singleton.
        StopAllCoroutines();
        UnloadAllAssets( true );
		base.DeInit();
	}

    public void DumpMeshes( bool requireLoaded, bool requireZeroRefCount )
    {
        DumpResources<StreamAssetFromResources<Mesh>, Mesh>( "Meshes", m_meshes, requireLoaded, requireZeroRefCount );
    }

    public void DumpTextures( bool requireLoaded, bool requireZeroRefCount )
    {
        DumpResources<StreamAssetFromResources<Texture>, Texture>( "Textures", m_textures, requireLoaded, requireZeroRefCount );
    }

    public void DumpMaterials( bool requireLoaded, bool requireZeroRefCount )
    {
        DumpResources<StreamAssetMaterial, Material>( "Materials", m_materials, requireLoaded, requireZeroRefCount );
    }

    public void DumpAssetBundles( bool requireLoaded, bool requireZeroRefCount )
    {
        DumpResources<StreamAssetBundle, AssetBundle>( "AssetBundles", m_assetBundles, requireLoaded, requireZeroRefCount );
    }

    public void DumpAudioClips( bool requireLoaded, bool requireZeroRefCount )
    {
        DumpResources<StreamAssetFromResources<AudioClip>, AudioClip>( "AudioClips", m_audioClips, requireLoaded, requireZeroRefCount );
    }

    public void DumpAnimClips( bool requireLoaded, bool requireZeroRefCount )
    {
        DumpResources<StreamDoubleAssetFromBundle<AnimationClip, CharacterArrow>, AnimationClip>( "AnimationClips", m_animClips, requireLoaded, requireZeroRefCount );
    }

    /// <summary>
    /// Adds up GetSize over the entries that pass both filters: requireLoaded skips entries that
    /// are not loaded, and requireZeroRefCount skips entries whose reference count is not 0. With
    /// both flags false, every entry is counted.
    /// </summary>
    private void DumpResources<T, ResourceType>( string name, Dictionary<int, T> list, bool requireLoaded, bool requireZeroRefCount ) where T : StreamAsset<ResourceType> where ResourceType : UnityEngine.Object
    {
        int n = 0;
        int size = 0;

        foreach ( KeyValuePair<int, T> kv in list )
        {
            if ( requireLoaded )
            {
                if ( false == kv.Value.IsLoaded() )
                    continue;
            }

            if ( requireZeroRefCount )
            {
                if ( kv.Value.GetRefCount() != 0 )
                    continue;
            }

            size += kv.Value.GetSize();
        }
    }

    public StreamDoubleAssetFromBundle<AnimationClip, CharacterArrow> GetAnimationClip( string path, bool autoCreate, StreamAssetBundle assetBundle )
	{
        // The "Animation/" prefix is part of the lookup key, so callers pass the path relative to
        // that folder.
        return GetDoubleAssetFromBundle( m_animClips, "Animation/" + path, autoCreate, assetBundle );
	}

    public StreamAssetFromResources<AudioClip> GetAudioClip( string path, bool autoCreate )
    {
        return GetAssetFromResources( m_audioClips, path, autoCreate );
    }

	public StreamAssetFromResources<Mesh> GetMesh( string path, bool autoCreate )
	{
        return GetAssetFromResources( m_meshes, path, autoCreate );
	}

	public StreamAssetFromResources<Texture> GetTexture( string path, bool autoCreate )
	{
        return GetAssetFromResources( m_textures, path, autoCreate );
	}

	public StreamAssetMaterial GetMaterial( string path, bool autoCreate )
	{
		StreamAssetMaterial material;
        // The key is the string hash, so a null path throws before any lookup is made.
        int hash = path.GetHashCode();

		if ( m_materials.TryGetValue( hash, out material ) )
			return material;

		// Without autoCreate, a miss returns null and nothing is stored.
		if ( !autoCreate )
			return null;

		material = new StreamAssetMaterial( path );
		m_materials[ hash ] = material;

		return material;
	}

    /// <summary>
    /// This is the shared lookup-or-create path for the registries of assets loaded from Resources;
    /// GetAssetFromBundle and GetDoubleAssetFromBundle follow the same steps but also pass the
    /// owning bundle to the new wrapper.
    /// </summary>
    public StreamAssetFromResources<T> GetAssetFromResources<T>( Dictionary<int, StreamAssetFromResources<T>> streamAssets, string path, bool autoCreate ) where T : UnityEngine.Object
    {
        StreamAssetFromResources<T> streamAsset;
        int hash = path.GetHashCode();

        if ( streamAssets.TryGetValue( hash, out streamAsset ) )
            return streamAsset;

        if ( !autoCreate )
            return null;

        streamAsset = new StreamAssetFromResources<T>( path );
        streamAssets[ hash ] = streamAsset;

        return streamAsset;
    }

    public StreamAssetFromBundle<T> GetAssetFromBundle<T>( Dictionary<int, StreamAssetFromBundle<T>> streamAssets, string path, bool autoCreate, StreamAssetBundle assetBundle ) where T : UnityEngine.Object, new()
    {
        StreamAssetFromBundle<T> streamAsset;
        int hash = path.GetHashCode();

        if ( streamAssets.TryGetValue( hash, out streamAsset ) )
            return streamAsset;

        if ( !autoCreate )
            return null;

        streamAsset = new StreamAssetFromBundle<T>( path, assetBundle );
        streamAssets[ hash ] = streamAsset;

        return streamAsset;
    }

    public StreamDoubleAssetFromBundle<TMajor, TMinor> GetDoubleAssetFromBundle<TMajor, TMinor>( Dictionary<int, StreamDoubleAssetFromBundle<TMajor, TMinor>> streamAssets, string path, bool autoCreate, StreamAssetBundle assetBundle ) where TMajor : UnityEngine.Object, new() where TMinor : UnityEngine.Object, new()
    {
        StreamDoubleAssetFromBundle<TMajor, TMinor> streamAsset;
        int hash = path.GetHashCode();

        if ( streamAssets.TryGetValue( hash, out streamAsset ) )
            return streamAsset;

        if ( !autoCreate )
            return null;

        streamAsset = new StreamDoubleAssetFromBundle<TMajor, TMinor>( path, assetBundle );
        streamAssets[ hash ] = streamAsset;

        return streamAsset;
    }

	public StreamAssetBundle GetAssetBundle( string name, bool autoCreate )
	{
		StreamAssetBundle streamAssetBundle;
        int hash = name.GetHashCode();

		if ( m_assetBundles.TryGetValue( hash, out streamAssetBundle ) )
			return streamAssetBundle;

		if ( !autoCreate )
			return null;

		streamAssetBundle = new StreamAssetBundle( name );
		m_assetBundles[ hash ] = streamAssetBundle;

		return streamAssetBundle;
	}

	public string GetAssetBundlePath( string bundleName )
	{
		// Fills the Init template. For example, "chars" gives
		// ".../AssetBundles/Android/chars.unity3d".
		return m_streamingAssetsPath.Replace( "{0}", bundleName );
	}

    [ContextMenu("LoadImmediate all anim clips")]
	public void LoadAllAnimClips()
	{
        int n = 0;
		// Loads every animation clip entry that is not yet loaded synchronously through
		// LoadImmediate; entries that are already loaded are left alone. The ContextMenu attribute
		// exposes this in the inspector.
		foreach ( var anim in m_animClips )
		{
			if ( !anim.Value.IsLoaded() )
			{
				anim.Value.LoadImmediate();
                n++;
			}
		}
	}

	public bool StreamingRequirePause()
	{
		// The return value tells the caller whether streaming should pause in the current
		// GameManager state.
		switch ( SingletonGameObject<GameManager>.Instance.GetState() )
		{
			// State.Number always pauses streaming.
			case GameManager.State.Number:
				return true;

			case GameManager.State.MainMenu:
			case GameManager.State.Cutscene:
				return false;

			// In the gameplay states, CharacterManager decides.
			case GameManager.State.SingleMode:
            case GameManager.State.MPRealTimeMode:
            case GameManager.State.Tutorial:
            case GameManager.State.TestScene:
            {
                return SingletonManual<CharacterManager>.Instance.StreamingRequiresPause();
            }

			case GameManager.State.MPTimeShiftMode:
			{
				// In time-shift multiplayer, either manager can ask for a pause; because of the
				// short-circuit, CharacterManager is only asked when TimeShiftManager says no.
				return SingletonGameObject<TimeShiftManager>.Instance.StreamingRequiresPause() || 
                       SingletonManual<CharacterManager>.Instance.StreamingRequiresPause();
			}

			default:
				// Any other state raises an assertion; if Assert.Throw returns, the method falls
				// through and returns false.
				Assert.Throw( "Wrong GameState " + SingletonGameObject<GameManager>.Instance.GetState() );
				break;
		}
		return false;
	}

	/// <summary>
	/// Calls to this method are compiled out unless UNITY_EDITOR is defined.
	/// </summary>
	[System.Diagnostics.Conditional( "UNITY_EDITOR" )]
    public void CheckDependentAssetsForUnloading(StreamAssetBundle assetBundle)
    {
		foreach (var asset in m_animClips)
		{
			if (asset.Value.GetAssetBundle() == assetBundle)
			{
			}
		}
    }

    public int UnloadAllAssets( bool force )
    {
		int n = 0;
        // Bundles are unloaded last, after the animation clips that were created with a bundle.
        // The return value is the total number of entries that actually unloaded, summed over all
        // six registries.
        n += UnloadAllAssets<StreamAssetMaterial, Material>( m_materials, force );
        n += UnloadAllAssets<StreamAssetFromResources<Texture>, Texture>( m_textures, force );
        n += UnloadAllAssets<StreamAssetFromResources<Mesh>, Mesh>( m_meshes, force );
        n += UnloadAllAssets<StreamAssetFromResources<AudioClip>, AudioClip>( m_audioClips, force );
        n += UnloadAllAssets<StreamDoubleAssetFromBundle<AnimationClip, CharacterArrow>, AnimationClip>( m_animClips, force );
        n += UnloadAllAssets<StreamAssetBundle, AssetBundle>( m_assetBundles, force );

        return n;
    }

    private int UnloadAllAssets<T, ResourceType>( Dictionary<int, T> list, bool force ) where T : StreamAsset<ResourceType> where ResourceType : UnityEngine.Object
    {
        int n = 0;

        foreach ( KeyValuePair<int, T> kv in list )
        {
            // Entries that are not loaded are skipped and not counted; a loaded entry counts only
            // when TryUnload(force) reports success.
            if ( !kv.Value.IsLoaded() )
                continue;

            if ( kv.Value.TryUnload( force ) )
                n++;
        }
        return n;
    }

    /// <summary>
    /// The non-forced pass, exposed in the inspector context menu, leaves any entry whose
    /// TryUnload(false) declines.
    /// </summary>
    [ContextMenu( "UnloadUnused" )]
    public void UnloadUnused() { UnloadAllAssets( false ); }
}
