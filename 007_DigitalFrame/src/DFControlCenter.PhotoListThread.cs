/*
 * Builds the shared album and photo lists for one channel on a worker thread, either from a local
 * download folder or through a plugin, and tells the parent window and DFTM what to show.
 * GetPhotoListThread clones the channel it was started with and keeps comparing that clone with
 * the shared channel field. At frequent checkpoints it stops once the two differ, or once
 * GetPhotolistStatus marks this thread's name as Cancel. The local path reads albums.xml and the
 * .jpg files in each album folder. The plugin path fetches the album list and then either reserves
 * placeholder slots per album and swaps in real photos, or appends photos album by album.
 * albuminfocollection, photoinfocollection, _SpecifyAlbumId, the pic_count fields and the timers
 * are shared with the rest of DFControlCenter.
 */
namespace DigitalFrame
{
    using DigitalFrame.GeneralFunction;
    using DigitalFrame.HostPluginModule;
    using DigitalFrame.MessageDefine;
    using DigitalFrame.PluginInterface;
    using DigitalFrame.StructureDefine;
    using DigitalFrame.XMLModule;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;

    public partial class DFControlCenter : Form
    {
        /// <summary>
        /// Runs with org_ch as the channel to load. The thread's Name is its key in
        /// GetPhotolistStatus, so other code can stop it by storing ThreadStatus.Cancel under that
        /// name. Results go into the shared albuminfocollection and photoinfocollection, and
        /// progress is reported by PostMessage to ParentHandle and by SendMsgExToDFTM. Most exits
        /// are plain returns, so any field already changed before the exit keeps its new value:
        /// cleared lists, started timers, a reset IsSpecifyChannel flag.
        /// </summary>
        private void GetPhotoListThread(object org_ch)
        {
            // The timeout timer is started only when ShowMode counts as a play mode and the timer
            // is not already enabled.
            if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode) && !GetPhotoTimeout.Enabled)
            {
                GetPhotoTimeout.Start();
            }
            // The XML reader is used only by the downloaded-channel path below, where its
            // AlbumFileName is set before GetAlbumCollection is called.
            DigitalFrame.XMLModule.DFXMLModule module = new DigitalFrame.XMLModule.DFXMLModule();
            // org_ch must be a ChannelInfo, because any other object makes the as-cast yield null
            // and Clone then throws. The clone is a fixed snapshot. The shared channel field can
            // be replaced while this runs, and each later "channel.CHGUID != orgChannel.CHGUID"
            // test detects exactly that switch.
            DigitalFrame.StructureDefine.ChannelInfo orgChannel = (org_ch as DigitalFrame.StructureDefine.ChannelInfo).Clone();
            // Copied once so the key used against GetPhotolistStatus stays the same for the whole
            // run. The thread must have been given a name, since a null Name throws here.
            string threadName = (string) Thread.CurrentThread.Name.Clone();
            DigitalFrame.PluginInterface.DFPlugin plugin = null;
            // The plugin is looked up by the snapshot's PluginGUID. SHOW_READING is posted only
            // when a plugin is found, so the parent hears "reading" just for plugin-backed
            // channels.
            if ((Plugins != null) && ((Plugins.Count > 0) && Plugins.ContainsKey(orgChannel.PluginGUID)))
            {
                plugin = (DigitalFrame.PluginInterface.DFPlugin) Plugins[orgChannel.PluginGUID];
                DFGeneralFunction.PInvoke.PostMessage(ParentHandle, _ControlCenterMessage.SendShowMode, ShowInfoStatus.SHOW_READING, 0);
            }
            // Without a plugin, only a channel that is already downloaded goes on, to the
            // local-folder path. A channel that is not downloaded ends the method here, after
            // reporting a connection timeout or a missing channel.
            if ((Plugins == null) || (plugin == null))
            {
                if (!orgChannel.Downloaded)
                {
                    // A null shared channel, or a thread named after the shared channel's CHGUID,
                    // gets SHOW_CONNECTION_TIMEOUT and returns.
                    if ((channel == null) || (Thread.CurrentThread.Name == channel.CHGUID))
                    {
                        DFGeneralFunction.PInvoke.PostMessage(ParentHandle, _ControlCenterMessage.SendShowMode, ShowInfoStatus.SHOW_CONNECTION_TIMEOUT, 0);
                        return;
                    }
                    // SHOW_NO_SPECIFY_CHANNEL is posted only if the snapshot is still the current
                    // channel. A loader for a channel that is no longer current therefore returns
                    // silently.
                    if (!orgChannel.Downloaded && (orgChannel.CHGUID == channel.CHGUID))
                    {
                        DFGeneralFunction.PInvoke.PostMessage(ParentHandle, _ControlCenterMessage.SendShowMode, ShowInfoStatus.SHOW_NO_SPECIFY_CHANNEL, 0);
                    }
                    return;
                }
            }
            // Local path: both lists are rebuilt entirely from the download folder on disk, and
            // the plugin is never asked for photos.
            if (orgChannel.Downloaded)
            {
                // Only the root drive of DownloadPath is tested. If that drive is gone, DFTM
                // receives MSG_MY_GALLERY_DISK_NOT_EXIST and the lists keep their previous
                // contents, because they are cleared only further down.
                DirectoryInfo downloadFolder = new DirectoryInfo(general.DownloadPath);
                if (!downloadFolder.Root.Exists)
                {
                    SendMsgExToDFTM.Invoke(ErrorMsg.MSG_MY_GALLERY_DISK_NOT_EXIST, null, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_IMAGE_READY, null, null);
                    return;
                }
                // Searches the registered plugins for one whose DllName is "HD" and makes the
                // first match PluginInuse.
                bool hdPluginFound = false;
                // The downloaded path can reach this loop after the branch above with Plugins
                // null, so the loop only runs when Plugins is set.
                if (Plugins != null)
                foreach (DictionaryEntry entry in Plugins)
                {
                    if ((entry.Value as DigitalFrame.PluginInterface.DFPlugin).DllName == "HD")
                    {
                        PluginInuse = (DigitalFrame.PluginInterface.DFPlugin) entry.Value;
                        hdPluginFound = true;
                        break;
                    }
                }
                // With no such plugin, the parent is asked to move to the next channel, but this
                // call does not return. The lists below are still rebuilt from disk.
                if (!hdPluginFound)
                {
                    DFGeneralFunction.PInvoke.PostMessage(ParentHandle, UIActionMsg.MSG_MOVE_NEXT_CHANNEL, 0, 0);
                }
                // The path is built by plain string joining, so DownloadPath must end with a
                // separator. For example, "D:\Frames\" and CHGUID "C1" give ImagePath
                // "D:\Frames\C1" and the album index "D:\Frames\C1\albums.xml". The shared
                // channel, not the snapshot, receives the new ImagePath.
                channel.ImagePath = general.DownloadPath + channel.CHGUID;
                module.AlbumFileName = channel.ImagePath + @"\albums.xml";
                // The album records are read before the shared lists are cleared, so an exception
                // while reading leaves the previous lists intact.
                List<XMLAlbumInfo> oldAlbumList = module.GetAlbumCollection();
                // From here on the shared lists are empty until they are refilled, and readers on
                // other threads can see them partly built.
                photoinfocollection.Clear();
                albuminfocollection.Clear();
                // This cancellation pattern repeats throughout the method. The entry for this
                // thread's name is removed before returning, so the table keeps no stale Cancel
                // that would stop a later thread with the same name. The Count test only
                // short-circuits the lookup when the table is empty.
                if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                {
                    GetPhotolistStatus.Remove(threadName);
                    return;
                }
                foreach (XMLAlbumInfo xmlAlbum in oldAlbumList)
                {
                    if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                    {
                        GetPhotolistStatus.Remove(threadName);
                        return;
                    }
                    // This channel-switch pattern repeats throughout the method. When the shared
                    // channel is null or no longer has the snapshot's CHGUID, the work belongs to
                    // a channel that is no longer shown, so it stops. A Cancel entry is removed if
                    // one is present, but the method returns either way.
                    if ((channel == null) || (channel.CHGUID != orgChannel.CHGUID))
                    {
                        if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                        {
                            GetPhotolistStatus.Remove(threadName);
                        }
                        return;
                    }
                    // Each album record from albums.xml becomes an AlbumInfo. Its PhotoCount comes
                    // from counting files on disk, not from the XML.
                    AlbumInfo album = new AlbumInfo {
                        AlbumGUID = xmlAlbum.guid,
                        Id = xmlAlbum.id,
                        Title = xmlAlbum.name,
                        Description = xmlAlbum.description,
                        Account = xmlAlbum.account
                    };
                    DirectoryInfo albumFolder = new DirectoryInfo(channel.ImagePath + @"\" + album.AlbumGUID);
                    // An album whose folder does not exist is still listed, keeping whatever
                    // PhotoCount a new AlbumInfo starts with and getting no photo entries.
                    if (!albumFolder.Exists)
                    {
                        albuminfocollection.Add(album);
                        continue;
                    }
                    // GetFiles lists only this folder, so pictures in subfolders are never counted
                    // or shown.
                    FileInfo[] files = albumFolder.GetFiles();
                    int jpgCount = 0;
                    List<string> filenameList = new List<string>();
                    if (files != null)
                    {
                        foreach (FileInfo file in files)
                        {
                            // The test is a substring match on the lower-cased name. "a.JPG" and
                            // "a.jpg.bak" both count, while "a.jpeg" does not.
                            if (file.Name.ToLower().IndexOf(".jpg") != -1)
                            {
                                filenameList.Add(file.FullName);
                                jpgCount++;
                            }
                        }
                    }
                    // PhotoCount is stored as a double and is 0 when no file matched.
                    if (albumFolder.Exists && (jpgCount >= 1))
                    {
                        album.PhotoCount = (double) jpgCount;
                    }
                    else
                    {
                        album.PhotoCount = 0.0;
                    }
                    // The play order comes from SortByPhotosXML, which is given the matching paths
                    // and the album's photos.xml. photoIndex numbers the photos from 1 in the
                    // returned order.
                    if ((channel != null) && Directory.Exists(channel.ImagePath + @"\" + album.AlbumGUID))
                    {
                        List<string> sortedList = SortByPhotosXML(filenameList, channel.ImagePath + @"\" + album.AlbumGUID + @"\photos.xml");
                        int photoIndex = 1;
                        foreach (string photoPath in sortedList)
                        {
                            if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                            {
                                GetPhotolistStatus.Remove(threadName);
                                return;
                            }
                            if ((channel == null) || (channel.CHGUID != orgChannel.CHGUID))
                            {
                                if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                {
                                    GetPhotolistStatus.Remove(threadName);
                                }
                                return;
                            }
                            PhotoInfo photo = new PhotoInfo();
                            FileInfo photoFile = new FileInfo(photoPath);
                            // The album GUID is taken from the name of the folder holding the file
                            // and then matched against the album records to find the album id.
                            // With no match, AlbumId stays empty.
                            string albumGuid = photoFile.Directory.Name;
                            string albumId = string.Empty;
                            foreach (XMLAlbumInfo otherAlbum in oldAlbumList)
                            {
                                if (otherAlbum.guid == albumGuid)
                                {
                                    albumId = otherAlbum.id;
                                    break;
                                }
                            }
                            photo.AlbumGUID = albumGuid;
                            photo.AlbumId = albumId;
                            photo.SavePath = photoPath;
                            // Id is the file name with its extension text removed, so "IMG1.jpg"
                            // gives "IMG1".
                            photo.Id = photoFile.Name.Replace(photoFile.Extension, "");
                            photo.PhotoURL = photoPath;
                            // The indicator reads position over album total. The third of twelve
                            // photos gives "3/12", because a whole-valued double prints without
                            // decimals.
                            photo.PhotoIndicator = photoIndex.ToString() + "/" + album.PhotoCount;
                            photoinfocollection.Add(photo);
                            photoIndex++;
                        }
                    }
                    // Albums are appended after their photos. albuminfocollection keeps the
                    // albums.xml order, and photoinfocollection holds each album's photos as one
                    // run in that same order.
                    albuminfocollection.Add(album);
                }
                // The first album becomes the channel's current album whenever at least one album
                // was listed, even one with no photos.
                if (albuminfocollection.Length > 0)
                {
                    channel.CurrentAlbumId = albuminfocollection[0].Id;
                }
                // With no photos at all, the parent is told either that there were no albums or
                // that the albums are empty, and a pending specify-channel flag is dropped.
                if (photoinfocollection.Length == 0)
                {
                    if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                    {
                        GetPhotolistStatus.Remove(threadName);
                        return;
                    }
                    if (albuminfocollection.Length == 0)
                    {
                        DFGeneralFunction.PInvoke.PostMessage(ParentHandle, _ControlCenterMessage.SendShowMode, ShowInfoStatus.SHOW_NO_ALBUM, 0);
                    }
                    else
                    {
                        DFGeneralFunction.PInvoke.PostMessage(ParentHandle, _ControlCenterMessage.SendShowMode, ShowInfoStatus.SHOW_NO_PHOTO, 0);
                    }
                    if (channel.IsSpecifyChannel)
                    {
                        channel.IsSpecifyChannel = false;
                    }
                }
                else
                {
                    // A pending album request is forwarded to DFTM and then set to null, so it is
                    // acted on once. A pending photo request is handled the same way just after.
                    if ((this._SpecifyAlbumId != null) && (this._SpecifyAlbumId != string.Empty))
                    {
                        if (channel.IsSpecifyChannel)
                        {
                            channel.IsSpecifyChannel = false;
                        }
                        if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                        {
                            GetPhotolistStatus.Remove(threadName);
                            return;
                        }
                        SendMsgExToDFTM.Invoke(UIActionMsg.MSG_CHANGE_SPECIFY_ALBUM, this._SpecifyAlbumId, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_GET_PHOTO_LIST, null, null);
                    }
                    this._SpecifyAlbumId = null;
                    if ((this._SpecifyPhotoId != null) && (this._SpecifyPhotoId != string.Empty))
                    {
                        if (channel.IsSpecifyChannel)
                        {
                            channel.IsSpecifyChannel = false;
                        }
                        if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                        {
                            GetPhotolistStatus.Remove(threadName);
                            return;
                        }
                        SendMsgExToDFTM.Invoke(UIActionMsg.MSG_CHANGE_SPECIFY_PHOTO, this._SpecifyPhotoId, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_GET_PHOTO_LIST, null, null);
                    }
                    this._SpecifyPhotoId = null;
                    if (channel.IsSpecifyChannel)
                    {
                        channel.IsSpecifyChannel = false;
                    }
                    if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                    {
                        GetPhotolistStatus.Remove(threadName);
                        return;
                    }
                    // The download count is raised only if the snapshot still matches the current
                    // channel. Marshal.StringToHGlobalAuto allocates unmanaged copies of both
                    // strings to travel with the message, and nothing in this method frees them.
                    if (channel.CHGUID == orgChannel.CHGUID)
                    {
                        DFGeneralFunction.PInvoke.PostMessage(ParentHandle, _ControlCenterMessage.AddDownloadCount, Marshal.StringToHGlobalAuto(orgChannel.CHGUID), Marshal.StringToHGlobalAuto(""));
                    }
                    // The resend timer starts only in play mode and only when neither it nor
                    // MainTimer is running, so an active cycle is not restarted.
                    if ((ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode) && !ResendTimer.Enabled) && !MainTimer.Enabled)
                    {
                        ResendTimer.Start();
                    }
                }
            }
            else
            {
                // Plugin path. Reaching it means a plugin was found, because a channel without a
                // plugin that is not downloaded has already returned.
                AlbumInfoCollection albums = new AlbumInfoCollection();
                if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                {
                    GetPhotolistStatus.Remove(threadName);
                    return;
                }
                try
                {
                    // The album list is requested with a clone of the shared channel. Any
                    // exception from the plugin is discarded, which leaves albums empty and leads
                    // to SHOW_NO_ALBUM just below.
                    plugin.RetrieveAlbumList(channel.Clone()).CopyTo(albums);
                }
                catch (Exception)
                {
                }
                if (albums.Length == 0)
                {
                    DFGeneralFunction.PInvoke.PostMessage(ParentHandle, _ControlCenterMessage.SendShowMode, ShowInfoStatus.SHOW_NO_ALBUM, 0);
                    return;
                }
                if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                {
                    GetPhotolistStatus.Remove(threadName);
                    return;
                }
                // With no album requested, the snapshot is pointed at the first album and
                // announced at once, before any photo list is fetched.
                if ((this._SpecifyAlbumId == null) || (this._SpecifyAlbumId == string.Empty))
                {
                    orgChannel.CurrentAlbumId = albums[0].Id;
                    SendMsgExToDFTM.Invoke(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, orgChannel, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_IMAGE_READY, null, null);
                }
                if ((channel == null) || (channel.CHGUID != orgChannel.CHGUID))
                {
                    if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                    {
                        GetPhotolistStatus.Remove(threadName);
                    }
                    return;
                }
                // The plugin is given the current channel through DFPluginModule before any photos
                // are fetched.
                if ((channel.PluginGUID != null) && Plugins.ContainsKey(channel.PluginGUID))
                {
                    DFPluginModule.Instance.SendChannelInfo((DigitalFrame.PluginInterface.DFPlugin) Plugins[channel.PluginGUID], channel);
                }
                else
                {
                    if (Thread.CurrentThread.Name == channel.CHGUID)
                    {
                        DFGeneralFunction.PInvoke.PostMessage(ParentHandle, _ControlCenterMessage.SendShowMode, ShowInfoStatus.SHOW_NO_SPECIFY_CHANNEL, 0);
                    }
                    if (channel.IsSpecifyChannel)
                    {
                        channel.IsSpecifyChannel = false;
                    }
                    return;
                }
                // buffer_size is the number of photos the sequential path must exceed before it
                // announces the channel. accumulate sums the PhotoCount of the albums that path
                // has already handled. albumShown records that an announcement was made, so it
                // happens once.
                buffer_size = 10;
                double accumulate = 0.0;
                bool albumShown = false;
                albuminfocollection.Clear();
                try
                {
                    if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                    {
                        GetPhotolistStatus.Remove(threadName);
                        return;
                    }
                    // The album list is copied into the shared collection only if its lock is
                    // obtained within one second. If it is not, albuminfocollection stays empty.
                    // The placeholder strategy then runs on albums alone, while the sequential
                    // path ends at its "albuminfocollection.Length == 0" check without reporting
                    // anything.
                    if (Monitor.TryEnter(albuminfocollection, 1000))
                    {
                        albums.CopyTo(albuminfocollection);
                        Monitor.Exit(albuminfocollection);
                    }
                    if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                    {
                        GetPhotolistStatus.Remove(threadName);
                        return;
                    }
                }
                catch (Exception)
                {
                    return;
                }
                photoinfocollection.Clear();
                if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                {
                    GetPhotolistStatus.Remove(threadName);
                    return;
                }
                bool hasPhotos = false;
                // hasPhotos becomes true at the first album whose reported PhotoCount is above 0.
                foreach (AlbumInfo album in albums)
                {
                    if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                    {
                        GetPhotolistStatus.Remove(threadName);
                        return;
                    }
                    if ((channel == null) || (channel.CHGUID != orgChannel.CHGUID))
                    {
                        if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                        {
                            GetPhotolistStatus.Remove(threadName);
                        }
                        return;
                    }
                    if (album.PhotoCount > 0.0)
                    {
                        hasPhotos = true;
                        break;
                    }
                }
                // With more than one album and at least one reported photo, the placeholder
                // strategy runs and the method returns when it finishes. With a single album, or
                // with all counts at 0, the sequential loop further down is used instead.
                if (albums.Length > 1)
                {
                    if (hasPhotos)
                    {
                        foreach (AlbumInfo album in albums)
                        {
                            if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                            {
                                GetPhotolistStatus.Remove(threadName);
                                return;
                            }
                            if ((channel == null) || (channel.CHGUID != orgChannel.CHGUID))
                            {
                                if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                {
                                    GetPhotolistStatus.Remove(threadName);
                                }
                                return;
                            }
                            // Reserves one empty PhotoInfo per reported photo, tagged only with
                            // its album id, so each album owns a contiguous run in album order.
                            // Albums A with 2 photos and B with 3 give the list A, A, B, B, B. A
                            // fractional count rounds up, since n runs while n < PhotoCount: 2.5
                            // reserves 3 slots.
                            for (int n = 0; n < album.PhotoCount; n++)
                            {
                                if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                {
                                    GetPhotolistStatus.Remove(threadName);
                                    return;
                                }
                                if ((channel == null) || (channel.CHGUID != orgChannel.CHGUID))
                                {
                                    if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                    {
                                        GetPhotolistStatus.Remove(threadName);
                                    }
                                    return;
                                }
                                PhotoInfo placeholder = new PhotoInfo();
                                placeholder.AlbumId = album.Id;
                                photoinfocollection.Add(placeholder);
                            }
                        }
                        // loadedAlbums holds the indices of albums whose run has been replaced,
                        // plus albums with nothing to load. Each pass of the while loop walks
                        // every album, and the loop ends once every index has been recorded.
                        List<int> loadedAlbums = new List<int>();
                        bool allLoaded = false;
                        while (!allLoaded)
                        {
                            if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                            {
                                GetPhotolistStatus.Remove(threadName);
                                return;
                            }
                            if ((channel == null) || (channel.CHGUID != orgChannel.CHGUID))
                            {
                                if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                {
                                    GetPhotolistStatus.Remove(threadName);
                                }
                                return;
                            }
                            // A requested album id that the plugin did not return is reset to
                            // empty, so the passes below behave as if no album had been requested.
                            if ((this._SpecifyAlbumId != null) && (this._SpecifyAlbumId != string.Empty) && (albums.SearchIndexbyAlbumID(this._SpecifyAlbumId) == -1))
                            {
                                this._SpecifyAlbumId = string.Empty;
                            }
                            for (int albumIndex = 0; albumIndex < albums.Length; albumIndex++)
                            {
                                // At index 0 of each pass, if neither a current album nor a
                                // requested album is set and album 0 is not yet loaded, the
                                // channel is announced with album 0. This lets playback begin on
                                // the reserved slots.
                                if (albumIndex == 0)
                                {
                                    if ((channel.CurrentAlbumId == null) || (channel.CurrentAlbumId == string.Empty))
                                    {
                                        if ((this._SpecifyAlbumId == null) || (this._SpecifyAlbumId == string.Empty))
                                        {
                                            if (!loadedAlbums.Contains(albumIndex))
                                            {
                                                channel.CurrentAlbumId = albums[0].Id;
                                                SendMsgExToDFTM.Invoke(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, channel, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_IMAGE_READY, null, null);
                                            }
                                        }
                                    }
                                }
                                // A requested album that reported no photos has nothing to fetch.
                                // The channel switches to it at once, the request is sent to DFTM
                                // and set to null, and in play mode the resend timer is restarted.
                                if ((this._SpecifyAlbumId != null) && (this._SpecifyAlbumId != string.Empty) && (this._SpecifyAlbumId == albums[albumIndex].Id) && (albums[albumIndex].PhotoCount == 0.0))
                                {
                                    if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                    {
                                        GetPhotolistStatus.Remove(threadName);
                                        return;
                                    }
                                    if ((channel == null) || (channel.CHGUID != orgChannel.CHGUID))
                                    {
                                        if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                        {
                                            GetPhotolistStatus.Remove(threadName);
                                        }
                                        return;
                                    }
                                    if (channel.IsSpecifyChannel)
                                    {
                                        channel.IsSpecifyChannel = false;
                                    }
                                    // The shared channel's current album is set before the message
                                    // goes out, so whatever DFTM reads from the channel already
                                    // names the requested album.
                                    channel.CurrentAlbumId = this._SpecifyAlbumId;
                                    SendMsgExToDFTM.Invoke(UIActionMsg.MSG_CHANGE_SPECIFY_ALBUM, this._SpecifyAlbumId, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_GET_PHOTO_LIST, null, null);
                                    this._SpecifyAlbumId = null;
                                    if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
                                    {
                                        ResendTimer.Stop();
                                        ResendTimer.Start();
                                    }
                                    albumShown = true;
                                }
                                // If an album request is still pending when an already loaded
                                // index is reached, the channel switches to that index's album.
                                // Both the shared channel and the snapshot are announced, and the
                                // request is set to empty, so this happens once per request.
                                if (loadedAlbums.Contains(albumIndex))
                                {
                                    if ((this._SpecifyAlbumId != null) && (this._SpecifyAlbumId != string.Empty))
                                    {
                                        channel.CurrentAlbumId = albums[albumIndex].Id;
                                        orgChannel.CurrentAlbumId = albums[albumIndex].Id;
                                        if (channel.IsSpecifyChannel)
                                        {
                                            channel.IsSpecifyChannel = false;
                                        }
                                        SendMsgExToDFTM.Invoke(UIActionMsg.MSG_CHANGE_SPECIFY_ALBUM, this._SpecifyAlbumId, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_GET_PHOTO_LIST, null, null);
                                        SendMsgExToDFTM.Invoke(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, orgChannel, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_IMAGE_READY, null, null);
                                        if (channel.CHGUID == orgChannel.CHGUID)
                                        {
                                            DFGeneralFunction.PInvoke.PostMessage(ParentHandle, _ControlCenterMessage.AddDownloadCount, Marshal.StringToHGlobalAuto(orgChannel.CHGUID), Marshal.StringToHGlobalAuto(""));
                                        }
                                        if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
                                        {
                                            ResendTimer.Stop();
                                            ResendTimer.Start();
                                        }
                                        albumShown = true;
                                        this._SpecifyAlbumId = string.Empty;
                                    }
                                }
                                else if (albums[albumIndex].PhotoCount == 0.0)
                                {
                                    if (!loadedAlbums.Contains(albumIndex))
                                    {
                                        loadedAlbums.Add(albumIndex);
                                    }
                                }
                                else
                                {
                                    if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                    {
                                        GetPhotolistStatus.Remove(threadName);
                                        return;
                                    }
                                    if ((channel == null) || (channel.CHGUID != orgChannel.CHGUID))
                                    {
                                        if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                        {
                                            GetPhotolistStatus.Remove(threadName);
                                        }
                                        return;
                                    }
                                    // While an album is requested, only that album is fetched in
                                    // this pass. Other albums are skipped without being marked
                                    // loaded and are fetched in a later pass, after the request
                                    // has been cleared. For albums A, B and C with C requested,
                                    // pass one loads C and pass two loads A and B.
                                    PhotoInfoCollection photos = new PhotoInfoCollection();
                                    if ((this._SpecifyAlbumId != null) && (this._SpecifyAlbumId != string.Empty) && (albums[albumIndex].Id == this._SpecifyAlbumId))
                                    {
                                        // Resetting albumShown forces the announcement below, so
                                        // the requested album is shown even if another album was
                                        // announced earlier.
                                        albumShown = false;
                                        try
                                        {
                                            plugin.RetrievePhotoList(channel.Clone(), albums[albumIndex]).CopyTo(photos);
                                        }
                                        catch (Exception)
                                        {
                                        }
                                        if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                        {
                                            GetPhotolistStatus.Remove(threadName);
                                            return;
                                        }
                                        if ((channel == null) || (channel.CHGUID != orgChannel.CHGUID))
                                        {
                                            if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                            {
                                                GetPhotolistStatus.Remove(threadName);
                                            }
                                            return;
                                        }
                                        // Finds the half-open range [firstIndex, endIndex) of this
                                        // album's placeholders. In A, A, B, B, B the range for B
                                        // is [2, 5); the "j == Length - 1" case supplies endIndex
                                        // 5 when the run reaches the end. If no entry carries the
                                        // album id, both stay 0, nothing is removed and the
                                        // fetched photos are inserted from index 0.
                                        int firstIndex = 0;
                                        int endIndex = 0;
                                        for (int i = 0; i < photoinfocollection.Length; i++)
                                        {
                                            if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                            {
                                                GetPhotolistStatus.Remove(threadName);
                                                return;
                                            }
                                            if ((channel == null) || (channel.CHGUID != orgChannel.CHGUID))
                                            {
                                                if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                                {
                                                    GetPhotolistStatus.Remove(threadName);
                                                }
                                                return;
                                            }
                                            if (photoinfocollection[i].AlbumId == albums[albumIndex].Id)
                                            {
                                                firstIndex = i;
                                                for (int j = i; j < photoinfocollection.Length; j++)
                                                {
                                                    if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                                    {
                                                        GetPhotolistStatus.Remove(threadName);
                                                        return;
                                                    }
                                                    if ((channel == null) || (channel.CHGUID != orgChannel.CHGUID))
                                                    {
                                                        if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                                        {
                                                            GetPhotolistStatus.Remove(threadName);
                                                        }
                                                        return;
                                                    }
                                                    if (photoinfocollection.Length == 0)
                                                    {
                                                        return;
                                                    }
                                                    if (photoinfocollection[j].AlbumId != albums[albumIndex].Id)
                                                    {
                                                        endIndex = j;
                                                        break;
                                                    }
                                                    if (j == (photoinfocollection.Length - 1))
                                                    {
                                                        endIndex = j + 1;
                                                        break;
                                                    }
                                                }
                                                break;
                                            }
                                        }
                                        // When pic_count is not -1 it serves as an index into
                                        // photoinfocollection, and the album id of that entry is
                                        // captured here.
                                        string playAlbumId = (pic_count != -1) ? photoinfocollection[pic_count].AlbumId : null;
                                        // Removal runs from the end of the range backwards, so
                                        // indices still to be removed do not shift. The length
                                        // test returns as soon as k is greater than the current
                                        // length.
                                        for (int k = endIndex - 1; k >= firstIndex; k--)
                                        {
                                            if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                            {
                                                GetPhotolistStatus.Remove(threadName);
                                                return;
                                            }
                                            if ((channel == null) || (channel.CHGUID != orgChannel.CHGUID))
                                            {
                                                if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                                {
                                                    GetPhotolistStatus.Remove(threadName);
                                                }
                                                return;
                                            }
                                            if (photoinfocollection.Length < k)
                                            {
                                                Console.WriteLine("ZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZ");
                                                return;
                                            }
                                            photoinfocollection.RemoveAt(k);
                                        }
                                        // When the plugin returned a different number of photos
                                        // than it reported, the position counters move only if the
                                        // captured album sits at or after this album. For example,
                                        // now_pic_count 7, old PhotoCount 3 and 5 fetched give 7 -
                                        // 3 + 5 = 9, and end_index, start_index, pic_count and
                                        // now_pic_count are all set to 9. The stored PhotoCount is
                                        // then corrected.
                                        if (photos.Length != albums[albumIndex].PhotoCount)
                                        {
                                            int albumPos = albuminfocollection.SearchIndexbyAlbumID(albums[albumIndex].Id);
                                            // playAlbumId was read at pic_count from the list as
                                            // it was before the removal above.
                                            if (pic_count != -1)
                                            {
                                                int currentAlbumPos = albuminfocollection.SearchIndexbyAlbumID(playAlbumId);
                                                if ((currentAlbumPos != -1) && (currentAlbumPos >= albumPos))
                                                {
                                                    int newCount = (this.now_pic_count - ((int) albuminfocollection[albumPos].PhotoCount)) + photos.Length;
                                                    this.end_index = this.start_index = this.pic_count = this.now_pic_count = newCount;
                                                }
                                            }
                                            if (albumPos != -1)
                                            {
                                                albuminfocollection[albumPos].PhotoCount = (double) photos.Length;
                                            }
                                        }
                                        int photoNumber = 1;
                                        foreach (PhotoInfo photo in photos)
                                        {
                                            if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                            {
                                                GetPhotolistStatus.Remove(threadName);
                                                return;
                                            }
                                            if ((channel == null) || (channel.CHGUID != orgChannel.CHGUID))
                                            {
                                                if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                                {
                                                    GetPhotolistStatus.Remove(threadName);
                                                }
                                                return;
                                            }
                                            // The total in the indicator is read from
                                            // albums[albumIndex].PhotoCount.
                                            photo.PhotoIndicator = photoNumber.ToString() + "/" + albums[albumIndex].PhotoCount.ToString();
                                            // The n-th fetched photo goes to firstIndex + n - 1,
                                            // so the photos refill the freed range in fetched
                                            // order. For B starting at 2 they take 2, 3, 4 and so
                                            // on, and later albums' runs move by any difference in
                                            // count.
                                            photoinfocollection.Insert((firstIndex + photoNumber) - 1, photo);
                                            photoNumber++;
                                        }
                                        if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                        {
                                            GetPhotolistStatus.Remove(threadName);
                                            return;
                                        }
                                        if ((channel == null) || (channel.CHGUID != orgChannel.CHGUID))
                                        {
                                            if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                            {
                                                GetPhotolistStatus.Remove(threadName);
                                            }
                                            return;
                                        }
                                        // Announces the album just fetched by sending both the
                                        // request id and the snapshot. The download count is
                                        // raised, and in play mode the resend timer restarts.
                                        if (!albumShown)
                                        {
                                            channel.CurrentAlbumId = albums[albumIndex].Id;
                                            orgChannel.CurrentAlbumId = albums[albumIndex].Id;
                                            if (channel.IsSpecifyChannel)
                                            {
                                                channel.IsSpecifyChannel = false;
                                            }
                                            SendMsgExToDFTM.Invoke(UIActionMsg.MSG_CHANGE_SPECIFY_ALBUM, this._SpecifyAlbumId, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_GET_PHOTO_LIST, null, null);
                                            SendMsgExToDFTM.Invoke(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, orgChannel, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_IMAGE_READY, null, null);
                                            if (channel.CHGUID == orgChannel.CHGUID)
                                            {
                                                DFGeneralFunction.PInvoke.PostMessage(ParentHandle, _ControlCenterMessage.AddDownloadCount, Marshal.StringToHGlobalAuto(orgChannel.CHGUID), Marshal.StringToHGlobalAuto(""));
                                            }
                                            if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
                                            {
                                                ResendTimer.Stop();
                                                ResendTimer.Start();
                                            }
                                            albumShown = true;
                                        }
                                        // The request is set to empty once its album is loaded, so
                                        // the following passes fetch the remaining albums.
                                        this._SpecifyAlbumId = string.Empty;
                                        if (!loadedAlbums.Contains(albumIndex))
                                        {
                                            loadedAlbums.Add(albumIndex);
                                        }
                                    }
                                    else if ((this._SpecifyAlbumId == null) || (this._SpecifyAlbumId == string.Empty))
                                    {
                                        try
                                        {
                                            plugin.RetrievePhotoList(channel.Clone(), albums[albumIndex]).CopyTo(photos);
                                        }
                                        catch (Exception)
                                        {
                                        }
                                        int firstIndex = 0;
                                        int endIndex = 0;
                                        for (int i = 0; i < photoinfocollection.Length; i++)
                                        {
                                            if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                            {
                                                GetPhotolistStatus.Remove(threadName);
                                                return;
                                            }
                                            if ((channel == null) || (channel.CHGUID != orgChannel.CHGUID))
                                            {
                                                if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                                {
                                                    GetPhotolistStatus.Remove(threadName);
                                                }
                                                return;
                                            }
                                            if (photoinfocollection.Length == 0)
                                            {
                                                return;
                                            }
                                            if (photoinfocollection[i].AlbumId == albums[albumIndex].Id)
                                            {
                                                firstIndex = i;
                                                for (int j = i; j < photoinfocollection.Length; j++)
                                                {
                                                    if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                                    {
                                                        GetPhotolistStatus.Remove(threadName);
                                                        return;
                                                    }
                                                    if ((channel == null) || (channel.CHGUID != orgChannel.CHGUID))
                                                    {
                                                        if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                                        {
                                                            GetPhotolistStatus.Remove(threadName);
                                                        }
                                                        return;
                                                    }
                                                    if (photoinfocollection.Length == 0)
                                                    {
                                                        return;
                                                    }
                                                    if (photoinfocollection[j].AlbumId != albums[albumIndex].Id)
                                                    {
                                                        endIndex = j;
                                                        break;
                                                    }
                                                    if (j == (photoinfocollection.Length - 1))
                                                    {
                                                        endIndex = j + 1;
                                                        break;
                                                    }
                                                }
                                                break;
                                            }
                                        }
                                        // Because the correction runs before removal here,
                                        // photoinfocollection[pic_count] is read while the
                                        // placeholders are still in place. The arithmetic is the
                                        // same as in the requested-album branch.
                                        if (photos.Length != albums[albumIndex].PhotoCount)
                                        {
                                            int albumPos = albuminfocollection.SearchIndexbyAlbumID(albums[albumIndex].Id);
                                            if (pic_count != -1)
                                            {
                                                int currentAlbumPos = albuminfocollection.SearchIndexbyAlbumID(photoinfocollection[pic_count].AlbumId);
                                                if ((currentAlbumPos != -1) && (currentAlbumPos >= albumPos))
                                                {
                                                    int newCount = (this.now_pic_count - ((int) albuminfocollection[albumPos].PhotoCount)) + photos.Length;
                                                    this.end_index = this.start_index = this.pic_count = this.now_pic_count = newCount;
                                                }
                                            }
                                            if (albumPos != -1)
                                            {
                                                albuminfocollection[albumPos].PhotoCount = (double) photos.Length;
                                            }
                                        }
                                        for (int k = endIndex - 1; k >= firstIndex; k--)
                                        {
                                            if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                            {
                                                GetPhotolistStatus.Remove(threadName);
                                                return;
                                            }
                                            if ((channel == null) || (channel.CHGUID != orgChannel.CHGUID))
                                            {
                                                if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                                {
                                                    GetPhotolistStatus.Remove(threadName);
                                                }
                                                return;
                                            }
                                            if (photoinfocollection.Length < k)
                                            {
                                                Console.WriteLine("ZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZ");
                                                return;
                                            }
                                            photoinfocollection.RemoveAt(k);
                                        }
                                        int photoNumber = 1;
                                        foreach (PhotoInfo photo in photos)
                                        {
                                            if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                            {
                                                GetPhotolistStatus.Remove(threadName);
                                                return;
                                            }
                                            if ((channel == null) || (channel.CHGUID != orgChannel.CHGUID))
                                            {
                                                if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                                {
                                                    GetPhotolistStatus.Remove(threadName);
                                                }
                                                return;
                                            }
                                            photo.PhotoIndicator = photoNumber.ToString() + "/" + albums[albumIndex].PhotoCount.ToString();
                                            photoinfocollection.Insert(firstIndex + (photoNumber - 1), photo);
                                            photoNumber++;
                                        }
                                        if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                        {
                                            GetPhotolistStatus.Remove(threadName);
                                            return;
                                        }
                                        if ((channel == null) || (channel.CHGUID != orgChannel.CHGUID))
                                        {
                                            if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                            {
                                                GetPhotolistStatus.Remove(threadName);
                                            }
                                            return;
                                        }
                                        // The first album fetched this way triggers the
                                        // announcement. If no current album is set, both the
                                        // shared channel and the snapshot are pointed at album 0
                                        // first.
                                        if (!albumShown)
                                        {
                                            if ((channel.CurrentAlbumId == null) || (channel.CurrentAlbumId == string.Empty))
                                            {
                                                channel.CurrentAlbumId = albums[0].Id;
                                                orgChannel.CurrentAlbumId = albums[0].Id;
                                            }
                                            SendMsgExToDFTM.Invoke(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, orgChannel, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_IMAGE_READY, null, null);
                                            if (channel.CHGUID == orgChannel.CHGUID)
                                            {
                                                DFGeneralFunction.PInvoke.PostMessage(ParentHandle, _ControlCenterMessage.AddDownloadCount, Marshal.StringToHGlobalAuto(orgChannel.CHGUID), Marshal.StringToHGlobalAuto(""));
                                            }
                                            if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
                                            {
                                                ResendTimer.Stop();
                                                ResendTimer.Start();
                                            }
                                            albumShown = true;
                                        }
                                        if (!loadedAlbums.Contains(albumIndex))
                                        {
                                            loadedAlbums.Add(albumIndex);
                                        }
                                    }
                                }
                            }
                            // Once every index is recorded, each run has been replaced or skipped.
                            // The return after this loop means the placeholder strategy never
                            // reaches the final report or the CheckPlaying handling below.
                            if (loadedAlbums.Count == albums.Length)
                            {
                                allLoaded = true;
                            }
                        }
                        return;
                    }
                }
                // Sequential strategy: each album's photos are fetched in turn and appended, so
                // photoinfocollection grows album by album in album order.
                foreach (AlbumInfo album in albums)
                {
                    if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                    {
                        GetPhotolistStatus.Remove(threadName);
                        return;
                    }
                    // A fresh collection per album, so a failed fetch leaves this album with no
                    // photos without affecting the others.
                    PhotoInfoCollection photos = new PhotoInfoCollection();
                    try
                    {
                        plugin.RetrievePhotoList(channel.Clone(), album).CopyTo(photos);
                    }
                    catch (Exception)
                    {
                    }
                    if ((channel == null) || (channel.CHGUID != orgChannel.CHGUID))
                    {
                        if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                        {
                            GetPhotolistStatus.Remove(threadName);
                        }
                        return;
                    }
                    // The stored count in albums is corrected to the fetched length; the entry is
                    // found again through SearchIndexbyAlbumID.
                    if (albums[albums.SearchIndexbyAlbumID(album.Id)].PhotoCount != photos.Length)
                    {
                        albums[albums.SearchIndexbyAlbumID(album.Id)].PhotoCount = (double) photos.Length;
                    }
                    int photoNumber = 1;
                    foreach (PhotoInfo photo in photos)
                    {
                        photo.PhotoIndicator = photoNumber.ToString() + "/" + album.PhotoCount.ToString();
                        if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                        {
                            GetPhotolistStatus.Remove(threadName);
                            return;
                        }
                        if ((channel == null) || (channel.CHGUID != orgChannel.CHGUID))
                        {
                            if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                            {
                                GetPhotolistStatus.Remove(threadName);
                            }
                            return;
                        }
                        // A returned photo tagged with another album's id is not added and does
                        // not advance photoNumber, so the next photo reuses that number.
                        if (photo.AlbumId != album.Id)
                        {
                            if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                            {
                                GetPhotolistStatus.Remove(threadName);
                                return;
                            }
                            if ((channel == null) || (channel.CHGUID != orgChannel.CHGUID))
                            {
                                if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                {
                                    GetPhotolistStatus.Remove(threadName);
                                }
                                return;
                            }
                            continue;
                        }
                        try
                        {
                            // The photo is added under the collection's lock if the lock is
                            // obtained within 100 ms; when TryEnter returns false, the photo is
                            // not added. If the locked add throws, the catch repeats the cancel
                            // and channel checks and then adds the photo without the lock.
                            if (Monitor.TryEnter(photoinfocollection, 100))
                            {
                                photoinfocollection.Add(photo);
                                Monitor.Exit(photoinfocollection);
                            }
                        }
                        catch (Exception)
                        {
                            if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                            {
                                GetPhotolistStatus.Remove(threadName);
                                return;
                            }
                            if ((channel == null) || (channel.CHGUID != orgChannel.CHGUID))
                            {
                                if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                {
                                    GetPhotolistStatus.Remove(threadName);
                                }
                                return;
                            }
                            photoinfocollection.Add(photo);
                        }
                        photoNumber++;
                        // The channel is announced once the list holds more than buffer_size
                        // photos, which is 10 here, so playback starts before the later albums
                        // arrive.
                        if ((!albumShown && (photoinfocollection.Length > buffer_size)) && (albums.Length > 0))
                        {
                            // With no album requested, the announcement for album 0 comes on the
                            // 11th photo added.
                            if ((this._SpecifyAlbumId == null) || (this._SpecifyAlbumId == ""))
                            {
                                if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                {
                                    GetPhotolistStatus.Remove(threadName);
                                    return;
                                }
                                channel.CurrentAlbumId = albums[0].Id;
                                orgChannel.CurrentAlbumId = albums[0].Id;
                                SendMsgExToDFTM.Invoke(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, orgChannel, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_IMAGE_READY, null, null);
                                if (channel.CHGUID == orgChannel.CHGUID)
                                {
                                    DFGeneralFunction.PInvoke.PostMessage(ParentHandle, _ControlCenterMessage.AddDownloadCount, Marshal.StringToHGlobalAuto(orgChannel.CHGUID), Marshal.StringToHGlobalAuto(""));
                                }
                                if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
                                {
                                    ResendTimer.Stop();
                                    ResendTimer.Start();
                                }
                                if ((channel == null) || (channel.CHGUID != orgChannel.CHGUID))
                                {
                                    if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                    {
                                        GetPhotolistStatus.Remove(threadName);
                                    }
                                    return;
                                }
                                albumShown = true;
                            }
                            else if ((this._SpecifyAlbumId != null) && (this._SpecifyAlbumId != "") && (album.Id == this._SpecifyAlbumId) && (photoinfocollection.Length > accumulate))
                            {
                                if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                {
                                    GetPhotolistStatus.Remove(threadName);
                                    return;
                                }
                                if (channel.IsSpecifyChannel)
                                {
                                    channel.IsSpecifyChannel = false;
                                }
                                if ((channel == null) || (channel.CHGUID != orgChannel.CHGUID))
                                {
                                    if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                                    {
                                        GetPhotolistStatus.Remove(threadName);
                                    }
                                    return;
                                }
                                channel.CurrentAlbumId = this._SpecifyAlbumId;
                                SendMsgExToDFTM.Invoke(UIActionMsg.MSG_CHANGE_SPECIFY_ALBUM, this._SpecifyAlbumId, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_GET_PHOTO_LIST, null, null);
                                if (channel.CHGUID == orgChannel.CHGUID)
                                {
                                    DFGeneralFunction.PInvoke.PostMessage(ParentHandle, _ControlCenterMessage.AddDownloadCount, Marshal.StringToHGlobalAuto(orgChannel.CHGUID), Marshal.StringToHGlobalAuto(""));
                                }
                                this._SpecifyAlbumId = null;
                                if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
                                {
                                    ResendTimer.Stop();
                                    ResendTimer.Start();
                                }
                                albumShown = true;
                            }
                        }
                    }
                    // accumulate gains each album's PhotoCount after that album's photos have been
                    // added.
                    accumulate += album.PhotoCount;
                }
                if ((channel == null) || (channel.CHGUID != orgChannel.CHGUID))
                {
                    if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                    {
                        GetPhotolistStatus.Remove(threadName);
                    }
                    return;
                }
                // albuminfocollection is empty here only when the copy under the one-second lock
                // did not happen. The method then ends without posting anything.
                if (albuminfocollection.Length == 0)
                {
                    return;
                }
                // shownIndex selects the album tested by the CheckPlaying block at the end: the
                // requested album if it is found, otherwise 0.
                int shownIndex = 0;
                // If no album yielded any photos, this is reported the same way as on the local
                // path, and the specify flag is dropped.
                if (photoinfocollection.Length == 0)
                {
                    if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                    {
                        GetPhotolistStatus.Remove(threadName);
                        return;
                    }
                    if (albuminfocollection.Length == 0)
                    {
                        DFGeneralFunction.PInvoke.PostMessage(ParentHandle, _ControlCenterMessage.SendShowMode, ShowInfoStatus.SHOW_NO_ALBUM, 0);
                    }
                    else
                    {
                        DFGeneralFunction.PInvoke.PostMessage(ParentHandle, _ControlCenterMessage.SendShowMode, ShowInfoStatus.SHOW_NO_PHOTO, 0);
                    }
                    if (channel.IsSpecifyChannel)
                    {
                        channel.IsSpecifyChannel = false;
                    }
                }
                else
                {
                    if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                    {
                        GetPhotolistStatus.Remove(threadName);
                        return;
                    }
                    if (channel.IsSpecifyChannel)
                    {
                        channel.IsSpecifyChannel = false;
                    }
                    // A requested album missing from the list is replaced by the first album, and
                    // the request is sent to DFTM either way.
                    if ((this._SpecifyAlbumId != null) && (this._SpecifyAlbumId != string.Empty))
                    {
                        shownIndex = albuminfocollection.SearchIndexbyAlbumID(this._SpecifyAlbumId);
                        if (shownIndex == -1)
                        {
                            shownIndex = 0;
                            this._SpecifyAlbumId = albuminfocollection[0].Id;
                        }
                        SendMsgExToDFTM.Invoke(UIActionMsg.MSG_CHANGE_SPECIFY_ALBUM, this._SpecifyAlbumId, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_GET_PHOTO_LIST, null, null);
                    }
                    // The shared channel's current album is set to the first album, while DFTM
                    // receives the snapshot with whatever current album it holds. The request is
                    // then set to null.
                    channel.CurrentAlbumId = albuminfocollection[0].Id;
                    SendMsgExToDFTM.Invoke(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, orgChannel, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_IMAGE_READY, null, null);
                    this._SpecifyAlbumId = null;
                    if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                    {
                        GetPhotolistStatus.Remove(threadName);
                        return;
                    }
                    if (channel.CHGUID == orgChannel.CHGUID)
                    {
                        DFGeneralFunction.PInvoke.PostMessage(ParentHandle, _ControlCenterMessage.AddDownloadCount, Marshal.StringToHGlobalAuto(orgChannel.CHGUID), Marshal.StringToHGlobalAuto(""));
                    }
                    // The resend timer is restarted only in play mode and only when neither it nor
                    // MainTimer is running.
                    if ((ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode) && !ResendTimer.Enabled) && !MainTimer.Enabled)
                    {
                        ResendTimer.Stop();
                        ResendTimer.Start();
                    }
                }
                // Photos that have no album are grouped under a single untitled album with a fixed
                // id, whose PhotoCount is the whole list length.
                if ((photoinfocollection.Length != 0) && (albuminfocollection.Length == 0))
                {
                    if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
                    {
                        GetPhotolistStatus.Remove(threadName);
                        return;
                    }
                    AlbumInfo untitledAlbum = new AlbumInfo {
                        Id = "DORMETRO-Untitled-Album",
                        AlbumGUID = "DORMETRO-Untitled-Album",
                        PhotoCount = (double) photoinfocollection.Length
                    };
                    albuminfocollection.Add(untitledAlbum);
                }
                // When a playing check was requested, DFTM is answered with 1 for no album or 2
                // for an empty shown album. In both cases the next-photo step is stopped in DFTM
                // and in this control center.
                if (this.CheckPlaying)
                {
                    if (albuminfocollection.Length == 0)
                    {
                        DFGeneralFunction.PInvoke.PostMessage(ParentHandle, _ControlCenterMessage.SendShowMode, ShowInfoStatus.SHOW_NO_ALBUM, 0);
                        SendMsgExToDFTM.Invoke(SettingMsg.MSG_CHECK_PLAYING_RES, 1, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_GET_WEB_IMAGE, null, null);
                        SendMsgExToDFTM.Invoke(UIActionMsg.MSG_STOP_NEXT_PHOTO, null, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_IMAGE_READY, null, null);
                        SendMsg(UIActionMsg.MSG_STOP_NEXT_PHOTO, null, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_GET_PHOTO_LIST, null, null);
                        this.CheckPlaying = false;
                    }
                    else if (albuminfocollection[shownIndex].PhotoCount == 0.0)
                    {
                        DFGeneralFunction.PInvoke.PostMessage(ParentHandle, _ControlCenterMessage.SendShowMode, ShowInfoStatus.SHOW_NO_PHOTO, 0);
                        SendMsgExToDFTM.Invoke(SettingMsg.MSG_CHECK_PLAYING_RES, 2, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_GET_WEB_IMAGE, null, null);
                        SendMsgExToDFTM.Invoke(UIActionMsg.MSG_STOP_NEXT_PHOTO, null, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_IMAGE_READY, null, null);
                        SendMsg(UIActionMsg.MSG_STOP_NEXT_PHOTO, null, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_GET_PHOTO_LIST, null, null);
                        this.CheckPlaying = false;
                    }
                    // The flag is cleared even when neither failure case applied, so each check is
                    // answered at most once.
                    this.CheckPlaying = false;
                }
            }
            // Final cleanup for a Cancel that arrived after the last checkpoint, so the entry does
            // not remain in GetPhotolistStatus.
            if ((GetPhotolistStatus.Count > 0) && (GetPhotolistStatus.ContainsKey(threadName) && (((ThreadStatus) GetPhotolistStatus[threadName]) == ThreadStatus.Cancel)))
            {
                GetPhotolistStatus.Remove(threadName);
            }
        }
    }
}
