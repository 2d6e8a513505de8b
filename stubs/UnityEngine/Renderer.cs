// Stand-in for the Unity engine.
namespace UnityEngine
{
    // Nothing is drawn; the renderer keeps its materials.
    public class Renderer : Component
    {
        private Material[] m_sharedMaterials = new Material[0];
        private MaterialPropertyBlock m_block;

        public bool enabled { get; set; } = true;

        public Material[] sharedMaterials
        {
            get { return (Material[])m_sharedMaterials.Clone(); }
            set { m_sharedMaterials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material sharedMaterial
        {
            get { return m_sharedMaterials.Length > 0 ? m_sharedMaterials[0] : null; }
            set
            {
                if (m_sharedMaterials.Length == 0)
                {
                    m_sharedMaterials = new Material[1];
                }
                m_sharedMaterials[0] = value;
            }
        }

        // The renderer's own copy of its first material.
        public Material material
        {
            get
            {
                Material shared = sharedMaterial;
                if (shared != null && !shared.m_isInstance)
                {
                    shared = new Material(shared);
                    shared.m_isInstance = true;
                    sharedMaterial = shared;
                }
                return shared;
            }
            set { sharedMaterial = value; }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            // The block is only kept and nothing draws with it, while Unity applies it when
            // rendering.
            m_block = properties;
        }
    }
}
