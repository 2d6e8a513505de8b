// Stand-in for the Unity engine.
using System;

namespace UnityEngine
{
    // Bundles are not read: every asset asked for is a blank placeholder, as Resources.Load gives.
    public sealed class AssetBundle : Object
    {
        public Object Load(string name, Type type)
        {
            return m_unloaded ? null : UnityEngine.Resources.Placeholder(name, type);
        }

        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            return new AssetBundleRequest(Load(name, type));
        }

        private bool m_unloaded;

        public void Unload(bool unloadAllLoadedObjects)
        {
            m_unloaded = true;
        }
    }
}
