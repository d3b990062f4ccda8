// Stand-in for the InstantPictureWeb photo server (023 SessionInfo/HotListParser/UserListParser/FileUploader): login, session check, hot list, a user's list, photos and upload, from a local folder on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;

namespace InstantPictureWeb
{
    /// <summary>
    /// Folder layout: users.txt holds "uid password" lines; folder/uid/ holds that user's photos.
    /// A photo's id is its file name without extension. Uploads go into folder/uid/.
    /// </summary>
    public class Server : IDisposable
    {
        private static readonly string[] imageTypes = { ".jpg", ".jpeg", ".bmp", ".png", ".gif" };

        private readonly HttpListener listener = new HttpListener();
        private readonly string folder;
        private readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
        private readonly Dictionary<string, int> views = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The server address with a closing "/", e.g. http://127.0.0.1:port/</summary>
        public readonly string Address;

        public Server(string folder, int port = 0)
        {
            this.folder = Path.GetFullPath(folder);
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Address = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Address);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(ctx); }
                catch (Exception e) { Reply(ctx, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); }
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            string path = req.Url.AbsolutePath;
            string action = req.QueryString["action"];

            if (path == "/_rest" && action == "user.login")
            {
                string uid = req.QueryString["uid"] ?? "";
                string password;
                if (!ReadUsers().TryGetValue(uid, out password) || password != (req.QueryString["password"] ?? ""))
                {
                    Xml(ctx, 1, "wrong uid or password", "");
                    return;
                }
                string sid = Guid.NewGuid().ToString("N");
                lock (sessions) sessions[sid] = uid;
                Xml(ctx, 0, "ok", "<session id=\"" + sid + "\"/>");
            }
            else if (path == "/_rest" && action == "session.verify")
            {
                if (UserOfSession(req.QueryString["sid"]) == null)
                    Xml(ctx, 2, "session not alive", "");
                else
                    Xml(ctx, 0, "ok", "");
            }
            else if (path == "/_gallery/rest.php" && action == "photo.getHotList")
            {
                List<string> files = new List<string>();
                foreach (string uid in ReadUsers().Keys)
                    files.AddRange(Photos(uid));
                lock (views) files.Sort((a, b) => ViewCount(b).CompareTo(ViewCount(a)));
                Xml(ctx, 0, "ok", PhotoList(files));
            }
            else if (path == "/_gallery/rest.php" && action == "photo.getUserList")
            {
                string uid = req.QueryString["uid"] ?? "";
                if (!ReadUsers().ContainsKey(uid))
                    Xml(ctx, 3, "no such user", "");
                else
                    Xml(ctx, 0, "ok", PhotoList(Photos(uid)));
            }
            else if (path.StartsWith("/_hot/") || path.StartsWith("/_user/"))
            {
                // /_hot/<id>@<size>/... or /_user/<uid>/<id>@<size>/...
                string[] parts = path.Split('/');
                string uid = path.StartsWith("/_user/") ? Uri.UnescapeDataString(parts[2]) : null;
                string id = Uri.UnescapeDataString(parts[uid == null ? 2 : 3]);
                id = id.Contains("@") ? id.Substring(0, id.IndexOf('@')) : id;
                string file = FindPhoto(uid, id);
                if (file == null)
                {
                    Reply(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("no such photo"));
                    return;
                }
                lock (views) views[file] = ViewCount(file) + 1;
                Reply(ctx, 200, "image/jpeg", File.ReadAllBytes(file));
            }
            else if (path == "/_upload/upload.php" && req.HttpMethod == "POST")
            {
                Upload(ctx);
            }
            else
            {
                Reply(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
            }
        }

