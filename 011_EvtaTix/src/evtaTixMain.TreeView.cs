/*
 * Handlers of the main window that apply back-end results to the screen: the general setting, the
 * channel in use and its path text, photo library albums, device connect and disconnect, sync
 * progress and its end states, album lists, download progress and completion, and the embedded
 * player's rotation and expander. Several entry points (UpdateChannelInUse,
 * UpdatePhotoLibraryChannelAlbums, UpdateDevice, GetAlbumList) start a background thread that only
 * posts the real handler to the window's Dispatcher, so that handler runs on the UI thread. All of
 * them read and write the shared msg object, which holds the current setting, the playlist and
 * channel in use, and the sync and download lists. UpdateSetting also reads and clears window
 * fields set elsewhere: strRenameGUID, strNewGroupGUID, _isEditingDevice and _importInfo. The sync
 * handlers share _currentSyncChannelGUID and _currentSyncIndex, and the download handlers share
 * emptyThumbnailChannels.
 */
#region Using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

using DigitalFrame.StructureDefine;
using DigitalFrame.MessageDefine;

#endregion

namespace EvtaTix
{
    partial class evtaTixMain
    {
        #region Update Setting

        /// <summary>
        /// Brings the playlist tree, the playlist in use, the player, rename and new-group editing,
        /// device names and the device list page in line with a new GeneralSetting, and then stores
        /// that setting in msg. Playlist i is placed at child position i - 1 of tvChannels. That
        /// layout matches the list only when the playlist with Id "0", which never gets a child
        /// item, comes first.
        /// </summary>
        private void UpdateSetting(object setting)
        {
            GeneralSetting generalSetting = setting as GeneralSetting;
            CustomObservableCollection<treeviewContent> items = tvChannels.ItemsSource as CustomObservableCollection<treeviewContent>;
            PlaylistInfoCollection playlists = generalSetting.PlaylistCollection;

            // A null ItemsSource means the tree has never been bound, so a new collection is built
            // from every playlist except Id "0".
            if (items == null)
            {
                items = new CustomObservableCollection<treeviewContent>();
                tvChannels.ItemsSource = items;
                foreach (PlaylistInfo playlist in playlists)
                {
                    if (playlist.Id != "0")
                    {
                        items.Add(new treeviewContent(playlist));
                    }
                }
            }
            else
            {
                // Reconciles the existing items in place. Example: playlists ["0", A, B] with
                // items [B, A]. At i = 1, A is found at j = 1 and moved to 0, giving [A, B]. At i
                // = 2, B is already at 1. Items whose playlist is no longer listed are not removed
                // by this loop.
                for (int i = 0; i < playlists.Count; i++)
                {
                    PlaylistInfo playlist = playlists[i];
                    // This refresh of the channel page is checked before the Id "0" skip, so it
                    // also applies when the page shows that playlist.
                    if (_IsSetChannelInfo
                        && ChannelsPage.CurrentSelect_PlaylistInfo != null
                        && ChannelsPage.CurrentSelect_PlaylistInfo.Id == playlist.Id)
                    {
                        ChannelsPage.CurrentSelect_PlaylistInfo = playlist;
                        ChannelsPage.LoadChannelList();
                    }

                    if (playlist.Id == "0")
                        continue;

                    bool found = false;
                    for (int j = 0; j < items.Count; j++)
                    {
                        if (items[j].PlayListInfo.Id == playlist.Id)
                        {
                            found = true;
                            items[j] = new treeviewContent(playlist);
                            if (j != i - 1)
                                items.Move(j, i - 1);
                            break;
                        }
                    }
                    if (!found)
                    {
                        // When the target position equals the current count the item is appended;
                        // otherwise it is inserted at i - 1.
                        if (items.Count != i - 1)
                            items.Insert(i - 1, new treeviewContent(playlist));
                        else
                            items.Add(new treeviewContent(playlist));
                    }
                }
            }
            // Generates the item containers so that the ContainerFromIndex calls below can find
            // them.
            tvChannels.UpdateLayout();

            #region Playlist In Use
            // Takes the first playlist marked Inuse. The tree selection is changed only while msg
            // has no playlist in use (its Id is null or empty). Index 0 selects the tvChannels
            // root itself, and any other index selects its child container.
            bool noneInUse = true;
            for (int i = 0; i < playlists.Count; i++)
            {
                PlaylistInfo playlist = playlists[i];
                if (!playlist.Inuse)
                    continue;

                noneInUse = false;
                if (msg.PlayListInfoInUse.Id == null || msg.PlayListInfoInUse.Id == "")
                {
                    msg.GeneralSetting.PlaylistCollection = generalSetting.PlaylistCollection;
                    if (i == 0)
                    {
                        if (playlist.CurrrentChannelIsDownload)
                            msg.CurrentPlayingPosition = PlayingPosition.PhotoLibrary;
                        else
                            msg.CurrentPlayingPosition = PlayingPosition.Channel;
                        tvChannels.IsSelected = true;
                    }
                    else
                    {
                        msg.CurrentPlayingPosition = PlayingPosition.Channel;
                        // Expanding the root and updating its layout creates the child containers.
                        // If the container for i - 1 still does not exist, the root is selected
                        // instead.
                        tvChannels.IsExpanded = true;
                        tvChannels.UpdateLayout();
                        TreeViewItem container = tvChannels.ItemContainerGenerator.ContainerFromIndex(i - 1) as TreeViewItem;
                        if (container != null)
                        {
                            ChannelsPage.CurrentSelect_PlaylistInfo = playlist;
                            container.IsSelected = true;
                            gridRightContent.Child = ChannelsPage;
                        }
                        else
                        {
                            tvChannels.IsSelected = true;
                        }
                    }
                }

                // If this playlist already equals the stored one, the loop goes on scanning, so a
                // later playlist marked Inuse can still be taken. It stops at the first Inuse
                // playlist that differs.
                if (!playlist.Equals(msg.PlayListInfoInUse))
                {
                    msg.PlayListInfoInUse = playlist;
                    SetChannelInUse(msg.ChannelInUse);
                    // Clears the playing icon when the Live Channels page is showing a playlist
                    // other than the one now in use.
                    if ((gridRightContent.Child as UserControl).Name == "LiveChannels"
                        && ChannelsPage.CurrentSelect_PlaylistInfo != null
                        && ChannelsPage.CurrentSelect_PlaylistInfo.Id != playlist.Id)
                    {
                        ChannelsPage.DisplayPlayingIcon_Clear();
                    }
                    break;
                }
            }

            // With no Inuse playlist, the root is selected and the first playlist becomes the one
            // in use, which requires the collection to hold at least one entry.
            if (noneInUse)
            {
                msg.GeneralSetting.PlaylistCollection = generalSetting.PlaylistCollection;
                tvChannels.IsSelected = true;
                msg.PlayListInfoInUse = generalSetting.PlaylistCollection[0];
            }
            #endregion

            setMenuitemSetting(generalSetting);

            if (player != null)
            {
                player.PlayerGeneralSetting = generalSetting;
                // The mode is the last character of the checked menu item's name. For example, a
                // name ending in '2' gives mode 2. Only one digit is read.
                string modeName = modeCheckedItem.Name;
                int mode = int.Parse(modeName[modeName.Length - 1].ToString());
                player.setCurrentMode(mode);
            }

            #region Rename / New Group
            // Finishes a rename. After the refresh the renamed playlist is selected again and the
            // GUID is cleared. This step is skipped while a new group is still pending.
            if (strRenameGUID != null && strNewGroupGUID == null)
            {
                tvChannels.Items.Refresh();
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].PlayListInfo.Id == strRenameGUID)
                    {
                        TreeViewItem container = tvChannels.ItemContainerGenerator.ContainerFromIndex(i) as TreeViewItem;
                        if (container != null)
                            container.IsSelected = true;
                        break;
                    }
                }
                strRenameGUID = null;
            }

            // A new group is moved into the rename state, so the next UpdateSetting takes the
            // branch above. Its edit box is then reached through fixed positions in the item's
            // visual tree: child 0 Grid, third child of its StackPanel, then the first child of
            // the presenter's StackPanel. Any change to the item template breaks these casts.
            if (strNewGroupGUID != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].PlayListInfo.Id == strNewGroupGUID)
                    {
                        strRenameGUID = strNewGroupGUID;
                        strNewGroupGUID = null;
                        tvChannels.UpdateLayout();
                        TreeViewItem container = tvChannels.ItemContainerGenerator.ContainerFromIndex(i) as TreeViewItem;
                        container.IsSelected = true;
                        Grid grid = VisualTreeHelper.GetChild(container, 0) as Grid;
                        ContentPresenter presenter = (grid.Children[0] as StackPanel).Children[2] as ContentPresenter;
                        StackPanel panel = VisualTreeHelper.GetChild(presenter, 0) as StackPanel;
                        Treeview_EditBox editBox = panel.Children[0] as Treeview_EditBox;
                        PlaylistInfo newPlaylist = (container.DataContext as treeviewContent).PlayListInfo;
                        editBox.StartEditing(newPlaylist, generalSetting.PlaylistCollection);
                        break;
                    }
                }
            }
            #endregion

            #region Device Names
            // Each ProvenceID entry is a Hashtable read through its "Name" and "GUID" keys.
            if (tvDevice.Items.Count > 0)
            {
                CustomObservableCollection<treeviewContent> devices = tvDevice.ItemsSource as CustomObservableCollection<treeviewContent>;
                List<Hashtable> provenceIds = generalSetting.ProvenceID;
                for (int i = 0; i < provenceIds.Count; i++)
                {
                    string name = provenceIds[i]["Name"] as string;
                    string guid = provenceIds[i]["GUID"] as string;
                    // The first device row takes the name of the entry whose GUID matches it. The
                    // matching row is renamed only when a device edit has just finished (false).
                    // The flag is reset to null once all entries have been checked.
                    DeviceInfo firstDevice = (tvDevice.Items[0] as treeviewContent).MyDeviceInfo;
                    if (firstDevice.DeviceID == guid)
                    {
                        firstDevice.DeviceName = name;
                        devicePage.MyDeviceInfo = firstDevice;
                    }
                    if (_isEditingDevice.HasValue && !_isEditingDevice.Value)
                    {
                        for (int j = 0; j < devices.Count; j++)
                        {
                            if (devices[j].MyDeviceInfo.DeviceID == guid)
                            {
                                DeviceInfo device = devices[j].MyDeviceInfo;
                                device.DeviceName = name;
                                devices[j] = new treeviewContent(device);
                                tvDevice.Items.Refresh();
                                break;
                            }
                        }
                    }
                }
                if (_isEditingDevice.HasValue && !_isEditingDevice.Value)
                    _isEditingDevice = null;
            }

            // The device list page is rebuilt only while it is shown and no connection attempt is
            // pending (IsConnecting is null). A device row in the tree gives one entry built from
            // the first device. Otherwise each ProvenceID entry gives an entry marked not
            // connected and not transmitting.
            if ((gridRightContent.Child as UserControl).Name == "DeviceList")
            {
                CustomObservableCollection<listviewContent> deviceList = new CustomObservableCollection<listviewContent>();
                if (!deviceListPage.IsConnecting.HasValue)
                {
                    if (tvDevice.Items.Count > 0)
                    {
                        DeviceInfo device = (tvDevice.Items[0] as treeviewContent).MyDeviceInfo;
                        deviceList.Add(new listviewContent(device.DeviceName,
                            device.DeviceID,
                            null,
                            device.IsConnect,
                            device.IsTransmit,
                            null,
                            msg.IsPlaying));
                    }
                    else
                    {
                        List<Hashtable> provenceIds = generalSetting.ProvenceID;
                        for (int i = 0; i < provenceIds.Count; i++)
                        {
                            string strName = provenceIds[i]["Name"] as string;
                            string strGUID = provenceIds[i]["GUID"] as string;
                            deviceList.Add(new listviewContent(strName,
                                strGUID,
                                null,
                                false,
                                false,
                                deviceListPage.IsConnecting,
                                msg.IsPlaying));
                        }
                    }
                    deviceListPage.AllMsgData = msg;
                    deviceListPage.lvDeviceList.ItemsSource = deviceList;
                    // The first row is selected only when the list has any rows.
                    if (deviceList.Count != 0)
                        deviceListPage.lvDeviceList.SelectedIndex = 0;
                    deviceListPage.HeaderText();
                }
            }
            #endregion

            // Tells an open import window, found by its Name, that the general setting has
            // arrived.
            if (OwnedWindows.Count != 0)
            {
                foreach (Window owned in OwnedWindows)
                {
                    if (owned.Name == "ImportFileWindow")
                    {
                        (owned as ImportWindow).IsGetGeneralSetting = true;
                        break;
                    }
                }
            }

            // The new setting is stored only after all the steps above. Until then
            // msg.GeneralSetting still held the previous object, except for the PlaylistCollection
            // copied in the in-use branches.
            msg.GeneralSetting = generalSetting;
            // A deferred import request is replayed now that the setting is current, then cleared
            // so that it runs once.
            if (_importInfo != null)
            {
                menuitem_ImportFile_OpenDialog(_importInfo);
                _importInfo = null;
            }
        }
        #endregion

        #region Channel In Use

        /// <summary>
        /// The thread only posts SetChannelInUse with BeginInvoke and then ends. The caller returns
        /// at once, and the handler runs later on the UI thread.
        /// </summary>
        private void UpdateChannelInUse(object channel)
        {
            Thread thread = new Thread(new ParameterizedThreadStart(delegate(object o)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new UIAction(SetChannelInUse), o);
            }));
            thread.IsBackground = true;
            thread.Start(channel);
        }

        /// <summary>
        /// Records the channel in use and moves the playing icon. A downloaded channel marks the
        /// photo library and clears the channel page icon; any other channel does the reverse. A
        /// null channel changes nothing.
        /// </summary>
        private void SetChannelInUse(object o)
        {
            ChannelInfo channel = (ChannelInfo)o;
            if (channel == null)
                return;

            if (spNowPlaying.Visibility == Visibility.Hidden)
                spAddChannels.Visibility = Visibility.Visible;

            msg.ChannelInUse = channel;
            if (channel.Downloaded)
            {
                msg.CurrentPlayingPosition = PlayingPosition.PhotoLibrary;
                PhotoLibraryPage.DisplayPlayingIcon(channel);
                PhotoLibraryPage.lvPhotoLibrary.UpdateLayout();
                ChannelsPage.DisplayPlayingIcon_Clear();
            }
            else
            {
                msg.CurrentPlayingPosition = PlayingPosition.Channel;
                PhotoLibraryPage.DisplayPlayingIcon_Clear();
                ChannelsPage.DisplayPlayingIcon(channel);
            }
            NowPlayingText();
        }

        /// <summary>
        /// Builds the path text. A downloaded channel gives "gallery / channel". A live channel
        /// with no real playlist (Id "0", null or empty) gives "live / channel". A playlist with no
        /// Channel_Ids gives "live / playlist"; otherwise "live / playlist / channel". With no
        /// channel, the text follows the playing position. If both msg values are null, the text is
        /// left as it was.
        /// </summary>
        private void NowPlayingText()
        {
            if (msg.ChannelInUse != null)
            {
                if (msg.ChannelInUse.Downloaded)
                {
                    txtPlayPath.Text = Properties.Resources.TreeViewItem_MyGallery + " / " + msg.ChannelInUse.Name;
                    return;
                }

                txtPlayPath.Text = Properties.Resources.TreeViewItem_LiveChannels + " / ";
                if (msg.PlayListInfoInUse.Id == "0" || msg.PlayListInfoInUse.Id == null || msg.PlayListInfoInUse.Id == "")
                {
                    txtPlayPath.Text = txtPlayPath.Text + msg.ChannelInUse.Name;
                    return;
                }
                if (msg.PlayListInfoInUse.Channel_Ids.Count == 0)
                {
                    txtPlayPath.Text = txtPlayPath.Text + msg.PlayListInfoInUse.Name;
                    return;
                }
                txtPlayPath.Text = txtPlayPath.Text + msg.PlayListInfoInUse.Name + " / " + msg.ChannelInUse.Name;
                return;
            }

            if (msg.PlayListInfoInUse != null)
            {
                if (msg.CurrentPlayingPosition == PlayingPosition.Channel)
                {
                    txtPlayPath.Text = Properties.Resources.TreeViewItem_LiveChannels + " / " + msg.PlayListInfoInUse.Name;
                    return;
                }
                txtPlayPath.Text = Properties.Resources.TreeViewItem_MyGallery;
            }
        }
        #endregion

        #region Photo Library Albums

        /// <summary>
        /// Adapter that matches the UIAction signature and casts the posted object to ChannelInfo.
        /// </summary>
        private void PhotoChannelAlbumList(object o)
        {
            AddPhotoLibraryAlbums(o as ChannelInfo);
        }

        private void UpdatePhotoLibraryChannelAlbums(object channel)
        {
            Thread thread = new Thread(new ParameterizedThreadStart(delegate(object o)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new UIAction(PhotoChannelAlbumList), o);
            }));
            thread.IsBackground = true;
            thread.Start(channel);
        }
        #endregion

        #region Device

        /// <summary>
        /// Runs on the UI thread through UpdateDevice. A connected device is added and a
        /// disconnected one deleted. The device list page is refreshed only when the setting lists
        /// at least one ProvenceID entry.
        /// </summary>
        private void UpdateDeviceItem(object o)
        {
            DeviceInfo device = o as DeviceInfo;
            if (device.IsConnect)
                AddDeviceItem(device);
            else
                DeleteDeviceItem(device, false);

            if (msg.GeneralSetting.ProvenceID.Count > 0)
                deviceListPage.RefreshList(device, null);
        }

        private void UpdateDevice(object device)
        {
            Thread thread = new Thread(new ParameterizedThreadStart(delegate(object o)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new UIAction(UpdateDeviceItem), o);
            }));
            thread.IsBackground = true;
            thread.Start(device);
        }
        #endregion

        #region Sync

        /// <summary>
        /// Each value in the table is an int error code, and each entry overwrites textSyncStatus.
        /// With several entries the text left is the last one enumerated, and Hashtable enumeration
        /// order is not defined. Codes not handled below show a fixed generic text. Without a sync
        /// window, only the shared sync state in msg is reset.
        /// </summary>
        private void DeviceSyncError(object info)
        {
            Hashtable errors = (Hashtable)info;
            _currentSyncChannelGUID = null;
            _currentSyncIndex = 0;

            foreach (DictionaryEntry entry in errors)
            {
                int errorCode = (int)entry.Value;
                if (syncWindow != null)
                {
                    syncWindow.syncProgressBar.Visibility = Visibility.Hidden;
                    syncWindow.textSyncStatus_Channel.Text = null;
                    syncWindow.textSyncStatus_Photo.Text = null;
                    syncWindow.syncProgressBar_Photo.Visibility = Visibility.Hidden;

                    switch (errorCode)
                    {
                        case ErrorMsg.MSG_SYNC_DISK_FIRMWARE_READONLY:
                            syncWindow.textSyncStatus.Text = Properties.Resources.String_Progressbar_Status_Sync_Fail_DISK_FIRMWARE_READONLY_1 + "\n\n"
                                + Properties.Resources.String_Progressbar_Status_Sync_Fail_DISK_FIRMWARE_READONLY_2 + "\n\n"
                                + Properties.Resources.String_Progressbar_Status_Sync_Fail_DISK_FIRMWARE_READONLY_3 + "\n"
                                + Properties.Resources.String_Progressbar_Status_Sync_Fail_DISK_FIRMWARE_READONLY_4;
                            break;
                        case ErrorMsg.MSG_SYNC_DISK_FULL:
                            syncWindow.textSyncStatus.Text = Properties.Resources.String_Progressbar_Status_Sync_Fail_DISK_FULL_1 + "\n"
                                + Properties.Resources.String_Progressbar_Status_Sync_Fail_DISK_FULL_2;
                            break;
                        case ErrorMsg.MSG_SYNC_DISK_INTERNAL_ERROR:
                            syncWindow.textSyncStatus.Text = Properties.Resources.String_Progressbar_Status_Sync_Fail_DISK_INTERNAL_ERROR_1 + "\n\n"
                                + Properties.Resources.String_Progressbar_Status_Sync_Fail_DISK_INTERNAL_ERROR_2 + "\n\n"
                                + Properties.Resources.String_Progressbar_Status_Sync_Fail_DISK_INTERNAL_ERROR_3 + "\n"
                                + Properties.Resources.String_Progressbar_Status_Sync_Fail_DISK_INTERNAL_ERROR_4;
                            break;
                        case ErrorMsg.MSG_SYNC_DISK_READONLY:
                            syncWindow.textSyncStatus.Text = Properties.Resources.String_Progressbar_Status_Sync_Fail_DISK_READONLY_1 + "\n\n"
                                + Properties.Resources.String_Progressbar_Status_Sync_Fail_DISK_READONLY_2 + "\n\n"
                                + Properties.Resources.String_Progressbar_Status_Sync_Fail_DISK_READONLY_3 + "\n\n"
                                + Properties.Resources.String_Progressbar_Status_Sync_Fail_DISK_READONLY_4;
                            break;
                        default:
                            syncWindow.textSyncStatus.Text = "Kaleido Error";
                            break;
                    }

                    syncWindow._isSynchronizing = false;
                    syncWindow.bnOk.Visibility = Visibility.Visible;
                    syncWindow.bnCancel.Visibility = Visibility.Hidden;
                    msg.CurrentSyncDelete = SyncDelete.Stop;
                    syncWindow._syncStatus = msg.CurrentSyncDelete;
                    msg.SyncGUID.Clear();
                    msg.SyncCount = 0;
                }
                else
                {
                    msg.CurrentSyncDelete = SyncDelete.Stop;
                    msg.SyncGUID.Clear();
                    msg.SyncCount = 0;
                }
            }
        }

        /// <summary>
        /// Both paths reset the shared sync state to Stop, clear the GUIDs and zero the count. With
        /// a window open, it also shows the completion text and replaces Cancel with OK.
        /// </summary>
        private void DeviceFinishSync()
        {
            _currentSyncChannelGUID = null;
            _currentSyncIndex = 0;
            if (syncWindow != null)
            {
                msg.SyncCount = 0;
                syncWindow.syncProgressBar.Visibility = Visibility.Hidden;
                syncWindow.syncProgressBar_Photo.Visibility = Visibility.Hidden;
                syncWindow.textSyncStatus.Text = Properties.Resources.String_Progressbar_Status_Sync_Complete;
                syncWindow.textSyncStatus_Channel.Text = null;
                syncWindow.textSyncStatus_Photo.Text = null;
                syncWindow._isSynchronizing = false;
                syncWindow.bnOk.Visibility = Visibility.Visible;
                syncWindow.bnCancel.Visibility = Visibility.Hidden;
                msg.CurrentSyncDelete = SyncDelete.Stop;
                syncWindow._syncStatus = msg.CurrentSyncDelete;
                msg.SyncGUID.Clear();
                return;
            }
            msg.CurrentSyncDelete = SyncDelete.Stop;
            msg.SyncGUID.Clear();
            msg.SyncCount = 0;
        }

        /// <summary>
        /// Resets the sync state before anything else. The window is updated only while its status
        /// is not Stop or its confirmation grid is visible, so a cancel that arrives after the
        /// window has already stopped leaves its text unchanged. A cancel that did not come from
        /// the device appends an extra line to the status.
        /// </summary>
        private void DeviceCancelSync(object boolCancelFromDevice)
        {
            bool cancelFromDevice = (bool)boolCancelFromDevice;
            msg.CurrentSyncDelete = SyncDelete.Stop;
            msg.SyncCount = 0;
            msg.SyncGUID.Clear();
            _currentSyncChannelGUID = null;
            _currentSyncIndex = 0;

            if (syncWindow != null)
            {
                if (syncWindow._syncStatus != SyncDelete.Stop || syncWindow.gridMessageComfirm.Visibility == Visibility.Visible)
                {
                    syncWindow.gridMessageComfirm.Visibility = Visibility.Collapsed;
                    syncWindow.syncProgressBar.Visibility = Visibility.Hidden;
                    syncWindow.syncProgressBar_Photo.Visibility = Visibility.Hidden;
                    syncWindow.textSyncStatus_Channel.Text = null;
                    syncWindow.textSyncStatus_Photo.Text = null;

                    string status = Properties.Resources.String_Importing_ProgressBar_Synchronizing_Canceled + "\n\n";
                    if (!cancelFromDevice)
                        status += Properties.Resources.Sync_Cancel_With_Internel_Unstable;

                    syncWindow.textSyncStatus.Text = status;
                    syncWindow._isSynchronizing = false;
                    syncWindow._syncStatus = msg.CurrentSyncDelete;
                    syncWindow.bnOk.Visibility = Visibility.Visible;
                    syncWindow.bnOk.Content = Properties.Resources.Button_OK;
                    syncWindow.bnCancel.Visibility = Visibility.Hidden;
                }
            }
        }

        private void DeviceStartSync()
        {
            msg.CurrentSyncDelete = SyncDelete.Sync;
        }

        /// <summary>
        /// Ignored unless a sync window is open and not stopped. The table is read as one entry
        /// mapping a device GUID to a SimplifyChannelInfo; with several entries, the last
        /// enumerated one is used. In sync-all mode, an update reporting zero photos to download is
        /// dropped.
        /// </summary>
        private void Sync_Progress(object o)
        {
            if (syncWindow != null && syncWindow._syncStatus != SyncDelete.Stop)
            {
                Hashtable progress = (Hashtable)o;
                List<Hashtable> syncProgress = msg.SyncProgress;
                string deviceGUID = string.Empty;
                SimplifyChannelInfo channel = new SimplifyChannelInfo();

                foreach (DictionaryEntry entry in progress)
                {
                    deviceGUID = entry.Key as string;
                    channel = entry.Value as SimplifyChannelInfo;
                }

                Console.WriteLine("*** " + channel.TotalDownloadPhoto.ToString());
                if (channel.IsSyncAll && channel.TotalDownloadPhoto == 0)
                    return;

                bool isNewDevice = true;
                // _currentSyncIndex grows each time the channel GUID differs from the previous
                // update. Updates for channels A, A, B give indexes 1, 1, 2, and A, B, A gives 1,
                // 2, 3. Finish, error and cancel reset it to 0.
                if (channel.CHGUID != _currentSyncChannelGUID)
                {
                    _currentSyncChannelGUID = channel.CHGUID;
                    _currentSyncIndex++;
                }

                // Replaces this device's entry in msg.SyncProgress, or appends the whole progress
                // table when the device is new. The first device seen becomes the window's
                // _deviceGUID.
                for (int i = 0; i < syncProgress.Count; i++)
                {
                    if (syncProgress[i].ContainsKey(deviceGUID))
                    {
                        isNewDevice = false;
                        syncProgress[i][deviceGUID] = channel;
                        break;
                    }
                }
                if (isNewDevice)
                    syncProgress.Add(progress);

                if (syncWindow._deviceGUID == null)
                    syncWindow._deviceGUID = deviceGUID;

                if (!msg.SyncGUID.Contains(deviceGUID))
                    msg.SyncGUID.Add(deviceGUID);

                syncWindow._currentIndex = _currentSyncIndex;
                syncWindow._totalCount = msg.SyncCount;
                syncWindow.Sync_Progress(syncProgress);
                msg.SyncProgress = syncProgress;
            }
        }
        #endregion

        #region Album List

        private void ListAlbum(object o)
        {
            ChannelsPage.getResponseAlbumList((Hashtable)o);
        }

        /// <summary>
        /// Same pattern as UpdateChannelInUse: the thread only posts ListAlbum to the Dispatcher.
        /// </summary>
        private void GetAlbumList(object albums)
        {
            Thread thread = new Thread(new ParameterizedThreadStart(delegate(object o)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new UIAction(ListAlbum), o);
            }));
            thread.IsBackground = true;
            thread.Start(albums);
        }
        #endregion

        #region Download

        /// <summary>
        /// Each key is a ChannelInfo and each value its AlbumInfoCollection, and existing entries
        /// are matched by CHGUID. A channel not yet tracked is added only if it is listed as
        /// updating or downloading, and it is then marked as still needing its thumbnail.
        /// </summary>
        private void Download_Progress(object o)
        {
            Hashtable progress = (Hashtable)o;
            List<DownloadProgress> downloads = msg.DownloadProgress;
            ChannelInfo channel = new ChannelInfo();

            foreach (DictionaryEntry entry in progress)
            {
                channel = (ChannelInfo)entry.Key;
                AlbumInfoCollection albums = (AlbumInfoCollection)entry.Value;
                bool isNewChannel = true;
                for (int i = 0; i < downloads.Count; i++)
                {
                    if (downloads[i].Channel.CHGUID == channel.CHGUID)
                    {
                        isNewChannel = false;
                        downloads[i] = new DownloadProgress(channel, albums);
                        break;
                    }
                }
                if (isNewChannel)
                {
                    if (msg.UpdateChannelGUID.Contains(channel.CHGUID) || msg.DownloadingChannelGUID.Contains(channel.CHGUID))
                    {
                        downloads.Add(new DownloadProgress(channel, albums));
                        if (!emptyThumbnailChannels.Contains(channel.CHGUID))
                            emptyThumbnailChannels.Add(channel.CHGUID);
                    }
                }
            }

            // Uses the channel from the last enumerated entry. Once that channel reports a
            // non-zero current photo, its albums are added and both gallery lists refreshed. It is
            // then unmarked, so this happens once per channel.
            if (emptyThumbnailChannels.Contains(channel.CHGUID) && channel.DownloadCurrentPhoto != 0)
            {
                Console.WriteLine("==========  Get channel thumbnail ===== ");
                AddPhotoLibraryAlbums(channel);
                PhotoLibraryPage.RefreshPhotoLibraryList(channel);
                PhotoLibraryChannelPage.RefreshPhotoLibraryChannelList(channel);
                emptyThumbnailChannels.Remove(channel.CHGUID);
            }

            PhotoLibraryPage.PhotoLibraryPage_DownloadProgress(downloads);
            PhotoLibraryChannelPage.ProgressBarProgress(downloads);
            msg.DownloadProgress = downloads;
        }

        /// <summary>
        /// Removes the channel's GUID from every tracking list and its first progress entry. When
        /// the gallery channel view is shown, CacheChannelGUID is cleared before the albums are
        /// reloaded. The progress display and the tree's downloading indicators are then refreshed.
        /// </summary>
        private void Download_Finished(object o)
        {
            ChannelInfo channel = (ChannelInfo)o;
            if (msg.DownloadingChannelGUID.Contains(channel.CHGUID))
                msg.DownloadingChannelGUID.Remove(channel.CHGUID);

            if (msg.UpdateChannelGUID.Contains(channel.CHGUID))
                msg.UpdateChannelGUID.Remove(channel.CHGUID);

            if (msg.UpdateAlbumCollection.ContainsKey(channel.CHGUID))
                msg.UpdateAlbumCollection.Remove(channel.CHGUID);

            Console.WriteLine("Download finished @ RemoveAt line 2188" + msg.DownloadProgress.Count.ToString());
            for (int i = 0; i < msg.DownloadProgress.Count; i++)
            {
                if (msg.DownloadProgress[i].Channel.CHGUID == channel.CHGUID)
                {
                    msg.DownloadProgress.RemoveAt(i);
                    Console.WriteLine("Download finished @ RemoveAt line 2194");
                    if ((gridRightContent.Child as UserControl).Name == "MyGallery_Channel")
                    {
                        Console.WriteLine("Download finished @ MyGallery_Channel");
                        PhotoLibraryChannelPage.CacheChannelGUID = null;
                        PhotoLibraryChannelPage.LoadChannelAlbums();
                    }
                    break;
                }
            }

            PhotoLibraryPage.PhotoLibraryPage_ClearDownloadedChannel(channel);
            PhotoLibraryChannelPage.ProgressBarProgressClear(channel.CHGUID);
            tvPhotoLibrary_DisplayDownloading();
            tvPhotoLibrary_Hearder_DisplayDownloading();
        }

        /// <summary>
        /// Clears all four download lists. The tree header is refreshed here only when this is
        /// called off the UI thread, through a synchronous Invoke; a call made on the UI thread
        /// does not refresh it.
        /// </summary>
        private void CancelDownloadingProcess()
        {
            msg.DownloadingChannelGUID.Clear();
            msg.UpdateChannelGUID.Clear();
            msg.DownloadingPauseGUID.Clear();
            msg.DownloadProgress.Clear();

            if (!tvPhotoLibrary.Dispatcher.CheckAccess())
            {
                tvPhotoLibrary.Dispatcher.Invoke(DispatcherPriority.Normal, new UpdateStatus(delegate
                {
                    tvPhotoLibrary_Hearder_DisplayDownloading();
                }));
            }
        }
        #endregion

        #region Embedded Player

        /// <summary>
        /// True rotates both the player background and rect by 270 degrees; false removes both
        /// transforms.
        /// </summary>
        public bool IsEmbaddedPlayerRotate
        {
            get
            {
                return _isEmbaddedPlayerRotate;
            }
            set
            {
                _isEmbaddedPlayerRotate = value;
                if (_isEmbaddedPlayerRotate)
                {
                    PlayerBackground.LayoutTransform = new RotateTransform(270);
                    rect.LayoutTransform = new RotateTransform(270);
                    return;
                }
                PlayerBackground.LayoutTransform = null;
                rect.LayoutTransform = null;
            }
        }

        /// <summary>
        /// Collapsing shrinks the row to 38 and attaches Expanded_Expanded. That handler restores
        /// 146 and detaches itself. Removing through a new delegate instance works because
        /// delegates with the same target and method compare equal.
        /// </summary>
        private void Expander_Collapsed(object sender, RoutedEventArgs e)
        {
            GridViewPhotos.Height = new GridLength(38);
            expanderViewPlayer.Expanded += new RoutedEventHandler(Expander_Expanded);
        }

        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            GridViewPhotos.Height = new GridLength(146);
            expanderViewPlayer.Expanded -= new RoutedEventHandler(Expander_Expanded);
        }
        #endregion
    }
}
