// Stand-in for the Unity engine.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class Tooltip : Attribute
    {
        public readonly string tooltip;

        public Tooltip(string tooltip)
        {
            this.tooltip = tooltip;
        }
    }
}
