// Stand-in for Facebook's REST web service (restserver.php), its sign-in page (login.php) and its photo files, on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace FacebookService
{
    /// <summary>
    /// Answers the REST calls (form posts to restserver.php, dispatched on "method", with or
    /// without the "facebook." prefix, in any case) from a Library. Every call must carry the API
    /// key and be signed with the secret (MD5 of the sorted name=value pairs followed by the
    /// secret); all but the auth calls need a session. A token from auth.createToken gives a
    /// session once the user approved it: through Approve, or by opening the sign-in page while
    /// SignedInUser is set. Stops on Dispose or after its lifetime.
    /// </summary>
    public class FacebookWebService : StandIn.LoopbackWebService
    {
        private static readonly XNamespace Api = "http://api.facebook.com/1.0/";

        private readonly Library library;
        private readonly string apiKey, secret;
        private readonly Dictionary<string, Account> tokens = new Dictionary<string, Account>();
        private readonly Dictionary<string, string> tokenSessions = new Dictionary<string, string>();
        private readonly Dictionary<string, Account> sessions = new Dictionary<string, Account>();
        private readonly HashSet<string> offlineAccess = new HashSet<string>();
        private readonly object sync = new object();
        /// <summary>
        /// The account the browser is signed in as: opening the sign-in page approves for it.
        /// </summary>
        public string SignedInUser { get; set; }
        public Library Library { get { return library; } }
        /// <summary>
        /// The tokens handed out so far (each is in the sign-in link the application opens).
        /// </summary>
        public string[] IssuedTokens { get { lock (sync) return tokens.Keys.ToArray(); } }

        public FacebookWebService(string folder, string apiKey, string secret)
        {
            library = new Library(folder);
            this.apiKey = apiKey;
            this.secret = secret;
        }

        /// <summary>
        /// The user signed in as userName approves the token; with offline access the
        /// application may use the user's sessions for good.
        /// </summary>
        public void Approve(string authToken, string userName, bool withOfflineAccess)
        {
            lock (sync)
            {
                Account user = library.FindAccount(userName ?? "");
                if (user == null || !tokens.ContainsKey(authToken ?? "")) throw new ArgumentException("Unknown token or user");
                tokens[authToken] = user;
                if (withOfflineAccess) offlineAccess.Add(user.Uid);
            }
        }

        protected override void Serve(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            int status = 200;
            string type = "text/xml; charset=utf-8";
            byte[] body;
            try
            {
                if (path == "/restserver.php" && context.Request.HttpMethod == "POST")
                {
                    string form;
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) form = reader.ReadToEnd();
                    body = Encoding.UTF8.GetBytes(Rest(ParseForm(form)));
                }
                else if (path == "/login.php") { type = "text/html; charset=utf-8"; body = Encoding.UTF8.GetBytes(SignIn(context.Request.QueryString, context.Request.Url.Query)); }
                else if (path.StartsWith("/photos/")) { type = "image/jpeg"; body = PhotoFile(path); }
                else throw new FileNotFoundException(path);
            }
            catch (Exception ex)
            {
                status = ex is FileNotFoundException ? 404 : 400;
                type = "text/plain; charset=utf-8";
                body = Encoding.UTF8.GetBytes(ex.Message);
            }
            Reply(context.Response, status, type, body);
        }

        private static NameValueCollection ParseForm(string form)
        {
            NameValueCollection values = new NameValueCollection();
            foreach (string pair in form.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string name = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                values[name] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return values;
        }

        private class ApiError : Exception
        {
            public int Code;
            public ApiError(int code, string message) : base(message) { Code = code; }
        }

        /// <summary>
        /// One REST call: the method's response element, or an error_response.
        /// </summary>
        private string Rest(NameValueCollection q)
        {
            XElement reply;
            try
            {
                lock (sync) reply = Call(q);
            }
            catch (ApiError err)
            {
                reply = new XElement(Api + "error_response",
                    new XElement(Api + "error_code", err.Code), new XElement(Api + "error_msg", err.Message));
            }
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + reply.ToString();
        }

        private XElement Call(NameValueCollection q)
        {
            if (q["api_key"] != apiKey) throw new ApiError(101, "Invalid API key");
            if (q["sig"] != Signature(q)) throw new ApiError(104, "Incorrect signature");
            string method = (q["method"] ?? "").ToLowerInvariant();
            if (method.StartsWith("facebook.")) method = method.Substring("facebook.".Length);
            switch (method)
            {
                case "auth.createtoken":
                    {
                        string token = Guid.NewGuid().ToString("N");
                        tokens[token] = null;
                        return Response("auth_createToken_response", token);
                    }
                case "auth.getsession":
                    {
                        Account user;
                        string token = q["auth_token"] ?? "";
                        if (!tokens.TryGetValue(token, out user) || user == null) throw new ApiError(100, "Invalid parameter");
                        string session;
                        if (!tokenSessions.TryGetValue(token, out session))
                        {
                            session = Guid.NewGuid().ToString("N") + "-" + user.Uid;
                            tokenSessions[token] = session;
                            sessions[session] = user;
                        }
                        long expires = offlineAccess.Contains(user.Uid) ? 0 : (long)(DateTime.UtcNow.AddHours(2) - new DateTime(1970, 1, 1)).TotalSeconds;
                        return Response("auth_getSession_response", new XElement(Api + "session_key", session),
                            new XElement(Api + "uid", user.Uid), new XElement(Api + "expires", expires));
                    }
            }
            Account caller;
            if (!sessions.TryGetValue(q["session_key"] ?? "", out caller)) throw new ApiError(102, "Session key invalid or no longer valid");
            switch (method)
            {
                case "users.getloggedinuser":
                    return Response("users_getLoggedInUser_response", caller.Uid);
                case "users.hasapppermission":
                    // Only offline_access can give 1 here, and any other permission always gives
                    // 0, whereas Facebook reports whether the user granted the permission asked
                    // for.
                    return Response("users_hasAppPermission_response", q["ext_perm"] == "offline_access" && offlineAccess.Contains(caller.Uid) ? 1 : 0);
                case "friends.get":
                    return List("friends_get_response", caller.Friends.Select(f => new XElement(Api + "uid", f.Uid)));
                case "users.getinfo":
                    // Facebook's users.getInfo returns the fields named in its fields argument,
                    // but this ignores that argument and always gives uid and name; unknown uids
                    // are dropped.
                    return List("users_getInfo_response", (q["uids"] ?? "").Split(',')
                        .Select(uid => library.FindAccount(uid.Trim())).Where(a => a != null)
                        .Select(a => new XElement(Api + "user", new XElement(Api + "uid", a.Uid), new XElement(Api + "name", a.Name))));
                case "photos.getalbums":
                    {
                        Account owner = library.FindAccount(q["uid"] ?? caller.Uid);
                        if (owner == null) throw new ApiError(100, "Invalid parameter");
                        return List("photos_getAlbums_response", owner.Albums.Select(a => AlbumElement(a)));
                    }
                case "photos.get":
                    {
                        PhotoAlbum album;
                        // Only aid is read: the pids and subj_id filters of Facebook's photos.get
                        // are ignored, so a call without aid fails.
                        if (!library.AlbumById.TryGetValue(q["aid"] ?? "", out album)) throw new ApiError(100, "Invalid parameter");
                        return List("photos_get_response", album.Photos.Select(p => new XElement(Api + "photo",
                            new XElement(Api + "pid", p.Pid), new XElement(Api + "aid", album.Aid), new XElement(Api + "owner", album.Owner.Uid),
                            new XElement(Api + "src_big", BaseUrl + "photos/" + p.Pid + ".jpg"), new XElement(Api + "caption", p.Caption))));
                    }
                default:
                    throw new ApiError(3, "Unknown method");
            }
        }

        private XElement AlbumElement(PhotoAlbum album)
        {
            DateTime modified = Directory.GetLastWriteTimeUtc(album.Folder);
            // The description is always empty here, where Facebook gives the album's own text;
            // modified is the folder's last write time.
            return new XElement(Api + "album", new XElement(Api + "aid", album.Aid),
                new XElement(Api + "cover_pid", album.Photos.Count > 0 ? album.Photos[0].Pid : ""),
                new XElement(Api + "owner", album.Owner.Uid), new XElement(Api + "name", album.Name),
                new XElement(Api + "modified", (long)(modified - new DateTime(1970, 1, 1)).TotalSeconds),
                new XElement(Api + "description", string.Empty),
                new XElement(Api + "link", BaseUrl + "album.php?aid=" + album.Aid), new XElement(Api + "size", album.Photos.Count));
        }

        private static XElement Response(string name, params object[] content)
        {
            return new XElement(Api + name, content);
        }

        private static XElement List(string name, IEnumerable<XElement> items)
        {
            return new XElement(Api + name, new XAttribute("list", "true"), items);
        }

        private string Signature(NameValueCollection q)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string name in q.AllKeys.Where(k => k != null && k != "sig").OrderBy(k => k, StringComparer.Ordinal))
                sb.Append(name).Append('=').Append(q[name]);
            sb.Append(secret);
            using (MD5 md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(sb.ToString()))).Replace("-", "").ToLowerInvariant();
        }

        /// <summary>
        /// The sign-in page: a token this service gave out, for this API key, is approved for
        /// SignedInUser (with offline access when the link asks ext_perm=offline_access).
        /// </summary>
        private string SignIn(NameValueCollection q, string query)
        {
            lock (sync)
            {
                // Unlike Facebook's sign-in page, which asks the user to log in and confirm, this
                // approves the token at once for SignedInUser, with no form; a null or unknown
                // SignedInUser gives a 400 reply.
                Account user = library.FindAccount(SignedInUser ?? "");
                string token = q["auth_token"] ?? "";
                if (q["api_key"] != apiKey || !tokens.ContainsKey(token) || user == null)
                    throw new InvalidOperationException("Unknown token or no signed-in user");
                tokens[token] = user;
                if (query.Contains("ext_perm=offline_access")) offlineAccess.Add(user.Uid);
                return "<html><body>" + WebUtility.HtmlEncode(user.Name) + " has authorized the application.</body></html>";
            }
        }

        /// <summary>
        /// /photos/{pid}.jpg: the photo file.
        /// </summary>
        private byte[] PhotoFile(string path)
        {
            Picture photo;
            if (!library.PhotoById.TryGetValue(Path.GetFileNameWithoutExtension(path), out photo)) throw new FileNotFoundException(path);
            return File.ReadAllBytes(photo.Path);
        }
    }
}
