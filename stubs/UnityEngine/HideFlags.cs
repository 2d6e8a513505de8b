// Stand-in for the Unity engine.
namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0,
        HideAndDontSave = 13
    }
}
