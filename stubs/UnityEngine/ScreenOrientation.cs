// Stand-in for the Unity engine.
namespace UnityEngine
{
    public enum ScreenOrientation
    {
        LandscapeLeft = 3
    }
}
