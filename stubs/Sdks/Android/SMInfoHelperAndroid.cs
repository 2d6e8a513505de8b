// Stand-in for SMInfoHelperAndroid (the native Android device-information plugin). This machine is
// no Android device: the Android identifiers (Android id, device id, serial number, IMEI, MAC
// addresses, advertising id) are empty; CPU, memory and version come from this process.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

public static class SMInfoHelperAndroid
{
    public static string AndroidID
    {
        get { return string.Empty; }
    }

    public static string DeviceID
    {
        get { return string.Empty; }
    }

    public static string DeviceSerialNumber
    {
        get { return string.Empty; }
    }

    public static string Imei
    {
        get { return string.Empty; }
    }

    public static string WifiMAC
    {
        get { return string.Empty; }
    }

    public static string BluetoothMAC
    {
        get { return string.Empty; }
    }

    public static string AdvertisingIdentifier
    {
        get { return string.Empty; }
    }

    public static string CPU
    {
        get { return RuntimeInformation.ProcessArchitecture.ToString(); }
    }

    public static int CPUFrequency
    {
        get { return 0; }
    }

    public static long FreeSystemMemorySize
    {
        get
        {
            GCMemoryInfo info = GC.GetGCMemoryInfo();
            return Math.Max(0L, info.TotalAvailableMemoryBytes - info.MemoryLoadBytes);
        }
    }

    public static long FreeInternalMemory
    {
        get
        {
            try
            {
                return new DriveInfo(Path.GetPathRoot(AppContext.BaseDirectory)).AvailableFreeSpace;
            }
            catch (Exception)
            {
                return 0L;
            }
        }
    }

    public static string BundleVersion
    {
        get
        {
            Assembly entry = Assembly.GetEntryAssembly();
            Version version = entry != null ? entry.GetName().Version : null;
            return version != null ? version.ToString(3) : "1.0.0";
        }
    }
}
