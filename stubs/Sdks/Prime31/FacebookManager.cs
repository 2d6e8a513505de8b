// Stand-in for Prime31.FacebookManager of the Prime31 Facebook plugin. Nobody is signed in, so no
// URL is ever received from the Facebook app.
using System;

namespace Prime31
{
    public static class FacebookManager
    {
        public static event Action receiveURLevent;

        public static string GetReciveURL()
        {
            return null;
        }
    }
}
