// Stand-in for the Unity engine.
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] sm_layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        private static readonly System.Collections.Generic.List<string> sm_userLayers = new System.Collections.Generic.List<string>();

        private int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask = new LayerMask();
            mask.m_Mask = intVal;
            return mask;
        }

        // Built-in layers keep their numbers; other names get the next user layer from 8 on.
        public static int NameToLayer(string layerName)
        {
            int index = System.Array.IndexOf(sm_layers, layerName);
            if (index >= 0 && layerName.Length > 0)
            {
                return index;
            }
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            if (!sm_userLayers.Contains(layerName))
            {
                if (sm_userLayers.Count >= 24)
                {
                    return -1;
                }
                sm_userLayers.Add(layerName);
            }
            return 8 + sm_userLayers.IndexOf(layerName);
        }
    }
}
