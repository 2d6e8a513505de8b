// Stand-in for the Unity engine.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        public Bounds bounds
        {
            // A zero-size box at the position, unlike Unity's box around the collider's shape.
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }
}
