// Stand-in for the Unity engine.
namespace UnityEngine
{
    public enum FFTWindow
    {
        BlackmanHarris = 5
    }
}
