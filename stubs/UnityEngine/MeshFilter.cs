// Stand-in for the Unity engine.
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        public Mesh mesh
        {
            // Returns sharedMesh itself; Unity hands out a per-object copy.
            get { return sharedMesh; }
            set { sharedMesh = value; }
        }
    }
}
