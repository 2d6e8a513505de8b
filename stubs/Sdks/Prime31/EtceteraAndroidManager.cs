// Stand-in for EtceteraAndroidManager of the Prime31 Etcetera plugin: the event of a native alert's
// button. No native alert is shown by the stand-in, so it is never raised.
using System;

public static class EtceteraAndroidManager
{
    public static event Action<string> alertButtonClickedEvent;
}
