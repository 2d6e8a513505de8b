/*
 * An integer 2D point that compares by value through ==, != and Equals.
 */
namespace SM_Core
{
    public struct Vector2i
    {
        /// <summary>
        /// All zero, the same as default(Vector2i).
        /// </summary>
        public static readonly Vector2i Zero = new Vector2i(0, 0);

        public int X;
        public int Y;

        public Vector2i(int x, int y)
        {
            X = x;
            Y = y;
        }

        public static bool operator ==(Vector2i a, Vector2i b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(Vector2i a, Vector2i b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            // A boxed value of any other type, or null, is never equal.
            return obj is Vector2i && this == (Vector2i)obj;
        }

        public override int GetHashCode()
        {
            // Multiplication binds before ^, so (1, 2) hashes to 397 ^ 2 = 399, and equal points
            // always hash alike.
            return X * 397 ^ Y;
        }
    }
}
