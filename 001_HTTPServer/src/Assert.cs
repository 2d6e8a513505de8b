using UnityEngine;

/// <summary>
/// The game's assertion: a failed check is logged as an error and the caller goes on with its
/// fallback, so it never throws. Internal, so it does not hide the test framework's Assert
/// from other assemblies.
/// </summary>
internal static class Assert
{
    public static void Throw(string message)
    {
        Throw(message, null);
    }

    public static void Throw(string message, Object context)
    {
        Debug.LogError(message, context);
    }
}
