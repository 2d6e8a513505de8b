// Stand-in for the Unity engine.
using System;

namespace UnityEngine
{
    // Marks a number field as kept between min and max in the editor; the game reads it as a plain field.
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }
}
