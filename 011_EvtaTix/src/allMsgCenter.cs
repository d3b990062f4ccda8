/*
 * Keeps one place for shared application state: channel and photo-library collections, album data
 * and covers, lists of channel GUIDs being downloaded, paused, updated or synced, sync progress,
 * and the playback state and settings in use. Callers read and replace each piece through plain
 * get/set properties, so every holder of the same instance sees the same objects.
 * IsDownloadingSyncing turns three of the GUID lists into one busy flag. Two static helpers choose
 * a free playlist name of the form "Name (n)" and test whether a name is taken. DownloadProgress
 * pairs a channel with the albums or album it refers to.
 */
using System;
using System.Windows.Documents;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using DigitalFrame.StructureDefine;

namespace EvtaTix
{
    /// <summary>
    /// Setters store whatever they are given, so a property that starts with a new collection can
    /// later hold null if a caller assigns it.
    /// </summary>
    public class allMsgCenter
    {
        private object _albumCoverSingle;
        private SimplifyChannelInfoCollection _chChCollection = new SimplifyChannelInfoCollection();//== ChannelChCollection
        private Dictionary<string, SimplifyChannelInfo> _dictionary = new Dictionary<string, SimplifyChannelInfo>();
        private SimplifyChannelInfoCollection _plChCollection = new SimplifyChannelInfoCollection();//== PhotoLibraryChCollection
        private AlbumInfoCollection _albumCollect = new AlbumInfoCollection();
        private List<string> _downloadingChannelGUID = new List<string>();//== DownloadingChannelGUID
        private List<string> _downloadingPauseGUID = new List<string>();
        private List<DownloadProgress> _downloadProgress = new List<DownloadProgress>();
        private List<string> _updateChannelGUID = new List<string>();
        private Hashtable _updateAlbumCollection = new Hashtable();
        /// <summary>
        /// Unlike most fields here, this one has no initializer and stays null until ChannelInUse
        /// is assigned.
        /// </summary>
        private ChannelInfo _channelInuse;
        private ChannelInfo _chInfo = new ChannelInfo();//== aChannel
        private GeneralSetting _general = new GeneralSetting();
        private PlaylistInfo _plInfoInUse = new PlaylistInfo();
        /// <summary>
        /// Null until CurrentPlayingPosition is assigned.
        /// </summary>
        private PlayingPosition _playingPosition;
        private bool _isPlaying;
        private bool _isLoadingImage;
        private Hashtable _pluginList = new Hashtable();
        /// <summary>
        /// Left null here and created on first read of SyncProgress.
        /// </summary>
        private List<Hashtable> _syncProgress;
        private SyncDelete _currentSyncDelete;
        private int _syncCount;
        private List<string> _syncGUID;
        private Hashtable _photoLibraryAlbums = new Hashtable();
        private Hashtable _photoLibraryCovers = new Hashtable();
        private Hashtable _albumCovers;

        public allMsgCenter()
        {
           
        }

        public SimplifyChannelInfoCollection ChannelChCollection
        {
            get { return _chChCollection; }
            set { _chChCollection = value; }
        }

        public Dictionary<string, SimplifyChannelInfo> Dictionary
        {
            get { return _dictionary; }
            set { _dictionary = value; }
        }

        public SimplifyChannelInfoCollection PhotoLibraryChCollection
        {
            get { return _plChCollection; }
            set { _plChCollection = value; }
        }

        public AlbumInfoCollection AlbumCollection
        {
            get { return _albumCollect; }
            set { _albumCollect = value; }
        }

        public object AlbumCoverSingle
        {
            get { return _albumCoverSingle; }
            set { _albumCoverSingle = value; }
        }

        public List<string> DownloadingChannelGUID
        {
            get { return _downloadingChannelGUID; }
            set { _downloadingChannelGUID = value; }
        }

        public List<string> DownloadingPauseGUID
        {
            get { return _downloadingPauseGUID; }
            set { _downloadingPauseGUID = value; }
        }


