/*
 * The shape XmlSerializer fills for a photos.get reply. XMLHelper.GetPhotoList reads it through
 * Read, which returns null when the reply is empty, is an error_response or does not match these
 * mappings.
 */
using System;
using System.Xml.Serialization;
namespace Facebook.Photo
{
    /// <summary>
    /// The photos.get response, read like AlbumList: one entry per photo element, in document order.
    /// Only the fields PlugIn reads are mapped.
    /// </summary>
    [XmlRoot("photos_get_response", Namespace = "http://api.facebook.com/1.0/")]
    public class PhotoList
    {
        /// <summary>
        /// Photo elements sit directly under the root, with no wrapping element.
        /// </summary>
        [XmlElement("photo")]
        public photo[] photos;

        [Serializable]
        public class photo
        {
            private string _pid;
            private string _aid;
            private string _owner;
            private string _caption;
            private string _src_big;

            /// <summary>
            /// Each property binds the child element of the same name. A child that is missing
            /// leaves its property null, so callers must allow for a photo without, for instance, a
            /// caption.
            /// </summary>
            [XmlElement("pid")]
            public string pid
            {
                get { return _pid; }
                set { _pid = value; }
            }

            [XmlElement("aid")]
            public string aid
            {
                get { return _aid; }
                set { _aid = value; }
            }

            [XmlElement("owner")]
            public string owner
            {
                get { return _owner; }
                set { _owner = value; }
            }

            [XmlElement("caption")]
            public string caption
            {
                get { return _caption; }
                set { _caption = value; }
            }

            [XmlElement("src_big")]
            public string src_big
            {
                get { return _src_big; }
                set { _src_big = value; }
            }
        }
    }
}
