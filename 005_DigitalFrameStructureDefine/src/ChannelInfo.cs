/*
 * Describes one photo channel: identity, play and album settings, credentials, chosen and
 * downloaded album lists and download progress, plus helpers to copy and order channels. Clone
 * copies each public property into a fresh instance; list contents go into the copy's own lists,
 * while the Hashtable properties and Resource are assigned by reference and stay shared. Ordering
 * is by Name, through the IComparable methods and through a lazily created static IComparer.
 * Strings start empty, and lists and tables start empty and non-null.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DigitalFrame.StructureDefine
{
    public class ChannelInfo : System.IComparable
    {
        /// <summary>
        /// BUFFER_PATH ends with a backslash, so a file or folder name can be appended to it
        /// directly.
        /// </summary>
        public const string BUFFER_PATH = "C:\\DORMETRO_DigitalFrame\\";
        public const string PCHOME_APIKEY = "YOUR_PCHOME_API_KEY";
        public const int DEFAULT_ALBUM_NUMBER = 5;
         

        private int id = 0;
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        private string name = string.Empty;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        private string description = string.Empty;
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        private bool status = false;
        public bool Status
        {
            get { return status; }
            set { status = value; }
        }
        private PhotoResource resource;
        public PhotoResource Resource
        {
            get { return resource; }
            set { resource = value; }
        }
        private string source = string.Empty;
        public string Source
        {
            get { return source; }
            set { source = value; }
        }
        /// <summary>
        /// A new channel plays in PLAY_BROWSE style with HIERARCHY album mode and Basic album class
        /// until a caller changes them.
        /// </summary>
        private PLAYSTYLE playstyle = PLAYSTYLE.PLAY_BROWSE;
        public PLAYSTYLE PlayStyle
        {
            get { return playstyle; }
            set { playstyle = value; }
        }
        private ALBUMMODE albummode = ALBUMMODE.HIERARCHY;
        public ALBUMMODE AlbumMode
        {
            get { return albummode; }
            set { albummode = value; }
        }
        private ALBUMCLASS albumclass = ALBUMCLASS.Basic;
        public ALBUMCLASS AlbumClass
        {
            get { return albumclass; }
            set { albumclass = value; }
        }
        private string imagepath = string.Empty;
        public string ImagePath
        {
            get { return imagepath; }
            set { imagepath = value; }
        }
        private string keyword = string.Empty;
        public string Keyword
        {
            get { return keyword; }
            set { keyword = value; }
        }
        private int totalphotocount = 0;
        public int TotalPhotoCount
        {
            get { return totalphotocount; }
            set { totalphotocount = value; }
        }
        private string account = string.Empty;
        public string Account
        {
            get { return account; }
            set { account = value; }
        }
        private string password = string.Empty;
        public string Password
        {
            get { return password; }
            set { password = value; }
        }
        private int currentalbum = 0;
        public int CurrentAlbum
        {
            get { return currentalbum; }
            set { currentalbum = value; }
        }
        private bool pwdfail = false;
        public bool PwdFail
        {
            get { return pwdfail; }
            set { pwdfail = value; }
        }
        /// <summary>
        /// Choosed, CustomizedData and PlaylistName are untyped Hashtables; keys and values are
        /// objects, so readers must cast, and Clone hands the same table to the copy.
        /// </summary>
        private Hashtable choosed = new Hashtable();
        public Hashtable Choosed
        {
            get { return choosed; }
            set { choosed = value; }
        } 
        /// <summary>
        /// AlbumId, AlbumAccount and AlbumPwd are three separate lists; Clone copies each in its
        /// own order, so an item's position in one list of the copy matches its position in the
        /// source.
        /// </summary>
        private List<string> albumid = new List<string>();
        public List<string> AlbumId
        {
            get { return albumid; }
            set { albumid = value; }
        }
        private List<string> albumaccount = new List<string>();
        public List<string> AlbumAccount
        {
            get { return albumaccount; }
            set { albumaccount = value; }
        }
        private List<string> albumpwd = new List<string>();
        public List<string> AlbumPwd
        {
            get { return albumpwd; }
            set { albumpwd = value; }
        }
        /// <summary>
        /// The Download_ lists are separate from AlbumId, AlbumAccount and AlbumPwd; filling one
        /// set does not touch the other, and Clone copies each list element by element.
        /// </summary>
        private List<string> download_albumid = new List<string>();
        public List<string> Download_AlbumId
        {
            get { return download_albumid; }
            set { download_albumid = value; }
        }
        private List<string> download_albumaccount = new List<string>();
        public List<string> Download_AlbumAccount
        {
            get { return download_albumaccount; }
            set { download_albumaccount = value; }
        }
        private List<string> download_albumpwd = new List<string>();
        public List<string> Download_AlbumPwd
        {
            get { return download_albumpwd; }
            set { download_albumpwd = value; }
        }
        private bool playall = false;
        public Boolean PlayAll
        {
            get { return playall; }
            set { playall = value; }
        }
        private Hashtable customizeddata = new Hashtable();
        public Hashtable CustomizedData
        {
            get { return customizeddata; }
            set { customizeddata = value; }
        }
        private string pluginguid = string.Empty;
        public string PluginGUID
        {
            get { return pluginguid; }
            set { pluginguid = value; }
        }
        private List<string> albumunchecked = new List<string>();
        public List<string> AlbumUnChecked
        {
            get { return albumunchecked; }
            set { albumunchecked = value; }
        }
        private byte[] cover = new byte[0];
        private bool downloaded = false;
        public Boolean Downloaded
        {
            get { return downloaded; }
            set { downloaded = value; }
        }
        private string chGUID = string.Empty;
        public string CHGUID
        {
            get { return chGUID; }
            set { chGUID = value; }
        }
        private int downloadtotalphoto = 0;
        public int DownloadTotalPhoto
        {
            get { return downloadtotalphoto; }
            set { downloadtotalphoto = value; }
        }
        private int downloadcurrentphoto = 0;
        public int DownloadCurrentPhoto
        {
            get { return downloadcurrentphoto; }
            set { downloadcurrentphoto = value; }
        }
        /// <summary>
        /// ImageLayout starts at 1 while the other counters start at 0.
        /// </summary>
        private int imagelayout = 1;
        public int ImageLayout
        {
            get { return imagelayout; }
            set { imagelayout = value; }
        }
        private string channelurl = string.Empty;
        public string ChannelURL
        {
            get { return channelurl; }
            set { channelurl = value; }
        }
        private string currentalbumid = string.Empty;
        public string CurrentAlbumId
        {
            get { return currentalbumid; }
            set { currentalbumid = value; }
        }
        /// <summary>
        /// IsSyncToDevice defaults to true, unlike the other flags in this class, which start
        /// false.
        /// </summary>
        private bool isSyncToDevice = true;
        public bool IsSyncToDevice
        {
            get { return isSyncToDevice; }
            set { isSyncToDevice = value; }
        }
        private string size = string.Empty;
        public string Size
        {
            get { return size; }
            set { size = value; }
        }
        private int downloadLimit = 0;
        public int DownloadLimit
        {
            get { return downloadLimit; }
            set { downloadLimit = value; }
        }
        private bool isDelete = false;
        public bool IsDelete
        {
            get { return isDelete; }
            set { isDelete = value; }
        }
        private int modenumber = 0;
        public int ModeNumber
        {
            get { return modenumber; }
            set { modenumber = value; }
        }
        private bool isSpecifyChannel = false;
        public bool IsSpecifyChannel
        {
            get { return isSpecifyChannel; }
            set { isSpecifyChannel = value; }
        }
        private Hashtable playlistname = new Hashtable();
        public Hashtable PlaylistName
        {
            get { return playlistname; }
            set { playlistname = value; }
        }
        private string m_channelname = "";
        /// <summary>
        /// Every list and the Choosed table are created here, so a new instance has no null
        /// collection and Clone's AddRange calls have a target list; ImageLayout is set to 1,
        /// DownloadLimit to 0 and IsDelete to false.
        /// </summary>
        public ChannelInfo()
        {
            albumid = new List<string>();
            albumaccount = new List<string>();
            albumpwd = new List<string>();
            choosed = new Hashtable();
            imagelayout = 1;
            downloadLimit = 0;
            IsDelete = false;
            albumunchecked = new List<string>();
            download_albumaccount = new List<string>();
            download_albumid = new List<string>();
            download_albumpwd = new List<string>();
            
        }
        #region Clone and IComparable 成員
        /// <summary>
        /// Create a new object that is a copy of the current instance.
        /// </summary>
        public ChannelInfo Clone()
        {
            // The copy starts from the constructor's defaults, so any property skipped below by a
            // null check keeps that default: a null Name in the source leaves the copy's Name as
            // string.Empty, and a null AlbumId list leaves the copy with an empty list.
            ChannelInfo c = new ChannelInfo();
            if(this.Account != null)
            c.Account = this.Account;
            // AddRange over ToArray puts the strings into the copy's own list; adding or removing
            // items later on either object does not affect the other.
            if (this.AlbumAccount != null)
                c.AlbumAccount.AddRange(this.AlbumAccount.ToArray());
            c.AlbumClass = this.AlbumClass;
            if (this.AlbumId != null)
                c.AlbumId.AddRange(this.AlbumId.ToArray());
            c.AlbumMode = this.AlbumMode;
            if (this.AlbumPwd != null)
                c.AlbumPwd.AddRange(this.AlbumPwd.ToArray());
            if( AlbumUnChecked != null)
                c.AlbumUnChecked.AddRange(this.AlbumUnChecked.ToArray());
            if(this.ChannelURL != null)
            c.ChannelURL = this.ChannelURL;
            if(this.CHGUID != null)
            c.CHGUID = this.CHGUID;
            // Choosed is assigned, not copied: the source and the copy share one Hashtable, and an
            // entry added through either is seen by both. CustomizedData and PlaylistName below
            // behave the same.
            if(this.Choosed != null)
            c.Choosed = this.Choosed;
            c.CurrentAlbum = this.CurrentAlbum;
            if(this.CurrentAlbumId != null)
            c.CurrentAlbumId = this.CurrentAlbumId;
            if(this.CustomizedData != null)
            c.CustomizedData = this.CustomizedData;
            if(this.Description != null)
            c.Description = this.Description;
            if (this.Download_AlbumAccount != null)
                c.Download_AlbumAccount.AddRange(this.Download_AlbumAccount.ToArray());
            if (this.Download_AlbumId != null)
                c.Download_AlbumId.AddRange(this.Download_AlbumId.ToArray());
            if (this.Download_AlbumPwd != null)
                c.Download_AlbumPwd.AddRange(this.Download_AlbumPwd.ToArray());
            c.DownloadCurrentPhoto = this.DownloadCurrentPhoto;
            c.Downloaded = this.Downloaded;
            c.DownloadLimit = this.DownloadLimit;
            c.DownloadTotalPhoto = this.DownloadTotalPhoto;
            c.Id = this.Id;
            c.ImageLayout = this.ImageLayout;
            if(this.ImagePath != null)
            c.ImagePath = this.ImagePath;
            c.IsDelete = this.IsDelete;
            c.IsSpecifyChannel = this.IsSpecifyChannel;
            c.IsSyncToDevice = this.IsSyncToDevice;
            if(this.Keyword != null)
            c.Keyword = this.Keyword;
            c.ModeNumber = this.ModeNumber;
            if(this.Name != null)
            c.Name = this.Name;
            if(this.Password != null)
            c.Password = this.Password;
            c.PlayAll = this.PlayAll;
            c.PlayStyle = this.PlayStyle;
            if(this.PluginGUID != null)
            c.PluginGUID = this.PluginGUID;
            c.PwdFail = this.PwdFail;
            // Resource is assigned by reference; if PhotoResource is a class, both channels then
            // point to the same object.
            c.Resource = this.Resource;
            if(this.Size != null)
            c.Size = this.Size;
            if(this.Source != null)
            c.Source = this.Source;
            c.Status = this.Status;
            c.TotalPhotoCount = this.TotalPhotoCount;
            if (this.PlaylistName != null)
                c.PlaylistName = this.PlaylistName;
            return c;       
        }
        /// <summary>
        /// Orders channels by the name field with string.CompareTo, which compares
        /// culture-sensitively. A null name on this instance throws NullReferenceException, as does
        /// a null right; a null right.name sorts before any non-null name, since
        /// string.CompareTo(null) returns a positive value.
        /// </summary>
        public int CompareTo(ChannelInfo right)
        {
            return this.name.CompareTo(right.name);
        }
        /// <summary>
        /// The non-generic IComparable entry used by sorts over object collections; it rejects
        /// anything that is not a ChannelInfo, including null, with an ArgumentException naming
        /// right, then defers to the typed CompareTo.
        /// </summary>
        int IComparable.CompareTo(object right)
        {
            if (!(right is ChannelInfo))
            {
                throw new ArgumentException(
                   "Argument is not ChannelInfo", "right");
            }
            ChannelInfo rightItem = (ChannelInfo)right;
            return CompareTo(rightItem);
        }
        #endregion
        #region 增加以ChannelInfo.Name 為Key值，之IComparer Method
        // Implement default Sort for Array.Sort( Object A[] ).
        public static IComparer ByChannelNameComparer
        {
            // Creates the comparer on first read and returns that same instance afterwards; since
            // m_ChannelNameComparer is a public field, whatever is assigned to it is what this
            // getter returns, and setting it to null makes the next read build a new one.
            get
            {
                if (m_ChannelNameComparer == null)
                    m_ChannelNameComparer = new ChannelNameComparer();
                return m_ChannelNameComparer;
            }
        }
        public  static ChannelNameComparer m_ChannelNameComparer;
        /// <summary>
        /// Compares two ChannelInfo objects by their Name property, giving the same order as
        /// CompareTo, for sorts that take an IComparer.
        /// </summary>
        public class ChannelNameComparer : IComparer
        {
            /// <summary>
            /// Any argument that is not a ChannelInfo, null included, raises ArgumentException
            /// naming that parameter; left is checked first. A null Name on left throws
            /// NullReferenceException.
            /// </summary>
            int IComparer.Compare(object left, object right)
            {
                if (!(left is ChannelInfo))
                {
                    throw new ArgumentException(
                       "Argument is not ChannelInfo", "left");
                }
                if (!(right is ChannelInfo))
                {
                    throw new ArgumentException(
                       "Argument is not ChannelInfo", "right");
                }

                ChannelInfo leftItem = (ChannelInfo)left;
                ChannelInfo rightItem = (ChannelInfo)right;
                // For names "Beach" and "Autumn" the result is positive, so Autumn sorts first.
                return leftItem.Name.CompareTo(rightItem.Name);
            }
        }
        #endregion
    }
}
