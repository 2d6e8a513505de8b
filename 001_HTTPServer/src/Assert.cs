using UnityEngine;

/// <summary>
/// The game's assertion: reports a broken expectation in the log and lets the code go on
/// to its own fallback.
/// </summary>
public static class Assert
{
    public static void Throw(string message)
    {
        Debug.LogError("Assert: " + message);
    }

    /// <summary>
    /// context names the object concerned, as Debug.LogError takes it.
    /// </summary>
    public static void Throw(string message, Object context)
    {
        Debug.LogError("Assert: " + message, context);
    }
}
