// Stand-in for the Unity engine.
namespace UnityEngine
{
    // There is no on-screen keyboard: one opened keeps its text and is never shown.
    public sealed class TouchScreenKeyboard
    {
        private TouchScreenKeyboard(string text)
        {
            this.text = text;
        }

        public static bool hideInput { get; set; }

        public static bool visible
        {
            get { return false; }
        }

        public string text { get; set; }

        public bool active { get; set; }

        public static TouchScreenKeyboard Open(string text)
        {
            return new TouchScreenKeyboard(text);
        }
    }
}
