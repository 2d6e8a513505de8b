// Stand-in for the Unity engine.
namespace UnityEngine
{
    public class ParticleEmitter : Component
    {
    }
}
