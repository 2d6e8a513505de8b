// Stand-in for the Unity engine.
namespace UnityEngine
{
    // Linear between keys, held at the ends.
    public sealed class AnimationCurve
    {
        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys { get; set; }

        public int length
        {
            get { return keys == null ? 0 : keys.Length; }
        }

        /// <summary>
        /// Interpolates in straight lines and ignores key tangents, unlike Unity's Hermite curve.
        /// </summary>
        public float Evaluate(float time)
        {
            if (length == 0)
            {
                return 0f;
            }
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    Keyframe a = keys[i - 1];
                    Keyframe b = keys[i];
                    float span = b.time - a.time;
                    return span <= 0f ? b.value : a.value + (b.value - a.value) * (time - a.time) / span;
                }
            }
            return keys[keys.Length - 1].value;
        }
    }
}
