// Stand-in for the Unity engine.
namespace UnityEngine
{
    // No sound is made; the source keeps its settings and plays for its clip's length.
    public sealed class AudioSource : Behaviour
    {
        private bool m_playing;
        private float m_startedAt;

        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public float pitch { get; set; } = 1f;

        public bool loop { get; set; }

        public bool mute { get; set; }

        public bool playOnAwake { get; set; } = true;

        public float time
        {
            get { return m_playing ? (Time.time - m_startedAt) * pitch : 0f; }
            set { m_startedAt = Time.time - (pitch == 0f ? 0f : value / pitch); }
        }

        public bool isPlaying
        {
            get
            {
                if (!m_playing || clip == null)
                {
                    return false;
                }
                return loop || time < clip.length;
            }
        }

        public void Play()
        {
            m_playing = true;
            m_startedAt = Time.time;
        }

        public void Pause()
        {
            // The position is dropped, so time then reads 0, while Unity keeps the paused
            // position.
            m_playing = false;
        }

        public void Stop()
        {
            m_playing = false;
        }

        // Silence: every band is zero.
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            // Channel and window are ignored, and the length is not checked, though Unity requires
            // a power of two.
            System.Array.Clear(samples, 0, samples.Length);
        }
    }
}
