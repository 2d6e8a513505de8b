// Stand-in for the Unity engine.
namespace UnityEngine
{
    public enum LightShadows
    {
        None = 0,
        Hard = 1
    }
}
