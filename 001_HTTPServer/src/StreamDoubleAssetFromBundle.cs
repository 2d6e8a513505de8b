/*
 * Streams a pair of assets from one asset bundle: a major asset under the entry's own name and a
 * minor one under that name plus "_Arrow". The coroutine and the immediate path both load the
 * major asset first and then the minor one, storing them with SetData and SetDataMinor. A pending
 * request keeps its field non-null, which IsLoading reports, while IsLoaded needs both assets
 * present.
 */
using UnityEngine;

public class StreamDoubleAssetFromBundle<TMajor, TMinor> : StreamAssetFromBundle<TMajor>
	where TMajor : Object, new()
	where TMinor : Object, new()
{
	private AssetBundleRequest m_loaderMinor;

	private TMinor m_dataMinor;

	public StreamDoubleAssetFromBundle(string path, StreamAssetBundle assetBundle)
		: base(path, assetBundle)
	{
	}

	public TMinor GetDataMinor()
	{
		return m_dataMinor;
	}

	public string GetNameMinor()
	{
		// For an entry named "Bow" the minor asset is looked up as "Bow_Arrow".
		return GetName() + "_Arrow";
	}

	public override bool IsLoading()
	{
		return m_loader != null || m_loaderMinor != null;
	}

	public override bool IsLoaded()
	{
		return m_data != null && m_dataMinor != null;
	}

	protected override System.Collections.IEnumerator LoadAsyncInside()
	{
		m_loader = GetAssetBundle().GetData().LoadAsync(GetName(), typeof(TMajor));
		yield return m_loader;
		// Checked after the wait: if LoadImmediate stored the major asset while the request was
		// pending, the request result is not used.
		if (GetData() != null)
		{
			Assert.Throw("AssetMajor '" + GetName() + "' is already loaded immediate!");
			m_loader = null;
		}
		else if (m_loader.asset == null)
		{
			m_loader = null;
			Assert.Throw(string.Format("AssetMajor '{0}' is not found in AssetBundle '{1}'!", GetName(), GetAssetBundle().GetName()));
		}
		else
		{
			SetData(m_loader.asset as TMajor);
			m_loader = null;
		}
		// The minor request starts only after the major step has finished, so the two loads run
		// one after another.
		m_loaderMinor = GetAssetBundle().GetData().LoadAsync(GetNameMinor(), typeof(TMinor));
		yield return m_loaderMinor;
		if (GetDataMinor() != null)
		{
			Assert.Throw("AssetMinor '" + GetNameMinor() + "' is already loaded immediate!");
			m_loaderMinor = null;
		}
		else if (m_loaderMinor.asset == null)
		{
			m_loaderMinor = null;
			Assert.Throw(string.Format("AssetMinor '{0}' is not found in AssetBundle '{1}'!", GetNameMinor(), GetAssetBundle().GetName()));
		}
		else
		{
			SetDataMinor(m_loaderMinor.asset as TMinor);
			m_loaderMinor = null;
		}
	}

	public override void LoadImmediate()
	{
		TMajor majorAsset = GetAssetBundle().GetData().Load(GetName(), typeof(TMajor)) as TMajor;
		if (majorAsset != null)
		{
			SetData(majorAsset);
		}
		else
		{
			Assert.Throw(string.Format("AssetMajor '{0}' is not found in AssetBundle '{1}'!", GetName(), GetAssetBundle().GetName()));
		}
		TMinor minorAsset = GetAssetBundle().GetData().Load(GetNameMinor(), typeof(TMinor)) as TMinor;
		if (minorAsset != null)
		{
			SetDataMinor(minorAsset);
		}
		else
		{
			Assert.Throw(string.Format("AssetMinor '{0}' is not found in AssetBundle '{1}'!", GetNameMinor(), GetAssetBundle().GetName()));
		}
	}

	public void SetDataMinor(TMinor data)
	{
		m_dataMinor = data;
	}

	protected override void Unload()
	{
		// Only the major asset goes through ResourcesProvider.UnloadAsset; the minor reference is
		// just cleared, which is enough to make IsLoaded false.
		ResourcesProvider.UnloadAsset(m_data);
		m_data = null;
		m_dataMinor = null;
	}
}
