// Stand-in for the Unity engine.
namespace UnityEngine
{
    public struct Keyframe
    {
        internal float time;

        public float value { get; set; }
    }
}
