// Stand-in for the Unity engine.
namespace UnityEngine
{
    public enum CollisionFlags
    {
        None = 0
    }
}
