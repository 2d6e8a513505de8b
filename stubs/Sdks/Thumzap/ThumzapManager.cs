// Stand-in for ThumzapManager (the event side of the Thumzap alternative in-app store). The stand-in
// only ever raises onMenuCancelled: no paid notification ever comes.
using System;

public class ThumzapManager
{
    private static readonly ThumzapManager sm_instance = new ThumzapManager();

    public static ThumzapManager Instance
    {
        get { return sm_instance; }
    }

    public event Action<string, string> onIncomingPaidNotification;
    public event Action onIncomingNotification;
    public event Action onPurchaseRequestSent;
    public event Action onMenuCancelled;

    internal void RaiseMenuCancelled()
    {
        if (onMenuCancelled != null)
        {
            onMenuCancelled();
        }
    }
}
