/// <summary>
/// Fixed settings shared by the social windows.
/// </summary>
public static class SettingsManager
{
    public const int DAY_IN_SECONDS = 24 * 60 * 60;
}
