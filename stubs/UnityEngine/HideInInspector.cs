// Stand-in for the Unity engine.
using System;

namespace UnityEngine
{
    public sealed class HideInInspector : Attribute
    {
    }
}
