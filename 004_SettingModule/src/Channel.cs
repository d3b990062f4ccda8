/*
 * Serializable record of one channel's settings: mostly plain properties over fields, plus its
 * albums kept both as an Album array and as an AlbumCollection. addAlbum and deleteAlbum change
 * the collection and copy it back into the array, while the array setter rebuilds the collection.
 * Channels order by Name through IComparable or the nested comparer, which All.modifyChannel
 * passes to Array.Sort to keep its channel list sorted.
 */
using System;
using System.Collections;

namespace SettingModule
{
    [Serializable()]
    public class Channel : IComparable
    {
        /// <summary>
        /// Numeric fields start at 0 and text fields at an empty string. Every setter below stores
        /// the value as given, with no range or format check.
        /// </summary>
        private int _id;
        private string _name = string.Empty;
        private int _inuse;
        private string _resource = string.Empty;
        private string _source = string.Empty;
        private string _playstyle = string.Empty;
        private string _webmode = string.Empty;
        private string _albumclass = string.Empty;
        private string _imagepath = string.Empty;
        private string _account = string.Empty;
        private string _password = string.Empty;
        private string _description = string.Empty;
        private string _keyword = string.Empty;
        private string _checked = string.Empty;
        private int _currentalbum;
        private int _playall = 0;
        private int _downloaded = 0;
        private int _imagelayout = 0;
        private int _isDelete = 0;
        private string _customizeddata = string.Empty;
        private string _pluginguid = string.Empty;
        private string _albumunchecked = string.Empty;
        private string _chGUID = string.Empty;
        private int _downloadlimit = 0;
        private int _modenumber = 0;

        /// <summary>
        /// _albums and _ac describe the same albums: the AlbumCollection setter rebuilds _ac from
        /// the array, and addAlbum and deleteAlbum change _ac and then copy it back into _albums.
        /// </summary>
        private Album[] _albums = new Album[] { };

        private AlbumCollection _ac = new AlbumCollection();

        private string _channelurl = string.Empty;

        // Download_AlbumId
        // Download_AlbumAccount
        // Download_AlbumPWD
        private string _download_albumid = string.Empty;
        private string _download_albumaccount = string.Empty;
        private string _download_albumpwd = string.Empty;

        public Channel()
        {
            // Resets the album array and text fields to empty values, so a new channel never
            // starts with null text.
            this._albums = new Album[] { };
            this._name = "";
            this._resource = "";
            this._source = "";
            this._imagepath = "";
            this._account = "";
            this._password = "";
            this._description = "";
            this._keyword = "";
            this._customizeddata = "";
            this._imagelayout = 0;

            // The collection is built from the fresh empty array so that addAlbum works on a new
            // channel.
            this._ac = new AlbumCollection(_albums);
        }

        public int Id
        {
            set { _id = value; }
            get { return _id; }
        }

        public string Name
        {
            set { _name = value; }
            get { return _name; }
        }

        public int InUse
        {
            set { _inuse = value; }
            get { return _inuse; }
        }

        public string Resource
        {
            set { _resource = value; }
            get { return _resource; }
        }

        public string Source
        {
            set { _source = value; }
            get { return _source; }
        }

        public string PlayStyle
        {
            set { _playstyle = value; }
            get { return _playstyle; }
        }

        public int PlayAll
        {
            set { _playall = value; }
            get { return _playall; }
        }

        public string WebMode
        {
            set { _webmode = value; }
            get { return _webmode; }
        }

        public string AlbumClass
        {
            set { _albumclass = value; }
            get { return _albumclass; }
        }

        public string ImagePath
        {
            set { _imagepath = value; }
            get { return _imagepath; }
        }

        public string Account
        {
            set { _account = value; }
            get { return _account; }
        }

        public string Password
        {
            set { _password = value; }
            get { return _password; }
        }

        public string Description
        {
            set { _description = value; }
            get { return _description; }
        }

        public string Keyword
        {
            set { _keyword = value; }
            get { return _keyword; }
        }

        public string Checked
        {
            set { _checked = value; }
            get { return _checked; }
        }

        public int CurrentAlbum
        {
            set { _currentalbum = value; }
            get { return _currentalbum; }
        }

        public Album[] AlbumCollection
        {
            // Null becomes an empty array. The collection is rebuilt so addAlbum and deleteAlbum
            // act on the assigned albums rather than the previous ones.
            set { _albums = value == null ? new Album[] { } : value; _ac = new AlbumCollection(_albums); }
            get { return _albums; }
        }

        /// <summary>
        /// CustomizedData
        /// </summary>
        public string CustomizedData
        {
            set { _customizeddata = value; }
            get { return _customizeddata; }
        }

        /// <summary>
        /// PluginGUID
        /// </summary>
        public string PluginGUID
        {
            set { _pluginguid = value; }
            get { return _pluginguid; }
        }

