/*
 * Keeps the device tree, the device list page and the device page in step with device events,
 * builds right-click menus for the device tree, and ties the checkable settings menus to
 * msg.GeneralSetting. Most settings handlers follow one pattern: uncheck the item remembered in a
 * field, check the clicked item, write its value into the GeneralSetting, send
 * MSG_SET_GENERAL_SETTING through DFTM.Instance, and update the player window if one is open.
 * setMenuitemSetting goes the other way and turns a GeneralSetting into check marks. Pairing state
 * passes through _searchDeviceResult: MenuItem_PairDevice sets it to true and opens the search
 * dialog, and AddDeviceItem acts on it and resets it to null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Threading;
using System.IO;
using DigitalFrame.MessageDefine;
using DigitalFrame.StructureDefine;
using DigitalFrame.TerminalManager;

namespace EvtaTix
{
    /// <summary>
    /// evtaTixMain.xaml 的互動邏輯
    /// </summary>
    public partial class evtaTixMain : Window
    {
        #region 處理資料

        /// <summary>
        /// Adds a device to the tree, or refreshes it if a row with the same DeviceID already
        /// exists. A known device replaces its row, updates deviceListPage and the current
        /// devicePage, and returns without touching pairing state. For a new device,
        /// _searchDeviceResult decides: false disconnects it and drops it, while true or null (null
        /// == false is false) unpairs every other recorded device and adds it. Only true also shows
        /// the pair-finished message.
        /// </summary>
        public void AddDeviceItem(DeviceInfo deviceinfo)
        {
            // The tree is bound to this collection, which is created and attached on first use.
            // DeleteDeviceItem sets ItemsSource to null, so a new collection is also created on
            // the first add after a delete.
            var items = tvDevice.ItemsSource as CustomObservableCollection<treeviewContent>;
            if (items == null)
            {
                items = new CustomObservableCollection<treeviewContent>();
                tvDevice.ItemsSource = items;
            }

            // Linear scan by DeviceID. A match means an update for a device that is already
            // listed, not a new pairing.
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].MyDeviceInfo.DeviceID == deviceinfo.DeviceID)
                {
                    // The row is rebuilt from the new DeviceInfo rather than edited, so the tree
                    // shows the new name and state.
                    items[i] = new treeviewContent(deviceinfo);
                    deviceListPage.RefreshList(deviceinfo);
                    devicePage.MyDeviceInfo = deviceinfo;
                    devicePage.AllMsgData = msg;

                    // Forces a layout pass so the rebuilt row is rendered before the method
                    // returns early.
                    tvDevice.UpdateLayout();
                    return;
                }
            }

            // False means the search was cancelled or refused, so the device is not added. It is
            // disconnected, the search dialog is closed, and the flag is reset to null so later
            // device events are not treated as part of this search.
            if (_searchDeviceResult == false)
            {
                DFTM.Instance.SendMsg(SettingMsg.MSG_DISCONNECT_DEVICE, deviceinfo.DeviceID);
                if (searchDeviceWindow != null)
                {
                    searchDeviceWindow.Close();
                    searchDeviceWindow = null;
                }
                _searchDeviceResult = null;
                return;
            }
            else
            {
                //使用紀錄連線
                if (msg.GeneralSetting.ProvenceID.Count != 0)
                {

                    // ProvenceID holds one Hashtable per recorded device, keyed by "GUID". Every
                    // recorded GUID other than the new one gets MSG_UNPAIR_DEVICE. Example:
                    // records A and B with new device B unpairs only A.
                    List<Hashtable> list = msg.GeneralSetting.ProvenceID;
                    for (int i = 0; i < list.Count; i++)
                    {
                        Hashtable gi = list[i];
                        string guid = gi["GUID"] as string;
                        if (guid != deviceinfo.DeviceID)
                        {
                            DFTM.Instance.SendMsg(SettingMsg.MSG_UNPAIR_DEVICE, guid);
                        }
                    }
                }
            }
            // Only reached for a device that is not yet listed. The devicePage is replaced by a
            // new instance tied to this device, and Tag gives that page a reference back to this
            // window.
            items.Add(new treeviewContent(deviceinfo));

            devicePage = new devicesPage();
            devicePage.MyDeviceInfo = deviceinfo;
            devicePage.AllMsgData = msg;
            devicePage.Tag = this;

            // Expands the tree root so the new row is visible at once.
            tvDevice.IsExpanded = true;

            // Closes any open search dialog whichever way the device arrived, and clears the field
            // so later calls do not close a closed window.
            if (searchDeviceWindow != null)
            {
                searchDeviceWindow.Close();
                searchDeviceWindow = null;
            }

            // False has already returned, so non-null here means true: a pairing the user started
            // from the menu. UpdateLayout first, so the container for index 0 has been generated;
            // ContainerFromIndex can still return null, which is checked before Focus.
            if (_searchDeviceResult != null)
            {
                tvDevice.UpdateLayout();
                TreeViewItem item = tvDevice.ItemContainerGenerator.ContainerFromIndex(0) as TreeViewItem;
                if (item != null) item.Focus();

                MessageBox.Show(deviceinfo.DeviceName + " " + Properties.Resources.SearchDeviceWindow_TextBlock_MessageBox_Pair_Finish);
                _searchDeviceResult = null;
            }
        }

        /// <summary>
        /// Clears the device from the UI. With isUnpaired the list page's ItemsSource is set to
        /// null, leaving it empty. Otherwise the list page shows one row built from the device's
        /// name and ID together with msg.IsPlaying. Any open slot window and sync window are
        /// closed. In both cases the header text is refreshed and the tree loses all its rows.
        /// </summary>
        public void DeleteDeviceItem(DeviceInfo deviceinfo, bool isUnpaired)
        {
            if (isUnpaired)
            { 
                deviceListPage.lvDeviceList.ItemsSource = null;
            }
            else
            {
                // Device_UI
                CustomObservableCollection<listviewContent> items_list =
                   new CustomObservableCollection<listviewContent>();

                items_list.Add(new listviewContent(deviceinfo.DeviceName,
                                        deviceinfo.DeviceID,
                                        null,
                                        false, 
                                        false,
                                        null,
                                        msg.IsPlaying));
                deviceListPage.AllMsgData = msg;
                deviceListPage.lvDeviceList.ItemsSource = items_list;

                // items_list always holds exactly one row here, so the device row is selected.
                if (items_list.Count != 0) deviceListPage.lvDeviceList.SelectedIndex = 0;

                if (devicePage._slotwindow != null)
                {
                    devicePage._slotwindow.CloswWindowinDispatcher();
                }

                if (syncWindow != null)
                {
                    // A sync window that is still open belongs to the departed device, so the sync
                    // is cancelled.
                    DeviceCancelSync(false);
                }
            }
            deviceListPage.HeaderText();
            // Setting ItemsSource to null removes every tree row, not only this device's.
            // AddDeviceItem builds a new collection on the next add.
            tvDevice.ItemsSource = null;
        }

        #endregion

        #region 事件處理

        #region 設備選單右鍵事件
        /// <summary>
        /// Builds a new ContextMenu on each right-button release. The DataContext of the clicked
        /// element decides its content: no treeviewContent (for example the tree root) gives Pair
        /// and Unpair on the tree, while a device row gives Sync, Rename and Disconnect on that
        /// row. The menu's DataContext is set to a TreeViewItem because the Opened and Closed
        /// handlers and the rename handler read it as one.
        /// </summary>
        private void tvDevice_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            treeviewContent content = (e.OriginalSource as FrameworkElement).DataContext as treeviewContent;

            ContextMenu cm = new ContextMenu();
            cm.Opened += new RoutedEventHandler(tvDevice_contextMenuOpened);
            cm.Closed += new RoutedEventHandler(tvDevice_contextMenuClosed);
            

            if (content == null)
            {
                MenuItem menuitem_Pair = new MenuItem();
                menuitem_Pair.Header = Properties.Resources.Menuitem_Main_Pair_Pair;
                menuitem_Pair.Click += new RoutedEventHandler(MenuItem_PairDevice);
                cm.Items.Add(menuitem_Pair);

                MenuItem menuitem_UnPair = new MenuItem();
                menuitem_UnPair.Header = Properties.Resources.Menuitem_Main_Pair_UnPair;
                menuitem_UnPair.Click += new RoutedEventHandler(MenuItem_UnPairDevice);
                cm.Items.Add(menuitem_UnPair);

                // tvDevice is itself a TreeViewItem, so the Opened and Closed handlers see it.
                // tvDevice_contextMenuClosed tells it apart from a device row by the name
                // "tvDevice".
                cm.DataContext = tvDevice;
                tvDevice.ContextMenu = cm;
                return;
            }

            if (content != null)
            {
                MenuItem menuitem_sync = new MenuItem();
                menuitem_sync.Header = Properties.Resources.Menuitem_Main_File_Sync;
                menuitem_sync.Click += new RoutedEventHandler(menuitem_Sync_Click);
                cm.Items.Add(menuitem_sync);

                MenuItem menuitem_rename = new MenuItem();
                menuitem_rename.Header = Properties.Resources.DevicePage_Button_Rename;
                menuitem_rename.Click += new RoutedEventHandler(menuitem_rename_Click);
                cm.Items.Add(menuitem_rename);

                MenuItem menuitem_disconnect = new MenuItem();
                menuitem_disconnect.Header = Properties.Resources.DeviceList_Button_Disconnect;
                // Disconnect gets the row data directly because its handler reads a
                // treeviewContent. The other items inherit the menu's DataContext, which is the
                // TreeViewItem.
                menuitem_disconnect.DataContext = content;
                menuitem_disconnect.Click += new RoutedEventHandler(menuitem_disconnect_Click);
                cm.Items.Add(menuitem_disconnect);

                // Resolves the generated container for the clicked row so that the menu opens on
                // the row itself and its DataContext is that container.
                TreeViewItem selectedItem = tvDevice.ItemContainerGenerator.ContainerFromItem(content) as TreeViewItem;
                cm.DataContext = selectedItem;
                selectedItem.ContextMenu = cm;
            }
        }

        /// <summary>
        /// While the menu is open, shows the second child of the item template's root Grid. This
        /// relies on the template having a Grid with at least two children as its first visual
        /// child.
        /// </summary>
        private void tvDevice_contextMenuOpened(object sender, RoutedEventArgs e)
        {
            var treeItem = (sender as FrameworkElement).DataContext as TreeViewItem;

            if (treeItem != null)
            {
                var gc = VisualTreeHelper.GetChild(treeItem, 0) as Grid;
                gc.Children[1].Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Hides that child again when the menu closes. If Rename was chosen on a device row, this
        /// also starts in-place editing once the menu has gone.
        /// </summary>
        private void tvDevice_contextMenuClosed(object sender, RoutedEventArgs e)
        {
            var treeItem = (sender as FrameworkElement).DataContext as TreeViewItem;

            if (treeItem != null)
            {
                var gc = VisualTreeHelper.GetChild(treeItem, 0) as Grid;
                gc.Children[1].Visibility = Visibility.Hidden;

                // menuitem_rename_Click has set _isEditingDevice before the menu closes. The edit
                // box is found by walking the template: root Grid, its first StackPanel, that
                // panel's second child (a ContentPresenter), the presenter's StackPanel, and its
                // first child. The flag is not cleared here.
                if (treeItem.Name != "tvDevice" && _isEditingDevice == true)
                {
                        var cp = (gc.Children[0] as StackPanel).Children[1] as ContentPresenter;
                        var _stackpanel = VisualTreeHelper.GetChild(cp, 0) as StackPanel;
                        var _editbox = _stackpanel.Children[0] as Treeview_Device_EditBox;
                        var _treeviewContent = treeItem.DataContext as treeviewContent;
                        // Editing is started only if not already under way, so closing the menu
                        // twice does not restart it with the same device and settings.
                        if (!_editbox.IsEditing)
                        {
                            _editbox.StartEditing(true, _treeviewContent.MyDeviceInfo, msg.GeneralSetting);
                        }
                  
                }
                
            }
        }

        /// <summary>
        /// Only sets the flag. The edit box itself is opened in tvDevice_contextMenuClosed after
        /// the menu has closed.
        /// </summary>
        private void menuitem_rename_Click(object sender, RoutedEventArgs e)
        {
            var treeItem = (sender as FrameworkElement).DataContext as TreeViewItem;

            if (treeItem != null)
            {
                _isEditingDevice = true;
            }
        }

        /// <summary>
        /// Sends the disconnect request, then marks the local DeviceInfo as not connected and not
        /// transmitting so the UI changes at once. The list page is refreshed only when it is the
        /// page shown in gridRightContent.
        /// </summary>
        private void menuitem_disconnect_Click(object sender, RoutedEventArgs e)
        {
            treeviewContent content = (sender as FrameworkElement).DataContext as treeviewContent;
            DeviceInfo info = content.MyDeviceInfo;
            DFTM.Instance.SendMsg(SettingMsg.MSG_DISCONNECT_DEVICE, info.DeviceID);
            info.IsConnect = false;
            info.IsTransmit = false;
            if ((gridRightContent.Child as UserControl).Name == "DeviceList")
            {
                deviceListPage.RefreshList(info);
                deviceListPage.HeaderText();
            }
        }
        #endregion

        #region 語言
        /// <summary>
        /// Looks up the "Languages" ObjectDataProvider once and keeps it in m_provider.
        /// setMenuitemSetting calls Refresh on it after changing Properties.Resources.Culture, so
        /// bindings that go through it pick up the new language.
        /// </summary>
        public static ObjectDataProvider ResourceProvider
        {
            get
            {
                if (m_provider == null)
                {
                    m_provider = (ObjectDataProvider)Application.Current.FindResource("Languages");
                }
                return m_provider;
            }
        }
        #endregion

        #region 設定設定選項選單
        /// <summary>
        /// Turns a GeneralSetting into check marks, group by group: uncheck the remembered item,
        /// choose the item for the stored value, check it and remember it. It sends a setting back
        /// only when the language code is unknown, and it also applies the culture.
        /// </summary>
        public void setMenuitemSetting(GeneralSetting ge)
        {
            #region 設定重複播放
            if (repeatCheckedItem != null)
            {
                repeatCheckedItem.IsChecked = false;
            }
            // ChannelRepeat true checks RepeatAll and false checks RepeatChannel. MenuItem_Repeat
            // uses the same mapping in reverse.
            if (ge.ChannelRepeat)
            {
                repeatCheckedItem = menuitem_RepeatAll;
            }
            else
            {
                repeatCheckedItem = menuitem_RepeatChannel;
            }
            repeatCheckedItem.IsChecked = true;
            #endregion 
	            
            #region  設定圖片間隔時間
            if (timeCheckedItem != null)
            {
                timeCheckedItem.IsChecked = false;
            }
            // Values in seconds are matched exactly: 5, 10, 30, 60, 600 (10×60), 3600 and 86400
            // (24×3600). Any other value leaves timeCheckedItem on the previously remembered item,
            // which is then checked again below.
            switch (ge.ImageInterval)
            {
                case 5:
                    timeCheckedItem = menuitem_FiveSec; break;
                case 10:
                    timeCheckedItem = menuitem_TenSec; break;
                case 30:
                    timeCheckedItem = menuitem_ThirtySec; break;
                case 60:
                    timeCheckedItem = menuitem_OneMin; break;
                case 600:
                    timeCheckedItem = menuitem_tenMin; break;
                case 3600:
                    timeCheckedItem = menuitem_OneHr; break;
                case 86400:
                    timeCheckedItem = menuitem_OneDay; break;
            }
            if (timeCheckedItem != null)
            {
                timeCheckedItem.IsChecked = true;
            }

            #endregion       

            #region 設定備份間隔時間
            if (channelTimerCheckedItem != null)
            {
                channelTimerCheckedItem.IsChecked = false;
            }

            // Values 0, 1, 5, 10 and 30 pick their item. Any other value checks Off without
            // changing ge.ChannelInterval.
            switch (ge.ChannelInterval)
            {
                case 0: channelTimerCheckedItem = menuitem_ChannelTimer_Off; break;
                case 1: channelTimerCheckedItem = menuitem_ChannelTimer_OneMin; break;
                case 5: channelTimerCheckedItem = menuitem_ChannelTimer_FiveMin; break;
                case 10: channelTimerCheckedItem = menuitem_ChannelTimer_TenMin; break;
                case 30: channelTimerCheckedItem = menuitem_ChannelTimer_ThirtyMin; break;
                default: channelTimerCheckedItem = menuitem_ChannelTimer_Off; break;
            }
            Console.WriteLine("Channel Timer" + ge.ChannelInterval);
            if (channelTimerCheckedItem != null)
            {
                channelTimerCheckedItem.IsChecked = true;
            }
            #endregion

            #region 設定切換效果
            if (transitionsCheckedItem != null)
            {
                transitionsCheckedItem.IsChecked = false;
            }

            // Effect is used directly as an index into the Transitions submenu.
            // Menuitem_Transitions_Click stores the container index, so the two stay in step as
            // long as the item order does not change.
            transitionsCheckedItem = menuitem_Transitions.Items[ge.Effect] as MenuItem;
            transitionsCheckedItem.IsChecked = true;
            #endregion

            #region 設定自動旋轉,
            // AutoRotate is kept as a string. Only "1" checks the item, so "0", null or any other
            // text leaves it unchecked.
            if (ge.AutoRotate == "1")
            {
                menuitem_autoRotate.IsChecked = true;
            }
            else
            {
                menuitem_autoRotate.IsChecked = false;
            }
            #endregion

            #region 設定模式
            // Mode is not part of GeneralSetting here. The first mode item is checked only when no
            // mode has been chosen yet, and later changes come through MenuItem_Mode or
            // setMenuitemMode.
            if (modeCheckedItem == null)
            {
                menuitem_mode01.IsChecked = true;
                modeCheckedItem = menuitem_mode01;
            }
            #endregion

            #region 設定Zoom
            if (zoomCheckedItem != null)
            {
                zoomCheckedItem.IsChecked = false;
            }

            // "2" disables zoom, "1" enables it and "0" enables fill screen. Any other string
            // keeps and re-checks the previously remembered item.
            switch (ge.ZoomStatus)
            {
                case "2":
                    zoomCheckedItem = menuitem_disableZoom;
                    break;
                case "1":
                    zoomCheckedItem = menuitem_enableZoom;
                    break;
                case "0":
                    zoomCheckedItem = menuitem_enableZoomFillScreen;
                    break;
            }
            if (zoomCheckedItem != null)
{
    zoomCheckedItem.IsChecked = true;
}
#endregion 

            #region 設定是否顯示時間
            menuitem_ShowDateTime.IsChecked = ge.ShowDateTime;

            #endregion 是否顯示時間

            #region 設定語系
            if (null != languageCheckedItem)
                languageCheckedItem.IsChecked = false;

            // A missing language becomes "en" only in this object and is not sent. An unknown code
            // such as "fr" is also replaced with "en", but that change is saved through
            // MSG_SET_GENERAL_SETTING.
            if (ge.Language == null || ge.Language == "")
            {
                languageCheckedItem = menuitem_enus;
                ge.Language = "en";
            }
            else
            {
                switch (ge.Language)
                {
                    case "en":
                        languageCheckedItem = menuitem_enus;
                        break;
                    case "zh-TW":
                        languageCheckedItem = menuitem_zhtw;
                        break;
                    default:
                        languageCheckedItem = menuitem_enus;
                        ge.Language = "en";
                        DFTM.Instance.SendMsg(SettingMsg.MSG_SET_GENERAL_SETTING, ge);
                        break;
                }
            }
             {
            // The culture must be set before ResourceProvider.Refresh and NowPlayingText run, or
            // they would still show the old language's text.
            Properties.Resources.Culture = new System.Globalization.CultureInfo(ge.Language);
            ResourceProvider.Refresh();
            NowPlayingText();
            languageCheckedItem.IsChecked = true;
             }
            // The date and time formats are stored as menu index strings and are applied last.
            // Both setters also write the value back into msg.GeneralSetting.
            SetMenuitemDateFormate(ge.DateFormat);
            SetMenuitemTimeFormate(ge.TimeFormat);
            #endregion 
        }
        #endregion 

        #region 動態設定選項選單
        /// <summary>
        /// Recomputes which File menu items are enabled each time the menu opens. The
        /// selection-based items depend on which page is shown, and on other pages they keep their
        /// last state. Sync needs at least one device row and one gallery entry. Export needs at
        /// least one channel or channel tree item.
        /// </summary>
        private void MenuItem_File_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            switch ((gridRightContent.Child as UserControl).Name)
            {
                case "LiveChannels":
                    menuitem_ImportSelectedChannels.IsEnabled = (ChannelsPage.listContent.SelectedItems.Count > 0);
                    break;
                case "MyGallery":
                    menuitem_UpdateSelectedGallery.IsEnabled = (PhotoLibraryPage.lvPhotoLibrary.SelectedItems.Count > 0);
                    break;
            }

            menuitem_ImportAllChannels.IsEnabled = (msg.ChannelChCollection.Count > 0);

            if (tvDevice.Items.Count != 0 && msg.PhotoLibraryChCollection.Count != 0)
            {
                menuitem_Sync.IsEnabled = true;
            }
            else
            {
                menuitem_Sync.IsEnabled = false;
            }

            if (msg.ChannelChCollection.Count != 0 || tvChannels.Items.Count > 0)
                menuitem_File_Export.IsEnabled = true;
            else
                menuitem_File_Export.IsEnabled = false;
        }

        //不同畫面捷徑
        private void menuitem_ImportSelectedChannels_Click(object sender, RoutedEventArgs e)
        {
            // Only selected channels whose plugin exists are downloaded. msg.aChannel is read
            // right after the single-channel request, so the download is sent with whatever that
            // field holds when SendMsg returns.
            for (int i = 0; i < ChannelsPage.listContent.SelectedItems.Count; i++)
            {
                listviewContent content = ChannelsPage.listContent.SelectedItems[i] as listviewContent;

                //檢查Plugin是否存在
                if (content.IsPluginExist)
                {
                    DFTM.Instance.SendMsg(SettingMsg.MSG_GET_SINGLE_CHANNEL_INFO, content.SChInfo);
                    ChannelInfo ch = msg.aChannel;
                    DFTM.Instance.SendMsg(UIActionMsg.MSG_DOWNLOAD_CHANNEL, ch);
                    // The GUID is added only once, so importing the same channel twice does not
                    // add a duplicate to the downloading list.
                    if (!msg.DownloadingChannelGUID.Contains(content.SChInfo.CHGUID))
                    {
                        msg.DownloadingChannelGUID.Add(content.SChInfo.CHGUID);
                    }
                }
            }
            // The count also includes downloads started earlier, so channel info is refreshed and
            // the downloading state is shown whenever any download is pending, not only new ones.
            if (msg.DownloadingChannelGUID.Count > 0)
            {
                DFTM.Instance.SendMsg(SettingMsg.MSG_GET_CHANNEL_INFO, null);
                tvPhotoLibrary_DisplayDownloading();
                tvPhotoLibrary_Hearder_DisplayDownloading();
            }
        }

        /// <summary>
        /// Same flow as the selected-channel import, but over every channel. Here a channel needs a
        /// non-null PluginGUID that is a key in msg.PluginList.
        /// </summary>
        private void menuitem_ImportAllChannels_Click(object sender, RoutedEventArgs e)
        {
            SimplifyChannelInfoCollection source = msg.ChannelChCollection;
            for (int i = 0; i < source.Count; i++)
            {
                //檢查Plugin是否存在
                if (source[i].PluginGUID != null && msg.PluginList.ContainsKey(source[i].PluginGUID))
                {
                    DFTM.Instance.SendMsg(SettingMsg.MSG_GET_SINGLE_CHANNEL_INFO, source[i]);
                    ChannelInfo ch = msg.aChannel;
                    DFTM.Instance.SendMsg(UIActionMsg.MSG_DOWNLOAD_CHANNEL, ch);
                    if (!msg.DownloadingChannelGUID.Contains(source[i].CHGUID))
                    {
                        msg.DownloadingChannelGUID.Add(source[i].CHGUID);
                    }
                }
            }
            if (msg.DownloadingChannelGUID.Count > 0)
            {
                DFTM.Instance.SendMsg(SettingMsg.MSG_GET_CHANNEL_INFO, null);
                tvPhotoLibrary_DisplayDownloading();
                tvPhotoLibrary_Hearder_DisplayDownloading();
            }
        }

        /// <summary>
        /// Owner makes the dialog appear in OwnedWindows, where the next two methods look for it by
        /// the name "ImportFileWindow". ShowDialog blocks until it closes.
        /// </summary>
        private void menuitem_ImportFile_Click(object sender, RoutedEventArgs e)
        {
            ImportWindow importfile = new ImportWindow(msg.GeneralSetting, msg.ChannelChCollection);
            importfile.Owner = this;
            importfile.Tag = this;
            importfile.ShowDialog();
        }

        /// <summary>
        /// Receives a file path and expands it to a full path. If this window owns any windows, the
        /// path is sent on only when one of them is named "ImportFileWindow"; otherwise it is
        /// ignored. With no owned windows, a ".esgm" extension (matched with exact case) opens the
        /// import dialog with gridMacFileError shown instead of sending the path. Any other path
        /// goes out as MSG_IMPORT_FILEPATH.
        /// </summary>
        public void menuitem_ImportFile_SendPathtoControlCenter(string path)
        {
            path = Path.GetFullPath(path);
            if (OwnedWindows.Count > 0)
            {
                bool flag = false;
                foreach (Window win in OwnedWindows)
                {
                    if (win.Name == "ImportFileWindow")
                    {
                        flag = true;
                        break ;
                    }
                }
                if (!flag)  return;
            }
            else if (Path.GetExtension(path) == ".esgm")
            {
                ImportWindow importfile = new ImportWindow(msg.GeneralSetting, msg.ChannelChCollection);
                importfile.Owner = this;
                importfile.Tag = this;
                importfile.gridMacFileError.Visibility = System.Windows.Visibility.Visible;
                importfile.ShowDialog();
                return;
            }
            DFTM.Instance.SendMsg(UIActionMsg.MSG_IMPORT_FILEPATH, path);
        }

        /// <summary>
        /// While no language is set, the import info is only stored in _importInfo. Otherwise it
        /// goes to the first owned window named "ImportFileWindow", or, when no window is owned, to
        /// a new import dialog that starts in importing mode. If windows are owned but none is the
        /// import window, the info is not used.
        /// </summary>
        private void menuitem_ImportFile_OpenDialog(Hashtable info)
        {
            if (msg.GeneralSetting.Language == null || msg.GeneralSetting.Language == "")
            {
                _importInfo = info;
            }
            else
            {
                if (OwnedWindows.Count != 0)
                {
                    foreach (var item in OwnedWindows)
                    {
                        if ((item as Window).Name == "ImportFileWindow")
                        {
                            (item as ImportWindow).SetImportInfo(info);
                            break;
                        }
                    }
                }
                else
                {
                    ImportWindow importfile = new ImportWindow(msg.GeneralSetting, msg.ChannelChCollection);
                    importfile.Owner = this;
                    importfile.Tag = this;
                    importfile.SetImportInfo(info);
                    importfile.ImportingFile(true);
                    importfile.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Opens the export dialog modally over the channel collection and the playlists from the
        /// current settings.
        /// </summary>
        private void menuitem_ExportFile_Click(object sender, RoutedEventArgs e)
        {
            ExportWindow exportfile = new ExportWindow(msg.ChannelChCollection, msg.GeneralSetting.PlaylistCollection);
            exportfile.Owner = this;
            exportfile.Tag = this;
            exportfile.ShowDialog();
        }

        /// <summary>
        /// Repeat is a pair of mutually exclusive items. The clicked item's name sets
        /// ChannelRepeat, the setting is saved and sent, and then it is pushed to an open player.
        /// </summary>
        private void MenuItem_Repeat(object sender, RoutedEventArgs e)
        {
            if (repeatCheckedItem != null)
            {
                repeatCheckedItem.IsChecked = false;
            }

            repeatCheckedItem = (MenuItem)sender;
            repeatCheckedItem.IsChecked = true;

            GeneralSetting gs = msg.GeneralSetting;
            switch (repeatCheckedItem.Name)
            {
                case "menuitem_RepeatChannel":
                    gs.ChannelRepeat = false; break;
                case "menuitem_RepeatAll":
                    gs.ChannelRepeat = true; break;
            }

            msg.GeneralSetting = gs;
            DFTM.Instance.SendMsg(SettingMsg.MSG_SET_GENERAL_SETTING, gs);
            if (player != null)
            {
                player.PlayerGeneralSetting = gs;
            }
        }

        #region 備份相關

        /// <summary>
        /// Maps the item name to ChannelInterval (0, 1, 5, 10 or 30) and saves it. Unlike the other
        /// handlers, it does not notify the player.
        /// </summary>
        private void Menuitem_ChannelTimer(object sender, RoutedEventArgs e)
        {
            if (channelTimerCheckedItem != null)
            {
                channelTimerCheckedItem.IsChecked = false;
            }


            channelTimerCheckedItem = sender as MenuItem;
            channelTimerCheckedItem.IsChecked = true;

            GeneralSetting ge = msg.GeneralSetting;

            switch (channelTimerCheckedItem.Name)
            {
                case "menuitem_ChannelTimer_Off":
                    ge.ChannelInterval = 0; break;
                case "menuitem_ChannelTimer_OneMin":
                    ge.ChannelInterval = 1; break;
                case "menuitem_ChannelTimer_FiveMin":
                    ge.ChannelInterval = 5; break;
                case "menuitem_ChannelTimer_TenMin":
                    ge.ChannelInterval = 10; break;
                case "menuitem_ChannelTimer_ThirtyMin":
                    ge.ChannelInterval = 30; break;
            }

            msg.GeneralSetting = ge;
            DFTM.Instance.SendMsg(SettingMsg.MSG_SET_GENERAL_SETTING, ge);
        }
        #endregion

        #region 圖片切換時間

        /// <summary>
        /// Maps the item name to seconds, for example menuitem_OneHr gives 3600. The setting is
        /// sent before it is stored back into msg; an open player then gets the stored settings.
        /// </summary>
        private void MenuItem_TimePerSlide(object sender, RoutedEventArgs e)
        {
            if (timeCheckedItem != null)
            {
                timeCheckedItem.IsChecked = false;
            }

            timeCheckedItem = (MenuItem)sender;
            timeCheckedItem.IsChecked = true;

            GeneralSetting ge = msg.GeneralSetting;
            switch (timeCheckedItem.Name)
            {
                case "menuitem_ThreeSec":
                    ge.ImageInterval = 3; break;
                case "menuitem_FiveSec":
                    ge.ImageInterval = 5; break;
                case "menuitem_TenSec":
                    ge.ImageInterval = 10; break;
                case "menuitem_ThirtySec":
                    ge.ImageInterval = 30; break;
                case "menuitem_OneMin":
                    ge.ImageInterval = 60; break;
                case "menuitem_tenMin":
                    ge.ImageInterval = 600; break;
                case "menuitem_OneHr":
                    ge.ImageInterval = 3600; break;
                case "menuitem_OneDay":
                    ge.ImageInterval = 86400; break;
            }

            DFTM.Instance.SendMsg(SettingMsg.MSG_SET_GENERAL_SETTING, ge);
            msg.GeneralSetting = ge;

            if (player != null)
            {
                player.PlayerGeneralSetting = msg.GeneralSetting;
            }
        }
        #endregion

        #region 模式

        /// <summary>
        /// The mode is not saved in GeneralSetting. The item name gives an index from 1 to 4 (0 if
        /// no name matches), which goes to the player and to MGS_CHANGE_MODE_API.
        /// </summary>
        private void MenuItem_Mode(object sender, RoutedEventArgs e)
        {
            if (modeCheckedItem != null)
            {
                modeCheckedItem.IsChecked = false;
            }
            modeCheckedItem = (MenuItem)sender;
            modeCheckedItem.IsChecked = true;
            int modeindex = 0;
            switch (modeCheckedItem.Name)
            {
                case "menuitem_mode01":
                    modeindex = 1; break;
                case "menuitem_mode02":
                    modeindex = 2; break;
                case "menuitem_mode03":
                    modeindex = 3; break;
                case "menuitem_mode04":
                    modeindex = 4; break;
            }


            if (player != null)
            {
                player.setCurrentMode(modeindex);
            }

           
            DFTM.Instance.SendMsg(UIActionMsg.MGS_CHANGE_MODE_API, modeindex);
        }

        /// <summary>
        /// Sets the mode check mark from an incoming value without sending anything back. The
        /// object must be a boxed int. An index outside 1–4 checks mode01, but the player still
        /// receives the raw index.
        /// </summary>
        public void setMenuitemMode(object o)
        {
            int modeindex = (int)o;
            if (modeCheckedItem != null)
            {
                modeCheckedItem.IsChecked = false;
            }

            switch (modeindex)
            {
                case 1:
                    modeCheckedItem = menuitem_mode01; break;
                case 2:
                    modeCheckedItem = menuitem_mode02; break;
                case 3:
                    modeCheckedItem = menuitem_mode03; break;
                case 4:
                    modeCheckedItem = menuitem_mode04; break;
                default:
                    modeCheckedItem = menuitem_mode01; break;
            }
            modeCheckedItem.IsChecked = true;

            if (player != null)
            {
                player.setCurrentMode(modeindex);
            }
        }
        #endregion

        #region 縮放

        /// <summary>
        /// Reverse of the zoom mapping in setMenuitemSetting: disable gives "2", enable gives "1"
        /// and fill screen gives "0".
        /// </summary>
        private void MenuItem_Zoom(object sender, RoutedEventArgs e)
        {
            if (zoomCheckedItem != null)
            {
                zoomCheckedItem.IsChecked = false;
            }
            zoomCheckedItem = sender as MenuItem;
            zoomCheckedItem.IsChecked = true;

            GeneralSetting ge = msg.GeneralSetting;

            switch (zoomCheckedItem.Name)
            {
                case "menuitem_disableZoom":
                    ge.ZoomStatus = "2";
                    break;
                case "menuitem_enableZoom":
                    ge.ZoomStatus = "1";
                    break;
                case "menuitem_enableZoomFillScreen":
                    ge.ZoomStatus = "0";
                    break;
            }

            msg.GeneralSetting = ge;
            DFTM.Instance.SendMsg(SettingMsg.MSG_SET_GENERAL_SETTING, ge);
            if (player != null)
            {
                player.PlayerGeneralSetting = ge;
            }
        }
        #endregion

        #region 自動旋轉

        /// <summary>
        /// Reads the item's checked state as it is at Click time and stores it as "1" or "0". The
        /// player's own auto-rotate item is set to match, rather than being sent the settings.
        /// </summary>
        private void MenuItem_AutoRatate(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;

            GeneralSetting ge = msg.GeneralSetting;
            if ((bool)item.IsChecked)
            {
                ge.AutoRotate = "1";
            }
            else
            {
                ge.AutoRotate = "0";
            }

            msg.GeneralSetting = ge;
            DFTM.Instance.SendMsg(SettingMsg.MSG_SET_GENERAL_SETTING, ge);
            if (player != null)
            {
                player.menuitem_AutoRotate.IsChecked = menuitem_autoRotate.IsChecked;
            }
        }
        #endregion

        #region 顯示時間

        /// <summary>
        /// Reads menuitem_ShowDateTime directly, not the sender, saves the flag, and pushes the
        /// settings to an open player.
        /// </summary>
        private void MenuItem_DateTime(object sender, RoutedEventArgs e)
        {
            GeneralSetting ge = msg.GeneralSetting;
            ge.ShowDateTime = (bool)menuitem_ShowDateTime.IsChecked;
            msg.GeneralSetting = ge;
            DFTM.Instance.SendMsg(SettingMsg.MSG_SET_GENERAL_SETTING, ge);
            if (player != null)
            {
                player.PlayerGeneralSetting = msg.GeneralSetting;
            }
        }

        #endregion 

        #region 切換效果列表

        /// <summary>
        /// The position of the clicked item in the Transitions submenu becomes Effect, for example
        /// the third item stores 2. setMenuitemSetting reads it back by the same index, and the
        /// player gets the index directly.
        /// </summary>
        private void Menuitem_Transitions_Click(object sender, RoutedEventArgs e)
        {
            if (transitionsCheckedItem != null)
            {
                transitionsCheckedItem.IsChecked = false;
            }

            transitionsCheckedItem = sender as MenuItem;
            transitionsCheckedItem.IsChecked = true;

            int index = menuitem_Transitions.ItemContainerGenerator.IndexFromContainer(transitionsCheckedItem);

            GeneralSetting ge = msg.GeneralSetting;
            ge.Effect = index;
            DFTM.Instance.SendMsg(SettingMsg.MSG_SET_GENERAL_SETTING, ge);
            if (player != null)
            {
                player.SetTransitionsItems(index);
            }
        }

        #endregion

        #region PlayerWindow時間格式

        /// <summary>
        /// The date format is stored as the clicked item's index in string form, for example the
        /// second item gives "1". The player is updated before the setting is sent.
        /// </summary>
        private void Menuitem_DateFormate_Click(object sender, RoutedEventArgs e)
        {
            if (dateFormateCheckedItem != null)
            {
                dateFormateCheckedItem.IsChecked = false;
            }

            dateFormateCheckedItem = sender as MenuItem;
            dateFormateCheckedItem.IsChecked = true;

            GeneralSetting ge = msg.GeneralSetting;
            ge.DateFormat = menuitem_dateFormate.ItemContainerGenerator.IndexFromContainer(dateFormateCheckedItem).ToString();
            if (player != null)
            {
                player.SetMenuitemDateFormat(ge.DateFormat);
            }
            DFTM.Instance.SendMsg(SettingMsg.MSG_SET_GENERAL_SETTING, ge);
        }

        /// <summary>
        /// Parses the stored index. Text that does not parse leaves index 0, so "abc" checks the
        /// first item, yet "abc" is still written into msg.GeneralSetting.DateFormat.
        /// </summary>
        public void SetMenuitemDateFormate(string type)
        {
            int index = 0;
            int.TryParse(type, out index);
            if (dateFormateCheckedItem != null)
            {
                dateFormateCheckedItem.IsChecked = false;
            }

            dateFormateCheckedItem = menuitem_dateFormate.Items[index] as MenuItem;
            dateFormateCheckedItem.IsChecked = true;
            msg.GeneralSetting.DateFormat = type;
        }

        #endregion

        #region PlayerWindow時間格式
        /// <summary>
        /// Same index-as-string scheme as the date format, using the time format submenu and the
        /// player's time format setter.
        /// </summary>
        private void Menuitem_TimeFormate_Click(object sender, RoutedEventArgs e)
        {
            if (timeFormateCheckedItem != null)
            {
                timeFormateCheckedItem.IsChecked = false;
            }

            timeFormateCheckedItem = sender as MenuItem;
            timeFormateCheckedItem.IsChecked = true;

            GeneralSetting ge = msg.GeneralSetting;
            ge.TimeFormat = menuitem_timeFormate.ItemContainerGenerator.IndexFromContainer(timeFormateCheckedItem).ToString();
            if (player != null)
            {
                player.SetMenuitemTimeFormat(ge.TimeFormat);
            }
            DFTM.Instance.SendMsg(SettingMsg.MSG_SET_GENERAL_SETTING, ge);
        }

        /// <summary>
        /// Same parsing rule as SetMenuitemDateFormate: text that does not parse checks the first
        /// item, while the raw string is still stored in TimeFormat.
        /// </summary>
        public void SetMenuitemTimeFormate(string type)
        {
            int index = 0;
            int.TryParse(type, out index);
            if (timeFormateCheckedItem != null)
            {
                timeFormateCheckedItem.IsChecked = false;
            }

            timeFormateCheckedItem = menuitem_timeFormate.Items[index] as MenuItem;
            timeFormateCheckedItem.IsChecked = true;
            msg.GeneralSetting.TimeFormat = type;
        }
        #endregion

        #region 移動到Player
       
        /// <summary>
        /// Menu shortcut that opens the player window.
        /// </summary>
        private void MenuItem_OpenPlayer(object sender, RoutedEventArgs e)
        {
            PlayerWindowOpen();
        }

        /// <summary>
        /// The flag is set before the device list is requested, so that AddDeviceItem treats a
        /// device arriving from this request as a pairing the user started. The dialog is stored in
        /// searchDeviceWindow so AddDeviceItem can close it, and ShowDialog blocks until it does or
        /// the user closes it.
        /// </summary>
        private void MenuItem_PairDevice(object sender, RoutedEventArgs e)
        {
            _searchDeviceResult = true;
            DFTM.Instance.SendMsg(SettingMsg.MSG_GET_DEVICE_LIST, null);
            var search = new SearchDeviceWindow();
            search.Tag = this;
            search.Owner = this;
            search.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            search.textWaitingTitle.Text = Properties.Resources.SearchDeviceWindow_TextBlock_Title;
            searchDeviceWindow = search;
            search.ShowDialog();

        }
        #endregion

        #endregion

        #endregion
    }
}
