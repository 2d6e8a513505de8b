// Stand-in for TwitterManager (the events of the Prime31 Twitter plugin). Only the failures are
// ever raised (see TwitterAndroid).
using System;

public static class TwitterManager
{
    public static event Action<string> loginSucceededEvent;
    public static event Action<string> loginFailedEvent;
    public static event Action<object> requestDidFinishEvent;
    public static event Action<string> requestDidFailEvent;

    internal static void RaiseLoginFailed(string error)
    {
        if (loginFailedEvent != null)
        {
            loginFailedEvent(error);
        }
    }

    internal static void RaiseRequestFailed(string error)
    {
        if (requestDidFailEvent != null)
        {
            requestDidFailEvent(error);
        }
    }
}
