// Stand-in for the Unity engine.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;

        public float intensity { get; set; } = 1f;

        public LightShadows shadows { get; set; }
    }
}