        private void Upload(HttpListenerContext ctx)
        {
            string type = ctx.Request.ContentType ?? "";
            int b = type.IndexOf("boundary=");
            MemoryStream body = new MemoryStream();
            ctx.Request.InputStream.CopyTo(body);
            if (b < 0)
            {
                Xml(ctx, 4, "not multipart", "");
                return;
            }
            // Latin-1 keeps one char per byte, so the file part is cut out byte for byte.
            Encoding latin1 = Encoding.GetEncoding(28591);
            string text = latin1.GetString(body.ToArray());
            string[] parts = text.Split(new[] { "--" + type.Substring(b + 9) }, StringSplitOptions.None);
            Dictionary<string, string> fields = new Dictionary<string, string>();
            string fileName = null;
            foreach (string part in parts)
            {
                int end = part.IndexOf("\r\n\r\n");
                if (end < 0) continue;
                string head = part.Substring(0, end);
                string value = part.Substring(end + 4);
                if (value.EndsWith("\r\n")) value = value.Substring(0, value.Length - 2);
                string name = HeadParam(head, "name");
                if (name == null) continue;
                fields[name] = value;
                if (name == "pic") fileName = HeadParam(head, "filename");
            }
            string uid;
            string sidUser = fields.ContainsKey("sid") ? UserOfSession(fields["sid"]) : null;
            if (sidUser == null || !fields.TryGetValue("uid", out uid) || uid != sidUser)
            {
                Xml(ctx, 2, "session not alive", "");
                return;
            }
            if (fileName == null || !fields.ContainsKey("pic") || Path.GetFileName(fileName) != fileName || fileName == "")
            {
                Xml(ctx, 5, "no picture", "");
                return;
            }
            Directory.CreateDirectory(Path.Combine(folder, uid));
            File.WriteAllBytes(Path.Combine(Path.Combine(folder, uid), fileName), latin1.GetBytes(fields["pic"]));
            Xml(ctx, 0, "ok", "");
        }

        private static string HeadParam(string head, string key)
        {
            string mark = " " + key + "=\"";
            int i = head.IndexOf(mark);
            if (i < 0) mark = ";" + key + "=\"";
            i = head.IndexOf(mark);
            if (i < 0) return null;
            i += mark.Length;
            int j = head.IndexOf('"', i);
            return j < 0 ? null : head.Substring(i, j - i);
        }

        private Dictionary<string, string> ReadUsers()
        {
            Dictionary<string, string> users = new Dictionary<string, string>();
            string file = Path.Combine(folder, "users.txt");
            if (!File.Exists(file)) return users;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] pair = line.Trim().Split(new[] { ' ' }, 2);
                if (pair.Length == 2 && pair[0] != "") users[pair[0]] = pair[1];
            }
            return users;
        }

        private string UserOfSession(string sid)
        {
            string uid;
            lock (sessions) return sid != null && sessions.TryGetValue(sid, out uid) ? uid : null;
        }

        private List<string> Photos(string uid)
        {
            List<string> files = new List<string>();
            string dir = Path.Combine(folder, uid);
            if (!Directory.Exists(dir)) return files;
            foreach (string file in Directory.GetFiles(dir))
            {
                if (Array.IndexOf(imageTypes, Path.GetExtension(file).ToLowerInvariant()) >= 0)
                    files.Add(file);
            }
            files.Sort(StringComparer.Ordinal);
            return files;
        }

        private string FindPhoto(string uid, string id)
        {
            List<string> users = uid != null ? new List<string> { uid } : new List<string>(ReadUsers().Keys);
            foreach (string user in users)
            {
                foreach (string file in Photos(user))
                {
                    if (Path.GetFileNameWithoutExtension(file) == id) return file;
                }
            }
            return null;
        }

        private int ViewCount(string file)
        {
            int n;
            return views.TryGetValue(file, out n) ? n : 0;
        }

        private string PhotoList(List<string> files)
        {
            StringBuilder sb = new StringBuilder("<photos count=\"" + files.Count + "\">");
            foreach (string file in files)
            {
                string id = SecurityElement.Escape(Path.GetFileNameWithoutExtension(file));
                int count;
                lock (views) count = ViewCount(file);
                sb.Append("<photo id=\"" + id + "\" view_count=\"" + count + "\" title=\"" + id + "\"/>");
            }
            return sb.Append("</photos>").ToString();
        }

        private static void Xml(HttpListenerContext ctx, int code, string msg, string inner)
        {
            string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><response code=\"" + code + "\" msg=\""
                + SecurityElement.Escape(msg) + "\">" + inner + "</response>";
            Reply(ctx, 200, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(xml));
        }

        private static void Reply(HttpListenerContext ctx, int status, string type, byte[] data)
        {
            try
            {
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = type;
                ctx.Response.ContentLength64 = data.Length;
                ctx.Response.OutputStream.Write(data, 0, data.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }
        }
    }
}
