// Stand-in for the Unity engine.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }

        public WrapMode wrapMode { get; set; }
    }
}
