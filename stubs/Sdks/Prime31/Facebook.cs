// Stand-in for Prime31.Facebook (the Graph API client of the Prime31 Facebook plugin). Nobody is
// signed in: every request answers the not-signed-in error. Only a test may sign in
// (TestOnlySignIn); then a request answers an empty result ({"data": []}), the account having no
// likes and no friends.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public class Facebook
    {
        public const string NotSignedInError = "OAuthException: no user is signed in (Facebook stand-in).";

        private static readonly Facebook sm_instance = new Facebook();

        private string m_accessToken;

        public static Facebook instance
        {
            get { return sm_instance; }
        }

        public void graphRequest(string path, HTTPVerb verb, Action<string, object> completionHandler)
        {
            if (completionHandler == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(m_accessToken))
            {
                completionHandler(NotSignedInError, null);
                return;
            }

            var result = new Dictionary<string, object>();
            result["data"] = new object[0];
            completionHandler(null, result);
        }

        /// <summary>
        /// TEST HOOK, called only by tests: signs in with the given token (null signs out).
        /// </summary>
        public void TestOnlySignIn(string accessToken)
        {
            m_accessToken = accessToken;
        }
    }
}
