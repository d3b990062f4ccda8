/*
 * Serializable record of global player settings: plain display and playback properties plus a list
 * of playlists. The playlists live both as an array that the PlaylistCollection property returns
 * and as a PlaylistCollection that add, delete and clear change. Each of those operations copies
 * the collection back into the array afterward.
 */
using System;
using System.Collections.Generic;

namespace SettingModule
{
    [Serializable()]
    public class General
    {
        
        /// <summary>
        /// Numeric settings default to 0 and text settings to empty strings. Every setter stores
        /// the value as given, with no range or format check, so Width or Height may be 0 or
        /// negative.
        /// </summary>
        private int _playsecond = 0;
        private int _width = 0;
        private int _height = 0;
        private string _autorotate = string.Empty;
        private int _interval = 0;
        private string _savepath = string.Empty;
        private string _language = string.Empty;
        private int _display = 0;
        private int _info = 0;
        private int _effect = 0;
        private int _showmode = 0;
        private int _autoplay = 0;
        /// <summary>
        /// _playlists and _pc hold the same playlists: the array is what the PlaylistCollection
        /// property returns, the collection is what add and delete change, and each change copies
        /// one into the other.
        /// </summary>
        private Playlist[] _playlists = new Playlist[] { };
        private PlaylistCollection _pc = new PlaylistCollection();
        private string _downloadpath = string.Empty;
        private string _channelrepeat = string.Empty;
        private string _provenceid = string.Empty;
        private string _showdatetime = string.Empty;
        private string _zoomstatus = string.Empty;
        private string _playeralwaysontop = string.Empty; 
        private string _dateformat = string.Empty;
        private string _timeformat = string.Empty;
        public int Effect
        {
            get { return _effect; }
            set { _effect = value; }
        }

        public General()
        {
            this._playlists = new Playlist[] { };
            this._savepath = "";
            this._language = "";
            // Built from the new empty array so that addPlaylist works before any list has been
            // assigned.
            this._pc = new PlaylistCollection(_playlists);

        }
        public int PlaySecond
        {
            set { _playsecond = value; }
            get { return _playsecond; }
        }


        public int Width
        {
            set { _width = value; }
            get { return _width; }
        }


        public int Height
        {
            set { _height = value; }
            get { return _height; }
        }


        public string AutoRotate
        {
            set { _autorotate = value; }
            get { return _autorotate; }
        }

        public int Interval
        {
            set { _interval = value; }
            get { return _interval; }
        }

        public string SavePath
        {
            set { _savepath = value; }
            get { return _savepath; }
        }

        public string Language
        {
            set { _language = value; }
            get { return _language; }
        }

        public int Display
        {
            set { _display = value; }
            get { return _display; }
        }

        public int Info
        {
            set { _info = value; }
            get { return _info; }
        }

        public Playlist[] PlaylistCollection
        {
            // Null becomes an empty array, and the collection is rebuilt so later adds and deletes
            // apply to the assigned playlists rather than the old ones.
            set { _playlists = value == null ? new Playlist[] { } : value; _pc = new PlaylistCollection(_playlists); }
            get { return _playlists; }
        }

        /// <summary>
        /// DownLoad Path
        /// </summary>
        public string DownloadPath
        {
            set { _downloadpath = value; }
            get { return _downloadpath; }
        }


        /// <summary>
        /// Countinosly play the channel.
        /// </summary>
        public string ChannelRepeat
        {
            set { _channelrepeat = value; }
            get { return _channelrepeat; }
        }


        /// <summary>
        /// Current ProvenceID
        /// </summary>
        public string ProvenceID
        {
            set { _provenceid = value; }
            get { return _provenceid; }
        }

        /// <summary>
        /// Zoom status
        /// </summary>
        public string ZoomStatus
        {
            set { _zoomstatus = value; }
            get { return _zoomstatus; }
        }
        /// <summary>
        /// Player always on top
        /// </summary>
        public string PlayerAlwaysOnTop
        {
            set { _playeralwaysontop = value; }
            get { return _playeralwaysontop; }
        }
        /// <summary>
        /// Show the time and date status
        /// </summary>
        public string ShowDateTime
        {
            set { _showdatetime = value; }
            get { return _showdatetime; }
        }

        public int ShowMode
        {
            set { _showmode = value; }
            get { return _showmode; }
        }

        /// <summary>
        /// Showdate format
        /// </summary>
        public string DateFormat
        {
            set { _dateformat = value; }
            get { return _dateformat; }
        }

        /// <summary>
        /// Show time format
        /// </summary>
        public string TimeFormat
        {
            set { _timeformat = value; }
            get { return _timeformat; }
        }

        public int AutoPlay
        {
            set { _autoplay = value; }
            get { return _autoplay; }
        }

        #region "Playlist function"
        /// <summary>
        /// A function for add playlists.
        /// </summary>
        /// <param name="playlists">The playlist to add</param>
        public void addPlaylist(Playlist playlists)
        {
            _pc.Add(playlists);
            // The array is regenerated so readers of PlaylistCollection see the added entry.
            _playlists = _pc.ToPlaylistArray();
        }
        /// <summary>
        /// A function to delete playlist at the index position.
        /// </summary>
        /// <param name="index">position of the playlist at the array of playlists</param>
        public void deletePlaylist(int index)
        {
            // Looks up the playlist by position in the collection, then removes that object and
            // refreshes the array from what is left.
            Playlist playlist = _pc[index];
            _pc.Remove(playlist);

            _playlists = _pc.ToPlaylistArray();
        }

        /// <summary>
        /// A function for deleting all playlists.
        /// </summary>
        public void deleteAllPlaylist()
        {
            // With nothing to clear, neither the collection nor the array is touched. Otherwise
            // the array is rebuilt from the cleared collection.
            if (_pc.Count > 0) {
                _pc.Clear();
                _playlists = _pc.ToPlaylistArray();
            }
        }
        #endregion
    }
}
