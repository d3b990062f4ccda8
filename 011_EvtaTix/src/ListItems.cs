using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Media;
using DigitalFrame.MessageDefine;
using DigitalFrame.StructureDefine;
using DigitalFrame.XMLModule;

namespace EvtaTix
{
    /// <summary>
    /// The list the pages and trees bind to.
    /// </summary>
    public class CustomObservableCollection<T> : ObservableCollection<T>
    {
    }

    /// <summary>
    /// One row of a list: a device, a channel (live or in My Gallery), an album, or a channel of
    /// the device page. Album rows hide the show-albums button (BnVisible), channel rows show it.
    /// </summary>
    public class listviewContent
    {
        public SimplifyChannelInfo SChInfo { get; private set; }
        public AlbumInfo AlbumInfo { get; private set; }
        public Visibility BnVisible { get; private set; }
        public bool IsPluginExist { get; private set; }
        public string ChannelResource { get; private set; }
        public string PluginName { get { return ChannelResource; } }
        public ImageSource Cover { get; private set; }
        public ImageSource AlbumCover { get { return Cover; } }
        public string AlbumName { get { return AlbumInfo == null ? null : AlbumInfo.Title; } }
        public string PhotoCountString { get; private set; }
        public string DeviceName { get; private set; }
        public string DeviceGUID { get; private set; }
        public DeviceStatus DeviceCurrentStatus { get; private set; }
        public bool IsPlaying { get; private set; }
        public long DirSize { get; private set; }

        /// <summary>The text of the row: the device, album or channel name.</summary>
        public string Name
        {
            get
            {
                if (DeviceGUID != null) return DeviceName;
                if (AlbumInfo != null) return AlbumInfo.Title;
                return SChInfo == null ? null : SChInfo.Name;
            }
        }

        public listviewContent(string name, string guid)
            : this(name, guid, null, false, false, null, false)
        {
        }

        /// <summary>A frame: streaming while it transmits, connected while linked, else offline.</summary>
        public listviewContent(string name, string guid, object icon, bool isConnect, bool isTransmit, bool? isConnecting, bool isPlaying)
        {
            DeviceName = name;
            DeviceGUID = guid;
            Cover = icon as ImageSource;
            DeviceCurrentStatus = isTransmit ? DeviceStatus.Streaming : (isConnect ? DeviceStatus.Connected : DeviceStatus.Offline);
            IsPlaying = isPlaying;
        }

        /// <summary>A My Gallery channel on the device page, with its size on disk.</summary>
        public listviewContent(SimplifyChannelInfo sChInfo, long dirSize, int fileCount)
        {
            SChInfo = sChInfo;
            DirSize = dirSize;
        }

        public listviewContent(SimplifyChannelInfo sChInfo)
        {
            SChInfo = sChInfo;
            BnVisible = Visibility.Visible;
        }

        /// <summary>An album row; photoCount is the text shown beside it, or null.</summary>
        public listviewContent(AlbumInfo album, ImageSource cover, string photoCount)
        {
            AlbumInfo = album;
            Cover = cover;
            PhotoCountString = photoCount;
            BnVisible = Visibility.Hidden;
        }

        /// <summary>A My Gallery channel with its cover and the name of its plug-in.</summary>
        public listviewContent(object cover, string pluginName, SimplifyChannelInfo sChInfo)
        {
            Cover = cover as ImageSource;
            ChannelResource = pluginName;
            SChInfo = sChInfo;
            BnVisible = Visibility.Visible;
            IsPluginExist = true;
        }

        /// <summary>A live channel; isPluginExist is false when no loaded plug-in serves it.</summary>
        public listviewContent(Visibility bnVisible, string pluginName, SimplifyChannelInfo sChInfo, object cover, bool isPluginExist)
        {
            BnVisible = bnVisible;
            ChannelResource = pluginName;
            SChInfo = sChInfo;
            Cover = cover as ImageSource;
            IsPluginExist = isPluginExist;
        }

        /// <summary>
        /// Inserts a row for each album of channel after index, keeping the channel's plug-in
        /// state and resource.
        /// </summary>
        public static void ExpandAlbums(IList<listviewContent> list, int index, ChannelInfo channel, AlbumInfoCollection albums)
        {
            foreach (AlbumInfo album in albums)
            {
                listviewContent row = new listviewContent(album, null, null);
                row.SChInfo = list[index - 1].SChInfo;
                row.IsPluginExist = list[index - 1].IsPluginExist;
                row.ChannelResource = list[index - 1].ChannelResource;
                list.Insert(index++, row);
            }
        }

        /// <summary>A copy of list without the rows after from up to and including to.</summary>
        public static CustomObservableCollection<listviewContent> HideAlbums(IList<listviewContent> list, int from, int to)
        {
            CustomObservableCollection<listviewContent> rows = new CustomObservableCollection<listviewContent>();
            for (int i = 0; i < list.Count; i++)
            {
                if (i <= from || i > to)
                    rows.Add(list[i]);
            }
            return rows;
        }

