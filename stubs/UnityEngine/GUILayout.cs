// Stand-in for the Unity engine.
namespace UnityEngine
{
    // Layout with no display: nothing is drawn and no button is ever pressed.
    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        /// <summary>
        /// Returns the position unchanged; Unity returns it as moved by the user's scrolling.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            return scrollPosition;
        }

        public static void EndScrollView()
        {
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return false;
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
        }

        /// <summary>
        /// Returns the text unchanged; Unity returns it as edited by the user.
        /// </summary>
        public static string TextField(string text, params GUILayoutOption[] options)
        {
            return text;
        }

        public static GUILayoutOption Height(float height)
        {
            return new GUILayoutOption(height);
        }
    }
}
