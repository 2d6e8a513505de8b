// Stand-in for Prime31.Facebook (the Graph API client of the Prime31 Facebook plugin). Without an
// open session (see FacebookAndroid) every request answers the not-signed-in error. With a test's
// session, "me" answers the test account, any other user is unknown, and lists (likes, friends)
// are empty; nothing is posted anywhere.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public class Facebook
    {
        public const string NotSignedInError = "OAuthException: no user is signed in (Facebook stand-in).";
        public const string UnknownUserError = "GraphMethodException: unknown user (Facebook stand-in).";

        private static readonly Facebook sm_instance = new Facebook();

        public static Facebook instance
        {
            get { return sm_instance; }
        }

        public void graphRequest(string path, HTTPVerb verb, Action<string, object> completionHandler)
        {
            graphRequest(path, verb, null, completionHandler);
        }

        public void graphRequest(string path, HTTPVerb verb, Dictionary<string, object> parameters, Action<string, object> completionHandler)
        {
            if (completionHandler == null)
            {
                return;
            }

            if (!FacebookAndroid.isSessionValid())
            {
                completionHandler(NotSignedInError, null);
                return;
            }

            string trimmed = (path ?? string.Empty).Trim('/');
            string ownId = FacebookAndroid.UserId;
            var result = new Dictionary<string, object>();
            if (trimmed == "me" || trimmed == ownId)
            {
                result["id"] = ownId;
                result["name"] = FacebookAndroid.UserName;
            }
            else if (trimmed.StartsWith("me/", StringComparison.Ordinal) || trimmed.StartsWith(ownId + "/", StringComparison.Ordinal))
            {
                if (verb != HTTPVerb.GET)
                {
                    result["id"] = string.Empty;
                }
                else
                {
                    result["data"] = new object[0];
                }
            }
            else
            {
                completionHandler(UnknownUserError, null);
                return;
            }
            completionHandler(null, result);
        }
    }
}
