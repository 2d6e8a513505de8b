// Stand-in for the Unity engine.
namespace UnityEngine
{
    public sealed class GUISkin : Object
    {
        public GUIStyle textArea { get; set; } = new GUIStyle();
    }
}
