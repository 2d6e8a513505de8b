// Stand-in for the Unity engine.
namespace UnityEngine
{
    public static class SystemInfo
    {
    }
}
