/*
 * Downloads an asset of type T through Unity's WWW cache as a coroutine; subclasses give the URL
 * and turn the finished request into the stored object. IsLoading is true while the request is
 * pending. OnLoad runs after the download finishes, whether or not it failed, but not when the
 * data was already set in the meantime.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public abstract class StreamAssetFromWWW<T> : StreamAsset<T> where T : UnityEngine.Object
{
    private WWW m_loader;

    public StreamAssetFromWWW(string name) : base(name)
    {
    }

    public override bool IsLoading()
    {
        return (this.m_loader != null);
    }

    protected override IEnumerator LoadAsyncInside()
    {
        string path = GetWWWPath();

		// HACK: Перед загрузкой производим финт ушами с версиями ассетБандлов. Если интересно - загляните сюда:  http://unity3d.com/support/documentation/Manual/index.html?page=BestPracticeGuides/AssetBundleCachingAndDownloadManager.html
        int version = 0;
        // The cache version is the digits of the bundle version joined together: 1.2.3 gives 123.
        // A version string with no digits leaves an empty string, which Convert.ToInt32 rejects
        // with a FormatException.
        string bundleVersion = String.Empty;
		bundleVersion = InfoHelper.BundleVersion;

        Regex
        reg = new Regex("[0-9]", RegexOptions.IgnoreCase);
        MatchCollection mc = reg.Matches(bundleVersion);
        bundleVersion = string.Empty;

        foreach (Match m in mc)
        {
            bundleVersion += m.ToString();
        }

        version = Convert.ToInt32(bundleVersion);

        // The same path with the same version reuses the cached copy; a new version makes WWW
        // download it again.
        m_loader = WWW.LoadFromCacheOrDownload(path, version);
		yield return m_loader;

        if (GetData() != null)
        {
            Assert.Throw(typeof(T).Name + " '" + GetName() + "' is already loaded immediate!");
            m_loader = null;
            
			yield break;
        }

        // On error nothing is stored, so code run from OnLoad must check GetData.
        if (m_loader.error != null)
        {
            Assert.Throw("Error while loading " + typeof(T).Name + " '" + GetName() + "' from '" + path + "': '" + m_loader.error + "'!");
        }
        else
        {
            SetData(m_loader);
        }

        m_loader = null;

		OnLoad();
    }

    public override void LoadImmediate()
    {
        Assert.Throw("Not implemented yet! Unity3D 3.5.4 does not have the necessary functionality!");
		OnLoad();
    }

    protected abstract string GetWWWPath();

    protected abstract void SetData(WWW loader);

    protected virtual void OnLoad()
    {

    }
}
