/// <summary>
/// Type checks that tell which of three concrete storage classes an IStorage instance is, using the
/// is operator.
/// </summary>
public static class IStorageExt
{
    public static bool IsICloud(this IStorage storage)
    {
        return storage is iCloudStorage;
    }

    public static bool IsBinary(this IStorage storage)
    {
        return storage is BinaryStorage;
    }

    public static bool IsPlayerPrefs(this IStorage storage)
    {
        return storage is PlayerPrefsStorage;
    }
}
