// Stand-in for Prime31.FacebookManager (the events of the Prime31 Facebook plugin). Nobody is
// signed in: a login fails through loginFailedEvent, a dialog fails through dialogFailedEvent, and
// no URL is ever received from the Facebook app. Only a test may sign in (FacebookAndroid.TestOnlySignIn).
using System;

namespace Prime31
{
    public static class FacebookManager
    {
        public static event Action receiveURLevent;
        public static event Action sessionOpenedEvent;
        public static event Action<string> loginFailedEvent;
        public static event Action<string> dialogCompletedWithUrlEvent;
        public static event Action<string> dialogFailedEvent;

        public static string GetReciveURL()
        {
            return null;
        }

        internal static void RaiseSessionOpened()
        {
            if (sessionOpenedEvent != null)
            {
                sessionOpenedEvent();
            }
        }

        internal static void RaiseLoginFailed(string error)
        {
            if (loginFailedEvent != null)
            {
                loginFailedEvent(error);
            }
        }

        internal static void RaiseDialogFailed(string error)
        {
            if (dialogFailedEvent != null)
            {
                dialogFailedEvent(error);
            }
        }
    }
}
