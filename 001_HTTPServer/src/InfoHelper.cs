/*
 * Gathers device, platform and process details behind one static class. Each getter reads its
 * value on every access, with nothing cached. Ten values come straight from Unity's SystemInfo and
 * Application or from .NET's Environment. Memory, CPU, bundle version and hardware identifiers are
 * forwarded to SMInfoHelperAndroid.
 */
using System;
using UnityEngine;

public static class InfoHelper
{
    /// <summary>
    /// A fixed title, returned unchanged by GameName.
    /// </summary>
    private const string GameNameString = "I, Gladiator";


    public static string DeviceModel { get { return SystemInfo.deviceModel; } }
    /// <summary>
    /// Holds the RuntimePlatform enum member's name as text.
    /// </summary>
    public static string DevicePlatform { get { return Application.platform.ToString(); } }
    public static string DeviceUUID { get { return SystemInfo.deviceUniqueIdentifier; } }
    public static string DeviceName { get { return SystemInfo.deviceName; } }
    public static string GraphicDeviceName { get { return SystemInfo.graphicsDeviceName; } }
    public static string MachineName { get { return Environment.MachineName; } }
    public static SystemLanguage SystemLanguage { get { return Application.systemLanguage; } }
    public static string OperationSystem { get { return SystemInfo.operatingSystem; } }

    /// <summary>
    /// Unity reports this size in megabytes.
    /// </summary>
    public static int SystemMemory { get { return SystemInfo.systemMemorySize; } }
    public static long FreeSystemMemorySize { get { return SMInfoHelperAndroid.FreeSystemMemorySize; } }
    
    public static long FreeInternalMemory { get { return SMInfoHelperAndroid.FreeInternalMemory; } }
    
    public static string CPU { get { return SMInfoHelperAndroid.CPU; } }
    /// <summary>
    /// Counts logical processors as the runtime sees them.
    /// </summary>
    public static int  CPUCount { get { return Environment.ProcessorCount; } }
    public static int CPUFrequency { get { return SMInfoHelperAndroid.CPUFrequency; } }
    public static string BundleVersion { get { return SMInfoHelperAndroid.BundleVersion; } }

    public static string AdvertisingIdentifier { get { return SMInfoHelperAndroid.AdvertisingIdentifier; } }
    public static string Imei { get { return SMInfoHelperAndroid.Imei; } }
    public static string WifiMAC { get { return SMInfoHelperAndroid.WifiMAC; } }
    public static string BluetoothMAC { get { return SMInfoHelperAndroid.BluetoothMAC; } }
    /// <summary>
    /// Always returns an empty string; no platform lookup is done.
    /// </summary>
    public static string VendorId { get { return string.Empty; } }
    public static string GameName { get { return GameNameString; } }
}
