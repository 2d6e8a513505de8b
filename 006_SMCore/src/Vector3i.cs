/*
 * An integer 3D triple with public fields. Unlike Vector2i, it defines no equality operators.
 */
namespace SM_Core
{
    public struct Vector3i
    {
        public int X;
        public int Y;
        public int Z;

        public Vector3i(int x, int y, int z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}