        /// <summary>
        /// The downloaded photos of an album folder in the order of its photos.xml (the file the
        /// download writes), those whose file is there.
        /// </summary>
        public static List<string> SortByPhotosXML(string dir)
        {
            List<string> photos = new List<string>();
            if (!File.Exists(Path.Combine(dir, "photos.xml")))
                return photos;
            DFXMLModule xml = new DFXMLModule();
            xml.PhotoFileName = Path.Combine(dir, "photos.xml");
            foreach (XMLPhotoInfo photo in xml.GetPhotoCollection())
            {
                string file = dir + "\\" + photo.id + ".jpg";
                if (File.Exists(file) && !photos.Contains(file))
                    photos.Add(file);
            }
            return photos;
        }

        public static int PhotoCount(string dir)
        {
            return SortByPhotosXML(dir).Count;
        }
    }

    /// <summary>
    /// One node of the left tree: a group (live channels), a My Gallery channel with its
    /// albums below (TreeMenu), an album, or a frame.
    /// </summary>
    public class treeviewContent
    {
        public PlaylistInfo PlayListInfo { get; set; }
        public SimplifyChannelInfo SimChannel { get; set; }
        public ChannelInfo AlbumChannelInfo { get; set; }
        public AlbumInfo AlbumInfo { get; set; }
        public DeviceInfo MyDeviceInfo { get; set; }
        public TreeviewPosition Position { get; set; }
        public string Title { get; set; }
        public CustomObservableCollection<treeviewContent> TreeMenu { get; private set; }

        public treeviewContent()
        {
            TreeMenu = new CustomObservableCollection<treeviewContent>();
        }

        public treeviewContent(PlaylistInfo playlist) : this()
        {
            PlayListInfo = playlist;
            Title = playlist.Name;
            Position = TreeviewPosition.LiveChannelGroup;
        }

        public treeviewContent(DeviceInfo device) : this()
        {
            MyDeviceInfo = device;
            Title = device.DeviceName;
            Position = TreeviewPosition.DeviceProvence;
        }

        /// <summary>An album of a My Gallery channel; indent goes before its title.</summary>
        public treeviewContent(string indent, string title, ChannelInfo channel, AlbumInfo album) : this()
        {
            Title = indent + title;
            AlbumChannelInfo = channel;
            AlbumInfo = album;
            Position = TreeviewPosition.MyGalleryChannelAlbums;
        }

        /// <summary>The My Gallery tree: one node per downloaded channel.</summary>
        public static CustomObservableCollection<treeviewContent> AddDownloadLibrary(SimplifyChannelInfoCollection channels)
        {
            CustomObservableCollection<treeviewContent> nodes = new CustomObservableCollection<treeviewContent>();
            foreach (SimplifyChannelInfo channel in channels)
            {
                treeviewContent node = new treeviewContent();
                node.SimChannel = channel;
                node.Title = channel.Name;
                node.Position = TreeviewPosition.MyGalleryChannels;
                nodes.Add(node);
            }
            return nodes;
        }
    }

    /// <summary>A group in a channel's "add to group" menu, checked when the channel is in it.</summary>
    public class GroupMenuItem
    {
        public PlaylistInfo GroupPlaylistInfo { get; private set; }
        public bool IsChecked { get; private set; }

        public GroupMenuItem(PlaylistInfo playlist, string channelGuid)
        {
            GroupPlaylistInfo = playlist;
            IsChecked = channelGuid != null && playlist.Channel_Ids.Contains(channelGuid);
        }
    }

    /// <summary>A group or a channel of an imported file, as ExportItem is for export.</summary>
    public class ImportItem
    {
        public string Name { get; private set; }
        public PlaylistInfo Playlist { get; private set; }
        public ChannelInfo Channel { get; private set; }
        public List<string> ChannelNameList { get; private set; }

        public ImportItem(ChannelInfo channel)
        {
            Channel = channel;
            Name = channel.Name;
            ChannelNameList = new List<string>();
        }

        public ImportItem(PlaylistInfo playlist, List<ChannelInfo> channels)
        {
            Playlist = playlist;
            Name = playlist.Name;
            ChannelNameList = new List<string>();
            foreach (ChannelInfo channel in channels)
                ChannelNameList.Add(channel.Name);
        }
    }

    /// <summary>The frames a search found, as rows of the search window's list.</summary>
    public static class DeviceInformation
    {
        public static CustomObservableCollection<listviewContent> CreateDeviceList(List<DeviceInfo> devices)
        {
            CustomObservableCollection<listviewContent> rows = new CustomObservableCollection<listviewContent>();
            foreach (DeviceInfo device in devices)
                rows.Add(new listviewContent(device.DeviceName, device.DeviceID, null, device.IsConnect, device.IsTransmit, null, false));
            return rows;
        }
    }

    public enum PlayingPosition
    {
        Channel,
        PhotoLibrary,
    }

    public enum SyncDelete
    {
        Sync,
        Delete,
        Stop,
    }
}
