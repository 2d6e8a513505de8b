// Stand-in for the Unity engine.
using System.Collections.Generic;

namespace UnityEngine
{
    // Nothing is animated; the state keeps its clip's length, its time and its speed, and time runs while it is enabled.
    public sealed class AnimationState
    {
        private float m_time;
        private float m_stamp;
        private bool m_enabled;
        internal readonly List<Transform> m_mixingTransforms = new List<Transform>();

        internal AnimationState(AnimationClip clip, string name)
        {
            this.clip = clip;
            this.name = name;
            speed = 1f;
            weight = 1f;
            wrapMode = clip == null ? WrapMode.Default : clip.wrapMode;
        }

        public AnimationClip clip { get; private set; }

        public string name { get; set; }

        public float speed { get; set; }

        public float weight { get; set; }

        public WrapMode wrapMode { get; set; }

        internal int layer;

        public float length
        {
            get { return clip == null ? 0f : clip.length; }
        }

        private void Catch()
        {
            if (m_enabled)
            {
                m_time += (Time.time - m_stamp) * speed;
            }
            m_stamp = Time.time;
        }

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                Catch();
                m_enabled = value;
            }
        }

        public float time
        {
            get
            {
                Catch();
                return m_time;
            }
            set
            {
                Catch();
                m_time = value;
            }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 1f; }
            set { time = value * length; }
        }

        // Still playing: enabled and, unless it loops, not past its end.
        internal bool IsPlaying
        {
            get
            {
                if (!m_enabled)
                {
                    return false;
                }
                if (wrapMode == WrapMode.Loop || wrapMode == WrapMode.ClampForever)
                {
                    return true;
                }
                float t = time;
                return speed >= 0f ? t < length : t > 0f;
            }
        }

        /// <summary>
        /// The recursive flag is ignored and only mix itself is stored, whereas Unity with
        /// recursive true also mixes in the transform's children.
        /// </summary>
        public void AddMixingTransform(Transform mix, bool recursive)
        {
            m_mixingTransforms.Add(mix);
        }
    }
}
