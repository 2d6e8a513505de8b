using UnityEngine;

/// <summary>
/// Debug output of the game's components.
/// </summary>
public static class DebugUtils
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }
}
