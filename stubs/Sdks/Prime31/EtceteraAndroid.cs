// Stand-in for EtceteraAndroid of the Prime31 Etcetera plugin (native Android alerts and e-mail composer).
// No native dialog or notification exists on this machine: nothing is shown, no button is ever
// clicked, and there is no local notification to cancel.
public static class EtceteraAndroid
{
    public static void showAlert(string title, string message, string positiveButton)
    {
    }

    public static void showAlert(string title, string message, string positiveButton, string negativeButton)
    {
    }

    public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
    {
    }

    public static void cancelAllNotifications()
    {
    }
}
