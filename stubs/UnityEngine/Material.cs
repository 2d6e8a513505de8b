// Stand-in for the Unity engine.
using System.Collections.Generic;

namespace UnityEngine
{
    // Keeps its shader, textures and their offsets and scales; nothing is drawn.
    public class Material : Object
    {
        private readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
        private readonly Dictionary<string, Vector2> m_scales = new Dictionary<string, Vector2>();
        private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        internal bool m_isInstance;

        internal Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            m_textures = new Dictionary<string, Texture>(source.m_textures);
            m_offsets = new Dictionary<string, Vector2>(source.m_offsets);
            m_scales = new Dictionary<string, Vector2>(source.m_scales);
            m_floats = new Dictionary<string, float>(source.m_floats);
            m_colors = new Dictionary<string, Color>(source.m_colors);
        }

        public Shader shader { get; set; }

        public int renderQueue { get; set; } = 2000;

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        /// <summary>
        /// True only for properties set on this material or copied from its source; Unity's
        /// HasProperty asks the shader, so a property the shader declares counts even when never
        /// set.
        /// </summary>
        public bool HasProperty(string propertyName)
        {
            return m_textures.ContainsKey(propertyName) || m_offsets.ContainsKey(propertyName) || m_scales.ContainsKey(propertyName)
                || m_floats.ContainsKey(propertyName) || m_colors.ContainsKey(propertyName);
        }

        public Texture GetTexture(string propertyName)
        {
            Texture t;
            return m_textures.TryGetValue(propertyName, out t) ? t : null;
        }

        private void SetTexture(string propertyName, Texture texture)
        {
            m_textures[propertyName] = texture;
        }

        public void SetTextureOffset(string propertyName, Vector2 offset)
        {
            m_offsets[propertyName] = offset;
        }

        public void SetTextureScale(string propertyName, Vector2 scale)
        {
            m_scales[propertyName] = scale;
        }

        public float GetFloat(string propertyName)
        {
            float f;
            return m_floats.TryGetValue(propertyName, out f) ? f : 0f;
        }

        public void SetFloat(string propertyName, float value)
        {
            m_floats[propertyName] = value;
        }

        public Color GetColor(string propertyName)
        {
            Color c;
            return m_colors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f);
        }
    }
}
