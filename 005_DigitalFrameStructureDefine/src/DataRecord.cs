/*
 * Defines plain data holders for playlists, devices and memory cards, plus enums for photo
 * sources, album modes and classes, play styles and on-screen icons. None of the types has logic
 * beyond field storage and property pass-through, so they share no state and need no call order.
 * Every reference field starts as an empty string, array or list rather than null.
 */
using System.Collections.Generic;
using System.Windows;

namespace DigitalFrame.StructureDefine
{
    /// <summary>
    /// Each property only reads or writes its backing field, with no validation or change
    /// notification, so nothing checks that Current_Channel_Id appears in Channel_Ids.
    /// </summary>
    public class PlaylistInfo
    {
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
        public bool Inuse
        {
            get { return _inuse; }
            set { _inuse = value; }
        }
        /// <summary>
        /// The getter returns the stored list itself, so a caller's Add or Remove changes this
        /// playlist. The setter stores whatever it is given, including null.
        /// </summary>
        public List<string> Channel_Ids
        {
            get { return _channel_guid_list; }
            set { _channel_guid_list = value; }
        }
        public string Current_Channel_Id
        {
            get { return _current_channel_guid; }
            set { _current_channel_guid = value; }
        }
        public bool CurrrentChannelIsDownload
        {
            get { return _CurrentChIsDownload; }
            set { _CurrentChIsDownload = value; }
        }

        #region variable
        private string _id = string.Empty;
        private string _name = string.Empty;
        private string _description = string.Empty;
        private bool _inuse = false;

        private string _current_channel_guid = string.Empty;
        private List<string> _channel_guid_list = new List<string>();
        bool _CurrentChIsDownload = false;

        #endregion variable


        /// <summary>
        /// Assigns a second empty list over the one from the field initializer, so a new playlist
        /// starts with zero channel ids.
        /// </summary>
        public PlaylistInfo()
        {
            _channel_guid_list = new List<string>();
        }
    }

    /// <summary>
    /// All members are public fields with non-null defaults, so a freshly built device can be read
    /// without null checks unless a caller later assigns null.
    /// </summary>
    public class DeviceInfo
    {
        public string DeviceID = string.Empty;
        public string DeviceName = string.Empty;
        public string DeviceType = string.Empty;
        public string DeviceDescription = string.Empty;
        public string SoftwareVersion = string.Empty;
        public string SerialNumber = string.Empty;
        public string IPAddress = string.Empty;
        public bool IsConnect = false;
        public bool IsTransmit = false;
        public bool IsFound = false;
        public string CardInuse = string.Empty;
        public string Angle = string.Empty;
        public byte[] Bmp = new byte[0];
        public List<CardInfo> CardInfos = new List<CardInfo>();
        public string FirmwareVersion = string.Empty;
        /// <summary>
        /// A default Size is 0 by 0 until a real resolution is stored.
        /// </summary>
        public Size Resolution = new Size();
        public SimplifyChannelInfoCollection PhotoLibraryChannels = new SimplifyChannelInfoCollection();
        public List<string> CardName = new List<string>();
    }

    /// <summary>
    /// The three size values are kept as strings, and nothing here parses or checks them.
    /// </summary>
    public class CardInfo
    {
        public string CardName = string.Empty;
        public string CardDescription = string.Empty;
        public List<string> CardPhotoLib = new List<string>();
        public string CardFolder = string.Empty;
        public string CardTotalSize = string.Empty;
        public string CardUsedSize = string.Empty;
        public string CardFreeSize = string.Empty;
        public string CardContainsMyGallery = string.Empty;
    }
    /// <summary>
    /// The explicit values keep each member's number fixed even if members are reordered.
    /// </summary>
    public  enum PhotoResource
    {
        HD = 0,
        PCHOME = 1,
        Picasa = 2,
        DORMETRO = 3,
        Flickr = 4,
        RSS = 5,
        FACEBOOK = 6,
        ADOBEPHOTOSHOP = 7,
        PHOTOBUCKET = 8,
        CUSTOMER = 9
    }

    public enum ALBUMMODE
    {
        MYALBUM = 0,
        GENERALACCOUNT = 1,
        ALBUMCLASS = 2,
        HIERARCHY = 3,
        ALLPHOTO = 4,
        /// <summary>
        /// NULL is an ordinary member with value 5, not a null reference.
        /// </summary>
        NULL = 5,
        INFORMATION = 6
    }
    public enum ALBUMCLASS
    {
        HOT = 0,
        RECOMMEND = 1,
        PUBLISH = 2,
        SEARCH = 3,
        Basic = 4,
        SIMPLEPHOTOSTREAMING = 5,
        NULL = 6,
        CLASS_MY_EVENT = 7,
        DYNAMIC = 8
    }
    public enum PLAYSTYLE
    {
        RANDOM = 0,
        SEQUENCE = 1,
        LATEST = 2,
        PLAY_BROWSE = 3,
        FIXED = 4
    }
    /// <summary>
    /// Each member is named after one of the enums above, numbered 0 to 3.
    /// </summary>
    public enum ENUM
    {
        PhotoResource = 0,
        ALBUMCLASS = 1,
        ALBUMMODE = 2,
        PLAYSTYLE = 3
    }
    /// <summary>
    /// With no explicit values, members count up from 0 in order, so ICON_PLAY is 0 and
    /// ICON_DISABLE is 14. Inserting a member shifts every later number.
    /// </summary>
    public enum OSD_Icon
    {
        ICON_PLAY,
        ICON_PAUSE,
        ICON_PREVIOUS,
        ICON_NEXT,
        ICON_CH_UP,
        ICON_CH_DOWN,
        ICON_MODE_SWITCH,
        ICON_REFRESH,
        ICON_ROTATE,
        ICON_GOTO,
        ICON_REPEAT_ALL,
        ICON_REPEAT_CHANNEL,
        ICON_LOADING,
        ICON_LOADING2,
        ICON_DISABLE
    }
}
