// Stand-in for the Unity engine.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    // Keeps clips and states; playing only switches states on and off.
    public sealed class Animation : Behaviour, IEnumerable
    {
        private readonly List<AnimationState> m_states = new List<AnimationState>();

        internal override void ResetForClone()
        {
            typeof(Animation).GetField("m_states", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(this, new List<AnimationState>());
            if (clip != null)
            {
                AddClip(clip, clip.name);
            }
        }

        public AnimationClip clip { get; set; }

        public AnimationState this[string name]
        {
            // Unknown names get a blank state here; Unity gives null.
            get { return FindOrCreate(name); }
        }

        // Without scene content the clips are not there; a state asked for by name gets a blank clip.
        private AnimationState FindOrCreate(string name)
        {
            AnimationState s = Find(name);
            if (s == null && name != null)
            {
                AnimationClip blank = new AnimationClip();
                blank.name = name;
                s = new AnimationState(blank, name);
                m_states.Add(s);
            }
            return s;
        }

        private AnimationState Find(string name)
        {
            foreach (AnimationState s in m_states)
            {
                if (s.name == name)
                {
                    return s;
                }
            }
            return null;
        }

        public IEnumerator GetEnumerator()
        {
            return m_states.ToArray().GetEnumerator();
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState s = Find(name);
            return s == null ? null : s.clip;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            RemoveClip(newName);
            m_states.Add(new AnimationState(clip, newName));
        }

        public void RemoveClip(string clipName)
        {
            m_states.RemoveAll(s => s.name == clipName);
        }

        public void RemoveClip(AnimationClip clip)
        {
            m_states.RemoveAll(s => s.clip == clip);
        }

        public bool isPlaying
        {
            get { return m_states.Exists(s => s.IsPlaying); }
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = Find(name);
            return s != null && s.IsPlaying;
        }

        public bool Play()
        {
            if (clip == null)
            {
                return false;
            }
            if (Find(clip.name) == null)
            {
                AddClip(clip, clip.name);
            }
            return Play(clip.name);
        }

        // Plays the state and stops the others of its layer.
        public bool Play(string animation)
        {
            // Unity returns false when there is no clip; here a missing name gets a blank clip and
            // plays.
            AnimationState state = FindOrCreate(animation);
            if (state == null)
            {
                return false;
            }
            foreach (AnimationState s in m_states)
            {
                if (s != state && s.layer == state.layer)
                {
                    s.enabled = false;
                }
            }
            state.time = 0f;
            state.weight = 1f;
            state.enabled = true;
            return true;
        }

        /// <summary>
        /// Switches at once and ignores fadeLength, where Unity fades this state in and the others
        /// out.
        /// </summary>
        public void CrossFade(string animation, float fadeLength)
        {
            Play(animation);
        }

        public void Blend(string animation, float targetWeight, float fadeLength)
        {
            AnimationState state = Find(animation);
            if (state != null)
            {
                // Set at once, with fadeLength ignored; Unity fades toward it.
                state.weight = targetWeight;
                state.enabled = true;
            }
        }

        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
        {
            // Unity queues and returns a copy of the state; here the state itself comes back, and
            // it starts only for PlayNow or when nothing plays.
            AnimationState state = Find(animation);
            if (state != null && (queue == QueueMode.PlayNow || !isPlaying))
            {
                Play(animation);
            }
            return state;
        }

        public void Stop()
        {
            foreach (AnimationState s in m_states)
            {
                s.enabled = false;
                s.time = 0f;
            }
        }

        public void Stop(string name)
        {
            AnimationState s = Find(name);
            if (s != null)
            {
                s.enabled = false;
                s.time = 0f;
            }
        }

        // Posing the model is drawing work; nothing to do.
        public void Sample()
        {
        }
    }
}
