// Stand-in for the FlickrNet 2.x client library (its reply types): only the members 015_FlickrPlugin reads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace FlickrNet
{
    /// <summary>
    /// A user as flickr.people.findByUsername, flickr.urls.lookupUser and flickr.test.login give it.
    /// </summary>
    public class FoundUser
    {
        public string UserId = string.Empty;
        public string Username = string.Empty;
        internal FoundUser(XmlElement e)
        {
            UserId = e.GetAttribute("nsid");
            if (UserId.Length == 0) UserId = e.GetAttribute("id");
            Username = e["username"] != null ? e["username"].InnerText : e.GetAttribute("username");
        }
    }

    public class Person
    {
        public string UserName = string.Empty;
        internal Person(XmlElement e) { if (e["username"] != null) UserName = e["username"].InnerText; }
    }

    public class Auth
    {
        public string Token = string.Empty;
        public FoundUser User;
        internal Auth(XmlElement e)
        {
            Token = e["token"] != null ? e["token"].InnerText : string.Empty;
            if (e["user"] != null) User = new FoundUser(e["user"]);
        }
    }

    public class PhotoSearchOptions
    {
        public string UserId;
        public string Text;
        public int PerPage;
        public int Page;
        public PhotoSearchSortOrder SortOrder = PhotoSearchSortOrder.None;
        public PhotoSearchOptions() { }
        public PhotoSearchOptions(string userId) { UserId = userId; }
    }

    /// <summary>
    /// MediumUrl and WebUrl are built on Flickr.BaseUrl, and MediumUrl takes the form
    /// static/{server}/{id}_{secret}.jpg with no farm host. FlickrNet, by contrast, builds photo
    /// image URLs on the photo's farm static host and page URLs on the Flickr site.
    /// </summary>
    public class Photo
    {
        public string PhotoId = string.Empty;
        public string Title = string.Empty;
        private string secret, server, owner;
        internal Photo(XmlElement e, string owner)
        {
            PhotoId = e.GetAttribute("id");
            Title = e.GetAttribute("title");
            secret = e.GetAttribute("secret");
            server = e.GetAttribute("server");
            this.owner = e.HasAttribute("owner") ? e.GetAttribute("owner") : owner;
        }
        /// <summary>
        /// The 500-pixel copy of the photo.
        /// </summary>
        public string MediumUrl { get { return Flickr.BaseUrl + "static/" + server + "/" + PhotoId + "_" + secret + ".jpg"; } }
        /// <summary>
        /// The photo's page on the site.
        /// </summary>
        public string WebUrl { get { return Flickr.BaseUrl + "photos/" + owner + "/" + PhotoId + "/"; } }
    }

    public class PhotoCollection : List<Photo>
    {
        internal static PhotoCollection Read(XmlElement e, string owner)
        {
            PhotoCollection list = new PhotoCollection();
            foreach (XmlElement p in e.GetElementsByTagName("photo")) list.Add(new Photo(p, owner));
            return list;
        }
    }

    /// <summary>
    /// One page of a photo list (&lt;photos page pages perpage total&gt;).
    /// </summary>
    public class Photos
    {
        public int TotalPhotos;
        public int TotalPages;
        public PhotoCollection PhotoCollection = new PhotoCollection();
        public Photos() { }
        /// <summary>
        /// Only the total and pages attributes are read, and page and perpage are skipped.
        /// FlickrNet's Photos also reports the page number and the photos per page.
        /// </summary>
        internal Photos(XmlElement e)
        {
            int.TryParse(e.GetAttribute("total"), out TotalPhotos);
            int.TryParse(e.GetAttribute("pages"), out TotalPages);
            PhotoCollection = PhotoCollection.Read(e, null);
        }
    }

    public class Photoset
    {
        public string PhotosetId = string.Empty;
        public string Title = string.Empty;
        public string Description = string.Empty;
        public string Secret = string.Empty;
        public int NumberOfPhotos;
        public PhotoCollection PhotoCollection = new PhotoCollection();
        internal Photoset(XmlElement e)
        {
            PhotosetId = e.GetAttribute("id");
            Secret = e.GetAttribute("secret");
            if (!int.TryParse(e.GetAttribute("photos"), out NumberOfPhotos)) int.TryParse(e.GetAttribute("total"), out NumberOfPhotos);
            if (e["title"] != null) Title = e["title"].InnerText;
            if (e["description"] != null) Description = e["description"].InnerText;
            PhotoCollection = PhotoCollection.Read(e, e.GetAttribute("owner"));
        }
    }

    public class Photosets
    {
        public Photoset[] PhotosetCollection;
        internal Photosets(XmlElement e)
        {
            List<Photoset> list = new List<Photoset>();
            foreach (XmlElement s in e.GetElementsByTagName("photoset")) list.Add(new Photoset(s));
            PhotosetCollection = list.ToArray();
        }
    }

    public class Size
    {
        public int Width;
        public int Height;
        public string Source = string.Empty;
    }

    public class Sizes
    {
        public Size[] SizeCollection;
        internal Sizes(XmlElement e)
        {
            List<Size> list = new List<Size>();
            foreach (XmlElement s in e.GetElementsByTagName("size"))
            {
                Size size = new Size();
                int.TryParse(s.GetAttribute("width"), out size.Width);
                int.TryParse(s.GetAttribute("height"), out size.Height);
                size.Source = s.GetAttribute("source");
                list.Add(size);
            }
            SizeCollection = list.ToArray();
        }
    }

    public class PhotoDates
    {
        public DateTime TakenDate = DateTime.MinValue;
    }

    /// <summary>
    /// flickr.photos.getInfo. A blank instance has empty texts and a minimum date.
    /// </summary>
    public class PhotoInfo
    {
        public string Title = string.Empty;
        public string Description = string.Empty;
        public PhotoDates Dates = new PhotoDates();
        public PhotoInfo() { }
        internal PhotoInfo(XmlElement e)
        {
            if (e["title"] != null) Title = e["title"].InnerText;
            if (e["description"] != null) Description = e["description"].InnerText;
            if (e["dates"] != null)
                DateTime.TryParseExact(e["dates"].GetAttribute("taken"), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture,
                    DateTimeStyles.None, out Dates.TakenDate);
        }
    }
}
