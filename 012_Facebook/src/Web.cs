using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Net;
using System.Text;
namespace Facebook
{
    /// <summary>
    /// Calls the Facebook REST service. Its address is the setting FACEBOOK_SERVICE_URL (an
    /// environment variable, e.g. http://127.0.0.1:8080/), which serves restserver.php and the
    /// sign-in page login.php; without it, Facebook's own hosts.
    /// </summary>
    internal static class Web
    {
        internal const string ApiKey = "YOUR_API_KEY";
        private const string Secret = "YOUR_SECRET";

        private static string ServiceUrl
        {
            get
            {
                string url = Environment.GetEnvironmentVariable("FACEBOOK_SERVICE_URL");
                if (string.IsNullOrEmpty(url)) return null;
                return url.EndsWith("/") ? url : url + "/";
            }
        }

        internal static string RestServer
        {
            get { return ServiceUrl == null ? "http://api.facebook.com/restserver.php" : ServiceUrl + "restserver.php"; }
        }

        internal static string LoginPage
        {
            get { return ServiceUrl == null ? "https://login.facebook.com/login.php" : ServiceUrl + "login.php"; }
        }

        /// <summary>
        /// Adds the API key, version, call id and signature to the parameters, posts them and
        /// returns the XML reply; null when the service cannot be reached.
        /// </summary>
        internal static string SendCallToFacebook(SortedDictionary<string, string> parameters)
        {
            parameters["api_key"] = ApiKey;
            parameters["v"] = "1.0";
            parameters["call_id"] = DateTime.Now.Ticks.ToString(CultureInfo.InvariantCulture);
            parameters["sig"] = Security.GenerateFacebookParametersMD5Hash(parameters, Secret);
            NameValueCollection form = new NameValueCollection();
            foreach (KeyValuePair<string, string> parameter in parameters)
            {
                form.Add(parameter.Key, parameter.Value ?? string.Empty);
            }
            try
            {
                using (WebClient client = new WebClient())
                {
                    return Encoding.UTF8.GetString(client.UploadValues(RestServer, "POST", form));
                }
            }
            catch (WebException)
            {
                return null;
            }
        }
    }
}
