// Stand-in for the Unity engine.
namespace UnityEngine
{
    public sealed class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object asset)
        {
            this.asset = asset;
            // Done at once, while Unity finishes loading in a later frame.
            m_isDone = true;
        }

        public Object asset { get; private set; }
    }
}
