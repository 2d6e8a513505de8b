// Stand-in for the Unity engine.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class Tooltip : Attribute
    {
        public Tooltip(string tooltip)
        {
        }
    }
}
