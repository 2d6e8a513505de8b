using UnityEngine;

/// <summary>
/// Small GUI helpers: the screen rect, a full-screen tinted texture, a rect scaled about its
/// centre.
/// </summary>
public static class Util
{
    public static Rect GetScreenRect()
    {
        return new Rect(0.0f, 0.0f, Screen.width, Screen.height);
    }

    /// <summary>
    /// Draws the texture over the whole screen at that opacity and puts GUI.color back.
    /// </summary>
    public static void DrawWithAlpha(Texture2D texture, float alpha)
    {
        Color guiColor = GUI.color;
        GUI.color = new Color(guiColor.r, guiColor.g, guiColor.b, alpha);
        GUI.DrawTexture(GetScreenRect(), texture);
        GUI.color = guiColor;
    }

    /// <summary>
    /// The rect scaled by scale.x and scale.y about its centre. (0, 0, 100, 50) by (0.5, 0.5)
    /// gives (25, 12.5, 50, 25).
    /// </summary>
    public static Rect ScaleCenter(this Rect rect, Vector2 scale)
    {
        float width = rect.width * scale.x;
        float height = rect.height * scale.y;
        return new Rect(rect.x + (rect.width - width) / 2.0f, rect.y + (rect.height - height) / 2.0f, width, height);
    }
}
