// Stand-in for the Unity engine.
namespace UnityEngine
{
    // Editor drawing: nothing to do.
    public static class Gizmos
    {
        public static void DrawIcon(Vector3 center, string name)
        {
        }
    }
}
