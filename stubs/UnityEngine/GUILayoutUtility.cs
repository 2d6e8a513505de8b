// Stand-in for the Unity engine.
namespace UnityEngine
{
    // Layout draws nothing here: a reserved rect has no place and no size.
    public static class GUILayoutUtility
    {
        public static Rect GetRect(GUIContent content, GUIStyle style)
        {
            return new Rect(0f, 0f, 0f, 0f);
        }
    }
}
