// Stand-in for Flickr's REST web service (services/rest), its sign-in page (services/auth) and its photo files (static), on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace FlickrService
{
    /// <summary>
    /// Answers the REST calls from a PhotoLibrary. Calls must carry the API key; the frob/token calls
    /// and every call with an auth_token must be signed with the shared secret (MD5 of the secret
    /// followed by the sorted names and values). Opening the sign-in page for a frob grants it to
    /// SignedInUser, the account the browser is signed in as. Stops on Dispose or after its lifetime.
    /// </summary>
    public class FlickrWebService : StandIn.LoopbackWebService
    {
        private static readonly string[] Labels = { "Square", "Thumbnail", "Small", "Medium", "Large", "Original" };
        private static readonly string[] Suffixes = { "_s", "_t", "_m", "", "_b", "_o" };
        private static readonly int[] Limits = { 75, 100, 240, 500, 1024, int.MaxValue };

        private readonly PhotoLibrary library;
        private readonly string apiKey, sharedSecret;
        private readonly Dictionary<string, Account> frobs = new Dictionary<string, Account>();
        private readonly Dictionary<string, string> frobTokens = new Dictionary<string, string>();
        private readonly Dictionary<string, Account> tokens = new Dictionary<string, Account>();
        private readonly object sync = new object();
        public string SignedInUser { get; set; }
        /// <summary>
        /// The frobs handed out so far (each is in the sign-in link the application opens).
        /// </summary>
        public string[] IssuedFrobs { get { lock (sync) return frobs.Keys.ToArray(); } }

        public FlickrWebService(string folder, string apiKey, string sharedSecret)
        {
            library = new PhotoLibrary(folder);
            this.apiKey = apiKey;
            this.sharedSecret = sharedSecret;
            if (library.Accounts.Count > 0) SignedInUser = library.Accounts[0].Name;
        }

        protected override void Serve(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            int status = 200;
            string type = "text/xml; charset=utf-8";
            byte[] body;
            try
            {
                if (path.StartsWith("/services/rest")) body = Encoding.UTF8.GetBytes(Rest(context.Request.QueryString));
                else if (path.StartsWith("/services/auth")) { type = "text/html; charset=utf-8"; body = Encoding.UTF8.GetBytes(SignIn(context.Request.QueryString)); }
                else if (path.StartsWith("/static/")) { type = "image/jpeg"; body = PhotoFile(path); }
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

        private class FlickrError : Exception
        {
            public int Code;
            public FlickrError(int code, string message) : base(message) { Code = code; }
        }

        /// <summary>
        /// One REST call: &lt;rsp stat="ok"&gt; with the reply, or &lt;rsp stat="fail"&gt;&lt;err code msg/&gt;.
        /// </summary>
        private string Rest(NameValueCollection q)
        {
            XElement rsp;
            try
            {
                lock (sync) rsp = new XElement("rsp", new XAttribute("stat", "ok"), Call(q));
            }
            catch (FlickrError err)
            {
                rsp = new XElement("rsp", new XAttribute("stat", "fail"),
                    new XElement("err", new XAttribute("code", err.Code), new XAttribute("msg", err.Message)));
            }
            return "<?xml version=\"1.0\" encoding=\"utf-8\" ?>\n" + rsp.ToString();
        }

        private XElement Call(NameValueCollection q)
        {
            string method = q["method"];
            if (q["api_key"] != apiKey) throw new FlickrError(100, "Invalid API Key (Key not found)");
            Account caller = null;
            if (q["auth_token"] != null || (method ?? "").StartsWith("flickr.auth."))
            {
                CheckSignature(q);
                if (q["auth_token"] != null && !tokens.TryGetValue(q["auth_token"], out caller))
                    throw new FlickrError(98, "Invalid auth token");
            }
            switch (method)
            {
                case "flickr.auth.getFrob":
                    {
                        string frob = Guid.NewGuid().ToString("N");
                        frobs[frob] = null;
                        return new XElement("frob", frob);
                    }
                case "flickr.auth.getToken":
                    {
                        Account granted;
                        string frob = q["frob"] ?? "";
                        if (!frobs.TryGetValue(frob, out granted) || granted == null) throw new FlickrError(108, "Invalid frob");
                        string token;
                        if (!frobTokens.TryGetValue(frob, out token))
                        {
                            token = Guid.NewGuid().ToString("N");
                            frobTokens[frob] = token;
                            tokens[token] = granted;
                        }
                        // The perms element is always write, whatever perms the sign-in link asked
                        // for. Flickr reports the level the user actually granted: read, write or
                        // delete.
                        return new XElement("auth", new XElement("token", token), new XElement("perms", "write"), UserElement("user", granted));
                    }
                case "flickr.test.login":
                    if (caller == null) throw new FlickrError(99, "Insufficient permissions. Method requires read privileges; none granted.");
                    return UserElement("user", caller);
                case "flickr.people.findByUsername":
                    return UserElement("user", Account(q["username"]));
                case "flickr.people.getInfo":
                    return UserElement("person", Account(q["user_id"]));
                case "flickr.urls.lookupUser":
                    {
                        string[] parts = (q["url"] ?? "").TrimEnd('/').Split('/');
                        return UserElement("user", Account(parts[parts.Length - 1]));
                    }
                case "flickr.photos.search":
                    return Search(q);
                case "flickr.interestingness.getList":
                    // Every photo in the library is ranked by views, then newest first, and any
                    // date argument is ignored. Flickr returns its own selection of interesting
                    // photos for one day.
                    return Page("photos", Interesting(library.PhotoById.Values), q);
                case "flickr.photos.getSizes":
                    return Sizes(Photo(q["photo_id"]));
                case "flickr.photos.getInfo":
                    return Info(Photo(q["photo_id"]));
                case "flickr.photosets.getList":
                    return new XElement("photosets", Account(q["user_id"]).Sets.Select(s => SetElement(s)));
                case "flickr.photosets.getInfo":
                    return SetElement(Set(q["photoset_id"]));
                case "flickr.photosets.getPhotos":
                    {
                        PhotoSet set = Set(q["photoset_id"]);
                        XElement page = Page("photoset", set.Photos, q);
                        page.Add(new XAttribute("id", set.Id), new XAttribute("owner", set.Owner.Nsid));
                        return page;
                    }
                default:
                    throw new FlickrError(112, "Method \"" + method + "\" not found");
            }
        }

        private void CheckSignature(NameValueCollection q)
        {
            string given = q["api_sig"];
            if (string.IsNullOrEmpty(given)) throw new FlickrError(97, "Missing signature");
            if (given != Signature(q)) throw new FlickrError(96, "Invalid signature");
        }

        private string Signature(NameValueCollection q)
        {
            StringBuilder sb = new StringBuilder(sharedSecret);
            foreach (string name in q.AllKeys.Where(k => k != null && k != "api_sig").OrderBy(k => k, StringComparer.Ordinal))
                sb.Append(name).Append(q[name]);
            using (MD5 md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(sb.ToString()))).Replace("-", "").ToLowerInvariant();
        }

        /// <summary>
        /// The sign-in page: a signed request for a frob this service gave out grants the frob to
        /// SignedInUser.
        /// </summary>
        private string SignIn(NameValueCollection q)
        {
            lock (sync)
            {
                // The frob is granted as soon as this page is fetched, with no login or
                // confirmation step. On Flickr the user must be signed in and click to authorize
                // the application.
                if (q["api_key"] != apiKey || q["api_sig"] != Signature(q)) throw new InvalidOperationException("Bad sign-in request");
                string frob = q["frob"] ?? "";
                Account user = library.FindAccount(SignedInUser ?? "");
                if (!frobs.ContainsKey(frob) || user == null) throw new InvalidOperationException("Unknown frob or no signed-in user");
                frobs[frob] = user;
                return "<html><body>" + WebUtility.HtmlEncode(user.Name) + " has authorized the application (" + q["perms"] + ").</body></html>";
            }
        }

        private Account Account(string nameOrNsid)
        {
            Account a = library.FindAccount(nameOrNsid ?? "");
            if (a == null) throw new FlickrError(1, "User not found");
            return a;
        }

        private Picture Photo(string id)
        {
            Picture p;
            if (id == null || !library.PhotoById.TryGetValue(id, out p)) throw new FlickrError(1, "Photo not found");
            return p;
        }

        private PhotoSet Set(string id)
        {
            PhotoSet s;
            if (id == null || !library.SetById.TryGetValue(id, out s)) throw new FlickrError(1, "Photoset not found");
            return s;
        }

        private static XElement UserElement(string name, Account a)
        {
            return new XElement(name, new XAttribute("id", a.Nsid), new XAttribute("nsid", a.Nsid), new XAttribute("username", a.Name),
                new XElement("username", a.Name));
        }

        private static XElement SetElement(PhotoSet s)
        {
            // The description is always empty and no primary photo is given. Flickr returns the
            // set's own description and primary photo id.
            return new XElement("photoset", new XAttribute("id", s.Id), new XAttribute("owner", s.Owner.Nsid),
                new XAttribute("secret", s.Secret), new XAttribute("photos", s.Photos.Count),
                new XElement("title", s.Title), new XElement("description", string.Empty));
        }

        /// <summary>
        /// user_id: that account's photos; text: the photos whose title or photoset title hold every
        /// word. Sorted by sort: date-posted-desc (newest first), interestingness-desc (most viewed
        /// first), else relevance (most word hits first).
        /// </summary>
        private XElement Search(NameValueCollection q)
        {
            IEnumerable<Picture> found = q["user_id"] != null ? Account(q["user_id"]).Photos : library.PhotoById.Values;
            string[] words = (q["text"] ?? "").ToLowerInvariant().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Only the photo title and its photoset title are searched. Flickr's text search also
            // covers descriptions and tags.
            Func<Picture, string> text = p => (p.Title + " " + (p.Set != null ? p.Set.Title : "")).ToLowerInvariant();
            if (words.Length > 0) found = found.Where(p => words.All(w => text(p).Contains(w)));
            switch (q["sort"])
            {
                case "date-posted-desc": found = found.OrderByDescending(p => p.Posted); break;
                case "interestingness-desc": found = Interesting(found); break;
                default:
                    if (words.Length > 0)
                        found = found.OrderByDescending(p => words.Sum(w => (text(p).Length - text(p).Replace(w, "").Length) / w.Length));
                    break;
            }
            return Page("photos", found, q);
        }

        private static IEnumerable<Picture> Interesting(IEnumerable<Picture> photos)
        {
            return photos.OrderByDescending(p => p.Views).ThenByDescending(p => p.Posted);
        }

        /// <summary>
        /// One page (page, per_page: default 100, at most 500) of the photos.
        /// </summary>
        private static XElement Page(string name, IEnumerable<Picture> photos, NameValueCollection q)
        {
            List<Picture> all = photos.ToList();
            int perPage, page;
            if (!int.TryParse(q["per_page"], out perPage) || perPage < 1) perPage = 100;
            perPage = Math.Min(perPage, 500);
            if (!int.TryParse(q["page"], out page) || page < 1) page = 1;
            int pages = (all.Count + perPage - 1) / perPage;
            // Every photo is reported with server 1, ispublic 1 and no farm attribute. Flickr
            // gives each photo its own server, farm and privacy flags.
            return new XElement(name, new XAttribute("page", page), new XAttribute("pages", pages), new XAttribute("perpage", perPage),
                new XAttribute("total", all.Count),
                all.Skip((page - 1) * perPage).Take(perPage).Select(p => new XElement("photo", new XAttribute("id", p.Id),
                    new XAttribute("owner", p.Owner.Nsid), new XAttribute("secret", p.Secret), new XAttribute("server", "1"),
                    new XAttribute("title", p.Title), new XAttribute("ispublic", 1))));
        }

        /// <summary>
        /// Square, Thumbnail, Small, Medium, Large (only for photos over 1024 pixels) and Original.
        /// </summary>
        private XElement Sizes(Picture photo)
        {
            string description;
            DateTime taken;
            System.Drawing.Size original;
            photo.ReadFile(out description, out taken, out original);
            XElement sizes = new XElement("sizes");
            for (int i = 0; i < Labels.Length; i++)
            {
                if (Labels[i] == "Large" && Math.Max(original.Width, original.Height) <= 1024) continue;
                System.Drawing.Size size = PhotoLibrary.FitSize(original, Limits[i], i == 0);
                // The Original source reuses the photo's ordinary secret and the .jpg extension.
                // Flickr builds original-size URLs from a separate original secret and the
                // original file format.
                sizes.Add(new XElement("size", new XAttribute("label", Labels[i]), new XAttribute("width", size.Width),
                    new XAttribute("height", size.Height),
                    new XAttribute("source", BaseUrl + "static/1/" + photo.Id + "_" + photo.Secret + Suffixes[i] + ".jpg"),
                    new XAttribute("url", BaseUrl + "photos/" + photo.Owner.Nsid + "/" + photo.Id + "/")));
            }
            return sizes;
        }

        private XElement Info(Picture photo)
        {
            string description;
            DateTime taken;
            System.Drawing.Size original;
            photo.ReadFile(out description, out taken, out original);
            photo.Views++;
            return new XElement("photo", new XAttribute("id", photo.Id), new XAttribute("secret", photo.Secret), new XAttribute("server", "1"),
                new XAttribute("views", photo.Views),
                new XElement("owner", new XAttribute("nsid", photo.Owner.Nsid), new XAttribute("username", photo.Owner.Name)),
                new XElement("title", photo.Title), new XElement("description", description),
                new XElement("dates", new XAttribute("posted", (long)(photo.Posted.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds),
                    new XAttribute("taken", taken.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture))));
        }

        /// <summary>
        /// /static/{server}/{id}_{secret}{suffix}.jpg: the photo at that size; each fetch counts as a view.
        /// </summary>
        private byte[] PhotoFile(string path)
        {
            string name = Path.GetFileNameWithoutExtension(path);
            string[] parts = name.Split('_');
            Picture photo;
            if (parts.Length < 2 || !library.PhotoById.TryGetValue(parts[0], out photo) || photo.Secret != parts[1])
                throw new FileNotFoundException(path);
            int index = Array.IndexOf(Suffixes, parts.Length > 2 ? "_" + parts[2] : "");
            if (index < 0) throw new FileNotFoundException(path);
            lock (sync) photo.Views++;
            if (index == Suffixes.Length - 1) return File.ReadAllBytes(photo.Path);
            return PhotoLibrary.Scaled(photo, Limits[index], index == 0);
        }
    }
}
