using System;
using UnityEngine;

/// <summary>
/// Licence check of the install against Google Play, and the device id the game's server knows the
/// player by. A refused licence stays refused until a later check is allowed.
/// </summary>
public class SecurityManager : Singleton<SecurityManager>
{
    public enum LicenseState
    {
        NotChecked,
        Checking,
        Licensed,
        NotLicensed
    }

    // The game's placeholder for its Google Play licence key (as in ObbDownloaderManager); no key is set here.
    private const string LicensePublicKey = "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";

    private LicenseState m_licenseState = LicenseState.NotChecked;
    private string m_licenseRefusal = string.Empty;

    public LicenseState State
    {
        get { return m_licenseState; }
    }

    public static string GetDeviceUniqueIdentifier()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    /// <summary>
    /// Asks the licence service once per call; does nothing while a check runs or once the
    /// licence was allowed. The key is the game's own Google Play licence key.
    /// </summary>
    public void CheckLicense()
    {
        if (m_licenseState == LicenseState.Checking || m_licenseState == LicenseState.Licensed)
        {
            return;
        }

        m_licenseState = LicenseState.Checking;
        GooglePlayLicenseChecker.checkLicense(LicensePublicKey, OnLicenseChecked);
    }

    private void OnLicenseChecked(bool allowed, string reason)
    {
        if (allowed)
        {
            m_licenseState = LicenseState.Licensed;
            m_licenseRefusal = string.Empty;
            return;
        }

        m_licenseState = LicenseState.NotLicensed;
        m_licenseRefusal = reason ?? string.Empty;
        Debug.LogError("SecurityManager: licence refused (" + m_licenseRefusal + ")");
    }
}
