// Stand-in for the Unity engine.
namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal readonly object m_value;

        internal GUILayoutOption(object value)
        {
            m_value = value;
        }
    }
}