        public List<DownloadProgress> DownloadProgress
        {
            get { return _downloadProgress; }
            set { _downloadProgress = value; }
        }

        public List<string> UpdateChannelGUID
        {
            get { return _updateChannelGUID; }
            set { _updateChannelGUID = value; }
        }

        public Hashtable UpdateAlbumCollection
        {
            get { return _updateAlbumCollection; }
            set { _updateAlbumCollection = value; }
        }

        public ChannelInfo ChannelInUse
        {
            get { return _channelInuse; }
            set { _channelInuse = value; }
        }

        public ChannelInfo aChannel
        {
            get { return _chInfo; }
            set { _chInfo = value; }
        }

        public GeneralSetting GeneralSetting
        {
            get { return _general; }
            set { _general = value; }
        }

        public PlayingPosition CurrentPlayingPosition
        {
            get { return _playingPosition; }
            set { _playingPosition = value; }
        }

        public bool IsPlaying
        {
            get { return _isPlaying; }
            set { _isPlaying = value; }
        }

        public bool IsLoadingImage
        {
            get { return _isLoadingImage; }
            set { _isLoadingImage = value; }
        }

        public PlaylistInfo PlayListInfoInUse
        {
            get { return _plInfoInUse; }
            set { _plInfoInUse = value; }
        }

        public Hashtable PluginList
        {
            get { return _pluginList; }
            set { _pluginList = value; }
        }

        /// <summary>
        /// True when at least one download, channel update or sync GUID is still listed. Reading
        /// SyncGUID here creates that list if it is null, so the check itself never finds it
        /// missing.
        /// </summary>
        public bool IsDownloadingSyncing
        {
            get
            {
                if (DownloadingChannelGUID.Count != 0 || UpdateChannelGUID.Count != 0 || SyncGUID.Count!=0)
                    return true;
                else
                    return false;
            }
        }


        public List<Hashtable> SyncProgress
        {
            // Lazy creation means this getter never returns null. Assigning null only resets the
            // list, and the next read builds a fresh empty one.
            get 
            {
                if (_syncProgress == null)
                    _syncProgress = new List<Hashtable>();
                return _syncProgress; 
            }
            set { _syncProgress = value; }
        }

        public SyncDelete CurrentSyncDelete
        {
            get { return _currentSyncDelete; }
            set { _currentSyncDelete = value; }
        }

        public int SyncCount
        {
            get { return _syncCount; }
            set { _syncCount = value; }
        }

        public List<string> SyncGUID
        {
            // Same lazy creation as SyncProgress, which IsDownloadingSyncing depends on when it
            // reads Count.
            get 
            {
                if (_syncGUID == null)
                    _syncGUID = new List<string>();
                return _syncGUID; 
            }
            set { _syncGUID = value; }
        }

        public Hashtable PhotoLibraryAlbums
        {
            get { return _photoLibraryAlbums; }
            set { _photoLibraryAlbums = value; }
        }

        public Hashtable PhotoLibraryCovers
        {
            get { return _photoLibraryCovers; }
            set { _photoLibraryCovers = value; }
        }

        public Hashtable AlbumCovers
        {
            // Lazily created like SyncGUID, while PhotoLibraryCovers is created up front and can
            // be set to null.
            get { 
                if (_albumCovers == null)
                    _albumCovers = new Hashtable();
                return _albumCovers; 
            }
            set { _albumCovers = value; }
        }

