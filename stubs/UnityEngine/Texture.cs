// Stand-in for the Unity engine.
namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_width;
        internal int m_height;

        public int width
        {
            get { return m_width; }
            // Unity's base setter throws; this one stores.
            set { m_width = value; }
        }

        public int height
        {
            get { return m_height; }
            set { m_height = value; }
        }
    }
}
