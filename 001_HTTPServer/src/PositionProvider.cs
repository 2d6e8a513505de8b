using System;
using UnityEngine;

/// <summary>
/// A place that states and rules move to or measure against.
/// </summary>
[Serializable]
public abstract class PositionProvider
{
    public abstract Vector3 GetPosition();

    public abstract bool IsValid();

    /// <summary>
    /// A forced provider decides itself whether to walk or run there.
    /// </summary>
    public virtual bool IsForceMode()
    {
        return false;
    }

    public virtual bool IsRun()
    {
        return false;
    }
}
