// Stand-in for the Unity engine.
namespace UnityEngine
{
    // Keeps the text settings; sizes are measured at a fixed width per character, as no font is rasterised.
    [System.Serializable]
    public sealed class GUIStyle
    {
        public GUIStyle()
        {
        }

        // As the engine does, a null style copies the default one.
        public GUIStyle(GUIStyle other)
        {
            if (other == null)
            {
                return;
            }
            normal.textColor = other.normal.textColor;
            font = other.font;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            clipping = other.clipping;
            fixedWidth = other.fixedWidth;
            fixedHeight = other.fixedHeight;
        }

        public static GUIStyle none
        {
            get { return new GUIStyle(); }
        }

        public GUIStyleState normal { get; set; } = new GUIStyleState();

        public Font font { get; set; }

        public int fontSize { get; set; }

        public FontStyle fontStyle { get; set; }

        public TextAnchor alignment { get; set; }

        public bool wordWrap { get; set; }

        public TextClipping clipping { get; set; }

        public float fixedWidth { get; set; }

        public float fixedHeight { get; set; }

        private float LineHeight
        {
            get { return fontSize > 0 ? fontSize * 1.2f : 16f; }
        }

        private float CharWidth
        {
            get { return (fontSize > 0 ? fontSize : 13) * 0.6f; }
        }

        public Vector2 CalcSize(GUIContent content)
        {
            string text = content == null || content.text == null ? string.Empty : content.text;
            string[] lines = text.Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Mathf.Max(longest, line.Length);
            }
            float w = fixedWidth > 0f ? fixedWidth : longest * CharWidth;
            float h = fixedHeight > 0f ? fixedHeight : lines.Length * LineHeight;
            return new Vector2(w, h);
        }

        /// <summary>
        /// Counts lines at a fixed glyph width rather than measuring the font's glyphs as Unity
        /// does. At font size 0 a character is 13 * 0.6 = 7.8 px wide, so a width of 80 fits 10
        /// characters. A 25-character line with word wrap then takes (25 + 9) / 10 = 3 lines, and 3
        /// * 16 = 48 px.
        /// </summary>
        public float CalcHeight(GUIContent content, float width)
        {
            if (fixedHeight > 0f)
            {
                return fixedHeight;
            }
            string text = content == null || content.text == null ? string.Empty : content.text;
            int perLine = Mathf.Max(1, (int)(width / CharWidth));
            int lines = 0;
            foreach (string line in text.Split('\n'))
            {
                lines += wordWrap ? Mathf.Max(1, (line.Length + perLine - 1) / perLine) : 1;
            }
            return lines * LineHeight;
        }

        /// <summary>
        /// Draws nothing here; Unity renders the style's background and the content inside the
        /// given rect.
        /// </summary>
        public void Draw(Rect position, GUIContent content, bool isHover, bool isActive, bool on, bool hasKeyboardFocus)
        {
        }
    }
}
