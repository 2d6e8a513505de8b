// Stand-in for the Unity engine.
namespace UnityEngine
{
    public enum ForceMode
    {
        Impulse = 1,
        VelocityChange = 2
    }
}
