/*
 * Defines the XML model for messages whose root element is <PFP>, for use with XmlSerializer. A
 * message holds an optional <Command> or <Response>, and each of these wraps one <Property>. The
 * Property holds name/value <Attribute> entries plus lists of playlist, channel, album and photo
 * records. Every array property's setter turns null into an empty array, so readers can loop
 * without null checks. Element names differ by level, both in the word used for playlists and in
 * letter case, so a record is read only when it sits under the parent whose spelling matches.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace DigitalFrame.XMLModule
{
    /// <summary>
    /// One album record, written as id, guid and account attributes with &lt;Name&gt; and
    /// &lt;Description&gt; child elements. All five start as empty strings rather than null, so
    /// XmlSerializer always writes them (for example id="" and an empty &lt;Name /&gt;) even when
    /// they are never set.
    /// </summary>
    [Serializable]
    public class XMLAlbumInfo
    {
        /// <summary>
        /// The id is kept as raw text; nothing here checks its format or its uniqueness.
        /// </summary>
        [XmlAttribute("id", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string id = string.Empty;

        [XmlAttribute("guid", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string guid = string.Empty;

        [XmlAttribute("account", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string account = string.Empty;

        [XmlElement("Name", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string name = string.Empty;

        [XmlElement("Description", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string description = string.Empty;
    }

    /// <summary>
    /// Card details. Only name and content carry mapping attributes (the XML attributes name and
    /// value). Every other public field is written by XmlSerializer's default rule, as a child
    /// element named exactly after the field, such as &lt;cardid&gt; or &lt;cardfolderpath&gt;.
    /// </summary>
    [Serializable]
    public class XMLCardInfo
    {
        [XmlAttribute("name", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string name;

        /// <summary>
        /// The C# name content maps to the XML attribute value, so code and XML use different names
        /// for the same data.
        /// </summary>
        [XmlAttribute("value", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string content;

        /// <summary>
        /// These four ids start as null, so XmlSerializer leaves them out entirely until they are
        /// set. The fields from cardname onward start empty and are always written, as empty
        /// elements if unchanged.
        /// </summary>
        public string cardid;
        public string playlistid;
        public string channelid;
        public string albumid;
        public string cardname = string.Empty;
        public string carddescription = string.Empty;
        /// <summary>
        /// Sizes are plain text, not numbers. Any arithmetic, such as comparing used plus free
        /// space with the total, needs parsing by the caller.
        /// </summary>
        public string cardtotalsize = string.Empty;
        public string cardusedsize = string.Empty;
        public string cardfreesize = string.Empty;
        public string cardfolderpath = string.Empty;
        public string containsMyGallery = string.Empty;

        /// <summary>
        /// Serialized as a &lt;cardphotolibrary&gt; wrapper element with one &lt;string&gt; child
        /// per entry. An empty list still yields the wrapper element.
        /// </summary>
        public List<string> cardphotolibrary = new List<string>();
    }

    /// <summary>
    /// One channel record: an id attribute plus many child elements. Every member is a string,
    /// including values that look numeric (Size, ModeNumber, DownloadLimit) or like flags
    /// (IsDelete, PlayAll, Choosed). They are kept as raw text, and any parsing or validation is
    /// left to the code that uses them.
    /// </summary>
    [Serializable]
    public class XMLChannelInfo
    {
        /// <summary>
        /// Written as an attribute, while every other channel member below is a child element.
        /// </summary>
        [XmlAttribute("id", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string id = string.Empty;

        [XmlElement("Name", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string name = string.Empty;

        [XmlElement("Description", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string description = string.Empty;

        [XmlElement("Resource", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string resource = string.Empty;

        [XmlElement("Pluginguid", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string pluginguid = string.Empty;

        [XmlElement("Playstyle", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string playstyle = string.Empty;

        [XmlElement("Account", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string account = string.Empty;

        [XmlElement("Albummode", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string albummode = string.Empty;

        [XmlElement("Albumclass", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string albumclass = string.Empty;

        [XmlElement("Choosed", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string choosed = string.Empty;

        [XmlElement("Keyword", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string keyword = string.Empty;

        /// <summary>
        /// Text, not a number. An unparsable value passes through serialization unchanged.
        /// </summary>
        [XmlElement("Size", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string size = string.Empty;

        [XmlElement("ImagePath", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string imagepath = string.Empty;

        [XmlElement("CustomizedData", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string customizeddata = string.Empty;

        [XmlElement("ModeNumber", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string modenumber = string.Empty;

        [XmlElement("AlbumAccount", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string albumaccount = string.Empty;

        /// <summary>
        /// AlbumId and AlbumAccount sit on the channel as separate elements; nothing here links
        /// them to an XMLAlbumInfo record.
        /// </summary>
        [XmlElement("AlbumId", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string albumid = string.Empty;

        [XmlElement("AlbumPWD", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string albumpwd = string.Empty;

        [XmlElement("ExportType", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string exportType = string.Empty;

        [XmlElement("PlaylistName", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string playlistName = string.Empty;

        [XmlElement("DownloadLimit", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string downloadlimit = string.Empty;

        /// <summary>
        /// Kept as text, so any convention for true and false is decided by whoever reads it, not
        /// by this class.
        /// </summary>
        [XmlElement("IsDelete", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string isdelete = string.Empty;

        [XmlElement("ChannelURL", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string channelURL = string.Empty;

        [XmlElement("PlayAll", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string playAll = string.Empty;
    }

    /// <summary>
    /// One playlist record. Under &lt;PFP&gt; and &lt;Property&gt; it travels as &lt;Category&gt;,
    /// but under &lt;Response&gt; and &lt;Command&gt; as &lt;Playlist&gt;, because the element name
    /// comes from the owning array's attribute, not from this class.
    /// </summary>
    [Serializable]
    public class XMLPlaylistInfo
    {
        [XmlAttribute("id", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string id = string.Empty;

        [XmlElement("Name", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string name = string.Empty;

        [XmlElement("Description", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string description = string.Empty;
    }

    /// <summary>
    /// One photo record with an id attribute and four child elements.
    /// </summary>
    [Serializable]
    public class XMLPhotoInfo
    {
        [XmlAttribute("id", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string id = string.Empty;

        [XmlElement("Name", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string name = string.Empty;

        [XmlElement("Description", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string description = string.Empty;

        [XmlElement("Orientation", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string orientation = string.Empty;

        /// <summary>
        /// The date and time are stored as text, so no date format is enforced when reading or
        /// writing, and a bad value is not rejected here.
        /// </summary>
        [XmlElement("DateTime", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string datetime = string.Empty;
    }

    /// <summary>
    /// The entry type behind every &lt;Attribute&gt; element: a name/value pair held as XML
    /// attributes, plus many settings fields. The unmapped fields become child elements named after
    /// the field. They all start empty, so a serialized Attribute carries every one of them as an
    /// empty element even when only name and value were filled in.
    /// </summary>
    [Serializable]
    public class XMLGeneralInfo
    {
        [XmlAttribute("name", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string name = string.Empty;

        /// <summary>
        /// The XML attribute value maps to the C# field content, matching the naming in XMLCardInfo
        /// and XMLDeviceInfo.
        /// </summary>
        [XmlAttribute("value", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string content = string.Empty;

        /// <summary>
        /// Interval, brightness and similar settings are plain strings; units and ranges are not
        /// checked anywhere in this class.
        /// </summary>
        public string playinterval = string.Empty;

        public string brightness = string.Empty;

        public string effect = string.Empty;

        public string language = string.Empty;

        public string channelinterval = string.Empty;

        public string channelsrepeat = string.Empty;

        /// <summary>
        /// The same four id fields as in XMLCardInfo and XMLDeviceInfo, but here they start empty
        /// instead of null, so they are always written.
        /// </summary>
        public string cardid = string.Empty;

        public string playlistid = string.Empty;

        public string channelid = string.Empty;

        public string albumid = string.Empty;

        public string playlistname = string.Empty;

        public string channelname = string.Empty;

        public string albumname = string.Empty;

        public string syncsize = string.Empty;

        public string autorotate = string.Empty;

        public string zoomfit = string.Empty;

        public string autotimesync = string.Empty;

        public string zoomfillin = string.Empty;

        public string zoomstatus = string.Empty;

        public string gallerysize = string.Empty;

        public string showdateinformation = string.Empty;

        /// <summary>
        /// Fields tied to a delete operation (the guids and an error code) share the same Attribute
        /// shape as ordinary settings.
        /// </summary>
        public string deletechannelguid = string.Empty;

        public string deletealbumguid = string.Empty;

        public string deleteerrorcode = string.Empty;

        /// <summary>
        /// A single string, not a list; any separator inside it is up to the writer.
        /// </summary>
        public string filelist = string.Empty;

        /// <summary>
        /// Date and time formats are text and are not applied or checked here.
        /// </summary>
        public string dateFormat = string.Empty;
        public string timeFormat = string.Empty;
        public string showmode = string.Empty;
    }

    /// <summary>
    /// 存放根节点下信息，如 command、response等
    /// </summary>
    [Serializable()]
    [System.Xml.Serialization.XmlRootAttribute("PFP", Namespace = "", IsNullable = false)]
    public class XMLContent
    {
        /// <summary>
        /// Either or both of Response and Command may be absent. A null member is not written, and
        /// when reading it stays null if the element is missing, so callers must check before use.
        /// </summary>
        [XmlElement("Response", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Response response;

        /// <summary>
        /// A root-level error pair, separate from the ErrorCode and ErrorMessage inside Property.
        /// Both start null and are omitted until set.
        /// </summary>
        [XmlElement("ErrorCode", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string errorcode;

        [XmlElement("ErrorMessage", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string errormsg;

        [XmlElement("Command", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Command command;

        /// <summary>
        /// The backing arrays start empty, so when the matching elements are missing the getters
        /// return a zero-length array and never null.
        /// </summary>
        private XMLGeneralInfo[] _attributelinfos = new XMLGeneralInfo[0];
        private XMLPlaylistInfo[] _playlistinfos = new XMLPlaylistInfo[0];
        private XMLChannelInfo[] _channelinfos = new XMLChannelInfo[0];
        private XMLAlbumInfo[] _albuminfos = new XMLAlbumInfo[0];
        private XMLPhotoInfo[] _photoinfos = new XMLPhotoInfo[0];

        /// <summary>
        /// Each repeated &lt;Attribute&gt; element directly under &lt;PFP&gt; becomes one entry.
        /// With no elements present the array stays empty.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Attribute", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public XMLGeneralInfo[] Attribute
        {
            get { return this._attributelinfos; }
            set
            {
                // The serializer or a caller may assign null. Replacing it with a fresh empty
                // array keeps the rule that the getter never returns null. The same guard appears
                // in every array setter in this file.
                if ((value == null))
                {
                    this._attributelinfos = new XMLGeneralInfo[0];
                    return;
                }
                _attributelinfos = value;
            }
        }

        /// <summary>
        /// Playlist records are named &lt;Category&gt; at this level, so a &lt;Playlist&gt; element
        /// directly under &lt;PFP&gt; is not read into this array.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Category", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public XMLPlaylistInfo[] Playlistinfos
        {
            get { return this._playlistinfos; }
            set
            {
                if ((value == null))
                {
                    this._playlistinfos = new XMLPlaylistInfo[0];
                    return;
                }
                _playlistinfos = value;
            }
        }

        /// <summary>
        /// Capitalised &lt;Channel&gt; here and in Response and Property; Command uses lowercase.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Channel", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public XMLChannelInfo[] Channelinfos
        {
            get { return this._channelinfos; }
            set
            {
                if ((value == null))
                {
                    this._channelinfos = new XMLChannelInfo[0];
                    return;
                }
                _channelinfos = value;
            }
        }

        /// <summary>
        /// Capitalised &lt;Album&gt; at the root. A lowercase &lt;album&gt; directly under
        /// &lt;PFP&gt; would not be read into this array.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Album", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public XMLAlbumInfo[] Albuminfos
        {
            get { return this._albuminfos; }
            set
            {
                if ((value == null))
                {
                    this._albuminfos = new XMLAlbumInfo[0];
                    return;
                }
                _albuminfos = value;
            }
        }

        /// <summary>
        /// Capitalised &lt;Photo&gt; at the root, unlike the lowercase &lt;photo&gt; read by
        /// Response and Command.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Photo", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public XMLPhotoInfo[] Photoinfos
        {
            get { return this._photoinfos; }
            set
            {
                if ((value == null))
                {
                    this._photoinfos = new XMLPhotoInfo[0];
                    return;
                }
                _photoinfos = value;
            }
        }

    }

    /// <summary>
    /// 存放根节点下字节点--response信息
    /// </summary>
    [Serializable]
    public class Response
    {
        /// <summary>
        /// The id and status attributes are kept as text. Both start null and are omitted on write
        /// until set.
        /// </summary>
        [XmlAttribute("id", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string responseid;

        [XmlAttribute("status", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string responsestatus;

        /// <summary>
        /// A single &lt;Property&gt; child. It stays null when the element is missing, so it must
        /// be checked before its arrays are reached.
        /// </summary>
        [XmlElement("Property", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Property propertyInfo;

        /// <summary>
        /// Starting empty, together with the null guard in each setter, means all four arrays below
        /// are always non-null.
        /// </summary>
        private XMLPlaylistInfo[] _playlistinfos = new XMLPlaylistInfo[0];
        private XMLChannelInfo[] _channelinfos = new XMLChannelInfo[0];
        private XMLAlbumInfo[] _albuminfos = new XMLAlbumInfo[0];
        private XMLPhotoInfo[] _photoinfos = new XMLPhotoInfo[0];

        /// <summary>
        /// Under &lt;Response&gt; playlists are read from &lt;Playlist&gt;, not from the
        /// &lt;Category&gt; name used at the root and in Property.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Playlist", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public XMLPlaylistInfo[] Playlistinfos
        {
            get { return this._playlistinfos; }
            set
            {
                if ((value == null))
                {
                    this._playlistinfos = new XMLPlaylistInfo[0];
                    return;
                }
                _playlistinfos = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Channel", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public XMLChannelInfo[] Channelinfos
        {
            get { return this._channelinfos; }
            set
            {
                if ((value == null))
                {
                    this._channelinfos = new XMLChannelInfo[0];
                    return;
                }
                _channelinfos = value;
            }
        }

        /// <summary>
        /// Lowercase here, so a capitalised &lt;Album&gt; directly under &lt;Response&gt; is not
        /// matched and is ignored by the serializer's default handling of unknown elements.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("album", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public XMLAlbumInfo[] Albuminfos
        {
            get { return this._albuminfos; }
            set
            {
                if ((value == null))
                {
                    this._albuminfos = new XMLAlbumInfo[0];
                    return;
                }
                _albuminfos = value;
            }
        }

        /// <summary>
        /// Lowercase &lt;photo&gt;; a capitalised &lt;Photo&gt; under &lt;Response&gt; goes unread.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("photo", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public XMLPhotoInfo[] Photoinfos
        {
            get { return this._photoinfos; }
            set
            {
                if ((value == null))
                {
                    this._photoinfos = new XMLPhotoInfo[0];
                    return;
                }
                _photoinfos = value;
            }
        }

    }

    /// <summary>
    /// 存放根节点下字节点--command信息
    /// </summary>
    [Serializable]
    public class Command
    {
        /// <summary>
        /// The command's id and type attributes are strings, and both are omitted when null.
        /// Nothing here restricts which type values are allowed.
        /// </summary>
        [XmlAttribute("id", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string cmdid;

        [XmlAttribute("type", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string cmdtype;

        /// <summary>
        /// The same Property type that Response uses, so one Property object can describe either a
        /// request or a reply.
        /// </summary>
        [XmlElement("Property", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Property propertyInfo;

        /// <summary>
        /// Non-null empty defaults, kept non-null by the setters below.
        /// </summary>
        private XMLPlaylistInfo[] _playlistinfos = new XMLPlaylistInfo[0];
        private XMLChannelInfo[] _channelinfos = new XMLChannelInfo[0];
        private XMLAlbumInfo[] _albuminfos = new XMLAlbumInfo[0];
        private XMLPhotoInfo[] _photoinfos = new XMLPhotoInfo[0];

        /// <summary>
        /// &lt;Playlist&gt; as in Response; the root and Property use &lt;Category&gt; for the same
        /// record type.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Playlist", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public XMLPlaylistInfo[] Playlistinfos
        {
            get { return this._playlistinfos; }
            set
            {
                if ((value == null))
                {
                    this._playlistinfos = new XMLPlaylistInfo[0];
                    return;
                }
                _playlistinfos = value;
            }
        }

        /// <summary>
        /// Lowercase &lt;channel&gt; here, while Response, Property and the root read
        /// &lt;Channel&gt;. A channel list copied from a Response into a Command is therefore
        /// written back with the lowercase name.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("channel", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public XMLChannelInfo[] Channelinfos
        {
            get { return this._channelinfos; }
            set
            {
                if ((value == null))
                {
                    this._channelinfos = new XMLChannelInfo[0];
                    return;
                }
                _channelinfos = value;
            }
        }

        /// <summary>
        /// Lowercase &lt;album&gt;, the same as in Response but not Property or the root. Renaming
        /// any one of these changes which incoming elements are read.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("album", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public XMLAlbumInfo[] Albuminfos
        {
            // Returns the backing array itself, so changing an element changes this Command's
            // contents.
            get { return this._albuminfos; }
            set
            {
                if ((value == null))
                {
                    this._albuminfos = new XMLAlbumInfo[0];
                    return;
                }
                _albuminfos = value;
            }
        }

        /// <summary>
        /// Lowercase &lt;photo&gt;, matching Response but not the root or Property.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("photo", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public XMLPhotoInfo[] Photoinfos
        {
            get { return this._photoinfos; }
            set
            {
                if ((value == null))
                {
                    this._photoinfos = new XMLPhotoInfo[0];
                    return;
                }
                _photoinfos = value;
            }
        }
    }

    /// <summary>
    /// 存放Response下的字节点--property信息
    /// </summary>
    [Serializable]
    public class Property
    {
        /// <summary>
        /// The C# field is named cmdid, but here it holds the Property's own id attribute, which is
        /// separate from Command.cmdid.
        /// </summary>
        [XmlAttribute("id", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string cmdid;

        /// <summary>
        /// The name attribute of the Property element.
        /// </summary>
        [XmlAttribute("name", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string propertyname;

        /// <summary>
        /// An error pair carried inside the Property, separate from the root-level ErrorCode and
        /// ErrorMessage. Both are null until set, so their absence means no error was sent at this
        /// level.
        /// </summary>
        [XmlElement("ErrorCode", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string errorcode;

        [XmlElement("ErrorMessage", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string errormsg;

        /// <summary>
        /// Five backing arrays, each starting empty and kept non-null by its setter.
        /// </summary>
        private XMLGeneralInfo[] _attributelinfos = new XMLGeneralInfo[0];
        private XMLPlaylistInfo[] _playlistinfos = new XMLPlaylistInfo[0];
        private XMLChannelInfo[] _channelinfos = new XMLChannelInfo[0];
        private XMLAlbumInfo[] _albuminfos = new XMLAlbumInfo[0];
        private XMLPhotoInfo[] _photoinfos = new XMLPhotoInfo[0];

        /// <summary>
        /// Repeated &lt;Attribute&gt; elements under &lt;Property&gt;, each read into one
        /// XMLGeneralInfo name/value entry.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Attribute", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public XMLGeneralInfo[] Attribute
        {
            get { return this._attributelinfos; }
            set
            {
                if ((value == null))
                {
                    this._attributelinfos = new XMLGeneralInfo[0];
                    return;
                }
                _attributelinfos = value;
            }
        }

        /// <summary>
        /// As at the root, playlists under &lt;Property&gt; use the &lt;Category&gt; name.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Category", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public XMLPlaylistInfo[] Playlistinfos
        {
            get { return this._playlistinfos; }
            set
            {
                if ((value == null))
                {
                    this._playlistinfos = new XMLPlaylistInfo[0];
                    return;
                }
                _playlistinfos = value;
            }
        }

        /// <summary>
        /// &lt;Channel&gt;, &lt;Category&gt;, &lt;Album&gt; and &lt;Photo&gt; are spelled as the writers emit
        /// them. Each name must match the incoming element exactly.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Channel", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public XMLChannelInfo[] Channelinfos
        {
            get { return this._channelinfos; }
            set
            {
                if ((value == null))
                {
                    this._channelinfos = new XMLChannelInfo[0];
                    return;
                }
                _channelinfos = value;
            }
        }

        /// <summary>
        /// Capitalised &lt;Album&gt;, unlike the lowercase name used inside Command and Response.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Album", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public XMLAlbumInfo[] Albuminfos
        {
            get { return this._albuminfos; }
            set
            {
                if ((value == null))
                {
                    this._albuminfos = new XMLAlbumInfo[0];
                    return;
                }
                _albuminfos = value;
            }
        }

        /// <summary>
        /// Capitalised &lt;Photo&gt;; a lowercase &lt;photo&gt; inside &lt;Property&gt; is not
        /// read.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Photo", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public XMLPhotoInfo[] Photoinfos
        {
            get { return this._photoinfos; }
            set
            {
                if ((value == null))
                {
                    this._photoinfos = new XMLPhotoInfo[0];
                    return;
                }
                _photoinfos = value;
            }
        }
    }

    /// <summary>
    /// Device details in the same name/value-plus-fields shape as XMLCardInfo. No member of
    /// XMLContent or its children has this type, so serializing an XMLContent never writes or reads
    /// it.
    /// </summary>
    [Serializable]
    public class XMLDeviceInfo
    {
        [XmlAttribute("name", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string name = string.Empty;

        [XmlAttribute("value", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string content = string.Empty;

        /// <summary>
        /// All fields here start empty rather than null, so each one is written as an element even
        /// when unset.
        /// </summary>
        public string cardid = string.Empty;
        public string playlistid = string.Empty;
        public string channelid = string.Empty;
        public string albumid = string.Empty;
        public string devicetype = string.Empty;
        public string devicename = string.Empty;
        public string devicedescription = string.Empty;
        /// <summary>
        /// The address is kept as free text; its format is not checked.
        /// </summary>
        public string ipaddress = string.Empty;
        public string photoliblocation = string.Empty;
        public string deviceid = string.Empty;
        public string deviceguid = string.Empty;
        /// <summary>
        /// Angle and resolution are text, not numbers, and any parsing is left to the caller.
        /// </summary>
        public string deviceangle = string.Empty;
        public string deviceresolution = string.Empty;
        /// <summary>
        /// Serialized as a &lt;card&gt; wrapper element with one &lt;string&gt; child per entry, in
        /// list order.
        /// </summary>
        public List<string> card = new List<string>();

        /// <summary>
        /// Declared after the list, with the same empty default, so it too is always written even
        /// when unset.
        /// </summary>
        public string firmwareversion = string.Empty;
    }
}
