// Stand-in for the Unity engine.
namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }
}
