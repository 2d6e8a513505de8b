// Stand-in for the Unity engine.
namespace UnityEngine
{
    // A blank image of the asked size; pixels are kept but nothing is drawn.
    public class Texture2D : Texture
    {
        private Color[] m_pixels;

        internal Texture2D(int width, int height)
        {
            m_width = width;
            m_height = height;
            m_pixels = new Color[width * height];
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
        {
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_width && y < m_height)
            {
                m_pixels[y * m_width + x] = color;
            }
        }

        public void Apply()
        {
        }
    }
}
