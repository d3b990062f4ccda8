// Stand-in for the Google.GData.Client library (Service, the base of PicasaService): only the members 020_PicasaPlugin calls.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Google.GData.Client
{
    public class GDataRequestFactory
    {
        private bool useGZip;
        /// <summary>
        /// Asks for gzip-compressed replies (and unpacks them).
        /// </summary>
        public bool UseGZip { get { return useGZip; } set { useGZip = value; } }
    }

    /// <summary>
    /// ClientLogin refused the e-mail and password.
    /// </summary>
    public class InvalidCredentialsException : Exception
    {
        public InvalidCredentialsException(string message) : base(message) { }
    }

    /// <summary>
    /// Talks to a Google data service over HTTP. Requests for Google's hosts (*.google.com) go to
    /// the address the setting GDATA_SERVICE_URL gives (an environment variable, e.g.
    /// http://127.0.0.1:8080/) when it is set; the path and query stay as they are.
    /// </summary>
    public class Service
    {
        private const string ClientLoginUrl = "https://www.google.com/accounts/ClientLogin";
        private readonly string serviceName, applicationName;
        private string userName, password, authToken;
        private GDataRequestFactory requestFactory = new GDataRequestFactory();

        public Service(string serviceName, string applicationName)
        {
            this.serviceName = serviceName;
            this.applicationName = applicationName;
        }

        public GDataRequestFactory RequestFactory { get { return requestFactory; } set { requestFactory = value; } }

        public void setUserCredentials(string username, string password)
        {
            userName = username;
            this.password = password;
        }

        /// <summary>
        /// Signs in with the credentials (ClientLogin) and returns the Auth token; a refusal throws
        /// InvalidCredentialsException.
        /// </summary>
        public string QueryAuthenticationToken()
        {
            string form = "accountType=GOOGLE&Email=" + Uri.EscapeDataString(userName ?? "") + "&Passwd=" + Uri.EscapeDataString(password ?? "")
                + "&service=" + Uri.EscapeDataString(serviceName) + "&source=" + Uri.EscapeDataString(applicationName ?? "");
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(ToService(new Uri(ClientLoginUrl)));
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            byte[] body = Encoding.UTF8.GetBytes(form);
            using (Stream s = request.GetRequestStream()) s.Write(body, 0, body.Length);
            string reply;
            try
            {
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream())) reply = reader.ReadToEnd();
            }
            catch (WebException ex)
            {
                HttpWebResponse refused = ex.Response as HttpWebResponse;
                if (refused == null || refused.StatusCode != HttpStatusCode.Forbidden) throw;
                using (StreamReader reader = new StreamReader(refused.GetResponseStream()))
                    throw new InvalidCredentialsException(Value(reader.ReadToEnd(), "Error") ?? "BadAuthentication");
            }
            string token = Value(reply, "Auth");
            if (token == null) throw new InvalidCredentialsException("No Auth token in the reply");
            return token;
        }

        /// <summary>
        /// The token later requests carry (Authorization: GoogleLogin auth=...).
        /// </summary>
        public void SetAuthenticationToken(string token)
        {
            authToken = token;
        }

        /// <summary>
        /// GETs the address and returns the reply body; an HTTP error throws WebException.
        /// </summary>
        public Stream Query(Uri queryUri)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(ToService(queryUri));
            request.Timeout = 30000;
            if (requestFactory.UseGZip) request.AutomaticDecompression = DecompressionMethods.GZip;
            if (!string.IsNullOrEmpty(authToken)) request.Headers[HttpRequestHeader.Authorization] = "GoogleLogin auth=" + authToken;
            using (WebResponse response = request.GetResponse())
            using (Stream body = response.GetResponseStream())
            {
                MemoryStream copy = new MemoryStream();
                body.CopyTo(copy);
                copy.Position = 0;
                return copy;
            }
        }

        private static Uri ToService(Uri uri)
        {
            string setting = Environment.GetEnvironmentVariable("GDATA_SERVICE_URL");
            if (string.IsNullOrEmpty(setting) || !uri.Host.EndsWith("google.com", StringComparison.OrdinalIgnoreCase)) return uri;
            return new Uri(new Uri(setting.EndsWith("/") ? setting : setting + "/"), uri.PathAndQuery.TrimStart('/'));
        }

        /// <summary>
        /// The value of name in a reply of name=value lines.
        /// </summary>
        private static string Value(string reply, string name)
        {
            foreach (string line in reply.Split('\n'))
                if (line.StartsWith(name + "=")) return line.Substring(name.Length + 1).Trim();
            return null;
        }
    }
}
