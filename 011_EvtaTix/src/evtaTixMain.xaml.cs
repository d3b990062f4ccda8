/*
 * Handles the pause and close buttons of the main window and the SendMsg handler, which receives
 * numbered commands from the DFTM message hub. SendMsg turns each command into changes on the
 * shared msg object and updates to the pages, the device tree and the owned windows. Most cases
 * store the incoming data in msg, then start a short background thread whose only job is to post a
 * UI method to this window's Dispatcher at Normal priority, so the UI work runs later on the UI
 * thread. Requests to the backend, such as pause, connect, unpair or fetch a cover, go out through
 * DFTM.Instance.SendMsg. UpdateChannelList is one of the posted methods and redraws the channel
 * and photo library views from the collections that the CHANNEL_LIST case has just stored in msg.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;

using DigitalFrame.StructureDefine;
using DigitalFrame.MessageDefine;
using DigitalFrame.TerminalManager;
using EvtaTix.Properties;

namespace EvtaTix
{
    /// <summary>
    /// evtaTixMain.xaml 的互動邏輯
    /// </summary>
    public partial class evtaTixMain : Window
    {
        /// <summary>
        /// Puts the window into the paused state. It clears the player's loading flag, sets
        /// msg.IsPlaying to false, swaps the pause button and text for the play button and text,
        /// refreshes the playing icons and unchecks the toggle. The PAUSE case of SendMsg posts it
        /// through the Dispatcher, and BnCloseButtonClick calls it directly.
        /// </summary>
        public void OnButtonPauseClick()
        {
            // player is null when no player window is open, and the rest of the method still runs.
            if (player != null)
            {
                player.OnLoading = false;
            }
            msg.IsPlaying = false;
            bnPause.Visibility = Visibility.Hidden;
            bnPlay.Visibility = Visibility.Visible;
            textPause.Visibility = Visibility.Hidden;
            textPlay.Visibility = Visibility.Visible;

            // Both pages get the channel in use, so either page can redraw its icon for the paused
            // state.
            ChannelsPage.DisplayPlayingIcon(msg.ChannelInUse);
            PhotoLibraryPage.DisplayPlayingIcon(msg.ChannelInUse);
            toggle_IsPlaying.IsChecked = false;
            // Only the first item of tvDevice is checked. When it is a transmitting device, the
            // device list page is rebuilt with one row for it, and that row carries msg.IsPlaying,
            // which is false here.
            if (tvDevice.Items.Count != 0)
            {
                DeviceInfo deviceInfo = ((tvDevice.Items[0] as treeviewContent)).MyDeviceInfo;
                if (deviceInfo.IsTransmit)
                {                    
                    CustomObservableCollection<listviewContent> eventCollection = new CustomObservableCollection<listviewContent>();
                    eventCollection.Add(new listviewContent(deviceInfo.DeviceName, deviceInfo.DeviceID, null, deviceInfo.IsConnect, deviceInfo.IsTransmit, null, msg.IsPlaying));
                    deviceListPage.AllMsgData = msg;
                    // A new collection is assigned instead of editing the old one, so the ListView
                    // rebinds to exactly this one entry.
                    deviceListPage.lvDeviceList.ItemsSource = eventCollection;

                    // After the rebind the list holds the single row, so index 0 selects it.
                    if (deviceListPage.lvDeviceList.Items.Count > 0)
                    {
                        deviceListPage.lvDeviceList.SelectedIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the close button. The window is not closed: it is minimized and hidden, and the
        /// tray icon shows a balloon tip. If a slideshow is playing with no player window, playback
        /// is paused first, unless the first paired device is transmitting.
        /// </summary>
        private void BnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
            if (msg.IsPlaying && player == null)
            {
                DeviceInfo device = null;
                if (tvDevice.Items.Count != 0)
                {
                    device = ((tvDevice.Items[0] as treeviewContent)).MyDeviceInfo;
                }

                // Pauses when no device is listed or the first device isn't transmitting, so a
                // transmitting device keeps playing while the window is hidden.
                if (device == null || 
                    (device != null && 
                    !device.IsTransmit))
                {
                    // The pause message goes to the backend first, then OnButtonPauseClick updates
                    // the local controls directly on the current thread.
                    DFTM.Instance.SendMsg(SettingMsg.MSG_CONTROL_PAUSE_CLICKED, null);
                    OnButtonPauseClick();
                }
            }
            
            Hide();
            // The tray icon may not exist. When it does, the String_BallonTip text is shown for
            // 2000 ms, which is two seconds.
            if (m_notifyIcon != null)
            {
                m_notifyIcon.BalloonTipText = Properties.Resources.String_BallonTip;
                m_notifyIcon.ShowBalloonTip(2000);
            }
        }

        /// <summary>
        /// SendMsgFunc 傳遞訊息專用函式
        /// </summary>
        /// <param name="cmd">
        /// int : 指令
        /// !!! Warining !!! 呼叫UI的function必須透過Dispatcher.BeginInvoke()!!!!
        /// </param>
        /// <param name="target"> 此function的傳遞參數</param>
        public int SendMsg(object cmd, object target)
        {
            // No case changes result, so every command returns FlowControl.CONTINUE, including
            // unknown commands, which match no case and pass through the switch untouched.
            int result = (int)FlowControl.CONTINUE;

            // cmd must be a boxed int. Any other boxed type makes this unboxing throw an
            // InvalidCastException.
            switch ((int)cmd)
            {
                case SettingMsg.MSG_CONTROL_PLAY_CLICKED://"PlayClicked":
                    {
                        msg.IsPlaying = true;
                        // _paused is changed only while the window is hidden, so it records a play
                        // or pause command that arrived while nothing was on screen.
                        if (!IsVisible)
                        {
                            _paused = false;
                        }
                        // The thread only posts OnButtonPlayClick to the Dispatcher and then ends.
                        // The posted method runs later on the UI thread, and msg.IsPlaying is
                        // already true by then.
                        new System.Threading.Thread(
                            new System.Threading.ThreadStart(
                                () =>
                                {
                                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                        new UIActionNoParam(OnButtonPlayClick));
                                }
                        ))
                        { IsBackground = true }.Start();
                        break;
                    }
                case SettingMsg.MSG_CONTROL_PAUSE_CLICKED://"PauseClicked":
                    {
                       
                        msg.IsPlaying = false;
                        if (!IsVisible)
                        {
                            // player is hidden
                            _paused = true;
                        }

                        // The player's flag is cleared right away on the calling thread, before
                        // the UI update is queued.
                        if (player != null)
                        {
                            player.IsPlaying = false;
                        }

                        new System.Threading.Thread(
                            new System.Threading.ThreadStart(
                                () =>
                                {
                                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,                                    
                                        new UIActionNoParam(OnButtonPauseClick));
                                }
                        ))
                        { IsBackground = true }.Start();
                        break;
                    }
                case SettingMsg.MSG_CONTROL_ALBUM_LIST://"AlbumList":
                    {
                        // target must be a Hashtable keyed by ChannelInfo. It replaces
                        // msg.PhotoLibraryAlbums before the scan.
                        Hashtable pa = (Hashtable)target;
                        msg.PhotoLibraryAlbums = pa;
                            foreach (DictionaryEntry v in pa)
                            {
                               ChannelInfo chinfo = v.Key as ChannelInfo;
                               // GetAlbumList runs once for each key whose channel is not
                               // downloaded, and each call gets the whole table. With three such
                               // keys it runs three times.
                               if (!chinfo.Downloaded)
                               {
                                   GetAlbumList(msg.PhotoLibraryAlbums);
                               }
                            }
                     
                        break;
                    }
                case SettingMsg.MSG_CONTROL_SETTING_CHANGED://"General Setting"
                    {
                        GeneralSetting setting = ((GeneralSetting)target);
                        new System.Threading.Thread(
                            new System.Threading.ThreadStart(
                                () =>
                                {
                                    // UpdateSetting receives target itself, which is the same
                                    // object that was cast to GeneralSetting above.
                                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                    new UIAction(UpdateSetting), target);
                                }
                        ))
                        { IsBackground = true }.Start();
                        break;
                    }
                case SettingMsg.MSG_CONTROL_CHANNEL_INUSE://"SelChChanged":                    
                    // Only stores the selected channel. No UI update is queued.
                    msg.aChannel = ((ChannelInfo)target);
                    break;
                case SettingMsg.MSG_CONTROL_CHANNEL_LIST://"表格"                     
                    SimplifyChannelInfoCollection channelInfoCollections = ((SimplifyChannelInfoCollection)target);
                    SimplifyChannelInfoCollection photoLibraryChCollection = new SimplifyChannelInfoCollection();
                    SimplifyChannelInfoCollection channelChCollection = new SimplifyChannelInfoCollection();
                    // Splits the incoming list by Downloaded. Channels not yet downloaded go to
                    // the live channel collection, and downloaded ones go to the photo library
                    // collection. For example, A (false), B (true) and C (true) give one live
                    // channel and two library channels.
                    foreach (SimplifyChannelInfo channelInfo in channelInfoCollections)
                    {
                        if (!channelInfo.Downloaded)
                        {                            
                            channelChCollection.Add(channelInfo);
                        }
                        else
                        {
                            photoLibraryChCollection.Add(channelInfo);
                            // A cover is requested only for library channels that have no entry in
                            // PhotoLibraryCovers, so covers already held are not asked for again.
                            if (!msg.PhotoLibraryCovers.ContainsKey(channelInfo.CHGUID))
                            {
                                DFTM.Instance.SendMsg(SettingMsg.MSG_CONTROL_COVER_GET, channelInfo.CHGUID);
                            }
                        }
                    }
                    // Both collections are stored before UpdateChannelList is queued, because that
                    // method reads them from msg.
                    msg.ChannelChCollection = channelChCollection;
                    msg.PhotoLibraryChCollection = photoLibraryChCollection;                    

                    new System.Threading.Thread(
                            new System.Threading.ThreadStart(
                                () =>
                                {
                                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                        new UIActionNoParam(UpdateChannelList));
                                }
                        ))
                    { IsBackground = true }.Start();                           
                    break;
                case SettingMsg.MSG_CONTROL_PLUGIN_LIST://"PluginInfo"
                    // The as-cast stores null when target is not a Hashtable.
                    msg.PluginList = target as Hashtable;
                    break;
                case SettingMsg.MSG_CONTROL_DOWNLOAD_PROGRESS://"Download"
                    // The download table is cast here on the calling thread and passed unchanged
                    // to Download_Progress on the UI thread.
                    Hashtable downloadInfo = (Hashtable)target;

                    new System.Threading.Thread(
                        new System.Threading.ThreadStart(
                            () =>
                            {
                                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                    new UIActionDownloadProgress(Download_Progress), downloadInfo);
                            }
                        ))
                    { IsBackground = true }.Start();

                    break;
                case UIActionMsg.MSG_SEND_CHANNEL_IN_USE:
                    ChannelInfo channelInUse = (ChannelInfo)target;
                    // Runs UpdateChannelInUse on the calling thread.
                    UpdateChannelInUse(channelInUse);
                    break;
                case SettingMsg.MSG_HARDWARE_COVER_LIST://"ReceivedSingleCover"
                    Hashtable  covers= (Hashtable)target;
                    // Merges each received cover into msg.PhotoLibraryCovers by channel GUID. An
                    // existing entry is replaced and a missing one is added. The table is written
                    // back through the property after each entry.
                    foreach (DictionaryEntry bc in covers)
                    {
                       string cGuid = bc.Key as string;
                       Hashtable coverdata =  msg.PhotoLibraryCovers;
                       if (coverdata.ContainsKey(cGuid))
                       {
                           coverdata[cGuid] = bc.Value;
                       }
                       else
                       {
                           coverdata.Add(bc.Key, bc.Value); 
                       }
                       msg.PhotoLibraryCovers = coverdata; 
                    }                                                            
                    break;
                case SettingMsg.MSG_HARDWARE_ALBUM_SINGLE://"ReceivedSingleCover"             
                    // Stored as received, without a cast.
                    msg.AlbumCoverSingle = target;
                    break;
                case SettingMsg.MSG_HARDWARE_DEVICE_LIST://"SearchDeviceList":
                    List<DeviceInfo> deviceInfoList = (List<DeviceInfo>)target;
                    // Search results are handled only while a search window is open and not
                    // registering. Otherwise the list is ignored.
                    if ((searchDeviceWindow != null) && (!searchDeviceWindow.IsRegisting))
                    {
                        // The number of devices found picks the layout: exactly one registers it,
                        // zero shows the no-device text, and two or more show a list to choose
                        // from.
                        switch (deviceInfoList.Count)
                        {
                            case 1:
                                #region One device found
                                // When one device is found but another is already paired, the user
                                // must confirm replacing it. Yes removes the old device from the
                                // tree and the list and unpairs it. No closes the search window,
                                // and the inner break skips registration.
                                if (tvDevice.Items.Count != 0)
                                {
                                    string warningTitle = Properties.Resources.SearchDeviceWindow_String_MessageBox_Already_Pair_Caption;
                                    string msgText = Properties.Resources.SearchDeviceWindow_String_MessageBox_Already_Pair_Message;
                                    MessageBoxResult dialogResult = MessageBox.Show(msgText, warningTitle, MessageBoxButton.YesNo, MessageBoxImage.Asterisk, MessageBoxResult.Yes);
                                    if (dialogResult == MessageBoxResult.Yes)
                                    {
                                        DeviceInfo deviceInfo = ((tvDevice.Items[0] as treeviewContent)).MyDeviceInfo;
                                        DeleteDeviceItem(deviceInfo, true);
                                        ClearDeviceList();

                                        DFTM.Instance.SendMsg(SettingMsg.MSG_UNPAIR_DEVICE, deviceInfo.DeviceID);
                                    }
                                    else
                                    {
                                        searchDeviceWindow.Close();
                                        break;
                                    }
                                }
                                // Registers the single device found. The window is marked single,
                                // a connect command is sent with the device's ID, the GUID is
                                // stored on the window, the window's timer starts and general
                                // settings are requested.
                                searchDeviceWindow.IsSingle = true;
                                searchDeviceWindow.textWaitingTitle.Text = Properties.Resources.SearchDeviceWindow_TextBlock_Registration_Success;                                
                                DFTM.Instance.SendMsg(SettingMsg.MSG_HARDWARE_CONNECT_CMD, deviceInfoList[0].DeviceID);
                                searchDeviceWindow.RegisterDeviceGUID = deviceInfoList[0].DeviceID;
                                searchDeviceWindow.SearchDeviceWindow_StartTimer();
                                DFTM.Instance.SendMsg(SettingMsg.MSG_GET_GENERAL_SETTING, null);

                                #endregion

                                break;
                            case 0:

                                #region 0 device found

                                // No device found: the progress bar is hidden and only the first
                                // button is shown.
                                searchDeviceWindow.textWaitingTitle.Text = Properties.Resources.SearchDeviceWindow_TextBlock_NoDevice;
                                searchDeviceWindow.waitingProgressBar.Visibility = Visibility.Hidden;
                                searchDeviceWindow.spButtons.Children[0].Visibility = Visibility.Visible;

                                #endregion

                                break;
                            default:

                                #region More devices found

                                // Two or more devices: the waiting grid is hidden, both buttons
                                // are shown and the devices are listed so the user can pick one.
                                searchDeviceWindow.textWaitingTitle.Text = Properties.Resources.SearchDeviceWindow_TextBlock_MultipleDevices_Tip;
                                searchDeviceWindow.gridWaiting.Visibility = Visibility.Hidden;
                                searchDeviceWindow.spButtons.Children[0].Visibility = Visibility.Visible;                              
                                searchDeviceWindow.spButtons.Children[1].Visibility = Visibility.Visible;

                                searchDeviceWindow.lvDeviceList.ItemsSource = DeviceInformation.CreateDeviceList(deviceInfoList);

                                break;
                                #endregion
                        } //switch
                        
                    }

                    break;
                case SettingMsg.MSG_DEVICE_REMOVAL://"DeviceIsDeleted"                                        

                    // The removed device leaves the tree the same way as an old device replaced
                    // during pairing, with true as the second argument.
                    DeviceInfo deleteDeviceInfo = (DeviceInfo)target;
                    DeleteDeviceItem(deleteDeviceInfo, true);
                    break;

                // Both commands carry a DeviceInfo and share one update path.
                case SettingMsg.MSG_SET_DEVICE_INFO:
                case (int)DEVICE_MSG.DEVICE_STATUS_CHANGED://"DeviceIsUpdate"                                        
                    UpdateDevice((DeviceInfo)target);
                    break;

                case SettingMsg.MSG_HARDWARE_ALBUM_LIST://"GetDevAlbumList":
                    {
                        Hashtable syncInfo = (Hashtable)target;
                        string albumGUID = string.Empty;
                        SimplifyChannelInfo chinfo = new SimplifyChannelInfo();
                        foreach (DictionaryEntry t in syncInfo)
                        {
                            albumGUID = t.Key as string;                            
                            string weight = t.Value as string;                          
                        }

                        // The whole syncInfo table is handed to Sync_Progress on the UI thread.
                        new System.Threading.Thread(
                        new System.Threading.ThreadStart(
                            () =>
                            {
                                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                    new UIActionSyncProgress(Sync_Progress), syncInfo);
                            }
                        ))
                        { IsBackground = true }.Start();
                        break;
                    }
                case SettingMsg.MSG_LINK_DEVICE_RES:
                    {
                        Hashtable syncChannels = (Hashtable)target;
                        // Each value must be a boxed int error code. For every entry equal to
                        // SYNC_CANCEL, the device list page's connecting state is set to null and
                        // its failure handling runs, so several cancelled entries run it several
                        // times.
                        foreach (DictionaryEntry item in syncChannels)
                        {
                            string id = item.Key as string;
                            int errno = (int)item.Value;

                            if (errno == DeviceError.SYNC_CANCEL)
                            {
                                deviceListPage.IsConnecting = null;
                                deviceListPage.ConnectFailFinally();
                            }
                        }
                    }
                    break;
                case SettingMsg.MSG_CONTROL_IMPORT_SELECTED:
                    // Runs on the calling thread, and target must be a Hashtable.
                    menuitem_ImportFile_OpenDialog((Hashtable)target);
                    break;

                case UIActionMsg.MSG_FINISH_SYNC:
                    new System.Threading.Thread(
                        new System.Threading.ThreadStart(
                            () =>
                            {
                                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                    new UIActionUpdateDeviceButton(DeviceFinishSync));
                            }
                    ))
                    { IsBackground = true }.Start();
                    break;
                case UIActionMsg.MSG_CANCEL_SYNC:
                    // DeviceCancelSync handles both cancels. MSG_CANCEL_SYNC passes false and
                    // MSG_HARDWARE_SYNC_CANCEL passes true.
                    new System.Threading.Thread(
                        new System.Threading.ThreadStart(
                            () =>
                            {
                                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                    new UIAction(DeviceCancelSync), false);
                            }
                    ))
                    { IsBackground = true }.Start();
                    break;
                case SettingMsg.MSG_HARDWARE_SYNC_START://"DevSyncWillStart":
                    {
                        new System.Threading.Thread(
                            new System.Threading.ThreadStart(
                                () =>
                                {
                                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                        new UIActionUpdateDeviceButton(DeviceStartSync));
                                }
                        ))
                        { IsBackground = true }.Start();
                        break;
                    }
                case SettingMsg.MSG_HARDWARE_SWITCH_MODE:
                    // The mode is unboxed on the calling thread, so the lambda captures a plain
                    // int.
                    int mode = (int)target;

                    new System.Threading.Thread(
                        new System.Threading.ThreadStart(
                            () =>
                            {
                                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                    new UIAction(setMenuitemMode), mode);
                            }
                    ))
                    { IsBackground = true }.Start();

                    break;
                case SettingMsg.MSG_CONTROL_FINISHED_DL_ALL://"FinishedDL"
                    ChannelInfo channel = (ChannelInfo)target;
                    new System.Threading.Thread(
                       new System.Threading.ThreadStart(
                           () =>
                           {
                               this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                   new UIAction(Download_Finished), channel);
                           }
                       ))
                    { IsBackground = true }.Start();
                    break;
                case SettingMsg.MSG_CONTROL_LOADING_START:
                    // msg.IsLoadingImage changes at once. PlayerLoadingImage copies the same value
                    // into the player later on the UI thread, and LOADING_END below does the same
                    // with false.
                    msg.IsLoadingImage = true;
                    new System.Threading.Thread(
                       new System.Threading.ThreadStart(
                           () =>
                           {
                               this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                   new UIAction(PlayerLoadingImage), true);
                           }
                       ))
                    { IsBackground = true }.Start();
                    break;
                case SettingMsg.MSG_CONTROL_LOADING_END:
                    msg.IsLoadingImage = false;
                    new System.Threading.Thread(
                       new System.Threading.ThreadStart(
                           () =>
                           {
                               this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                   new UIAction(PlayerLoadingImage), false);
                           }
                       ))
                    { IsBackground = true }.Start();
                    break;
                case ErrorMsg.MSG_IMPORT_DISK_FULL:
                    // The download path is appended to the disk-full text, and then the running
                    // download is cancelled.
                    MessageBox.Show(Properties.Resources.String_Import_Error_MessageBox_Message_Space_Full + msg.GeneralSetting.DownloadPath,
                        Properties.Resources.String_Import_Error_MessageBox_Caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    CancelDownloadingProcess();
                    break;
                case ErrorMsg.MSG_IMPORT_DISK_PROTECTED:
                // Three import errors share the access-failure message, which is followed by the
                // same cancellation.
                case ErrorMsg.MSG_IMPORT_DISK_NOT_EXIST:
                case ErrorMsg.MSG_IMPORT_FAILED:
                    MessageBox.Show(Properties.Resources.String_Import_Error_MessageBox_Message_Access_Fail + msg.GeneralSetting.DownloadPath,
                        Properties.Resources.String_Import_Error_MessageBox_Caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    CancelDownloadingProcess();
                    break;
                case UIActionMsg.MSG_SYNC_FAILED:
                    new System.Threading.Thread(
                       new System.Threading.ThreadStart(
                           () =>
                           {
                               this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                   new UIAction(DeviceSyncError), (Hashtable)target);
                           }
                       ))
                    { IsBackground = true }.Start();
                    break;
                case ErrorMsg.MSG_IMPORT_EXPORT_ERROR:
                    int exportResult = (int)target;
                    // On success, the first owned window named ExportFileWindow is marked exported
                    // and shows its completed grid. Other owned windows are ignored.
                    if (exportResult == ErrorMsg.MSG_OK)
                    {
                        foreach (Window wd in OwnedWindows)
                        {
                            if (wd.Name == "ExportFileWindow")
                            {
                                (wd as ExportWindow).IsExported = true;
                                (wd as ExportWindow).gridCompleted.Visibility = Visibility.Visible;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // On failure, the first owned window named ExportFileWindow or
                        // ImportFileWindow decides which message appears. For an import, Next is
                        // disabled and the file is marked invalid, so the user can't continue with
                        // that file.
                        foreach (Window wd in OwnedWindows)
                        {
                            if (wd.Name == "ExportFileWindow")
                            {
                                MessageBox.Show(Properties.Resources.ExportWindow_String_Export_Failed);
                                break;
                            }
                            if (wd.Name == "ImportFileWindow")
                            {
                                MessageBox.Show(Properties.Resources.ImportWindow_String_Import_Failed);
                                (wd as ImportWindow).bnNext.IsEnabled = false;
                                (wd as ImportWindow)._isFileValid = false;
                                break;
                            }
                        }
                    }
                    break;
                case SettingMsg.MSG_CONTROL_CHANNEL_ADDED:
                    {
                        // The flag is set before any checks, so it holds even when nothing is
                        // added to a playlist.
                        _IsSetChannelInfo = true;
                        ChannelInfo ci = (ChannelInfo)target;
                        bool canAdd = true;
                        // A channel whose GUID is already in the live channel collection is not
                        // added to a playlist again.
                        for (int i = 0; i < msg.ChannelChCollection.Count; i++)
                        {
                            SimplifyChannelInfo chinfo = msg.ChannelChCollection[i];
                            if (chinfo.CHGUID == ci.CHGUID)
                            {
                                canAdd = false;
                                break;
                            }
                        }
                        // The channel goes into a playlist only when it is new, _addCHPlaylistID
                        // is not "0" and LiveChannels is showing in the right pane. The first
                        // playlist with a matching Id gets the GUID appended and is sent back as
                        // PLAYLIST_CHANGED.
                        if (canAdd && _addCHPlaylistID != "0" &&((UserControl)gridRightContent.Child).Name == "LiveChannels")
                        {
                            for (int i = 0; i < msg.GeneralSetting.PlaylistCollection.Count; i++)
                            {
                                PlaylistInfo playlist = msg.GeneralSetting.PlaylistCollection[i];
                                if (playlist.Id == _addCHPlaylistID)
                                {
                                    playlist.Channel_Ids.Add(ci.CHGUID);
                                    DFTM.Instance.SendMsg(SettingMsg.MSG_CONTROL_PLAYLIST_CHANGED, playlist);
                                    break;
                                }                           
                            }                        
                        }
                        // A fresh channel list and fresh settings are requested in every case,
                        // including when no playlist changed.
                        DFTM.Instance.SendMsg(SettingMsg.MSG_GET_CHANNEL_INFO, null);
                        DFTM.Instance.SendMsg(SettingMsg.MSG_GET_GENERAL_SETTING, null);
                    }
                    break;
                case SettingMsg.MSG_DEVICE_CARD_GALLERY_MOVE_FINISHED:
                    #region Config
                    // Move-finished and delete-finished follow the same pattern. The busy flag is
                    // cleared, then either a pending cancel is reset and a stop is sent, or the
                    // finish step runs.
                    if (devicePage._slotwindow != null)
                    {
                        devicePage._slotwindow.IsMoving = false;
                        if (devicePage._slotwindow.IsCanceling)
                        {
                            devicePage._slotwindow.IsCanceling = false;
                            devicePage._slotwindow.SendStopMoveDeviceGallery();
                        }
                        else
                        {
                            devicePage._slotwindow.FinishedMovingGallery();
                        }
                    }
                    #endregion
                    break;

                case SettingMsg.MSG_DEVICE_CARD_GALLERY_DELET_FINISHED:
                    #region Config
                    if (devicePage._slotwindow != null)
                    {
                        devicePage._slotwindow.IsDelete = false;
                        if (devicePage._slotwindow.IsCanceling)
                        {
                            devicePage._slotwindow.IsCanceling = false;
                            devicePage._slotwindow.SendStopMoveDeviceGallery();
                        }
                        else
                        {
                            devicePage._slotwindow.FinishedDeleted();
                        }
                    }
                    #endregion
                    break;

                case SettingMsg.MSG_HARDWARE_CARD_GALLERY_LIST:
                    #region Config                    
                    // The card gallery reply is passed to the device page as a Hashtable.
                    devicePage.GetCardGalleryResponse((Hashtable)target);
                    #endregion
                    break;

                case SettingMsg.MSG_HARDWARE_DEVICE_ERROR:
                    #region Config                    
                    // The slot window is closed only while its error grid is visible.
                    if (devicePage._slotwindow != null && devicePage._slotwindow.errorGrid.Visibility == Visibility.Visible)
                    {
                        devicePage._slotwindow.CloswWindowinDispatcher();  
                    }
                    #endregion
                    break;
                case SettingMsg.MSG_HARDWARE_SYNC_CANCEL: 
                    Console.WriteLine("case SettingMsg.MSG_HARDWARE_SYNC_CANCEL");
                    new System.Threading.Thread(
                               new System.Threading.ThreadStart(
                                    () =>
                                    {
                                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                            new UIAction(DeviceCancelSync), true);
                                    }
                               ))
                    { IsBackground = true }.Start();
                    break;                    
                case DeviceStatusInfo.MSG_HARDWARE_DEVICE_OUTDATE_OF_FW_KALEIDO://"Device outdate of Kaleido version"
                    {
                        DeviceInfo diKaleido = (DeviceInfo)target;
                        // The outdated device is disconnected first. di refers to the same object
                        // as diKaleido, so the received DeviceInfo is marked disconnected before
                        // the list refresh and the message box.
                        DFTM.Instance.SendMsg(SettingMsg.MSG_DISCONNECT_DEVICE, diKaleido.DeviceID);

                        string kaleidoFirmwareMsg = Properties.Resources.String_OutDate_Kaleido_Firmware_01 + "\n\n" + Properties.Resources.String_OutDate_Kaleido_Firmware_02;
                       
                        DeviceInfo di = diKaleido;
                        di.IsConnect = false;
                        deviceListPage.RefreshList(di, null);
                        MessageBox.Show(kaleidoFirmwareMsg);
                                                                        
                        // Any open search window is closed and forgotten along with its result, so
                        // a later search starts from nothing.
                        if (searchDeviceWindow != null)
                        {
                            searchDeviceWindow.Close();
                            searchDeviceWindow = null;
                            _searchDeviceResult = null;
                        }
                    }
                    break;
            }

            return result;
        }        

        /// <summary>
        /// Posted by the LOADING_START and LOADING_END cases. o must be a boxed bool, and nothing
        /// happens when no player exists.
        /// </summary>
        public void PlayerLoadingImage(object o)
        {
            if (player != null)
            {
                player.OnLoading = (bool)o;
            }
        }

        /// <summary>
        /// Redraws the views from msg.ChannelChCollection and msg.PhotoLibraryChCollection, which
        /// the CHANNEL_LIST case stores before posting this method.
        /// </summary>
        private void UpdateChannelList()
        {
            // The Now Playing panel shows only when there is at least one live channel.
            if (msg.ChannelChCollection.Count == 0)
            {
                spNowPlaying.Visibility = Visibility.Hidden;
            }
            else
            {
                spNowPlaying.Visibility = Visibility.Visible;
            }
            tvPhotoLibrary.ItemsSource =
                            treeviewContent.AddDownloadLibrary(msg.PhotoLibraryChCollection);
            AddPhotoLibraryAlbums();

            // The tree's ItemsSource was just replaced. If any download, channel update or album
            // update is still pending, the progress display is restored on the new tree and
            // header.
            if (msg.DownloadingChannelGUID.Count != 0 ||
                msg.UpdateChannelGUID.Count != 0 ||
                msg.UpdateAlbumCollection.Count != 0)
            {
                PhotoLibraryPage.PhotoLibraryPage_DownloadProgress(msg.DownloadProgress);
                tvPhotoLibrary_DisplayDownloading();
                tvPhotoLibrary_Hearder_DisplayDownloading();
            }
           
            // When MyGallery is showing, the library page gets the current msg, reloads and is set
            // again as the right pane's content.
            if (((UserControl)gridRightContent.Child).Name == "MyGallery")
            {
                PhotoLibraryPage.AllMsgData = msg;
                PhotoLibraryPage.LoadPhotoLibraryPage();
                gridRightContent.Child = PhotoLibraryPage;
            }
            // Update All is enabled only when the library holds at least one channel.
            PhotoLibraryPage.bnUpdateAll.IsEnabled = (msg.PhotoLibraryChCollection.Count == 0) ? false : true;
            // This is checked after the gallery branch. When the device page is showing, its
            // channel list is rebuilt from getExistPhotoLibraryChannels.
            if (((UserControl)gridRightContent.Child).Name == "DevicePage")
            {
                CustomObservableCollection<listviewContent> eventCollection = new CustomObservableCollection<listviewContent>();

                SimplifyChannelInfoCollection channelColls = getExistPhotoLibraryChannels();
                foreach (SimplifyChannelInfo channelInfo in channelColls)
                {
                    eventCollection.Add(new listviewContent(channelInfo, 0, 0));
                }
                devicePage.AllMsgData = msg;
                devicePage.listbox_Channels.ItemsSource = eventCollection;
                // Sync is enabled only when at least one channel is listed. UpdateLayout then
                // makes the list lay out the new items at once.
                devicePage.buttonSync.IsEnabled = (devicePage.listbox_Channels.Items.Count == 0) ? false : true;
                devicePage.listbox_Channels.UpdateLayout();

            }

            // Only the page that matches the current playing position has its icon refreshed.
            if (msg.CurrentPlayingPosition == PlayingPosition.Channel)
            {
                ChannelsPage.DisplayPlayingIcon(msg.ChannelInUse);
            }
            else if (msg.CurrentPlayingPosition == PlayingPosition.PhotoLibrary)
            {
                PhotoLibraryPage.DisplayPlayingIcon(msg.ChannelInUse);
            }
            // The first owned ImportFileWindow is told that channel info has arrived.
            if (OwnedWindows.Count != 0)
            {
                foreach (Window wd in OwnedWindows)
                {
                    if (wd.Name == "ImportFileWindow")
                    {
                        (wd as ImportWindow).IsGetChannelInfo = true;                        
                        break;
                    }
                }
            }           
        }
    }
}
