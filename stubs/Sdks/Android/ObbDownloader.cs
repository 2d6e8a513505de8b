// Stand-in for ObbDownloader (the Google Play OBB expansion-file downloader plugin). This machine
// is no Android device and holds no licensed expansion file: no path is found, and a fetch is
// refused by the licence check (reported through OBBDownloaderJavaListener.EventSendedDownloadMessage).
public static class ObbDownloader
{
    public const string LicenceRefusedMessage = "Download error: the licence check refused the expansion file (not licensed).";

    public static string GoogleplayPublecKey { get; set; }

    public static int OBBSize { get; set; }

    public static string DownloadURI { get; set; }

    public static int VersionCode
    {
        get { return 0; }
    }

    public static string ObbPackage
    {
        get { return string.Empty; }
    }

    public static bool RunningOnAndroid()
    {
        return false;
    }

    public static string GetExpansionFilePath()
    {
        return null;
    }

    public static string GetMainOBBPath(string expansionFilePath)
    {
        return null;
    }

    public static void FetchOBB()
    {
        OBBDownloaderJavaListener.RaiseSendedDownloadMessage(LicenceRefusedMessage);
    }
}
