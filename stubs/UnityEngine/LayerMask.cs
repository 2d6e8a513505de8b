// Stand-in for the Unity engine.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] sm_builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water" };
        private static readonly List<string> sm_userLayers = new List<string>();

        // Built-in layers keep their numbers; any other name gets the next free user layer from 8 on.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            int index = System.Array.IndexOf(sm_builtIn, layerName);
            if (index >= 0)
            {
                return index;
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
