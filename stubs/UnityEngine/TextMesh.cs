// Stand-in for the Unity engine.
namespace UnityEngine
{
    public sealed class TextMesh : Component
    {
        public Font font { get; set; }
    }
}
