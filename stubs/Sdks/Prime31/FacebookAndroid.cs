// Stand-in for FacebookAndroid (the session and dialog calls of the Prime31 Facebook plugin). No
// Facebook account is signed in on this machine: a login fails, the session is never valid, and
// no dialog can be shown. Only a test may sign in (TestOnlySignIn); then a login opens the session.
using System.Collections.Generic;
using Prime31;

public static class FacebookAndroid
{
    public const string NotSignedInError = "No Facebook account is signed in (Facebook stand-in).";
    public const string NoDialogError = "No Facebook dialog can be shown (Facebook stand-in).";

    private static string sm_testAccessToken;
    private static string sm_testUserId;
    private static string sm_testUserName;
    private static bool sm_sessionOpen;

    internal static string UserId
    {
        get { return sm_sessionOpen ? sm_testUserId : null; }
    }

    internal static string UserName
    {
        get { return sm_sessionOpen ? sm_testUserName : null; }
    }

    public static void init()
    {
    }

    public static bool isSessionValid()
    {
        return sm_sessionOpen;
    }

    public static string getAccessToken()
    {
        return sm_sessionOpen ? sm_testAccessToken : string.Empty;
    }

    public static void loginWithReadPermissions(string[] permissions)
    {
        if (string.IsNullOrEmpty(sm_testAccessToken))
        {
            FacebookManager.RaiseLoginFailed(NotSignedInError);
            return;
        }

        sm_sessionOpen = true;
        FacebookManager.RaiseSessionOpened();
    }

    public static void logout()
    {
        sm_sessionOpen = false;
    }

    public static void showDialog(string dialogType, Dictionary<string, string> parameters)
    {
        FacebookManager.RaiseDialogFailed(sm_sessionOpen ? NoDialogError : NotSignedInError);
    }

    /// <summary>
    /// TEST HOOK, called only by tests: an account the next login signs in with (null token: none).
    /// </summary>
    public static void TestOnlySignIn(string accessToken, string userId, string userName)
    {
        sm_testAccessToken = accessToken;
        sm_testUserId = userId;
        sm_testUserName = userName;
        if (string.IsNullOrEmpty(accessToken))
        {
            sm_sessionOpen = false;
        }
    }
}
