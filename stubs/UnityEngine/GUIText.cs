// Stand-in for the Unity engine.
namespace UnityEngine
{
    public sealed class GUIText : Behaviour
    {
        public Font font { get; set; }

        public string text { get; set; }

        public Vector2 pixelOffset { get; set; }
    }
}
