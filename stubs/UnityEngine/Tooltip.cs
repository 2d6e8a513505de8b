// Stand-in for the Unity engine.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class Tooltip : Attribute
    {
        internal readonly string tooltip;

        public Tooltip(string tooltip)
        {
            this.tooltip = tooltip;
        }
    }
}
