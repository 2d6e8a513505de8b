// Stand-in for the Unity engine.
namespace UnityEngine
{
    // No particles are made.
    public class ParticleEmitter : Component
    {
        public int particleCount
        {
            get { return 0; }
        }

        public void ClearParticles()
        {
        }

        public void Simulate(float deltaTime)
        {
        }
    }
}
