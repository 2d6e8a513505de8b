// Stand-in for the Unity engine.
namespace UnityEngine
{
    public enum HideFlags
    {
        HideAndDontSave = 13
    }
}
