// Stand-in for the Unity engine.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        LinuxPlayer = 13
    }
}
