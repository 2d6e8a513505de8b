// Stand-in for the Unity engine.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }

        /// <summary>
        /// Settable here; read-only in Unity.
        /// </summary>
        public Collider collider { get; set; }

        public Transform transform
        {
            get { return collider == null ? null : collider.transform; }
        }
    }
}
