// Stand-in for the Unity engine.
namespace UnityEngine
{
    // Column-major 4x4 matrix, as the engine keeps it; the GUI matrix is the one the parts use.
    public struct Matrix4x4
    {
        /// <summary>
        /// A copy of this struct refers to the same array as the original, so a write through one
        /// copy shows in the other; Unity's Matrix4x4 is copied by value.
        /// </summary>
        private float[] m_values;

        private float this[int row, int column]
        {
            // With no array yet, the matrix reads as identity, so new Matrix4x4() is identity in
            // this stub, unlike Unity, where it is all zeros.
            get { return m_values == null ? (row == column ? 1f : 0f) : m_values[row + column * 4]; }
            set
            {
                if (m_values == null)
                {
                    m_values = identity.m_values;
                }
                m_values[row + column * 4] = value;
            }
        }

        public static Matrix4x4 identity
        {
            get
            {
                Matrix4x4 m = new Matrix4x4();
                m.m_values = new float[16];
                for (int i = 0; i < 4; i++)
                {
                    m.m_values[i * 5] = 1f;
                }
                return m;
            }
        }

        internal static Matrix4x4 Multiply(Matrix4x4 lhs, Matrix4x4 rhs)
        {
            Matrix4x4 res = identity;
            for (int r = 0; r < 4; r++)
            {
                for (int c = 0; c < 4; c++)
                {
                    float sum = 0f;
                    for (int k = 0; k < 4; k++)
                    {
                        sum += lhs[r, k] * rhs[k, c];
                    }
                    res[r, c] = sum;
                }
            }
            return res;
        }

        internal static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Vector3 right = q * new Vector3(s.x, 0f, 0f);
            Vector3 up = q * new Vector3(0f, s.y, 0f);
            Vector3 fwd = q * new Vector3(0f, 0f, s.z);
            Matrix4x4 m = identity;
            m[0, 0] = right.x; m[1, 0] = right.y; m[2, 0] = right.z;
            m[0, 1] = up.x; m[1, 1] = up.y; m[2, 1] = up.z;
            m[0, 2] = fwd.x; m[1, 2] = fwd.y; m[2, 2] = fwd.z;
            m[0, 3] = pos.x; m[1, 3] = pos.y; m[2, 3] = pos.z;
            return m;
        }
    }
}
