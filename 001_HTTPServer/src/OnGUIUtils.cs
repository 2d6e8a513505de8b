using UnityEngine;

/// <summary>
/// OnGUI layout helpers.
/// </summary>
public static class OnGUIUtils
{
    /// <summary>
    /// A rect given in fractions of the screen, in pixels: (0, 0, 0.5, 1) is the left half.
    /// </summary>
    public static Rect ConvertToScreenRect(Rect rect)
    {
        Rect screenRect;
        Utils.ToScreenPos(rect, out screenRect);
        return screenRect;
    }
}
