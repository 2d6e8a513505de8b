// Stand-in for the Unity engine.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        public void AddFloat(string name, float value)
        {
            m_values[name] = value;
        }

        public void AddColor(string name, Color value)
        {
            m_values[name] = value;
        }

        public void Clear()
        {
            m_values.Clear();
        }
    }
}