        /// <summary>
        /// AlbumUnChecked
        /// </summary>
        public string AlbumUnChecked
        {
            set { _albumunchecked = value; }
            get { return _albumunchecked; }
        }

        /// <summary>
        /// Downloaded
        /// </summary>
        public int Downloaded
        {
            // Together with CHGUID, this value is the key that All.modifyChannel matches on when
            // replacing a channel.
            set { _downloaded = value; }
            get { return _downloaded; }
        }


        /// <summary>
        /// Channel Guid
        /// </summary>
        public string CHGUID
        {
            set { _chGUID = value; }
            get { return _chGUID; }
        }
        /// <summary>
        /// 图片布局选项
        /// </summary>
        public int ImageLayout
        {
            set { _imagelayout = value; }
            get { return _imagelayout; }
        }
        /// <summary>
        /// Channel Link
        /// </summary>
        public string ChannelURL
        {
            set { _channelurl = value; }
            get { return _channelurl; }
        }
        /// <summary>
        /// 下载专辑账号
        /// </summary>
        public string Download_AlbumAccount
        {
            set { _download_albumaccount = value; }
            get { return _download_albumaccount; }

        }
        /// <summary>
        /// 下载专辑标识
        /// </summary>
        public string Download_AlbumId
        {
            set { _download_albumid = value; }
            get { return _download_albumid; }

        }
        /// <summary>
        /// 下载专辑口令
        /// </summary>
        public string Download_AlbumPWD
        {
            set { _download_albumpwd = value; }
            get { return _download_albumpwd; }

        }

        /// <summary>
        /// 下载条数
        /// </summary>
        public int DownloadLimit
        {
            set { _downloadlimit = value; }
            get { return _downloadlimit; }
        }

        /// <summary>
        /// 删除标记
        /// </summary>
        public int IsDelete
        {
            set { _isDelete = value; }
            get { return _isDelete; }
        }
        /// <summary>
        /// 播放模式编号
        /// </summary>
        public int ModeNumber
        {
            set { _modenumber = value; }
            get { return _modenumber; }
        }

        #region "album function"
        /// <summary>
        /// To add Album
        /// </summary>
        /// <param name="album">The album to add</param>
        public void addAlbum(Album album)
        {
            // The array is regenerated after each add so the AlbumCollection property returns the
            // new album. Albums are not sorted here.
            _ac.Add(album);
            _albums = _ac.ToAlbumArray();
        }
        /// <summary>
        /// To delete Album
        /// </summary>
        /// <param name="index">position of arry of albums</param>
        public void deleteAlbum(int index)
        {
            // The album is looked up by position in the collection and then removed as an object.
            // The array is refreshed from what remains.
            Album album = _ac[index];
            _ac.Remove(album);
            _albums = _ac.ToAlbumArray();
        }
        #endregion


        /// <summary>
        /// Uses a culture-sensitive comparison of the names, so "Alpha" against "Beta" gives a
        /// negative value. A null Name on this channel throws NullReferenceException, while a null
        /// name on the other channel sorts that channel first.
        /// </summary>
        public int CompareTo(Channel right)
        {
            return this.Name.CompareTo(right._name);
        }

        /// <summary>
        /// Array.Sort calls this when no comparer is given. Anything that is not a Channel, null
        /// included, raises ArgumentException instead of a cast error.
        /// </summary>
        int IComparable.CompareTo(object right)
        {
            if (!(right is Channel))
            {
                throw new ArgumentException("Argument is not ChannelInfo", "right");
            }

            Channel other = (Channel)right;

            return this.CompareTo(other);
        }

        /// <summary>
        /// The comparer is created on first read and cached in the static field, so later reads
        /// return the same instance.
        /// </summary>
        static public System.Collections.IComparer ByChannelNameComparer
        {
            get
            {
                if (m_ChannelNameComparer == null)
                    m_ChannelNameComparer = new Channel.ChannelNameComparer();

                return m_ChannelNameComparer;
            }
        }

        /// <summary>
        /// Stays null until ByChannelNameComparer is read. Because it is static, it is not part of
        /// the serialized data.
        /// </summary>
        public static ChannelNameComparer m_ChannelNameComparer;

        public class ChannelNameComparer : IComparer
        {
            /// <summary>
            /// Both arguments must be Channels, null included, or ArgumentException names the
            /// offending side. The result matches CompareTo and orders by Name.
            /// </summary>
            int IComparer.Compare(object left, object right)
            {
                if (!(left is Channel))
                {
                    throw new ArgumentException("Argument is not ChannelInfo", "left");
                }
                if (!(right is Channel))
                {
                    throw new ArgumentException("Argument is not ChannelInfo", "right");
                }

                Channel ai1 = (Channel)left;
                Channel ai2 = (Channel)right;

                return ai1.Name.CompareTo(ai2.Name);
            }
        }
    }
}
