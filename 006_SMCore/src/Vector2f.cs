/*
 * A plain pair of float coordinates with public fields and no operations.
 */
namespace SM_Core
{
    public struct Vector2f
    {
        public float X;
        public float Y;

        public Vector2f(float x, float y)
        {
            X = x;
            Y = y;
        }
    }
}
