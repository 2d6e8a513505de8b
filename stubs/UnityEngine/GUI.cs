// Stand-in for the Unity engine.
namespace UnityEngine
{
    // Immediate-mode drawing with no display: nothing is drawn and no button is ever pressed.
    public static class GUI
    {
        public delegate void WindowFunction(int id);

        private static GUISkin sm_skin;

        public static Color color { get; set; } = Color.white;

        public static int depth { get; set; }

        public static bool enabled { get; set; } = true;

        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static GUISkin skin
        {
            get
            {
                if (sm_skin == null)
                {
                    sm_skin = new GUISkin();
                }
                return sm_skin;
            }
            set { sm_skin = value; }
        }

        // Each OnGUI call starts from the default state, with a repaint event.
        internal static void BeginCall()
        {
            color = Color.white;
            enabled = true;
            matrix = Matrix4x4.identity;
            Event.current.type = EventType.Repaint;
        }

        public static void BeginGroup(Rect position)
        {
        }

        public static void EndGroup()
        {
        }

        public static void Box(Rect position, string text)
        {
        }

        public static bool Button(Rect position, string text)
        {
            return false;
        }

        public static bool Button(Rect position, Texture image, GUIStyle style)
        {
            return false;
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            return false;
        }

        public static void DrawTexture(Rect position, Texture image)
        {
        }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
        {
        }

        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords)
        {
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }

        public static void Label(Rect position, GUIContent content, GUIStyle style)
        {
        }

        /// <summary>
        /// Calls the window function at once and returns the rect unchanged. In Unity the returned
        /// rect is where the window ended up, which moves when the user drags it.
        /// </summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
        {
            func(id);
            return clientRect;
        }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect)
        {
        }
    }
}
