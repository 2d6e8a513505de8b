// Stand-in for the Unity engine.
namespace UnityEngine
{
    // The GUI event being handled; with no input it is always a repaint.
    public sealed class Event
    {
        private static readonly Event sm_current = new Event();

        public static Event current
        {
            get { return sm_current; }
        }

        public EventType type { get; set; } = EventType.Repaint;

        public KeyCode keyCode { get; set; }

        public int clickCount { get; set; }

        public Vector2 mousePosition { get; set; }

        public void Use()
        {
            type = EventType.Used;
        }
    }
}
