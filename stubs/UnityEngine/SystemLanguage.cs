// Stand-in for the Unity engine.
namespace UnityEngine
{
    public enum SystemLanguage
    {
        English = 10
    }
}
