// Stand-in for the Unity engine.
using System;

namespace UnityEngine
{
    // Memory figures come from the .NET runtime; an asset has no native memory here.
    public static class Profiler
    {
        public static int GetRuntimeMemorySize(Object o)
        {
            return 0;
        }

        public static uint GetMonoHeapSize()
        {
            return (uint)Math.Min(uint.MaxValue, GC.GetGCMemoryInfo().HeapSizeBytes);
        }

        public static uint GetMonoUsedSize()
        {
            return (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false));
        }
    }
}
