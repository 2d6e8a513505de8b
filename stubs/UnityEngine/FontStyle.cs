// Stand-in for the Unity engine.
namespace UnityEngine
{
    public enum FontStyle
    {
        Normal = 0
    }
}
