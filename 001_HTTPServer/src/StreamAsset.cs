/*
 * Base for reference-counted streamed assets of a Unity type T. Subclasses supply loading
 * (immediate, or as a coroutine started on the StreamingManager singleton), IsLoading and Unload;
 * the base keeps the loaded object, the name and the count. Unloading goes through TryUnload,
 * either called directly or when DecRefCount brings the count to zero and the subclass allows auto
 * unload.
 */
using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;

public abstract class StreamAsset<T> where T : UnityEngine.Object
{
    protected T m_data;
    protected int m_refCount;
    protected string m_name;

    public StreamAsset(string name)
    {
        this.m_name = name;
    }

    [Conditional("DEBUG_STREAMING"), DebuggerStepThrough]
    protected virtual void Log(string msg, UnityEngine.Object context = null)
    {
    }

    public void DecRefCount()
    {
        this.m_refCount--;
        // Auto unload fires only at exactly zero; a count already below zero does not trigger it.
        if ((this.m_refCount == 0) && this.IsAutoUnload())
        {
            this.TryUnload(false);
        }
    }

    public Type GetAssetType()
    {
        return typeof(T);
    }

    public T GetData()
    {
        return this.m_data;
    }

    public string GetName()
    {
        return this.m_name;
    }

    public int GetRefCount()
    {
        return this.m_refCount;
    }

    public int GetSize()
    {
        if (this.m_data == null)
        {
            return 0;
        }
        return Profiler.GetRuntimeMemorySize(this.m_data);
    }

    /// <summary>
    /// Takes the text after the last '/': Textures/Env/rock gives rock. A path with no '/' is
    /// returned whole, because LastIndexOf gives -1.
    /// </summary>
    protected static string ExtractAssetName(string assetPath)
    {
        return assetPath.Substring(assetPath.LastIndexOf("/") + 1);
    }

    public void IncRefCount()
    {
        this.m_refCount++;
    }

    public abstract bool IsLoading();
    protected virtual bool IsAutoUnload()
    {
        return true;
    }

    public virtual bool IsLoaded()
    {
        return this.m_data != null;
    }

    public void LoadAsync()
    {
        SingletonGameObject<StreamingManager>.Instance.StartCoroutine(this.LoadAsyncInside());
    }

    protected abstract IEnumerator LoadAsyncInside();
    public abstract void LoadImmediate();
    public void SetData(T data)
    {
        this.m_data = data;
    }

    public override string ToString()
    {
        return string.Format("Name: '{0}' RefCount: {1} Loaded: {2} Size: {3:N0} Type: {4}", new object[] { this.GetName(), this.GetRefCount(), this.IsLoaded(), this.GetSize(), typeof(T).Name });
    }

    /// <summary>
    /// With force, the asset unloads even while referenced. The count is reset to 0, so later
    /// DecRefCount calls start from there.
    /// </summary>
    public bool TryUnload(bool force = false)
    {
        if ((this.m_refCount > 0) && !force)
        {
            return false;
        }
        this.Unload();
        this.m_refCount = 0;
        return true;
    }

    protected abstract void Unload();
}
