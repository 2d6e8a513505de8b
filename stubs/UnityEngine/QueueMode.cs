// Stand-in for the Unity engine.
namespace UnityEngine
{
    public enum QueueMode
    {
        CompleteOthers = 0,
        PlayNow = 5
    }
}
