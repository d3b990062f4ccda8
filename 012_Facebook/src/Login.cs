/*
 * Runs the token-based login. auth.createToken is sent through Web.SendCallToFacebook and the
 * token is pulled from the reply, then the login page opens in the default browser with that
 * token. After the user finishes in the browser, GetSession trades the same token for a session.
 * LoginAndGetToken therefore has to run before GetSession.
 */
using System;
using System.Collections.Generic;
using Facebook.Album;
using Facebook.User;
using System.Diagnostics;
namespace Facebook
{
    class Login
    {
        /// <summary>
        /// Returns as soon as the browser has been launched and does not wait for the user to log
        /// in, so the token may not be authorized yet.
        /// </summary>
        internal static string LoginAndGetToken()
        {
            string token = CreateAuthToken();
            LoginToFacebook(token);
            return token;
        }

        private static string CreateAuthToken()
        {
            string result =Web.SendCallToFacebook(
                new SortedDictionary<String, String> {
                    {"method", "facebook.auth.createToken"},
                }
            );
            string authToken = XMLHelper.GetAuthToken(result);
            return authToken;
        }

        /// <summary>
        /// In the format string, {1} is replaced by Web.LoginPage and {0} by the new token.
        /// </summary>
        private static void LoginToFacebook(String auth_token)
        {
            // login to facebook
            string webUrl = string.Format(
                "{1}?api_key=YOUR_API_KEY&auth_token={0}&v=1.0&popup&next=http://www.facebook.com/authorize.php?api_key=YOUR_API_KEY&v=1.0&ext_perm=offline_access&var=val",
                auth_token, Web.LoginPage);
            // If the browser cannot be started, the exception is dropped and the caller still gets
            // back the token.
            try
            {
                Process.Start(webUrl);
                
            }
            catch (Exception e)
            {
                return;
            }
           
        }

        public static auth.getSession GetSession(String facebookAuthToken)
        {

            // generate_session_secret is sent as "false", so the request does not ask for a
            // separate session secret.
            String result = Web.SendCallToFacebook(
                new SortedDictionary<String, String> {
                    {"method", "facebook.auth.getSession"},
                    {"auth_token", facebookAuthToken},
                    {"generate_session_secret", "false"}
                }
            );
            return XMLHelper.GetSession(result);
        }
    }
}
