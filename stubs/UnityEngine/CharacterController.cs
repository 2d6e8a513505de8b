// Stand-in for the Unity engine.
namespace UnityEngine
{
    // No collisions: a move is applied as asked.
    public class CharacterController : Collider
    {
        public float radius { get; set; } = 0.5f;

        public CollisionFlags Move(Vector3 motion)
        {
            transform.position += motion;
            return CollisionFlags.None;
        }
    }
}
