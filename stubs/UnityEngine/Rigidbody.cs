// Stand-in for the Unity engine.
namespace UnityEngine
{
    // No physics world: the body keeps its settings and never moves by itself.
    public sealed class Rigidbody : Component
    {
        public bool useGravity { get; set; } = true;

        // Resting: the body's velocity is dropped.
        public void Sleep()
        {
            velocity = Vector3.zero;
        }

        public Vector3 velocity { get; set; }

        // Impulses change the velocity, which nothing integrates; spin is not kept.
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (mode == ForceMode.VelocityChange || mode == ForceMode.Impulse)
            {
                velocity += force;
            }
        }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
        }

        public void AddTorque(float x, float y, float z, ForceMode mode)
        {
        }
    }
}
