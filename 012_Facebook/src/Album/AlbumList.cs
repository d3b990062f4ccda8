/*
 * Reads an XML response whose root is photos_getAlbums_response, in the given namespace, into an
 * array of album objects using XmlSerializer attributes. Each album element's child elements map
 * by name to string properties, so ids, timestamps, sizes and flags all stay as raw text and
 * callers must parse them themselves. A child element that is absent from an album leaves the
 * matching property null.
 */
using System;
using System.Xml.Serialization;
namespace Facebook.Album
{
    [XmlRoot("photos_getAlbums_response", Namespace = "http://api.facebook.com/1.0/")]
    public class AlbumList
    {
        /// <summary>
        /// With XmlElement on an array, each album element sits directly under the root with no
        /// wrapping container element, and each one becomes one array entry in document order.
        /// </summary>
        [XmlElement("album")]
        public album[] albums;

        [Serializable]
        public class album
        {
            /// <summary>
            /// The backing fields hold the element text exactly as received; no property converts
            /// or validates its value.
            /// </summary>
            private string _aid;
            private string _cover_pid;
            private string _owner;
            private string _name;
            private string _created;
            private string _modified;
            private string _description;
            private string _location;
            private string _link;
            /// <summary>
            /// size stays text even though it names a count, so callers must parse it before doing
            /// arithmetic.
            /// </summary>
            private string _size;
            /// <summary>
            /// visible is also kept as the raw string from the response, not as a bool.
            /// </summary>
            private string _visible;

            [XmlElement("aid")]
            public string aid
            {
                get { return _aid; }
                set { _aid = value; }
            }

            [XmlElement("cover_pid")]
            public string cover_pid
            {
                get { return _cover_pid; }
                set { _cover_pid = value; }
            }

            [XmlElement("owner")]
            public string owner
            {
                get { return _owner; }
                set { _owner = value; }
            }

            [XmlElement("name")]
            public string name
            {
                get { return _name; }
                set { _name = value; }
            }

            [XmlElement("created")]
            public string created
            {
                get { return _created; }
                set { _created = value; }
            }

            [XmlElement("modified")]
            public string modified
            {
                get { return _modified; }
                set { _modified = value; }
            }

            [XmlElement("description")]
            public string description
            {
                get { return _description; }
                set { _description = value; }
            }

            [XmlElement("location")]
            public string location
            {
                get { return _location; }
                set { _location = value; }
            }

            [XmlElement("link")]
            public string link
            {
                get { return _link; }
                set { _link = value; }
            }

            [XmlElement("size")]
            public string size
            {
                get { return _size; }
                set { _size = value; }
            }

            [XmlElement("visible")]
            public string visible
            {
                get { return _visible; }
                set { _visible = value; }
            }
        }
    }
}
