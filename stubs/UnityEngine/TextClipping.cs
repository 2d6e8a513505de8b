// Stand-in for the Unity engine.
namespace UnityEngine
{
    public enum TextClipping
    {
        Overflow = 0,
        Clip = 1
    }
}
