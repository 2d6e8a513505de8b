// Stand-in for GooglePlayLicenseChecker (the Google Play licence verification plugin, LVL). No
// licence server answers for this install: every check is refused as not licensed.
using System;

public static class GooglePlayLicenseChecker
{
    public const string NotLicensed = "NOT_LICENSED";

    /// <summary>
    /// Answers through onResult(allowed, reason); the stand-in always answers (false, NotLicensed).
    /// </summary>
    public static void checkLicense(string publicKey, Action<bool, string> onResult)
    {
        if (onResult != null)
        {
            onResult(false, NotLicensed);
        }
    }
}
