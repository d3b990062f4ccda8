/*
 * Holds display and playback settings: window size, effect and interval values, language, date and
 * time formats, zoom and on-top flags, save and download paths, and a playlist collection.
 * Properties are plain getters and setters with no validation. Clone builds a new instance and
 * copies each value; the playlist collection and the ProvenceID list are handed over by reference,
 * so the copy and the source share them, while Size, being a struct, is copied by value.
 */
using System.Collections.Generic;
using System.Windows;
using System.Collections;

namespace DigitalFrame.StructureDefine
{
    public class GeneralSetting
    {
        /// <summary>
        /// Size here is System.Windows.Size, a struct; new Size() gives a width and height of 0,
        /// and assigning it copies the values.
        /// </summary>
        private Size size = new Size();
        public Size Size
        {
            get { return size; }
            set { size = value; }
        }
        private int effect = 0;
        public int Effect
        {
            get { return effect; }
            set { effect = value; }
        }
        /// <summary>
        /// ImageInterval and ShowMode start at 1, while ChannelInterval, Effect, AutoPlay and the
        /// display values start at 0.
        /// </summary>
        private int imageinterval = 1;
        public int ImageInterval
        {
            get { return imageinterval; }
            set { imageinterval = value; }
        }
        private int channelinterval = 0;
        public int ChannelInterval
        {
            get { return channelinterval; }
            set { channelinterval = value; }
        }
        private string language = string.Empty;
        public string Language
        {
            get { return language; }
            set { language = value; }
        }
        private string autorotate = string.Empty;
        public string AutoRotate
        {
            get { return autorotate; }
            set { autorotate = value; }
        }
        private int displaychannelinfo = 0;
        public int DisplayChannelInfo
        {
            get { return displaychannelinfo; }
            set { displaychannelinfo = value; }
        }
        private int displayphotoinfo = 0;
        public int DisplayPhotoInfo
        {
            get { return displayphotoinfo; }
            set { displayphotoinfo = value; }
        }
        private string savepath = string.Empty;
        public string SavePath
        {
            get { return savepath; }
            set { savepath = value; }
        }

        private PlaylistInfoCollection playlistcollection = new PlaylistInfoCollection();
        public PlaylistInfoCollection PlaylistCollection
        {
            get { return playlistcollection; }
            set { playlistcollection = value; }
        }

        private string downloadpath = string.Empty;
        public string DownloadPath
        {
            get { return downloadpath; }
            set { downloadpath = value; }
        }
        private bool channelrepeat = false;
        public bool ChannelRepeat
        {
            get { return channelrepeat; }
            set { channelrepeat = value; }
        }
        /// <summary>
        /// ProvenceID is a list of untyped Hashtables; whoever reads the entries must cast them.
        /// </summary>
        private List<Hashtable> provenceid = new List<Hashtable>();
        public List<Hashtable> ProvenceID
        {
            get { return provenceid; }
            set { provenceid = value; }
        }
        private string monacoid = string.Empty;
        public string MonacoID
        {
            get { return monacoid; }
            set { monacoid = value; }
        }
        /// <summary>
        /// The field behind PlayerAlwaysOnTop, whose property sits further down.
        /// </summary>
        private bool playeralwaysontop = false;
        private bool smartresize = false;
        public bool SmartResize
        {
            get { return smartresize; }
            set { smartresize = value; }
        }
        private bool showdatetime = false;
        public bool ShowDateTime
        {
            get { return showdatetime; }
            set { showdatetime = value; }
        }
        private bool zoomfitin = false;
        public bool ZoomFillin
        {
            get {return zoomfitin;}     
            set {zoomfitin = value; }
        }
        private string zoomstatus = string.Empty;
        public string ZoomStatus
        {
            get { return zoomstatus; }
            set { zoomstatus = value; }
        }
        public bool PlayerAlwaysOnTop
        {
            get { return playeralwaysontop; }
            set { playeralwaysontop = value; }
        }     
        private int showmode = 1;
        public int ShowMode
        {
            get { return showmode; }
            set { showmode = value; }
        }
        private string dateformat = string.Empty;
        public string DateFormat
        {
            get { return dateformat; }
            set { dateformat = value; }
        }
        private string timeformat = string.Empty;
        public string TimeFormat
        {
            get { return timeformat; }
            set { timeformat = value; }
        } 
        /// <summary>
        /// AutoPlay is an int, not a bool, and the code puts no range on it.
        /// </summary>
        private int autoplay = 0;
        public int AutoPlay
        {
            get { return autoplay; }
            set { autoplay = value; }
        }
        /// <summary>
        /// Assigns a fresh PlaylistInfoCollection, so a new GeneralSetting holds its own non-null
        /// collection.
        /// </summary>
        public GeneralSetting()
        {
            playlistcollection = new PlaylistInfoCollection();
        }

        /// <summary>
        /// Create a new object that is a copy of the current instance.
        /// </summary>
        public GeneralSetting Clone()
        {
            // The copy starts from constructor defaults: a null string in the source leaves
            // string.Empty in the copy, and a null PlaylistCollection leaves the copy's own fresh
            // collection in place.
            GeneralSetting c = new GeneralSetting();
            c.AutoPlay = this.AutoPlay;
            if(this.AutoRotate != null)
            c.AutoRotate = this.AutoRotate;
            c.ChannelInterval = this.ChannelInterval;
            c.ChannelRepeat = this.ChannelRepeat;
            if(this.DateFormat != null)
            c.DateFormat = this.DateFormat;
            c.DisplayChannelInfo = this.DisplayChannelInfo;
            c.DisplayPhotoInfo = this.DisplayPhotoInfo;
            if(this.DownloadPath != null)
            c.DownloadPath = this.DownloadPath;
            c.Effect = this.Effect;
            c.ImageInterval = this.ImageInterval;
            if(this.Language != null)
            c.Language = this.Language;
            if(this.MonacoID != null)
            c.MonacoID = this.MonacoID;
            c.PlayerAlwaysOnTop = this.PlayerAlwaysOnTop;
            // PlaylistCollection and ProvenceID are assigned by reference, so adding a playlist or
            // a ProvenceID entry through either object changes both.
            if(this.PlaylistCollection != null)
            c.PlaylistCollection = this.PlaylistCollection;
            if(this.ProvenceID != null)
            c.ProvenceID = this.ProvenceID;
            if(this.SavePath != null)
            c.SavePath = this.SavePath;
            c.ShowDateTime = this.ShowDateTime;
            c.ShowMode = this.ShowMode;
            // Size is a struct, so this copies width and height; later changes to one object's
            // Size leave the other alone.
            c.Size = this.Size;
            c.SmartResize = this.SmartResize;
            if(this.TimeFormat != null)
            c.TimeFormat = this.TimeFormat;
            c.ZoomFillin = this.ZoomFillin;
            if(this.ZoomStatus != null)
            c.ZoomStatus = this.ZoomStatus;
            return c;
        }
    }
}
