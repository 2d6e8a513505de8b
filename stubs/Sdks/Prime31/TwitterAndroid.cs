// Stand-in for TwitterAndroid (the Prime31 Twitter plugin). No Twitter account is signed in on
// this machine: the login dialog fails and a status update fails, through TwitterManager.
public static class TwitterAndroid
{
    public const string NotSignedInError = "No Twitter account is signed in (Twitter stand-in).";

    public static void init(string consumerKey, string consumerSecret)
    {
    }

    public static bool isLoggedIn()
    {
        return false;
    }

    public static void showLoginDialog()
    {
        TwitterManager.RaiseLoginFailed(NotSignedInError);
    }

    public static void logout()
    {
    }

    public static void postStatusUpdate(string status)
    {
        TwitterManager.RaiseRequestFailed(NotSignedInError);
    }
}
