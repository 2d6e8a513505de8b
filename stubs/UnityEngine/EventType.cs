// Stand-in for the Unity engine.
namespace UnityEngine
{
    public enum EventType
    {
        MouseDown = 0,
        KeyDown = 4,
        Repaint = 7,
        Used = 12,
        repaint = 7,
        keyDown = 4
    }
}
