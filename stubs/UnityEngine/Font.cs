// Stand-in for the Unity engine.
namespace UnityEngine
{
    public sealed class Font : Object
    {
        public Material material { get; set; }

        // No glyph tables: every character counts as present.
        public bool HasCharacter(char c)
        {
            return true;
        }
    }
}
