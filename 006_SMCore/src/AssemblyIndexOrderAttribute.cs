using System;

namespace SM_Core
{
    /// <summary>
    /// Places a description before the unmarked ones of its assembly, lowest index first.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AssemblyIndexOrderAttribute : Attribute
    {
        public int Index { get; private set; }

        public AssemblyIndexOrderAttribute(int index)
        {
            Index = index;
        }
    }
}
