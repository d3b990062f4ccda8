// Stand-in for the Picasa Web Albums data service (Google's ClientLogin, the album, photo and search feeds, the photo files), on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Xml.Linq;

namespace PicasaService
{
    /// <summary>
    /// Answers from a PhotoLibrary: POST accounts/ClientLogin (Email, Passwd, service=lh2 gives
    /// Auth=token), GET data/feed/api/user/{user} (albums; private ones only for the owner's token),
    /// data/feed/api/user/{user}/albumid/{id} (photos), data/feed/api/all?q= (public photos whose
    /// title, album or description hold every word), and image/{id}/s{size}/{name} (the JPEG, fit
    /// within size pixels; s0 the file itself). Feeds take start-index, max-results and imgmax, and
    /// come gzip-compressed when asked. Stops on Dispose or after its lifetime.
    /// </summary>
    public class PicasaWebService : StandIn.LoopbackWebService
    {
        private static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        private static readonly XNamespace GPhoto = "http://schemas.google.com/photos/2007";
        private static readonly XNamespace Media = "http://search.yahoo.com/mrss/";
        private static readonly XNamespace OpenSearch = "http://a9.com/-/spec/opensearch/1.1/";

        private readonly PhotoLibrary library;
        private readonly Dictionary<string, User> tokens = new Dictionary<string, User>();
        private readonly object sync = new object();
        public PhotoLibrary Library { get { return library; } }

        public PicasaWebService(string folder)
        {
            library = new PhotoLibrary(folder);
        }

        protected override void Serve(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string[] path = request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            int status = 200;
            string type = "application/atom+xml; charset=utf-8";
            byte[] body;
            try
            {
                if (request.HttpMethod == "POST" && string.Join("/", path) == "accounts/ClientLogin")
                {
                    type = "text/plain; charset=utf-8";
                    string form;
                    using (StreamReader reader = new StreamReader(request.InputStream)) form = reader.ReadToEnd();
                    body = Encoding.UTF8.GetBytes(ClientLogin(HttpUtility.ParseQueryString(form)));
                }
                else if (path.Length > 1 && path[0] == "image") { type = "image/jpeg"; body = PhotoFile(path); }
                else body = Encoding.UTF8.GetBytes(Feed(path, request.QueryString, Caller(request)).ToString());
            }
            catch (Exception ex)
            {
                status = ex is FileNotFoundException ? 404 : ex is UnauthorizedAccessException ? 403 : 400;
                type = "text/plain; charset=utf-8";
                body = Encoding.UTF8.GetBytes(ex.Message);
            }
            // This stub compresses any reply, error replies included, whenever Accept-Encoding
            // names gzip. The Google Data services sent gzip only when the User-Agent header also
            // contained "gzip".
            if ((request.Headers["Accept-Encoding"] ?? "").Contains("gzip"))
            {
                context.Response.AddHeader("Content-Encoding", "gzip");
                body = Gzip(body);
            }
            Reply(context.Response, status, type, body);
        }

        /// <summary>
        /// Auth=token for a user's right password for the Picasa service; else 403 Error=BadAuthentication.
        /// </summary>
        private string ClientLogin(NameValueCollection form)
        {
            User user = library.FindUser(form["Email"] ?? "");
            if (form["service"] != "lh2" || user == null || user.Password == null || user.Password != form["Passwd"])
                throw new UnauthorizedAccessException("Error=BadAuthentication\n");
            string token = Guid.NewGuid().ToString("N");
            lock (sync) tokens[token] = user;
            return "SID=" + Guid.NewGuid().ToString("N") + "\nLSID=" + Guid.NewGuid().ToString("N") + "\nAuth=" + token + "\n";
        }

        /// <summary>
        /// The user whose token the request carries (Authorization: GoogleLogin auth=...), or null.
        /// </summary>
        private User Caller(HttpListenerRequest request)
        {
            string header = request.Headers["Authorization"];
            if (header == null) return null;
            User user;
            lock (sync)
                if (!header.StartsWith("GoogleLogin auth=") || !tokens.TryGetValue(header.Substring(17), out user))
                    throw new UnauthorizedAccessException("Token invalid");
            return user;
        }

        private XElement Feed(string[] path, NameValueCollection q, User caller)
        {
            if (path.Length < 4 || path[0] != "data" || path[1] != "feed" || path[2] != "api")
                throw new FileNotFoundException("No such feed");
            int imgmax = ImageMax(q["imgmax"]);
            if (path.Length == 4 && path[3] == "all")
            {
                string[] words = (q["q"] ?? "").ToLowerInvariant().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                IEnumerable<Picture> found = library.PhotoById.Values.Where(p => p.Album.IsPublic && words.Length > 0
                    && words.All(w => SearchText(p).Contains(w)));
                return Page("Search results", found.Select(p => PhotoEntry(p, imgmax)), q);
            }
            if (path[3] != "user" || path.Length < 5) throw new FileNotFoundException("No such feed");
            User user = library.FindUser(path[4]);
            if (user == null) throw new FileNotFoundException("Unknown user.");
            IEnumerable<Album> visible = user.Albums.Where(a => a.IsPublic || a.Owner == caller);
            if (path.Length == 5) return Page(user.Name, visible.Select(AlbumEntry), q);
            Album album = path.Length == 7 && path[5] == "albumid" ? visible.FirstOrDefault(a => a.Id == path[6]) : null;
            if (album == null) throw new FileNotFoundException("No album found.");
            return Page(album.Name, album.Photos.Select(p => PhotoEntry(p, imgmax)), q);
        }

