// Stand-in for the Unity engine.
namespace UnityEngine
{
    // There is no physics world: every cast hits nothing.
    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance)
        {
            return false;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
        {
            return new RaycastHit[0];
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask)
        {
            return new RaycastHit[0];
        }

        public static bool SphereCast(Ray ray, float radius, float distance)
        {
            return false;
        }

        /// <summary>
        /// Does nothing in this stub; in Unity, this call makes the physics engine skip or restore
        /// collisions between the two colliders.
        /// </summary>
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
        {
        }
    }
}
