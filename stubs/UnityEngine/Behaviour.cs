// Stand-in for the Unity engine.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value)
                {
                    return;
                }
                m_enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null && m_gameObject != null && m_gameObject.activeInHierarchy && mb.m_awoken)
                {
                    EngineLoop.InvokeMessage(mb, value ? "OnEnable" : "OnDisable", null, false);
                }
            }
        }
    }
}
