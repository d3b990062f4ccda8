// Stand-in for the FlickrNet 2.x client library (class Flickr): only the members 015_FlickrPlugin calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace FlickrNet
{
    /// <summary>
    /// FlickrNet's AuthLevel also has None, Read and Delete; here only Write exists.
    /// </summary>
    public enum AuthLevel { Write }
    public enum PhotoSearchExtras { All }
    public enum PhotoSearchSortOrder { None, Relevance, DatePostedDescending, InterestingnessDescending }

    /// <summary>
    /// A call the service answered with stat="fail" (or a reply that could not be read).
    /// </summary>
    public class FlickrException : Exception
    {
        public FlickrException(string message) : base(message) { }
    }

    /// <summary>
    /// Calls the Flickr REST service over HTTP. The service address is the setting FLICKR_SERVICE_URL
    /// (an environment variable, e.g. http://127.0.0.1:8080/); REST calls go to its services/rest/,
    /// the sign-in page is its services/auth/ and the photo files are under its static/.
    /// </summary>
    public class Flickr
    {
        /// <summary>
        /// Setting this has no effect in this stub; in FlickrNet it turns off the library's cache.
        /// </summary>
        public static bool CacheDisabled;
        private string apiKey;
        private string sharedSecret;
        private string authToken;
        private int httpTimeout = 30000;

        public int HttpTimeout { get { return httpTimeout; } set { httpTimeout = value; } }

        public Flickr(string apiKey, string sharedSecret) : this(apiKey, sharedSecret, null) { }
        public Flickr(string apiKey, string sharedSecret, string token)
        {
            this.apiKey = apiKey;
            this.sharedSecret = sharedSecret;
            this.authToken = token;
        }

        internal static string BaseUrl
        {
            get
            {
                string url = Environment.GetEnvironmentVariable("FLICKR_SERVICE_URL");
                if (string.IsNullOrEmpty(url)) url = "https://api.flickr.com/";
                return url.EndsWith("/") ? url : url + "/";
            }
        }

        public FoundUser PeopleFindByUsername(string username)
        {
            return new FoundUser(Call("flickr.people.findByUsername", "username", username));
        }

        public Person PeopleGetInfo(string userId)
        {
            return new Person(Call("flickr.people.getInfo", "user_id", userId));
        }

        public FoundUser UrlsLookupUser(string url)
        {
            return new FoundUser(Call("flickr.urls.lookupUser", "url", url));
        }

        public FoundUser TestLogin()
        {
            return new FoundUser(Call("flickr.test.login"));
        }

        public Photos PhotosSearch(PhotoSearchOptions options)
        {
            List<string> args = new List<string>();
            if (!string.IsNullOrEmpty(options.UserId)) { args.Add("user_id"); args.Add(options.UserId); }
            if (!string.IsNullOrEmpty(options.Text)) { args.Add("text"); args.Add(options.Text); }
            if (options.SortOrder != PhotoSearchSortOrder.None) { args.Add("sort"); args.Add(SortName(options.SortOrder)); }
            if (options.PerPage > 0) { args.Add("per_page"); args.Add(options.PerPage.ToString()); }
            if (options.Page > 0) { args.Add("page"); args.Add(options.Page.ToString()); }
            return new Photos(Call("flickr.photos.search", args.ToArray()));
        }

        public Photos InterestingnessGetList(PhotoSearchExtras extras, int perPage, int page)
        {
            // The extras argument is ignored, and the same fixed extras value is always sent.
            return new Photos(Call("flickr.interestingness.getList", "extras", "all",
                "per_page", perPage.ToString(), "page", page.ToString()));
        }

        public Sizes PhotosGetSizes(string photoId)
        {
            return new Sizes(Call("flickr.photos.getSizes", "photo_id", photoId));
        }

        public PhotoInfo PhotosGetInfo(string photoId)
        {
            return new PhotoInfo(Call("flickr.photos.getInfo", "photo_id", photoId));
        }

        public Photosets PhotosetsGetList(string userId)
        {
            return new Photosets(Call("flickr.photosets.getList", "user_id", userId));
        }

        public Photoset PhotosetsGetInfo(string photosetId)
        {
            return new Photoset(Call("flickr.photosets.getInfo", "photoset_id", photosetId));
        }

        public Photoset PhotosetsGetPhotos(string photosetId, int page, int perPage)
        {
            return new Photoset(Call("flickr.photosets.getPhotos", "photoset_id", photosetId,
                "page", page.ToString(), "per_page", perPage.ToString()));
        }

        public string AuthGetFrob()
        {
            return Call("flickr.auth.getFrob").InnerText;
        }

        public Auth AuthGetToken(string frob)
        {
            Auth auth = new Auth(Call("flickr.auth.getToken", "frob", frob));
            authToken = auth.Token;
            return auth;
        }

        /// <summary>
        /// The sign-in page the user opens in the browser to grant this application the frob.
        /// </summary>
        public string AuthCalcUrl(string frob, AuthLevel authLevel)
        {
            SortedDictionary<string, string> p = new SortedDictionary<string, string>(StringComparer.Ordinal);
            p["api_key"] = apiKey;
            // perms is always write, whatever authLevel is; FlickrNet turns the level into read,
            // write or delete.
            p["perms"] = "write";
            p["frob"] = frob;
            p["api_sig"] = Sign(p);
            return BaseUrl + "services/auth/?" + Query(p);
        }

        public Stream DownloadPicture(string url)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = httpTimeout;
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (Stream body = response.GetResponseStream())
            {
                MemoryStream copy = new MemoryStream();
                body.CopyTo(copy);
                copy.Position = 0;
                return copy;
            }
        }

        /// <summary>
        /// GETs method with the name/value pairs (plus api_key, auth_token and the signature) and
        /// returns the first element inside &lt;rsp stat="ok"&gt;; a fail reply throws FlickrException.
        /// </summary>
        private XmlElement Call(string method, params string[] nameValues)
        {
            SortedDictionary<string, string> p = new SortedDictionary<string, string>(StringComparer.Ordinal);
            p["method"] = method;
            p["api_key"] = apiKey;
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
                if (!string.IsNullOrEmpty(nameValues[i + 1])) p[nameValues[i]] = nameValues[i + 1];
            if (!string.IsNullOrEmpty(authToken)) p["auth_token"] = authToken;
            if (!string.IsNullOrEmpty(sharedSecret)) p["api_sig"] = Sign(p);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(BaseUrl + "services/rest/?" + Query(p));
            request.Timeout = httpTimeout;
            XmlDocument doc = new XmlDocument();
            using (WebResponse response = request.GetResponse())
            using (Stream body = response.GetResponseStream())
            {
                try { doc.Load(body); }
                catch (XmlException ex) { throw new FlickrException("Unreadable reply: " + ex.Message); }
            }

            XmlElement rsp = doc.DocumentElement;
            if (rsp == null || rsp.Name != "rsp") throw new FlickrException("Unreadable reply");
            if (rsp.GetAttribute("stat") != "ok")
            {
                XmlElement err = rsp["err"];
                // Only the message is kept, whereas FlickrNet throws a FlickrApiException that
                // also carries the error code.
                throw new FlickrException(err != null ? err.GetAttribute("msg") : "Call failed");
            }
            foreach (XmlNode node in rsp.ChildNodes)
                if (node is XmlElement) return (XmlElement)node;
            return doc.CreateElement("empty");
        }

        /// <summary>
        /// MD5 (hex) of the secret followed by each name and value, names in sorted order.
        /// </summary>
        private string Sign(SortedDictionary<string, string> p)
        {
            StringBuilder sb = new StringBuilder(sharedSecret);
            foreach (KeyValuePair<string, string> kv in p) sb.Append(kv.Key).Append(kv.Value);
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(sb.ToString()));
                return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
            }
        }

        private static string Query(SortedDictionary<string, string> p)
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> kv in p)
            {
                if (sb.Length > 0) sb.Append('&');
                sb.Append(kv.Key).Append('=').Append(Uri.EscapeDataString(kv.Value));
            }
            return sb.ToString();
        }

        private static string SortName(PhotoSearchSortOrder order)
        {
            if (order == PhotoSearchSortOrder.DatePostedDescending) return "date-posted-desc";
            if (order == PhotoSearchSortOrder.InterestingnessDescending) return "interestingness-desc";
            return "relevance";
        }
    }
}
