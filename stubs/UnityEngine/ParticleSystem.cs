// Stand-in for the Unity engine.
namespace UnityEngine
{
    // No particles are made.
    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public int particleCount
        {
            get { return 0; }
        }

        public void Play()
        {
            // Stays true until Stop, while Unity also clears isPlaying when a non-looping system
            // ends.
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void Clear()
        {
        }

        public void Play(bool withChildren)
        {
            Play();
        }

        public void Stop(bool withChildren)
        {
            Stop();
        }
    }
}
