/*
 * Ties a streamed animation clip from an asset bundle to the AnimationState it gets inside a
 * legacy Animation component. LoadImmediate loads the clip if needed, takes a reference on it,
 * adds it to the Animation under the clip's name and keeps the resulting state; Unload reverses
 * those steps. m_refCount counts users of this state and is separate from the clip asset's own
 * count, which this class changes once per load and once per unload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class StreamAnimState
{
    private StreamDoubleAssetFromBundle<AnimationClip, CharacterArrow> m_animClip;
    private AnimationState m_data;
    private int m_refCount;

    public StreamAnimState(StreamDoubleAssetFromBundle<AnimationClip, CharacterArrow> animClip)
    {
        this.m_animClip = animClip;
    }

    [Conditional("DEBUG_STREAMING")]
    protected void Log(string msg, UnityEngine.Object context = null)
    {
    }

    public void DecRefCount()
    {
        this.m_refCount--;
    }

    public StreamDoubleAssetFromBundle<AnimationClip, CharacterArrow> GetAnimClip()
    {
        return this.m_animClip;
    }

    public UnityEngine.AnimationState GetData()
    {
        return this.m_data;
    }

    public string GetName()
    {
        return this.GetAnimClip().GetName();
    }

    public int GetRefCount()
    {
        return this.m_refCount;
    }

    public int GetSize()
    {
        return this.GetAnimClip().GetSize();
    }

    public void IncRefCount()
    {
        this.m_refCount++;
    }

    public bool IsLoaded()
    {
        return this.m_data != null;
    }

    public bool IsLoading()
    {
        return false;
    }

    public void LoadAsync()
    {
        SingletonGameObject<StreamingManager>.Instance.StartCoroutine(this.LoadAsyncInside());
    }

    protected IEnumerator LoadAsyncInside()
    {
        Assert.Throw("Not implemented yet!", null);
        yield break;
    }

    public void LoadImmediate(UnityEngine.Animation blendTree, UnityEngine.WrapMode wrapMode)
	{
        if (!this.GetAnimClip().IsLoaded())
        {
            this.GetAnimClip().LoadImmediate();
        }

        this.GetAnimClip().IncRefCount();
        this.GetAnimClip().GetData().wrapMode = wrapMode;

        // The wrap mode is set on the shared clip before AddClip, so it applies to the state
        // created here. The state is then looked up under the same name.
        blendTree.AddClip(this.GetAnimClip().GetData(), this.GetAnimClip().GetName());

        this.SetData(blendTree[this.GetName()]);
	}

    public void SetData(AnimationState data)
    {
        this.m_data = data;
    }

    public override string ToString()
    {
        return string.Format("Name: '{0}' RefCount: {1} Loaded: {2} Size: {3:N0}", new object[] { this.GetName(), this.GetRefCount(), this.IsLoaded(), this.GetSize() });
    }

    public bool TryUnload(bool force, UnityEngine.Animation blendTree, bool deInit)
    {
        // Refuses while users hold references or the state is still enabled, unless force is set.
        // On success the user count is reset to 0. GetData() is read here, so the state must
        // already be loaded.
        if ((this.m_refCount > 0) || this.GetData().enabled) 
        {
            if (!force)
            {
                return false;
            }
        }

        this.Unload(blendTree);
        this.m_refCount = 0;
        return true;
    }

    protected void Unload(UnityEngine.Animation blendTree)
    {
        blendTree.RemoveClip(this.GetAnimClip().GetName());
        this.m_data = null;

        this.GetAnimClip().DecRefCount();
    }
}
