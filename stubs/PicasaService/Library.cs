// Stand-in for the photo store behind Picasa Web Albums: users, albums and photos read from a local folder.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;

namespace PicasaService
{
    public class User
    {
        public string Name;
        /// <summary>
        /// The password ClientLogin accepts, or null when the account cannot sign in.
        /// </summary>
        public string Password;
        public List<Album> Albums = new List<Album>();
    }

    public class Album
    {
        public string Id, Name;
        public bool IsPublic;
        public User Owner;
        public List<Picture> Photos = new List<Picture>();
    }

    public class Picture
    {
        public string Id, Title, Path;
        public Album Album;

        /// <summary>
        /// Description and taken time (EXIF ImageDescription and DateTimeOriginal when the file has
        /// them; else empty and the file's time, UTC) and the pixel size.
        /// </summary>
        public void ReadFile(out string description, out DateTime taken, out Size size)
        {
            description = string.Empty;
            taken = File.GetLastWriteTimeUtc(Path);
            using (Image image = Image.FromFile(Path))
            {
                size = image.Size;
                foreach (PropertyItem item in image.PropertyItems)
                {
                    string text = Encoding.UTF8.GetString(item.Value).TrimEnd('\0');
                    if (item.Id == 0x010E) description = text;
                    if (item.Id == 0x9003)
                        DateTime.TryParseExact(text, "yyyy:MM:dd HH:mm:ss", CultureInfo.InvariantCulture,
                            DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out taken);
                }
            }
        }
    }

    /// <summary>
    /// The photos under a folder: each subfolder is a user named after it, each subfolder of a user
    /// is one of its albums, and an album's photos are its JPEG files. A user folder holding a file
    /// .password can sign in with that file's text; an album folder holding a file .private is
    /// private (only its owner, signed in, sees it). Ids are numbered in path order, so they stay
    /// the same for the same folder.
    /// </summary>
    public class PhotoLibrary
    {
        public List<User> Users = new List<User>();
        public Dictionary<string, Picture> PhotoById = new Dictionary<string, Picture>();

        public PhotoLibrary(string folder)
        {
            int albumNumber = 0;
            foreach (string userFolder in Sorted(Directory.GetDirectories(folder)))
            {
                User user = new User();
                user.Name = System.IO.Path.GetFileName(userFolder);
                string passwordFile = System.IO.Path.Combine(userFolder, ".password");
                if (File.Exists(passwordFile)) user.Password = File.ReadAllText(passwordFile).Trim();
                Users.Add(user);
                foreach (string albumFolder in Sorted(Directory.GetDirectories(userFolder)))
                {
                    Album album = new Album();
                    album.Id = (5000000000000000001L + albumNumber++).ToString();
                    album.Name = System.IO.Path.GetFileName(albumFolder);
                    album.IsPublic = !File.Exists(System.IO.Path.Combine(albumFolder, ".private"));
                    album.Owner = user;
                    user.Albums.Add(album);
                    foreach (string file in Sorted(Directory.GetFiles(albumFolder)))
                    {
                        string ext = System.IO.Path.GetExtension(file).ToLowerInvariant();
                        if (ext != ".jpg" && ext != ".jpeg") continue;
                        Picture photo = new Picture();
                        photo.Id = (5100000000000000001L + PhotoById.Count).ToString();
                        photo.Title = System.IO.Path.GetFileName(file);
                        photo.Path = file;
                        photo.Album = album;
                        PhotoById[photo.Id] = photo;
                        album.Photos.Add(photo);
                    }
                }
            }
        }

        /// <summary>
        /// The user by name or by e-mail address (the name before the @), in any letter case.
        /// </summary>
        public User FindUser(string nameOrEmail)
        {
            string name = nameOrEmail.Split('@')[0];
            foreach (User u in Users)
                if (string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase)) return u;
            return null;
        }

        private static string[] Sorted(string[] paths)
        {
            Array.Sort(paths, StringComparer.Ordinal);
            return paths;
        }

        /// <summary>
        /// The photo drawn to fit within longest x longest (never enlarged), as JPEG bytes.
        /// </summary>
        public static byte[] Scaled(Picture photo, int longest)
        {
            using (Image image = Image.FromFile(photo.Path))
            {
                Size size = FitSize(image.Size, longest);
                using (Bitmap result = new Bitmap(size.Width, size.Height))
                using (Graphics g = Graphics.FromImage(result))
                using (MemoryStream stream = new MemoryStream())
                {
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    g.DrawImage(image, 0, 0, size.Width, size.Height);
                    result.Save(stream, ImageFormat.Jpeg);
                    return stream.ToArray();
                }
            }
        }

        /// <summary>
        /// The size within longest x longest (0: no limit), keeping the aspect, never enlarged.
        /// </summary>
        public static Size FitSize(Size original, int longest)
        {
            int big = Math.Max(original.Width, original.Height);
            if (longest <= 0 || big <= longest) return original;
            return new Size(Math.Max(1, original.Width * longest / big), Math.Max(1, original.Height * longest / big));
        }
    }
}
