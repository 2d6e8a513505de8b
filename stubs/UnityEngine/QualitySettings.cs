// Stand-in for the Unity engine.
namespace UnityEngine
{
    /// <summary>
    /// Values are only stored; nothing renders with them.
    /// </summary>
    public static class QualitySettings
    {
        public static BlendWeights blendWeights { get; set; } = BlendWeights.TwoBones;

        public static float lodBias { get; set; } = 1f;

        public static float shadowDistance { get; set; } = 150f;
    }
}
