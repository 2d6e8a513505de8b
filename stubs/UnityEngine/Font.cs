// Stand-in for the Unity engine.
namespace UnityEngine
{
    public sealed class Font : Object
    {
        public Material material { get; set; }

        // The stand-in font draws every printable character.
        public bool HasCharacter(char c)
        {
            return !char.IsControl(c);
        }
    }
}
