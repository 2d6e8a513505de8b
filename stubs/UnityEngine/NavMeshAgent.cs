// Stand-in for the Unity engine.
namespace UnityEngine
{
    // No navigation mesh: a destination is kept but no path is found.
    public sealed class NavMeshAgent : Behaviour
    {
        public float speed { get; set; } = 3.5f;

        public float angularSpeed { get; set; } = 120f;

        public bool updatePosition { get; set; } = true;

        public bool updateRotation { get; set; } = true;

        public Vector3 destination { get; private set; }

        public Vector3 nextPosition
        {
            get { return transform.position; }
            set { }
        }

        public NavMeshPathStatus pathStatus { get; private set; }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            pathStatus = NavMeshPathStatus.PathInvalid;
            return false;
        }

        public void ResetPath()
        {
            destination = transform.position;
            pathStatus = NavMeshPathStatus.PathComplete;
        }
    }
}
