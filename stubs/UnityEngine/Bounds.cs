// Stand-in for the Unity engine.
namespace UnityEngine
{
    // An axis-aligned box.
    public struct Bounds
    {
        private readonly Vector3 m_center;
        private readonly Vector3 m_extents;

        /// <summary>
        /// Internal here, while Unity's constructor is public.
        /// </summary>
        internal Bounds(Vector3 center, Vector3 size)
        {
            m_center = center;
            m_extents = size * 0.5f;
        }

        public bool Contains(Vector3 point)
        {
            Vector3 lo = m_center - m_extents;
            Vector3 hi = m_center + m_extents;
            return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
        }
    }
}