        private static string SearchText(Picture p)
        {
            string description;
            DateTime taken;
            Size size;
            p.ReadFile(out description, out taken, out size);
            return (Path.GetFileNameWithoutExtension(p.Title) + " " + p.Album.Name + " " + description).ToLowerInvariant();
        }

        /// <summary>
        /// imgmax: a size in pixels, with u (uncropped) or nothing after it; d or none: the original.
        /// </summary>
        private static int ImageMax(string imgmax)
        {
            int size;
            if (string.IsNullOrEmpty(imgmax) || imgmax == "d") return 0;
            if (!int.TryParse(imgmax.TrimEnd('u'), out size) || size <= 0) throw new ArgumentException("Invalid imgmax: " + imgmax);
            return size;
        }

        /// <summary>
        /// One page (start-index from 1, max-results: default and at most 1000) of the entries.
        /// </summary>
        private static XElement Page(string title, IEnumerable<XElement> entries, NameValueCollection q)
        {
            List<XElement> all = entries.ToList();
            int start, max;
            if (!int.TryParse(q["start-index"], out start) || start < 1) start = 1;
            if (!int.TryParse(q["max-results"], out max) || max < 1 || max > 1000) max = 1000;
            return new XElement(Atom + "feed",
                new XAttribute(XNamespace.Xmlns + "gphoto", GPhoto), new XAttribute(XNamespace.Xmlns + "media", Media),
                new XAttribute(XNamespace.Xmlns + "openSearch", OpenSearch),
                new XElement(Atom + "title", title),
                new XElement(OpenSearch + "totalResults", all.Count), new XElement(OpenSearch + "startIndex", start),
                new XElement(OpenSearch + "itemsPerPage", max),
                all.Skip(start - 1).Take(max));
        }

        private XElement AlbumEntry(Album album)
        {
            return new XElement(Atom + "entry",
                new XElement(Atom + "id", EntryUrl(album.Owner.Name, album.Id)),
                new XElement(Atom + "title", album.Name), new XElement(Atom + "summary", string.Empty),
                Link("alternate", BaseUrl + Uri.EscapeDataString(album.Owner.Name) + "/" + Uri.EscapeDataString(album.Name)),
                Link("self", EntryUrl(album.Owner.Name, album.Id)),
                new XElement(GPhoto + "id", album.Id), new XElement(GPhoto + "name", album.Name),
                new XElement(GPhoto + "user", album.Owner.Name),
                new XElement(GPhoto + "access", album.IsPublic ? "public" : "private"),
                new XElement(GPhoto + "numphotos", album.Photos.Count));
        }

        private XElement PhotoEntry(Picture photo, int imgmax)
        {
            string description;
            DateTime taken;
            Size original;
            photo.ReadFile(out description, out taken, out original);
            Size size = PhotoLibrary.FitSize(original, imgmax);
            string url = BaseUrl + "image/" + photo.Id + "/s" + imgmax + "/" + Uri.EscapeDataString(photo.Title);
            string self = EntryUrl(photo.Album.Owner.Name, photo.Album.Id) + "/photoid/" + photo.Id;
            long timestamp = (long)(taken - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
            return new XElement(Atom + "entry",
                new XElement(Atom + "id", self),
                new XElement(Atom + "title", photo.Title), new XElement(Atom + "summary", description),
                new XElement(Atom + "content", new XAttribute("type", "image/jpeg"), new XAttribute("src", url)),
                Link("alternate", BaseUrl + Uri.EscapeDataString(photo.Album.Owner.Name) + "/"
                    + Uri.EscapeDataString(photo.Album.Name) + "#" + photo.Id),
                Link("self", self),
                new XElement(GPhoto + "id", photo.Id), new XElement(GPhoto + "albumid", photo.Album.Id),
                new XElement(GPhoto + "width", original.Width), new XElement(GPhoto + "height", original.Height),
                new XElement(GPhoto + "timestamp", timestamp),
                new XElement(Media + "group",
                    new XElement(Media + "content", new XAttribute("url", url), new XAttribute("type", "image/jpeg"),
                        new XAttribute("medium", "image"), new XAttribute("width", size.Width), new XAttribute("height", size.Height)),
                    new XElement(Media + "title", photo.Title), new XElement(Media + "description", description)));
        }

        private string EntryUrl(string user, string albumId)
        {
            return BaseUrl + "data/entry/api/user/" + Uri.EscapeDataString(user) + "/albumid/" + albumId;
        }

        private static XElement Link(string rel, string href)
        {
            return new XElement(Atom + "link", new XAttribute("rel", rel), new XAttribute("href", href));
        }

        /// <summary>
        /// image/{id}/s{size}/{name}: the photo fit within size pixels (s0: the file as it is).
        /// </summary>
        private byte[] PhotoFile(string[] path)
        {
            Picture photo;
            int size;
            if (path.Length != 4 || !library.PhotoById.TryGetValue(path[1], out photo) || photo.Title != path[3]
                || !path[2].StartsWith("s") || !int.TryParse(path[2].Substring(1), out size))
                throw new FileNotFoundException("No such photo");
            if (size == 0) return File.ReadAllBytes(photo.Path);
            return PhotoLibrary.Scaled(photo, size);
        }

        private static byte[] Gzip(byte[] body)
        {
            using (MemoryStream packed = new MemoryStream())
            {
                using (GZipStream gzip = new GZipStream(packed, CompressionMode.Compress)) gzip.Write(body, 0, body.Length);
                return packed.ToArray();
            }
        }
    }
}
