// Stand-in for the Google.GData.Photos library (the Atom feed and entries it reads): only the members 020_PicasaPlugin reads.
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Google.GData.Client;
using Google.GData.Extensions.MediaRss;

namespace Google.GData.Photos
{
    /// <summary>
    /// An Atom feed of albums or photos.
    /// </summary>
    public class PicasaFeed
    {
        internal const string AtomNs = "http://www.w3.org/2005/Atom";
        internal const string GPhotoNs = "http://schemas.google.com/photos/2007";
        internal const string MediaNs = "http://search.yahoo.com/mrss/";
        internal const string OpenSearchNs = "http://a9.com/-/spec/opensearch/1.1/";

        private List<PicasaEntry> entries = new List<PicasaEntry>();
        private int totalResults;

        internal PicasaFeed(Stream body)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(body);
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                XmlElement e = node as XmlElement;
                if (e == null) continue;
                if (e.LocalName == "entry" && e.NamespaceURI == AtomNs) entries.Add(new PicasaEntry(e));
                if (e.LocalName == "totalResults" && e.NamespaceURI == OpenSearchNs) int.TryParse(e.InnerText, out totalResults);
            }
        }

        public List<PicasaEntry> Entries { get { return entries; } }
        /// <summary>
        /// How many entries match in all (openSearch:totalResults), beyond this page.
        /// </summary>
        public int TotalResults { get { return totalResults; } }
    }

    /// <summary>
    /// An album or photo entry: title, summary, links, media:group and the gphoto: values.
    /// </summary>
    public class PicasaEntry
    {
        private const string GPhotoNs = PicasaFeed.GPhotoNs;
        private const string MediaNs = PicasaFeed.MediaNs;
        private AtomTextConstruct title = new AtomTextConstruct();
        private AtomTextConstruct summary = new AtomTextConstruct();
        private AtomUri alternateUri, selfUri;
        private MediaGroup media = new MediaGroup();
        private Dictionary<string, string> photoValues = new Dictionary<string, string>();

        internal PicasaEntry(XmlElement entry)
        {
            foreach (XmlNode node in entry.ChildNodes)
            {
                XmlElement e = node as XmlElement;
                if (e == null) continue;
                if (e.NamespaceURI == GPhotoNs) photoValues[e.LocalName] = e.InnerText;
                else if (e.NamespaceURI == MediaNs && e.LocalName == "group")
                {
                    XmlElement content = e["content", MediaNs];
                    if (content == null) continue;
                    media.Content = new MediaContent();
                    foreach (XmlAttribute a in content.Attributes) media.Content.Attributes[a.Name] = a.Value;
                }
                else if (e.NamespaceURI != PicasaFeed.AtomNs) continue;
                else if (e.LocalName == "title") title.Text = e.InnerText;
                else if (e.LocalName == "summary") summary.Text = e.InnerText;
                else if (e.LocalName == "link" && e.GetAttribute("rel") == "alternate") alternateUri = new AtomUri(e.GetAttribute("href"));
                else if (e.LocalName == "link" && e.GetAttribute("rel") == "self") selfUri = new AtomUri(e.GetAttribute("href"));
            }
        }

        public AtomTextConstruct Title { get { return title; } }
        public AtomTextConstruct Summary { get { return summary; } }
        public AtomUri AlternateUri { get { return alternateUri; } }
        public AtomUri SelfUri { get { return selfUri; } }
        public MediaGroup Media { get { return media; } }

        /// <summary>
        /// The text of the entry's gphoto:name element (id, numphotos, access, timestamp...), or null.
        /// </summary>
        public string GetPhotoExtensionValue(string name)
        {
            string value;
            return photoValues.TryGetValue(name, out value) ? value : null;
        }
    }

    /// <summary>
    /// A photo entry's gphoto: values as typed properties.
    /// </summary>
    public class PhotoAccessor
    {
        private ulong timestamp;

        public PhotoAccessor(PicasaEntry entry)
        {
            ulong.TryParse(entry.GetPhotoExtensionValue("timestamp"), out timestamp);
        }

        /// <summary>
        /// When the photo was taken, in milliseconds since 1970-01-01 UTC (0 when not given).
        /// </summary>
        public ulong Timestamp { get { return timestamp; } }
    }
}
