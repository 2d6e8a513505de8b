// Stand-in for the Unity engine.
namespace UnityEngine
{
    // No layout pass: every reserved rect is empty.
    public static class GUILayoutUtility
    {
        public static Rect GetRect(GUIContent content, GUIStyle style)
        {
            return new Rect();
        }
    }
}
