// Stand-in for the Unity engine.
namespace UnityEngine
{
    public struct Keyframe
    {
        public float time;

        public float value { get; set; }
    }
}