        /// <summary>
        /// Collects the series numbers already used by names in the collection, sorts them, and
        /// returns the base name plus the first number after the run of consecutive values that
        /// starts at 1. If no numbers are collected, or the smallest is not 1, the base name itself
        /// comes back. Example: "Trip", "Trip (2)" and "Trip (4)" give [1, 2, 4], and the result is
        /// "Trip (3)".
        /// </summary>
        public static void GetPlaylistName(string playlistName, PlaylistInfoCollection plCollection, out string plName)
        {
            List<int> serieses = new List<int>();
            foreach (PlaylistInfo info in plCollection)
            {
                if (info.Name.StartsWith(playlistName))
                {
                    // A name equal to the base counts as series 1, so "Trip" and "Trip (1)" take
                    // the same slot.
                    if (info.Name.CompareTo(playlistName) == 0)
                    {
                        serieses.Add(1);
                    }
                    else if (info.Name.Length > playlistName.Length)
                    {

                        string seriesStr = playlistName + " (";
                        if (info.Name.StartsWith(seriesStr))
                        {
                            // Only the text up to the first ')' after " (" is parsed. For example,
                            // "Trip (7)x" still counts as 7, and "Trip (x)" adds nothing because
                            // TryParse fails.
                            string seriesNumberStr = info.Name.Remove(0, seriesStr.Length);
                            int closeIndex = seriesNumberStr.IndexOf(')');
                            if (closeIndex < 0)
                                continue;
                            seriesNumberStr = seriesNumberStr.Remove(closeIndex);
                            int num = 0;
                            if (int.TryParse(seriesNumberStr, out num))
                                serieses.Add(num);
                        }
                    }
                }
            }

            // -1 means no number was chosen, and the unnumbered name is returned.
            int newSeries = -1;
            serieses.Sort();
            for (int i = 0; i < serieses.Count; i++)
            {
                // When the sorted list does not start at 1, the base name is not marked as used,
                // and the search stops with the unnumbered name.
                if (serieses[0] != 1)
                {
                    break;
                }
                if (i + 1 < serieses.Count)
                {
                    // A step of 0 skips duplicates, such as an exact "Trip" next to "Trip (1)". A
                    // step of 1 continues the unbroken run.
                    if (serieses[i + 1] - serieses[i] == 0 || serieses[i + 1] - serieses[i] == 1)
                    {
                        continue;
                    }
                    else
                    {
                        // First gap found. For example, [1, 2, 5] stops at i = 1 and picks 3.
                        newSeries = serieses[i] + 1;
                        break;
                    }
                }
                else
                {
                    // No gap before the end, so the number after the largest is used. For example,
                    // [1, 2] picks 3.
                    newSeries = serieses[i] + 1;
                }
            }

            if (newSeries < 0)
            {
                plName = playlistName;
                return;
            }
            plName = playlistName + " (" + newSeries.ToString() + ")";
        }

        /// <summary>
        /// Linear scan using string ==, which is an exact, case-sensitive, ordinal match. It
        /// returns on the first hit.
        /// </summary>
        public static bool IsExistPlaylistName(PlaylistInfoCollection plCollection, string playlistName)
        {
            foreach (PlaylistInfo info in plCollection)
            {
                if (info.Name == playlistName)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Properties are read-only, so an instance keeps the values its constructor set. Each
    /// constructor fills a different set of fields, and the others stay null or 0.
    /// </summary>
    public class DownloadProgress
    {
        private SimplifyChannelInfo _sChannel;
        private ChannelInfo _channel;
        private AlbumInfo _album;
        private AlbumInfoCollection _albumCollection;
        private int _totalCount;

        public SimplifyChannelInfo SChannel
        {
            get { return _sChannel; }
        }

        public ChannelInfo Channel
        {
            get { return _channel; }
        }

        public AlbumInfo Album
        {
            get { return _album; }
        }

        public AlbumInfoCollection AlbumCollection
        {
            get { return _albumCollection; }
        }

        public int TotalCount
        {
            get { return _totalCount; }
        }

        /// <summary>
        /// Whole-channel form: SChannel and Album stay null and TotalCount stays 0.
        /// </summary>
        public DownloadProgress(ChannelInfo channel, AlbumInfoCollection albumcollection)
        {
            _channel = channel;
            _albumCollection = albumcollection;
        }

        /// <summary>
        /// Single-album form: Channel and AlbumCollection stay null, and totalCount is stored
        /// exactly as given.
        /// </summary>
        public DownloadProgress(SimplifyChannelInfo channel, AlbumInfo album, int totalCount)
        {
            _sChannel = channel;
            _album = album;
            _totalCount = totalCount;
        }
    }
}
