// Stand-in for the Unity engine.
namespace UnityEngine
{
    // A blank image of the asked size; nothing is drawn.
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            m_width = width;
            m_height = height;
        }
    }
}
