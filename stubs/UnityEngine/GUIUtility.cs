// Stand-in for the Unity engine.
namespace UnityEngine
{
    // Changes GUI.matrix as the engine does, so the game's own matrix saves and restores stay right.
    public static class GUIUtility
    {
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
            AroundPivot(Quaternion.Euler(0f, 0f, angle), Vector3.one, pivotPoint);
        }

        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
        {
            AroundPivot(Quaternion.identity, new Vector3(scale.x, scale.y, 1f), pivotPoint);
        }

        private static void AroundPivot(Quaternion rotation, Vector3 scale, Vector2 pivotPoint)
        {
            Matrix4x4 m = Matrix4x4.Multiply(
                Matrix4x4.TRS(new Vector3(pivotPoint.x, pivotPoint.y, 0f), rotation, scale),
                Matrix4x4.TRS(new Vector3(-pivotPoint.x, -pivotPoint.y, 0f), Quaternion.identity, Vector3.one));
            GUI.matrix = Matrix4x4.Multiply(m, GUI.matrix);
        }
    }
}
