// Stand-in for the Unity engine.
namespace UnityEngine
{
    public sealed class Font : Object
    {
        public Material material { get; set; }
    }
}
