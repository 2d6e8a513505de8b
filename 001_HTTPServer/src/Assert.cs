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
}
