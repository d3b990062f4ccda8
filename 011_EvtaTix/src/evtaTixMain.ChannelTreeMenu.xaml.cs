/*
 * Drives the main window's left tree menu. Selecting a node swaps the page shown in
 * gridRightContent, and right-clicking the live-channel tree builds a context menu for playing,
 * adding, renaming, removing or deleting channel groups. The three root nodes are told apart by
 * their TreeViewItem name, and child nodes by the Position of their bound treeviewContent. If the
 * new value is neither, the previous selection decides. Every handler reads and writes the shared
 * msg object and sends changes through DFTM.Instance.SendMsg, reading replies from msg fields such
 * as aChannel and PhotoLibraryAlbums right after each send. The two AddPhotoLibraryAlbums
 * overloads fill the album children of the photo-library channel nodes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Media;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DigitalFrame.MessageDefine;
using DigitalFrame.StructureDefine;
using DigitalFrame.TerminalManager;
using EvtaTix.Properties;
using EvtaTix;

namespace EvtaTix
{
	/// <summary>
	/// evtaTixMain.xaml 的互動邏輯
	/// </summary>
	public partial class evtaTixMain : Window
    {

        #region TreeView LeftMenu Event

        /// <summary>
        /// Root nodes arrive as TreeViewItem objects and child nodes as their bound treeviewContent
        /// data. The first cast that succeeds picks the branch, with TreeViewItem tried first. When
        /// neither succeeds, only e.OldValue is inspected.
        /// </summary>
        private void treeviewLeftMenu_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeViewItem tvi = new TreeViewItem();
            treeviewContent tvc = new treeviewContent();

            // The as casts give null instead of throwing when NewValue is the other kind of node
            // or null, which is what lets the if/else-if chain below choose a branch.
            tvi = e.NewValue as TreeViewItem;
            tvc = e.NewValue as treeviewContent;

            // The photo-library list selection is cleared on every tree selection change, before
            // the right pane is replaced.
            PhotoLibraryPage.lvPhotoLibrary.SelectedItems.Clear();

            if (tvi != null)
            {
                switch (tvi.Name)
                {
                    // The live-channels root gets a brand-new channelsPage bound to the playlist
                    // at index 0, so PlaylistCollection must hold at least one entry. The case
                    // returns instead of breaking, which has the same effect because nothing
                    // follows the switch.
                    case "tvChannels":
                        {
                            //清掉live channels可能有更動
                            channelsPage tmp_Page = new channelsPage();
                            tmp_Page.CurrentSelect_PlaylistInfo = msg.GeneralSetting.PlaylistCollection[0];
                            tmp_Page.AllMsgData = msg;

                            tmp_Page.Tag = this;
                            tmp_Page.LoadChannelList();

                            ChannelsPage = tmp_Page;

                            // This runs after the ChannelsPage field points at the new page, so
                            // whatever it sets up through that field targets the new instance
                            // rather than the discarded one.
                            Re_Init_ListviewDragDrop();
                            gridRightContent.Child = ChannelsPage;

                            // The playing indicator is restored from msg.ChannelInUse once the new
                            // page is in place.
                            ChannelsPage.DisplayPlayingIcon(msg.ChannelInUse);

                            return;
                        }
                    // Unlike the channels page, the photo-library page is one reused instance; it
                    // is given the current msg and reloaded each time the root is selected.
                    case "tvPhotoLibrary":
                        {
                            PhotoLibraryPage.AllMsgData = msg;
                            PhotoLibraryPage.LoadPhotoLibraryPage();

                            gridRightContent.Child = PhotoLibraryPage;

                            break;
                        }
                    case "tvDevice":
                        {
                            // With at least one device node in tvDevice, the list holds a single
                            // row for the first device. Otherwise it holds one row per province
                            // from the settings, each marked as a non-device and carrying
                            // deviceListPage.IsConnecting. Example: no devices and two ProvenceID
                            // tables give two rows, each built from that table's Name and GUID
                            // entries.
                            CustomObservableCollection<listviewContent> List = new CustomObservableCollection<listviewContent>();

                            if (tvDevice.Items.Count != 0)
                            {
                                // Only Items[0] is read; any further device nodes are not listed
                                // here.
                                DeviceInfo dInfo = (tvDevice.Items[0] as treeviewContent).MyDeviceInfo;
                                List.Add(new listviewContent(dInfo.DeviceName, dInfo.DeviceID, null, true, dInfo.IsTransmit, null, msg.IsPlaying));
                            }
                            else
                            {
                                List<Hashtable> provenceID = msg.GeneralSetting.ProvenceID;
                                for (int i = 0; i < provenceID.Count; i++)
                                {
                                    // A table lacking the Name or GUID key, or holding a
                                    // non-string there, yields null, and that null is passed on as
                                    // is.
                                    string provenceName = provenceID[i]["Name"] as string;
                                    string provenceGUID = provenceID[i]["GUID"] as string;
                                    List.Add(new listviewContent(provenceName, provenceGUID, null, false, false, deviceListPage.IsConnecting, msg.IsPlaying));
                                }
                            }

                            deviceListPage.AllMsgData = msg;
                            // The new collection replaces ItemsSource as a whole, and HeaderText
                            // is only called after it is in place.
                            deviceListPage.lvDeviceList.ItemsSource = List;
                            deviceListPage.HeaderText();
                            gridRightContent.Child = deviceListPage;
                            break;
                        }
                    default:
                        break;
                }
            }
            else if (tvc != null)
            {
                // Child nodes are dispatched on Position; any other position leaves the right pane
                // as it was.
                switch (tvc.Position)
                {
                    case TreeviewPosition.LiveChannelGroup:
                        {
                            //clear playlist page and reload
                            channelsPage tmp_Page = new channelsPage();
                            tmp_Page.Tag = this;
                            DigitalFrame.StructureDefine.PlaylistInfoCollection plistInfoCollection = msg.GeneralSetting.PlaylistCollection;
                            foreach (PlaylistInfo pInfo in plistInfoCollection)
                            {
                                if (pInfo.Id == tvc.PlayListInfo.Id)
                                {
                                    tmp_Page.CurrentSelect_PlaylistInfo = pInfo;
                                    break;
                                }
                            }
                            tmp_Page.AllMsgData = msg;
                            tmp_Page.LoadChannelList();

                            ChannelsPage = tmp_Page;
                            Re_Init_ListviewDragDrop();
                            gridRightContent.Child = ChannelsPage;
                        }
                        break;
                    // A new pLibraryChannelPage is built only when the clicked channel's GUID
                    // differs from CacheChannelGUID. Clicking the same channel again reuses the
                    // existing page and only refreshes its header and albums.
                    case TreeviewPosition.MyGalleryChannels:
                        {
                            TreeViewItem currentItem = tvPhotoLibrary.ItemContainerGenerator.ContainerFromItem(tvc) as TreeViewItem;
                            // The node's position among tvPhotoLibrary's containers is only stored
                            // when a new page is built below.
                            int currentIndex = tvPhotoLibrary.ItemContainerGenerator.IndexFromContainer(currentItem);

                            if (PhotoLibraryChannelPage.CacheChannelGUID != tvc.SimChannel.CHGUID)
                            {
                                pLibraryChannelPage tmp_page = new pLibraryChannelPage();

                                tmp_page.Tag = this;
                                tmp_page._channelIndex = currentIndex;

                                // msg.aChannel is read right after this send, so the code relies
                                // on the message handler filling that field before SendMsg
                                // returns.
                                DFTM.Instance.SendMsg(SettingMsg.MSG_GET_SINGLE_CHANNEL_INFO, tvc.SimChannel);

                                tmp_page.Channel = msg.aChannel;
                                tmp_page.AllMsgData = msg;
                                tmp_page.SChannel = tvc.SimChannel;

                                PhotoLibraryChannelPage = tmp_page;
                            }
                            // The header and the album reload run for both the new and the cached
                            // page.
                            PhotoLibraryChannelPage.textHeader.Text = tvc.SimChannel.Name;

                            
                            PhotoLibraryChannelPage.LoadChannelAlbums();

                            gridRightContent.Child = PhotoLibraryChannelPage;
                            break;
                        }
                    case TreeviewPosition.MyGalleryChannelAlbums:
                        {
                            string chGUID = tvc.AlbumChannelInfo.CHGUID;
                            string alGUID = tvc.AlbumInfo.AlbumGUID;

                            // The folder path is DownloadPath, the channel GUID, a backslash and
                            // the album GUID, with no separator added after DownloadPath. Example:
                            // DownloadPath "D:\dl\", channel "c1" and album "a1" give
                            // "D:\dl\c1\a1". If that folder is missing, no page is built and the
                            // right pane stays unchanged.
                            string Albumpath = msg.GeneralSetting.DownloadPath + chGUID + @"\" + alGUID;
                            if (System.IO.Directory.Exists(Albumpath))
                            {
                                pLibraryAlbumPage libpage = new pLibraryAlbumPage();

                                libpage.Tag = this;
                                libpage.AllMsgData = msg;
                                libpage.Channel = tvc.AlbumChannelInfo;
                                libpage.CurrentAlbumInfo = tvc.AlbumInfo;

                                // The breadcrumb joins the channel name and album title with " \
                                // ".
                                libpage.tbSelectePath.Text = tvc.AlbumChannelInfo.Name + " \\ " + tvc.AlbumInfo.Title;
                                // UpdateLayout forces a synchronous layout pass on the new page
                                // before AlbumPath is assigned and the page is shown.
                                libpage.UpdateLayout();

                                libpage.AlbumPath = Albumpath;
                                gridRightContent.Child = libpage;
                            }
                            break;
                        }
                    case TreeviewPosition.DeviceProvence:
                        {
                            CustomObservableCollection<listviewContent> List = new CustomObservableCollection<listviewContent>();

                            // The device shown is the entry in tvDevice's current ItemsSource with
                            // the same DeviceID as the clicked node. The node's own DeviceInfo is
                            // used only when no entry matches.
                            CustomObservableCollection<treeviewContent> deviceTreeList = tvDevice.ItemsSource as CustomObservableCollection<treeviewContent>;

                            DeviceInfo dInfo = null;
                            if (deviceTreeList.Count > 0)
                            {
                                foreach (treeviewContent tree in deviceTreeList)
                                {
                                    if (tree.MyDeviceInfo.DeviceID == tvc.MyDeviceInfo.DeviceID)
                                    {
                                        dInfo = tree.MyDeviceInfo;
                                        break;
                                    }
                                }
                            }


                            if (dInfo == null)
                            {
                                dInfo = tvc.MyDeviceInfo;
                            }

                            // Rows come only from photo-library channels whose download folder
                            // exists on disk, as filtered by getExistPhotoLibraryChannels. Each
                            // row also takes the window's filecount field.
                            foreach (SimplifyChannelInfo sCh in getExistPhotoLibraryChannels())
                            {
                                List.Add(new listviewContent(sCh, 0, filecount));
                            }

                            devicePage.AllMsgData = msg;
                       
                            devicePage.listbox_Channels.ItemsSource = List;

                            // Sync is enabled only when at least one channel row exists;
                            // Items.Count already reflects the list just assigned.
                            devicePage.buttonSync.IsEnabled = (devicePage.listbox_Channels.Items.Count == 0) ? false : true;
                            devicePage.listbox_Channels.UpdateLayout();

                            //get this provence device name, ipaddress, then device state (online/offline)
                            devicePage.MyDeviceInfo = dInfo;
                            gridRightContent.Child = devicePage;

                            break;
                        }
                    default:
                        break;
                }
            }
            else
            {
                // When the new value is neither kind, for example null, the previous selection
                // decides. If it was an album node, the photo-library channel page for that
                // album's channel is shown again; otherwise nothing changes.
                treeviewContent tree_Content = e.OldValue as treeviewContent;
                if (tree_Content != null)
                {
                    if (tree_Content.Position == TreeviewPosition.MyGalleryChannelAlbums)
                    {
                        // The album's channel node is found by scanning tvPhotoLibrary for a
                        // SimChannel GUID equal to the album's channel GUID. The existing
                        // PhotoLibraryChannelPage is re-pointed at that channel rather than
                        // rebuilt.
                        for (int i = 0; i < tvPhotoLibrary.Items.Count; i++)
                        {
                            treeviewContent tmpContent = tvPhotoLibrary.Items[i] as treeviewContent;
                            if (tmpContent.SimChannel.CHGUID == tree_Content.AlbumChannelInfo.CHGUID)
                            {
                                // only when same channel reserving cache, load
                                PhotoLibraryChannelPage.Channel = tree_Content.AlbumChannelInfo;

                                TreeViewItem currentItem = tvPhotoLibrary.ItemContainerGenerator.ContainerFromItem(tmpContent) as TreeViewItem;
                                int currentIndex = tvPhotoLibrary.ItemContainerGenerator.IndexFromContainer(currentItem);
                                PhotoLibraryChannelPage._channelIndex = currentIndex;

                                PhotoLibraryChannelPage.textHeader.Text = tmpContent.SimChannel.Name;
                                PhotoLibraryChannelPage.SChannel = tmpContent.SimChannel;
                                PhotoLibraryChannelPage.AllMsgData = msg;
                                PhotoLibraryChannelPage.LoadChannelAlbums();
                                gridRightContent.Child = PhotoLibraryChannelPage;

                                // Download progress is pushed onto the reopened page only when
                                // progress entries exist or channels are queued in
                                // UpdateChannelGUID.
                                if (msg.DownloadProgress.Count != 0 || msg.UpdateChannelGUID.Count > 0)
                                {
                                    PhotoLibraryChannelPage.ProgressBarProgress(msg.DownloadProgress);
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Filters msg.PhotoLibraryChCollection down to channels whose DownloadPath\CHGUID folder
        /// exists, keeping their order. The result is a new collection, empty when nothing
        /// qualifies. Example: channels c1 and c2 with only the c1 folder present return just c1.
        /// </summary>
        public SimplifyChannelInfoCollection getExistPhotoLibraryChannels()
		{
			SimplifyChannelInfoCollection chlList = new SimplifyChannelInfoCollection();

			SimplifyChannelInfoCollection originchlList = msg.PhotoLibraryChCollection;
			foreach (SimplifyChannelInfo temchl in originchlList)
			{
				string path = msg.GeneralSetting.DownloadPath + "\\" + temchl.CHGUID;
				DirectoryInfo d = new DirectoryInfo(path);
				if (d.Exists)
				{
					chlList.Add(temchl);
				}

			}
			return chlList;
		}

        private void tvChannels_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The DataContext of the clicked element picks the menu. Anything that is not a
            // treeviewContent gets the root menu; a group node gets the group menu. A new menu is
            // built on every right-click.
            treeviewContent tvc = ((e.OriginalSource as FrameworkElement).DataContext as treeviewContent);
            ContextMenu cm = new ContextMenu();
            // Both menus hook the same Opened and Closed handlers, which read the menu's
            // DataContext as a TreeViewItem. That is why cm.DataContext is set to tvChannels or to
            // the group's container below.
            cm.Opened += new RoutedEventHandler(tvChannels_contextMenuOpened);
            cm.Closed += new RoutedEventHandler(tvChannels_contextMenuClosed);

            if (tvc == null)
            {
                MenuItem item_play = new MenuItem();
                item_play.Header = Properties.Resources.Menuitem_ContextMenu_Play;
                // Root Play plays the playlist at index 0 and needs no DataContext.
                item_play.Click += new RoutedEventHandler(menuitem_Play_LiveChannels);
                cm.Items.Add(item_play);

                Separator seperator = new Separator();
                cm.Items.Add(seperator);

                MenuItem item_AddNewChannel = new MenuItem();
                item_AddNewChannel.Header = Properties.Resources.Menuitem_ContextMenu_AddNewChannel;
                item_AddNewChannel.InputGestureText = null;
                item_AddNewChannel.Command = CustomShortCutCommands.SubcribeChannelCommand;
                // Only the root menu routes its commands to DORMETRO_EyeStage; the group menu
                // leaves CommandTarget unset.
                item_AddNewChannel.CommandTarget = this.DORMETRO_EyeStage;
                cm.Items.Add(item_AddNewChannel);

                MenuItem item_CreateNewGroup = new MenuItem();
                item_CreateNewGroup.Header = Properties.Resources.Menuitem_ContextMenu_CreateNewGroup;
                item_CreateNewGroup.InputGestureText = null;
                item_CreateNewGroup.Command = CustomShortCutCommands.AddGroupCommand;
                item_CreateNewGroup.CommandTarget = this.DORMETRO_EyeStage;
                cm.Items.Add(item_CreateNewGroup);

                cm.DataContext = tvChannels;
                tvChannels.ContextMenu = cm;
            }
            else
            {
                MenuItem item_play = new MenuItem();
                item_play.Header = Properties.Resources.Menuitem_ContextMenu_Play;
                // Group actions carry tvc as their own DataContext, which each click handler casts
                // back to treeviewContent.
                item_play.DataContext = tvc;
                item_play.Click += new RoutedEventHandler(menuitem_Play_LiveChannels_Group);
                cm.Items.Add(item_play);

                Separator seperator = new Separator();
                cm.Items.Add(seperator);



                MenuItem item_AddNewChannel = new MenuItem();
                item_AddNewChannel.Header = Properties.Resources.Menuitem_ContextMenu_AddNewChannel;
                item_AddNewChannel.InputGestureText = null;
                item_AddNewChannel.Command = CustomShortCutCommands.SubcribeChannelCommand;
                cm.Items.Add(item_AddNewChannel);

                seperator = new Separator();
                cm.Items.Add(seperator);

                // Remove drops only the group's playlist; Delete further down also deletes the
                // group's channels.
                MenuItem item_Remove = new MenuItem();
                item_Remove.Header = Properties.Resources.Menuitem_ContextMenu_Remove;
                item_Remove.DataContext = tvc;
                item_Remove.Click += new RoutedEventHandler(menuitem_Remove_Group);
                cm.Items.Add(item_Remove);
                
                MenuItem item_Rename = new MenuItem();
                item_Rename.Header = Properties.Resources.Menuitem_ContextMenu_Rename;
                item_Rename.DataContext = tvc;
                item_Rename.Click += new RoutedEventHandler(menuitem_Rename_Group);
                cm.Items.Add(item_Rename);

                seperator = new Separator();
                cm.Items.Add(seperator);

                MenuItem item_Delete = new MenuItem();
                item_Delete.Header = Properties.Resources.Menuitem_ContextMenu_Delete;
                item_Delete.DataContext = tvc;
                item_Delete.Click += new RoutedEventHandler(menuitem_Delete_Group);
                cm.Items.Add(item_Delete);

                // The group's container is needed both to attach the menu and to give the Opened
                // and Closed handlers a TreeViewItem whose visual template they can reach.
                TreeViewItem groupItem = tvChannels.ItemContainerGenerator.ContainerFromItem(tvc) as TreeViewItem;

                cm.DataContext = groupItem;
                // groupItem is null if the group's container has not been generated, and this line then
                // throws.
                groupItem.ContextMenu = cm;
            }
        }
        /// <summary>
        /// Shows the second child of the item's top template Grid while the menu is open, and the
        /// Closed handler hides it again. Both require the TreeViewItem's first visual child to be
        /// a Grid with at least two children.
        /// </summary>
        private void tvChannels_contextMenuOpened(object sender, RoutedEventArgs e)
        {
            TreeViewItem tvi = (sender as FrameworkElement).DataContext as TreeViewItem;
            if (tvi != null)
            {
                
                Grid cg = System.Windows.Media.VisualTreeHelper.GetChild(tvi, 0) as Grid;
                cg.Children[1].Visibility = Visibility.Visible;
            }

        }
        private void tvChannels_contextMenuClosed(object sender, RoutedEventArgs e)
        {
            // This reads the menu's DataContext as a TreeViewItem and then that item's
            // DataContext; tvc is null when the menu belongs to the tvChannels root.
            treeviewContent tvc = ((sender as FrameworkElement).DataContext as TreeViewItem).DataContext as treeviewContent;
            // If an owned window named Subcribed_Window is open, the group's playlist Id is stored
            // in _addCHPlaylistID. From the root menu, or a group without PlayListInfo, the loop
            // stops without storing anything.
            foreach (Window w in OwnedWindows)
            {
                if (w.Name == "Subcribed_Window")
                {
                    if (tvc == null || tvc.PlayListInfo == null)
                        break;

                    _addCHPlaylistID = tvc.PlayListInfo.Id;
                    break;
                }
            }


            TreeViewItem tvi = ((sender as FrameworkElement).DataContext as TreeViewItem);
            if (tvi != null)
            {
                Grid cg = System.Windows.Media.VisualTreeHelper.GetChild(tvi, 0) as Grid;
                cg.Children[1].Visibility = Visibility.Hidden;

                // For a group item, when _IsEditingGroupName has been set by
                // menuitem_Rename_Group, StartEditing is called again on the group's edit box
                // after the menu closes.
                if (tvi.Name != "tvChannels")
                {
                    if (_IsEditingGroupName == true)
                    {
                        // Child 0 of the grid holds the text box here, as in the rename handler;
                        // both depend on the item template.
                        ContentPresenter cp = ((cg.Children[0] as StackPanel).Children[2] as ContentPresenter);
                        StackPanel sp_text = System.Windows.Media.VisualTreeHelper.GetChild(cp, 0) as StackPanel;
                        Treeview_EditBox tvib = sp_text.Children[0] as Treeview_EditBox;

                        tvib.StartEditing(tvc.PlayListInfo, msg.GeneralSetting.PlaylistCollection);
                    }
                }
            }
        }

        /// <summary>
        /// Plays the root playlist at index 0. It marks the playlist in use, then specifies the
        /// first channel of msg.ChannelChCollection whose GUID the playlist contains, or null when
        /// the playlist is empty. Order follows ChannelChCollection, not Channel_Ids: Channel_Ids
        /// {c3, c1} against [c1, c2, c3] picks c1. If the Ids are non-empty but none match, no
        /// channel message is sent.
        /// </summary>
        private void menuitem_Play_LiveChannels(object sender, RoutedEventArgs e)
        {
            msg.CurrentPlayingPosition = PlayingPosition.Channel;

            PlaylistInfo playlistInfo = msg.GeneralSetting.PlaylistCollection[0];
            DFTM.Instance.SendMsg(UIActionMsg.MSG_SET_PLAYLIST_IN_USE, playlistInfo);

            if (playlistInfo.Channel_Ids.Count == 0)
            {
                DFTM.Instance.SendMsg(UIActionMsg.MSG_SPECIFY_CHANNEL, null);
            }
            else
            {
                foreach (SimplifyChannelInfo sChInfo in msg.ChannelChCollection)
                {
                    if (playlistInfo.Channel_Ids.Contains(sChInfo.CHGUID))
                    {
                        DFTM.Instance.SendMsg(UIActionMsg.MSG_SPECIFY_CHANNEL, sChInfo);
                        break;
                    }
                }
            }

            msg.PlayListInfoInUse = playlistInfo;
            ChannelsPage.CurrentSelect_PlaylistInfo = playlistInfo;
            // ChannelInUse is read after the sends, so the icon reflects whatever the specify
            // message left in msg.
            ChannelsPage.DisplayPlayingIcon(msg.ChannelInUse);

            OnButtonPlayClick();
        }
        /// <summary>
        /// Same steps as root Play, but the playlist is the group node's own PlayListInfo, taken
        /// from the menu item's DataContext rather than looked up by Id in the settings.
        /// </summary>
        private void menuitem_Play_LiveChannels_Group(object sender, RoutedEventArgs e)
        {
            msg.CurrentPlayingPosition = PlayingPosition.Channel;

            treeviewContent tree = (sender as FrameworkElement).DataContext as treeviewContent;
            PlaylistInfo playlistInfo = tree.PlayListInfo;

            DFTM.Instance.SendMsg(UIActionMsg.MSG_SET_PLAYLIST_IN_USE, playlistInfo);

            if (playlistInfo.Channel_Ids.Count == 0)
            {
                DFTM.Instance.SendMsg(UIActionMsg.MSG_SPECIFY_CHANNEL, null);
            }
            else
            {
                foreach (SimplifyChannelInfo sChInfo in msg.ChannelChCollection)
                {
                    if (playlistInfo.Channel_Ids.Contains(sChInfo.CHGUID))
                    {
                        DFTM.Instance.SendMsg(UIActionMsg.MSG_SPECIFY_CHANNEL, sChInfo);
                        break;
                    }
                }
            }

            msg.PlayListInfoInUse = playlistInfo;
            ChannelsPage.CurrentSelect_PlaylistInfo = playlistInfo;
            ChannelsPage.DisplayPlayingIcon(msg.ChannelInUse);

            OnButtonPlayClick();
        }
        /// <summary>
        /// Puts a group's header into edit mode. strRenameGUID records the playlist being renamed,
        /// and the edit box is reached by walking the item template: the Grid, its StackPanel child
        /// 0, that panel's child 2 ContentPresenter, the presenter's StackPanel, then its child 0.
        /// Nothing happens when the container is not generated.
        /// </summary>
        private void menuitem_Rename_Group(object sender, RoutedEventArgs e)
        {
            treeviewContent tc = (sender as FrameworkElement).DataContext as treeviewContent;
            TreeViewItem tvi = tvChannels.ItemContainerGenerator.ContainerFromItem(tc) as TreeViewItem;

            if (tvi != null)
            {
                strRenameGUID = tc.PlayListInfo.Id;

                Grid cg = System.Windows.Media.VisualTreeHelper.GetChild(tvi, 0) as Grid;
                ContentPresenter cp = ((cg.Children[0] as StackPanel).Children[2] as ContentPresenter);
                StackPanel sp_text = System.Windows.Media.VisualTreeHelper.GetChild(cp, 0) as StackPanel;
                Treeview_EditBox tvib = sp_text.Children[0] as Treeview_EditBox;

                PlaylistInfo p_info = (tvi.DataContext as treeviewContent).PlayListInfo;
                tvib.StartEditing(p_info, msg.GeneralSetting.PlaylistCollection);

                // This flag lets the Closed handler call StartEditing again once the menu has
                // closed.
                _IsEditingGroupName = true;
            }
        }
        /// <summary>
        /// Deletes a group together with its channels. After confirmation, it resolves the settings
        /// copy of the playlist by Id, collects the ChannelChCollection entries the playlist lists,
        /// removes the tree node, sends the playlist and channel deletions, asks for channel info
        /// again, and removes those channels from the live-channels page if that page is showing.
        /// </summary>
        private void menuitem_Delete_Group(object sender, RoutedEventArgs e)
        {
            PlaylistInfo pInfo = ((sender as FrameworkElement).DataContext as treeviewContent).PlayListInfo;
            string gName = pInfo.Name;

            // 突然想到, 若超過某個長度, 看不到 msgbox 裡的 [yes][no] 按鈕. 
            if (gName.Length > 25)
                gName = gName.Substring(0, 20) + "...";

            string cp_msg = Properties.Resources.MessageBox_DeleteGroup_Caption;
            string message = Properties.Resources.MessageBox_DeleteGroup_Message + " " + gName + " ?" + "\n\n" + Properties.Resources.MessageBox_DeleteGroup_Message_Delete_Tip;
            MessageBoxResult result = System.Windows.MessageBox.Show(message,
                                                                     cp_msg,
                                                                     MessageBoxButton.YesNo,
                                                                     MessageBoxImage.Exclamation,
                                                                     MessageBoxResult.No);

            // No is also the default result, so only an explicit Yes goes on to delete.
            if (result == MessageBoxResult.No)
            {
                return;
            }

            List<SimplifyChannelInfo> chList = new List<SimplifyChannelInfo>();

            SimplifyChannelInfoCollection chCollection = msg.ChannelChCollection;

            // The settings entry with the same Id replaces the node's PlayListInfo, so Channel_Ids
            // comes from the stored playlist. If no entry matches, the node's copy is kept.
            foreach (PlaylistInfo temp in msg.GeneralSetting.PlaylistCollection)
            {
                if (temp.Id == pInfo.Id)
                {
                    pInfo = temp;
                    break;
                }
            }

            foreach (SimplifyChannelInfo temp in chCollection)
            {
                if (pInfo.Channel_Ids.Contains(temp.CHGUID))
                {
                    chList.Add(temp);
                }
            }
            
            // 表單 ├ 我的群組 
            CustomObservableCollection<treeviewContent> customList = tvChannels.ItemsSource as CustomObservableCollection<treeviewContent>;
            // Breaking right after Remove keeps the foreach from stepping on through a collection
            // it has just changed, which would throw.
            foreach (treeviewContent tc in customList)
            {
                if (tc.PlayListInfo.Id == pInfo.Id)
                {
                    customList.Remove(tc);
                    break;
                }
            }
            
            // 主程式訊息, 移除 setting.xml 資料
            DFTM.Instance.SendMsg(SettingMsg.MSG_DELETE_PLAYLIST, pInfo);
            // The channel objects were collected before the playlist deletion was sent, so this
            // message still gets the group's full channel list.
            DFTM.Instance.SendMsg(SettingMsg.MSG_DELETE_CHANNEL, chList);
            DFTM.Instance.SendMsg(SettingMsg.MSG_GET_CHANNEL_INFO, null);

            // 表單 ├ 直播頻道
            if (((gridRightContent.Child as UserControl).Name == "LiveChannels"))
            {   // 移除在 LiveChannels 裡的 Item
                CustomObservableCollection<listviewContent> List = ChannelsPage.listContent.ItemsSource as CustomObservableCollection<listviewContent>;

                // Matching rows are gathered first and removed in a second loop, so the list is
                // not changed while it is being indexed.
                List<listviewContent> deleteContent = new List<listviewContent>();
                for (int i = 0; i < List.Count; i++)
                {
                    if (pInfo.Channel_Ids.Contains(List[i].SChInfo.CHGUID))
                    {
                        deleteContent.Add(List[i]);
                    }
                }

                foreach (listviewContent item in deleteContent)
                {
                    List.Remove(item);
                }

            }
        }
        /// <summary>
        /// Removes only the group: the tree node and the stored playlist go, but no channel
        /// deletion is sent and the live-channels page is left alone. The node's own PlayListInfo
        /// is sent, not a settings entry looked up by Id.
        /// </summary>
        private void menuitem_Remove_Group(object sender, RoutedEventArgs e)
        {
            treeviewContent tc = ((sender as FrameworkElement).DataContext as treeviewContent);
            PlaylistInfo pInfo = tc.PlayListInfo;
            string gName = pInfo.Name;

            // 突然想到, 若超過某個長度, 看不到 msgbox 裡的 [yes][no] 按鈕. 
            if (gName.Length > 25)
                gName = gName.Substring(0, 20) + "...";

            string cp_msg = Properties.Resources.MessageBox_RemoveGroup_Caption;
            string message = Properties.Resources.MessageBox_Delete_Group_Message + " " + gName + " ?" + "\n\n" + Properties.Resources.MessageBox_RemoveGroup_Message_Remove_Tip;
            MessageBoxResult result = System.Windows.MessageBox.Show(message,
                                                         cp_msg,
                                                         MessageBoxButton.YesNo,
                                                         MessageBoxImage.Exclamation,
                                                         MessageBoxResult.No);

            if (result == MessageBoxResult.No)
            {
                return;
            }

            // 表單 ├ 我的群組
            CustomObservableCollection<treeviewContent> customList = tvChannels.ItemsSource as CustomObservableCollection<treeviewContent>;
            foreach (treeviewContent tmp in customList)
            {
                if (tmp.PlayListInfo.Id == pInfo.Id)
                {
                    customList.Remove(tmp);
                    break;
                }
            }

            // 主程式訊息, 移除 setting.xml 資料
            DFTM.Instance.SendMsg(SettingMsg.MSG_DELETE_PLAYLIST, pInfo);
        }
        #endregion

        private void tvItem_KeyDown(object sender, KeyEventArgs e)
        {
        }
        /// <summary>
        /// For each photo-library channel in order, fetches its full ChannelInfo into msg.aChannel
        /// and requests its albums. It then appends one child node per album in
        /// msg.PhotoLibraryAlbums to the tree node at the same index. Existing children are kept,
        /// unlike in the single-channel overload, so repeated calls add nodes again.
        /// </summary>
        public void AddPhotoLibraryAlbums()
        {
            CustomObservableCollection<treeviewContent> customList = tvPhotoLibrary.ItemsSource as CustomObservableCollection<treeviewContent>;


            for (int channelIndex = 0; channelIndex < msg.PhotoLibraryChCollection.Count; channelIndex++)
            {
                SimplifyChannelInfo tempChannel = msg.PhotoLibraryChCollection[channelIndex];

                DFTM.Instance.SendMsg(SettingMsg.MSG_GET_SINGLE_CHANNEL_INFO, tempChannel);

                ChannelInfo tmpChannel = msg.aChannel;
                Hashtable tmpHash = new Hashtable();
                // The request is a Hashtable with one entry mapping a new random GUID string to
                // the channel. The reply is read from msg.PhotoLibraryAlbums, whose keys are
                // ChannelInfo objects.
                tmpHash.Add(System.Guid.NewGuid().ToString(), tmpChannel);
                DFTM.Instance.SendMsg(UIActionMsg.MSG_GET_ACCOUNT_ALBUM, tmpHash);


                Hashtable ch_Albums = msg.PhotoLibraryAlbums;

                // Every entry of the reply goes under the node at channelIndex, whatever channel
                // its key names.
                foreach (DictionaryEntry de in ch_Albums)
                {
                    ChannelInfo c_info = de.Key as ChannelInfo;
                    // Indexing by de.Key yields the same object as de.Value.
                    AlbumInfoCollection AlbumCollection_Info = ch_Albums[de.Key] as AlbumInfoCollection;
                    foreach (AlbumInfo a in AlbumCollection_Info)
                    {
                        // customList is indexed by channelIndex, so this assumes the tree's item order
                        // and count match msg.PhotoLibraryChCollection one to one; a shorter tree
                        // list throws here.
                        customList[channelIndex].TreeMenu.Add(new treeviewContent("    ", a.Title, c_info, a));
                    }
                }
            }
            // One layout pass runs after all channels are filled, forcing the tree to measure the
            // new children synchronously.
            tvPhotoLibrary.UpdateLayout();
        }

        /// <summary>
        /// Refreshes one channel's albums. The node whose SimChannel GUID equals channel.CHGUID is
        /// cleared and rebuilt from the reply, so repeated calls do not duplicate albums. If no
        /// node matches, the tree is left unchanged.
        /// </summary>
        public void AddPhotoLibraryAlbums(ChannelInfo channel)
        {
            CustomObservableCollection<treeviewContent> customList = tvPhotoLibrary.ItemsSource as CustomObservableCollection<treeviewContent>;
            Hashtable tmpHash = new Hashtable();
            tmpHash.Add(System.Guid.NewGuid().ToString(), channel);
            DFTM.Instance.SendMsg(UIActionMsg.MSG_GET_ACCOUNT_ALBUM, tmpHash);
            Hashtable ch_Albums = msg.PhotoLibraryAlbums;
            foreach (DictionaryEntry de in ch_Albums)
            {
                ChannelInfo c_info = de.Key as ChannelInfo;
                AlbumInfoCollection AlbumCollection_Info = ch_Albums[de.Key] as AlbumInfoCollection;

                // The target node is found by GUID rather than by index, so this overload does not
                // depend on the tree's order matching msg.PhotoLibraryChCollection.
                for (int i = 0; i < customList.Count; i++)
                {
                    if (customList[i].SimChannel.CHGUID == channel.CHGUID)
                    {
                        customList[i].TreeMenu.Clear();
                        foreach (AlbumInfo a in AlbumCollection_Info)
                        {
                            customList[i].TreeMenu.Add(new treeviewContent("    ", a.Title, c_info, a));
                        }
                        break;
                    }
                }
            }

            tvPhotoLibrary.UpdateLayout();
        }
	}
}
