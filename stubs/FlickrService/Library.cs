// Stand-in for Flickr's photo store behind its REST service: accounts, photosets and photos read from a local folder.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace FlickrService
{
    public class Account
    {
        public string Name, Nsid;
        public List<Picture> Photos = new List<Picture>();
        public List<PhotoSet> Sets = new List<PhotoSet>();
    }

    public class PhotoSet
    {
        public string Id, Title, Secret;
        public Account Owner;
        public List<Picture> Photos = new List<Picture>();
    }

    public class Picture
    {
        public string Id, Secret, Title, Path;
        public Account Owner;
        public PhotoSet Set;
        public DateTime Posted;
        public int Views;

        /// <summary>
        /// Title and taken date (EXIF ImageDescription and DateTimeOriginal when the file has them;
        /// else empty and the file's time) and the pixel size.
        /// </summary>
        public void ReadFile(out string description, out DateTime taken, out System.Drawing.Size size)
        {
            description = string.Empty;
            taken = Posted;
            using (Image image = Image.FromFile(Path))
            {
                size = image.Size;
                foreach (PropertyItem item in image.PropertyItems)
                {
                    string text = Encoding.UTF8.GetString(item.Value).TrimEnd('\0');
                    if (item.Id == 0x010E) description = text;
                    if (item.Id == 0x9003)
                        DateTime.TryParseExact(text, "yyyy:MM:dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out taken);
                }
            }
        }
    }

    /// <summary>
    /// The photos under a folder: each subfolder is an account named after it, each subfolder of an
    /// account is one of its photosets, and the account's photos are its JPEG files (in the account
    /// folder itself or in a photoset folder). Ids are numbered in path order, so they stay the same
    /// for the same folder.
    /// </summary>
    public class PhotoLibrary
    {
        public List<Account> Accounts = new List<Account>();
        public Dictionary<string, Picture> PhotoById = new Dictionary<string, Picture>();
        public Dictionary<string, PhotoSet> SetById = new Dictionary<string, PhotoSet>();

        public PhotoLibrary(string folder)
        {
            int setNumber = 0;
            foreach (string userFolder in Sorted(Directory.GetDirectories(folder)))
            {
                Account account = new Account();
                account.Name = System.IO.Path.GetFileName(userFolder);
                account.Nsid = (10000001 + Accounts.Count) + "@N00";
                Accounts.Add(account);
                AddPhotos(account, null, userFolder);
                foreach (string setFolder in Sorted(Directory.GetDirectories(userFolder)))
                {
                    PhotoSet set = new PhotoSet();
                    set.Id = (72157600000000001L + setNumber++).ToString();
                    set.Title = System.IO.Path.GetFileName(setFolder);
                    set.Secret = Hash(setFolder);
                    set.Owner = account;
                    account.Sets.Add(set);
                    SetById[set.Id] = set;
                    AddPhotos(account, set, setFolder);
                }
            }
        }

        private void AddPhotos(Account account, PhotoSet set, string folder)
        {
            foreach (string file in Sorted(Directory.GetFiles(folder)))
            {
                string ext = System.IO.Path.GetExtension(file).ToLowerInvariant();
                if (ext != ".jpg" && ext != ".jpeg") continue;
                Picture photo = new Picture();
                photo.Id = (3000000001L + PhotoById.Count).ToString();
                photo.Secret = Hash(file);
                photo.Title = System.IO.Path.GetFileNameWithoutExtension(file);
                photo.Path = file;
                photo.Owner = account;
                photo.Set = set;
                photo.Posted = File.GetLastWriteTime(file);
                PhotoById[photo.Id] = photo;
                account.Photos.Add(photo);
                if (set != null) set.Photos.Add(photo);
            }
        }

        public Account FindAccount(string nameOrNsid)
        {
            foreach (Account a in Accounts)
                if (string.Equals(a.Name, nameOrNsid, StringComparison.OrdinalIgnoreCase) || a.Nsid == nameOrNsid) return a;
            return null;
        }

        public static string Hash(string text)
        {
            using (MD5 md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").Substring(0, 10).ToLowerInvariant();
        }

        private static string[] Sorted(string[] paths)
        {
            Array.Sort(paths, StringComparer.Ordinal);
            return paths;
        }

        /// <summary>
        /// The photo drawn to fit within longest x longest (never enlarged), or cropped to a centred
        /// square of that side when square is set, as JPEG bytes.
        /// </summary>
        public static byte[] Scaled(Picture photo, int longest, bool square)
        {
            using (Image image = Image.FromFile(photo.Path))
            {
                System.Drawing.Size size = FitSize(image.Size, longest, square);
                Rectangle source = new Rectangle(0, 0, image.Width, image.Height);
                if (square)
                {
                    int side = Math.Min(image.Width, image.Height);
                    source = new Rectangle((image.Width - side) / 2, (image.Height - side) / 2, side, side);
                }
                using (Bitmap result = new Bitmap(size.Width, size.Height))
                using (Graphics g = Graphics.FromImage(result))
                using (MemoryStream stream = new MemoryStream())
                {
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    g.DrawImage(image, new Rectangle(0, 0, size.Width, size.Height), source, GraphicsUnit.Pixel);
                    result.Save(stream, ImageFormat.Jpeg);
                    return stream.ToArray();
                }
            }
        }

        public static System.Drawing.Size FitSize(System.Drawing.Size original, int longest, bool square)
        {
            if (square)
            {
                int side = Math.Min(longest, Math.Min(original.Width, original.Height));
                return new System.Drawing.Size(side, side);
            }
            int big = Math.Max(original.Width, original.Height);
            if (big <= longest) return original;
            return new System.Drawing.Size(Math.Max(1, original.Width * longest / big), Math.Max(1, original.Height * longest / big));
        }
    }
}
