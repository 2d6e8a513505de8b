// Stand-in for the Unity engine.
namespace UnityEngine
{
    // No navigation mesh: no path is ever found.
    public sealed class NavMeshAgent : Behaviour
    {
        public float speed { get; set; } = 3.5f;

        public float angularSpeed { get; set; } = 120f;

        public bool updatePosition { get; set; } = true;

        public bool updateRotation { get; set; } = true;

        public Vector3 nextPosition
        {
            get { return transform.position; }
            // The value is ignored; in Unity, setting nextPosition moves the agent's simulated
            // position.
            set { }
        }

        public bool hasPath
        {
            get { return false; }
        }

        public NavMeshPathStatus pathStatus { get; private set; }

        public bool SetDestination(Vector3 target)
        {
            pathStatus = NavMeshPathStatus.PathInvalid;
            return false;
        }

        public void ResetPath()
        {
            pathStatus = NavMeshPathStatus.PathComplete;
        }
    }
}
