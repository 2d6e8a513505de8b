// Stand-in for the Unity engine.
namespace UnityEngine
{
    // No physics world: the body keeps its settings and never moves by itself.
    public sealed class Rigidbody : Component
    {
        public bool useGravity { get; set; } = true;

        public bool IsSleeping { get; private set; }

        public void Sleep()
        {
            IsSleeping = true;
        }

        public Vector3 velocity { get; set; }

        public Vector3 angularVelocity { get; set; }

        // Impulses change the velocity, which nothing integrates.
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (mode == ForceMode.VelocityChange || mode == ForceMode.Impulse)
            {
                velocity += force;
            }
        }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (mode == ForceMode.VelocityChange || mode == ForceMode.Impulse)
            {
                angularVelocity += torque;
            }
        }

        public void AddTorque(float x, float y, float z, ForceMode mode)
        {
            AddTorque(new Vector3(x, y, z), mode);
        }
    }
}
