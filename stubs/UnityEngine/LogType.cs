// Stand-in for the Unity engine.
namespace UnityEngine
{
    public enum LogType
    {
        Exception = 4
    }
}
