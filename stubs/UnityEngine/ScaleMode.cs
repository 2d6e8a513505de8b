// Stand-in for the Unity engine.
namespace UnityEngine
{
    public enum ScaleMode
    {
        StretchToFill = 0
    }
}
