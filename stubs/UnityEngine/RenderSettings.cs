// Stand-in for the Unity engine.
namespace UnityEngine
{
    /// <summary>
    /// Values are only stored; nothing is lit or drawn.
    /// </summary>
    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);

        public static bool fog { get; set; }

        public static Material skybox { get; set; }
    }
}
