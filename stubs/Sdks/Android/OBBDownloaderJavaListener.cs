// Stand-in for OBBDownloaderJavaListener (the events of the Google Play OBB downloader plugin).
// Nothing is ever downloaded; only the refusal message of ObbDownloader.FetchOBB is raised.
using System;

public static class OBBDownloaderJavaListener
{
    public static event Action EventDownloadCompleted;
    public static event Action<double, double> EventProgressChanged;
    public static event Action EventContinueDownloading;
    public static event Action<string> EventSendedDownloadMessage;
    public static event Action EventUnavailableNetwork;

    internal static void RaiseSendedDownloadMessage(string message)
    {
        if (EventSendedDownloadMessage != null)
        {
            EventSendedDownloadMessage(message);
        }
    }
}
