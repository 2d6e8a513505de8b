/*
 * A plain triple of float coordinates with public fields and no arithmetic or comparison.
 */
namespace SM_Core
{
    public struct Vector3f
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3f(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}
