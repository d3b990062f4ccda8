/*
 * Shows the channels of the selected playlist as rows in a GridView list, with album rows that can
 * be expanded under a channel, and offers play, open-URL, download, rename, group, remove and
 * delete actions from buttons, context menus and keys. LoadChannelList keeps the channels named in
 * the playlist's Channel_Ids and adds one row per Background dispatcher step, then marks the
 * playing channel or album through DisplayPlayingIcon. Most actions send setChannel with a row's
 * channel through DFTM.Instance.SendMsg and then read AllMsgData.aChannel as that channel's
 * details, so those two steps must stay in that order. Row widgets such as the play icon, the
 * show-albums toggle and the name edit box are reached by walking each row's visual tree at fixed
 * child indices, so those methods depend on the row template's layout. Album rows are told apart
 * from channel rows by BnVisible being Hidden.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using DigitalFrame.TerminalManager;
using DigitalFrame.StructureDefine;
using DigitalFrame.PluginInterface;

namespace EvtaTix
{
    /// <summary>
    /// channelsPage.xaml 的互動邏輯
    /// </summary>
    public partial class channelsPage : UserControl
    {
        /// <summary>
        /// Screen position of the last right-click on a row, set in
        /// ListViewItem_PreviewMouseRightButtonUp and later passed as "point" to
        /// OpenChannelProperty.
        /// </summary>
        private Point _mousePoint = new Point();
        /// <summary>
        /// Handlers cast Tag to evtaTixMain and read AllMsgData and CurrentSelect_PlaylistInfo, so
        /// all three must be set before the list is loaded or used.
        /// </summary>
        public channelsPage()
        {
            InitializeComponent();
            // Passing true for handledEventsToo lets column-header thumb drags reach
            // Thumb_DragDelta even after the header has already marked the event handled.
            this.listContent.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(Thumb_DragDelta), true);
        }
        

        #region Attribute
        /// <summary>
        /// Shared message center; almost every handler reads or writes it, and several read
        /// aChannel from it right after a setChannel message.
        /// </summary>
        private allMsgCenter _allMsgData;
        /// <summary>
        /// 全程使用的訊息
        /// </summary>
        public allMsgCenter AllMsgData
        {
            get { return _allMsgData; }
            set { _allMsgData = value; }
        }
        /// <summary>
        /// The playlist whose channels this page shows. Its Id "0" is special here: it gets no
        /// remove-from-group entry, and the Delete key deletes channels outright instead of
        /// removing them from the group.
        /// </summary>
        private PlaylistInfo _plInfo;
        public PlaylistInfo CurrentSelect_PlaylistInfo
        {
            get { return _plInfo; }
            set { _plInfo = value; }
        }
        #endregion

        #region Function
        /// <summary>
        /// Bound rows, channel rows and album rows interleaved in display order; the same instance
        /// is the ListView's ItemsSource once loaded.
        /// </summary>
        private CustomObservableCollection<listviewContent> _channelList;
        /// <summary>
        /// Channels picked for the current playlist; the background load chain indexes into it, so
        /// it must not change while the chain is pending.
        /// </summary>
        private SimplifyChannelInfoCollection _channelCollection;
        /// <summary>
        /// Holds the most recently queued load step; each step replaces it, so the Abort at the
        /// start of LoadChannelList reaches whichever step is still waiting.
        /// </summary>
        private System.Windows.Threading.DispatcherOperation _loadOperation;
        /// <summary>
        /// Row order follows AllMsgData.ChannelChCollection, not Channel_Ids. Example: Channel_Ids
        /// [B, A] and all channels [A, B, C] give rows A, B. With no matching channel the list is
        /// left empty and no step is queued, so DisplayPlayingIcon is not called.
        /// </summary>
        public void LoadChannelList()
        {
            // A chain still pending from an earlier load would index the new collection: it stops
            // here.
            if (_loadOperation != null) _loadOperation.Abort();
            _channelCollection = new SimplifyChannelInfoCollection();
            List<string> selectList = CurrentSelect_PlaylistInfo.Channel_Ids;
            SimplifyChannelInfoCollection _allChannelList = AllMsgData.ChannelChCollection;
            foreach (SimplifyChannelInfo sChInfo in _allChannelList)
            {
                if (selectList.Contains(sChInfo.CHGUID))
                    _channelCollection.Add(sChInfo);
            }

            _channelList = new CustomObservableCollection<listviewContent>();
            // The empty collection is bound before any row exists, so each background step shows
            // its row as soon as it is added.
            listContent.ItemsSource = _channelList;

            // The chain starts at index 0, which would be out of range on an empty collection, so
            // it only starts when there is a channel.
            if (_channelCollection.Count > 0 )
            {
                // Background priority lets input and rendering run between rows, so a long list
                // fills in gradually instead of blocking the window.
                _loadOperation = this.Dispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.Background,
                    new ChannelListDelegate(LoadLiveChannelDelegate),
                    0);
            }
        }
        private delegate void ChannelListDelegate(int index);
        /// <summary>
        /// One load step: adds the row for index, then queues index + 1 until the last channel.
        /// Example with three channels: steps run for 0, 1 and 2, and step 2 calls
        /// DisplayPlayingIcon instead of queueing another.
        /// </summary>
        private void LoadLiveChannelDelegate(int index)
        {
            SimplifyChannelInfo sChInfo = _channelCollection[index];
            string pluginName ="N/A";
            // Channel_Ids is checked again at every step, so a channel taken out of the playlist
            // while the chain runs gets no row.
            if (CurrentSelect_PlaylistInfo.Channel_Ids.Contains(sChInfo.CHGUID))
            {
                listviewContent lvContent;

                // Without a known plugin the row keeps the name "N/A" and is built with a false
                // last argument; rows without a plugin get no play on double-click and a reduced
                // single-channel context menu.
                if (sChInfo.PluginGUID != null && AllMsgData.PluginList.ContainsKey(sChInfo.PluginGUID))
                {
                    string language = AllMsgData.GeneralSetting.Language;
                    DFPlugin plugin = AllMsgData.PluginList[sChInfo.PluginGUID] as DFPlugin;
                    pluginName = plugin.GetPluginName(language);
                    lvContent = new listviewContent(Visibility.Visible, pluginName, sChInfo, null, true);
                }
                else
                {
                    lvContent = new listviewContent(Visibility.Visible, pluginName, sChInfo, null, false);
                }
                _channelList.Add(lvContent);
            }

            // ++index hands the next index to the queued step; the step after the last index is
            // never queued.
            if (index < _channelCollection.Count - 1)
            {
                _loadOperation = this.Dispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.Background,
                    new ChannelListDelegate(LoadLiveChannelDelegate),
                    ++index);
            }
            else
            {
                // Runs only after the final row exists, so the icon pass sees every channel row.
                DisplayPlayingIcon(AllMsgData.ChannelInUse);
            }
        }
        #endregion

        #region Event

        /// <summary>
        /// Plays the double-clicked row's channel; rows without a plugin are ignored. DataContext
        /// is inherited down the row, so the clicked inner element still yields the row's content.
        /// </summary>
        private void ListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            listviewContent lvContent = (e.OriginalSource as System.Windows.FrameworkElement).DataContext as listviewContent;
            if (!lvContent.IsPluginExist)
                return;

            // The playlist is sent and made the one in use before the channel, then the album if
            // any, and only then is play started on the main window.
            CurrentSelect_PlaylistInfo.CurrrentChannelIsDownload = false;
            DFTM.Instance.SendMsg(FunctionList.setPlaylist, CurrentSelect_PlaylistInfo);
            AllMsgData.PlayListInfoInUse = CurrentSelect_PlaylistInfo;
            DFTM.Instance.SendMsg(FunctionList.setChannelInUse, lvContent.SChInfo);

            // Only album rows carry AlbumInfo; for a channel row no album is sent.
            if (lvContent.AlbumInfo != null)
                DFTM.Instance.SendMsg(FunctionList.setChannelAlbum, lvContent.AlbumInfo.Id);

            AllMsgData.CurrentPlayingPosition = PlayingPosition.Channel;
            ((evtaTixMain)this.Tag).OnButtonPlayClick();
        }

        /// <summary>
        /// Checked: asks for the channel's album list by sending GetChannelAlbum with a Hashtable
        /// holding the channel details under a new GUID string key. Unchecked: collapses the album
        /// rows under the channel.
        /// </summary>
        private void evtaTixMain_listBnShowAlbumsClick(object sender, RoutedEventArgs e)
        {
            ToggleButton selectedBn = (ToggleButton)sender;
            // Selecting the button's row first makes SelectedIndex point at this channel, which
            // the collapse path and hideAlbums use as their anchor.
            this.listContent.SelectedItem = selectedBn.DataContext;

            listviewContent lvSelectedContent = selectedBn.DataContext as listviewContent;
            if (selectedBn.IsChecked.Value)
            {
                DFTM.Instance.SendMsg(FunctionList.setChannel, lvSelectedContent.SChInfo);
                ChannelInfo chInfo = AllMsgData.aChannel;
                Hashtable htInfo = new Hashtable();
                htInfo.Add(Guid.NewGuid().ToString(), chInfo);
                DFTM.Instance.SendMsg(FunctionList.GetChannelAlbum, htInfo);
            }
            else
            {
                // When the channel is the last row, Items[SelectedIndex + 1] is out of range and
                // throws; the empty catch then leaves the list as it is.
                try
                {
                    listviewContent selectedNextItem = this.listContent.Items[this.listContent.SelectedIndex + 1] as listviewContent;
                    this.hideAlbums(selectedNextItem);
                }
                catch { };
            }
        }
        /// <summary>
        /// Takes a Hashtable whose keys are ChannelInfo and whose values are AlbumInfoCollection;
        /// with several entries the last one enumerated wins, and an empty table leaves a blank
        /// ChannelInfo and no albums. Album rows are inserted only under the first realized row
        /// whose show-albums button is checked and whose channel GUID matches.
        /// </summary>
        public void getResponseAlbumList(Hashtable info)
        {
            AlbumInfoCollection albumList = new AlbumInfoCollection();
            ChannelInfo chInfo = new ChannelInfo();
            foreach (DictionaryEntry de in info)
            {
                chInfo = (ChannelInfo)de.Key;
                albumList = (AlbumInfoCollection)de.Value;
            }

            CustomObservableCollection<listviewContent> listContentList = this.listContent.ItemsSource as CustomObservableCollection<listviewContent>;
            for (int itemIndex = 0; itemIndex < listContentList.Count; itemIndex++)
            {
                // Rows without a generated container, such as those not yet laid out, are skipped.
                ListViewItem lvItem = listContent.ItemContainerGenerator.ContainerFromItem(listContentList[itemIndex]) as ListViewItem;
                if (lvItem == null) continue;
                // Fixed path: ListViewItem, Border, GridViewRowPresenter, then one
                // ContentPresenter per column; child 0 of column 1's StackPanel is the show-albums
                // toggle. A change to the row template or column order breaks these indices.
                Border lvItemBorder = VisualTreeHelper.GetChild(lvItem, 0) as Border;
                GridViewRowPresenter lvItemPresenter = VisualTreeHelper.GetChild(lvItemBorder, 0) as GridViewRowPresenter;
                ContentPresenter lvItemContent_1 = VisualTreeHelper.GetChild(lvItemPresenter, 0) as ContentPresenter;
                ContentPresenter lvItemContent_2 = VisualTreeHelper.GetChild(lvItemPresenter, 1) as ContentPresenter;
                StackPanel lvItemStackPanel = VisualTreeHelper.GetChild(lvItemContent_2, 0) as StackPanel;
                ToggleButton lvItemBn = VisualTreeHelper.GetChild(lvItemStackPanel, 0) as ToggleButton;

                if (lvItemBn != null)
                {
                    if (lvItemBn.IsChecked.Value &&
                        (listContentList[itemIndex]).SChInfo != null &&
                        (listContentList[itemIndex]).SChInfo.CHGUID == chInfo.CHGUID)
                    {
                        CustomObservableCollection<listviewContent> lvSource = this.listContent.ItemsSource as CustomObservableCollection<listviewContent>;
                        // ExpandAlbums gets itemIndex + 1 as the insert position, so album rows
                        // appear directly under their channel.
                        listviewContent.ExpandAlbums(listContentList, itemIndex + 1, chInfo, albumList);
                        // Forces layout so containers exist for the new album rows before
                        // ContainerFromIndex is used on them.
                        this.listContent.UpdateLayout();

                        // Index of the first album row. Example: channel at index 4 with three
                        // albums gives album rows 5, 6 and 7.
                        int albumNum = (this.listContent.ItemContainerGenerator.IndexFromContainer(lvItem) + 1);
                        for (int i = 0; i < albumList.Count; i++)
                        {
                            // Each album row is handled on its own; a missing container or child
                            // only logs a line, and albumNum still advances to the next row.
                            try
                            {
                                ListViewItem lvSubitem = this.listContent.ItemContainerGenerator.ContainerFromIndex(albumNum) as ListViewItem;
                                Border lvSubBorder = VisualTreeHelper.GetChild(lvSubitem, 0) as Border;
                                GridViewRowPresenter lvSubPresenter = VisualTreeHelper.GetChild(lvSubBorder, 0) as GridViewRowPresenter;
                                ContentPresenter lvSubContent_2 = VisualTreeHelper.GetChild(lvSubPresenter, 1) as ContentPresenter;
                                StackPanel lvSubStackPanel = VisualTreeHelper.GetChild(lvSubContent_2, 0) as StackPanel;
                                Listview_EditBox lvSubText = VisualTreeHelper.GetChild(lvSubStackPanel, 1) as Listview_EditBox;

                                TextBlock newText = new TextBlock();
                                newText.Text = lvSubText.Value.ToString();
                                newText.Margin = new Thickness(15, 0, 0, 0);
                                newText.VerticalAlignment = VerticalAlignment.Center;

                                // The edit box at child 1 is taken out and a read-only TextBlock
                                // with the same text is appended, so album names show as plain
                                // text and the F2 path finds no Listview_EditBox there.
                                lvSubStackPanel.Children.RemoveAt(1);
                                lvSubStackPanel.Children.Add(newText);
                                lvSubStackPanel.UpdateLayout();


                            }
                            catch
                            {
                                System.Console.WriteLine("Live Channel Album Expand Exception!!");
                            }
                            albumNum++;
                        }
                        // Only one channel is expanded per response.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Counts the album rows that follow the selected channel and passes that span to
        /// HideAlbums. Example: selected index 2, albums at 3 and 4, channel at 5: differ ends at
        /// 2, giving HideAlbums(source, 2, 4). With no album after the channel differ stays 0.
        /// </summary>
        private void hideAlbums(listviewContent selectedNextItem)
        {
            CustomObservableCollection<listviewContent> newSource = this.listContent.ItemsSource as CustomObservableCollection<listviewContent>;
            int differ = 0;
            while (selectedNextItem.BnVisible == Visibility.Hidden)
            {
                differ++;
                // Stops when the next index would pass the end, so albums that run to the last row
                // are still counted.
                if (this.listContent.SelectedIndex + differ + 1 >= this.listContent.Items.Count)
                    break;

                selectedNextItem = this.listContent.Items[this.listContent.SelectedIndex + differ + 1] as listviewContent;
            }
            // The result of HideAlbums is assigned as ItemsSource and the rows are laid out again,
            // so the playing icon is set once more afterwards.
            this.listContent.ItemsSource = listviewContent.HideAlbums(newSource, this.listContent.SelectedIndex, (this.listContent.SelectedIndex + differ));
            DisplayPlayingIcon(AllMsgData.ChannelInUse);
        }

        /// <summary>
        /// Builds the row's context menu from the kind of rows selected. It runs in the preview
        /// phase of the button-up so the menu assigned here is the one the row opens. A mix of
        /// channel and album rows, or an empty selection, leaves the row's ContextMenu unchanged.
        /// </summary>
        private void ListViewItem_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            listviewContent lvContent = (e.OriginalSource as System.Windows.FrameworkElement).DataContext as listviewContent;
            if (lvContent == null) return;
            // Stored in screen coordinates for the property window opened from this menu.
            _mousePoint = this.PointToScreen(e.GetPosition(this));

            int AlbumsSelectedCounts = 0;
            int ChannelsSelectedCounts = 0;
            
            for (int i = 0; i < this.listContent.SelectedItems.Count; i++)
            {
                if ((this.listContent.SelectedItems[i] as listviewContent).BnVisible == Visibility.Hidden)
                    AlbumsSelectedCounts++;
            }

            for (int i = 0; i < this.listContent.SelectedItems.Count; i++)
            {
                if ((this.listContent.SelectedItems[i] as listviewContent).BnVisible == Visibility.Visible)
                    ChannelsSelectedCounts++;
            }
            
            if (AlbumsSelectedCounts > 0 && ChannelsSelectedCounts > 0)
                return;

            ListViewItem lvItem = sender as ListViewItem;
            // The single-channel menu is built for the clicked row, the other menus act on the
            // whole selection.
            if (ChannelsSelectedCounts == 1)//Channel單一
                lvItem.ContextMenu = ContextMenu_Channel_Single(lvContent);
            else if (ChannelsSelectedCounts > 1)//Channel多個
                lvItem.ContextMenu = ContextMenu_Channel_Mutiple();
            else if (AlbumsSelectedCounts == 1)//Album單一
                lvItem.ContextMenu = ContextMenu_Album_Single(lvContent);
            else if (AlbumsSelectedCounts > 1)//Album多個
                lvItem.ContextMenu = ContextMenu_Album_Mutiple();

        }

        /// <summary>
        /// Looks the GUID up in the photo library channels; when found it clears that entry's
        /// Downloaded flag, sends setChannel with it and returns true only if the resulting channel
        /// lists no download album ids. Not found returns false. Callers use true to download the
        /// whole channel and false to download by album list. Because it sends setChannel, aChannel
        /// changes during this call.
        /// </summary>
        private bool IsDownloaded(string targetGUID, bool isAlbum)
        {
            foreach (SimplifyChannelInfo sChInfo in AllMsgData.PhotoLibraryChCollection)
            {
                if (sChInfo.CHGUID == targetGUID)
                {
                    sChInfo.Downloaded = false;
                    DFTM.Instance.SendMsg(FunctionList.setChannel, sChInfo);
                    ChannelInfo chInfo = AllMsgData.aChannel;
                    return chInfo.Download_AlbumId.Count == 0;
                }
            }
            return false;
        }
        #region 右鍵
        /// <summary>
        /// With a plugin the menu is Play, Goto, Download, Groups, optional Remove, Delete, Rename
        /// and Property; without one only Goto, Groups, optional Remove, Delete and Rename remain.
        /// </summary>
        private ContextMenu ContextMenu_Channel_Single(listviewContent lvContent)
        {
            ContextMenu newContextMenu = new ContextMenu();
            if (lvContent.IsPluginExist)
            {
                MenuItem menuitem_Play = new MenuItem();
                menuitem_Play.Header = Properties.Resources.Menuitem_ContextMenu_Play;
                menuitem_Play.Click += new RoutedEventHandler(this.menuitem_Play_Click);
                newContextMenu.Items.Add(menuitem_Play);

                MenuItem menuitem_Goto = new MenuItem();
                menuitem_Goto.Header = Properties.Resources.Menuitem_ContextMenu_Goto;
                menuitem_Goto.Click += new RoutedEventHandler(this.gotoItem_Click);
                newContextMenu.Items.Add(menuitem_Goto);

                MenuItem menuitem_Channel_Download = new MenuItem();
                menuitem_Channel_Download.Header = Properties.Resources.Menuitem_ContextMenu_Download;
                menuitem_Channel_Download.Click += new RoutedEventHandler(this.listviewItemDownloadChannel_Click);
                newContextMenu.Items.Add(menuitem_Channel_Download);

                Separator Seperator_Channel_A = new Separator();
                newContextMenu.Items.Add(Seperator_Channel_A);

                MenuItem menuitem_Channel_AddToGroup = new MenuItem();
                menuitem_Channel_AddToGroup.Header = Properties.Resources.Menuitem_ContextMenu_Groups;
                // The Groups submenu is filled and enabled only while the main window's channel
                // tree has items.
                menuitem_Channel_AddToGroup.IsEnabled = ((evtaTixMain)this.Tag).tvChannels.HasItems;
                if (menuitem_Channel_AddToGroup.IsEnabled)
                {
                    // Starting at 1 keeps PlaylistCollection[0] out of the group list. Example:
                    // playlists [P0, P1, P2] give the entries P1 and P2.
                    for (int i = 1; i < AllMsgData.GeneralSetting.PlaylistCollection.Count; i++)
                    {
                        GroupMenuItem groupItem = new GroupMenuItem(AllMsgData.GeneralSetting.PlaylistCollection[i], lvContent.SChInfo.CHGUID);
                        MenuItem subItem = new MenuItem();
                        TextBlock subItemText = new TextBlock();
                        subItemText.Text = groupItem.GroupPlaylistInfo.Name;
                        subItem.Header = subItemText;
                        subItem.IsCheckable = true;
                        // IsChecked is set before the Checked and Unchecked handlers are attached,
                        // so the initial state does not fire subItem_Checked.
                        subItem.IsChecked = groupItem.IsChecked;
                        subItem.DataContext = groupItem;
                        subItem.Checked += new RoutedEventHandler(this.subItem_Checked);
                        subItem.Unchecked += new RoutedEventHandler(this.subItem_Unchecked);
                        menuitem_Channel_AddToGroup.Items.Add(subItem);
                    }
                }

                newContextMenu.Items.Add(menuitem_Channel_AddToGroup);

                // Removing from a group is offered only for playlists whose Id is not "0".
                if (this.CurrentSelect_PlaylistInfo.Id != "0")
                {
                    MenuItem menuitem_Channel_RemoveFromGroup = new MenuItem();
                    menuitem_Channel_RemoveFromGroup.Header = Properties.Resources.Menuitem_ContextMenu_Remove_Channels_in_Group;
                    menuitem_Channel_RemoveFromGroup.Click += new RoutedEventHandler(this.menuitem_Remove_Click);
                    newContextMenu.Items.Add(menuitem_Channel_RemoveFromGroup);
                }

                Separator Seperator_Channel_B = new Separator();
                newContextMenu.Items.Add(Seperator_Channel_B);

                MenuItem menuitem_Channel_Delete = new MenuItem();
                menuitem_Channel_Delete.Header = Properties.Resources.Menuitem_ContextMenu_Delete;
                menuitem_Channel_Delete.Click += new RoutedEventHandler(this.listviewItemRemove_Click);
                newContextMenu.Items.Add(menuitem_Channel_Delete);

                MenuItem menuitem_Channel_Rename = new MenuItem();
                menuitem_Channel_Rename.Header = Properties.Resources.Menuitem_ContextMenu_Rename;
                menuitem_Channel_Rename.Click += new RoutedEventHandler(this.menuitem_Rename_Click);
                newContextMenu.Items.Add(menuitem_Channel_Rename);

                Separator Seperator_Channel_2 = new Separator();
                newContextMenu.Items.Add(Seperator_Channel_2);

                MenuItem menuitem_Channel_Property = new MenuItem();
                menuitem_Channel_Property.Header = Properties.Resources.Menuitem_ContextMenu_LiveChannel_Property;
                menuitem_Channel_Property.Click += new RoutedEventHandler(this.menuitem_Property_Click);
                newContextMenu.Items.Add(menuitem_Channel_Property);
            }
            else
            {
                MenuItem menuitem_Goto = new MenuItem();
                menuitem_Goto.Header = Properties.Resources.Menuitem_ContextMenu_Goto;
                menuitem_Goto.Click += new RoutedEventHandler(this.gotoItem_Click);
                newContextMenu.Items.Add(menuitem_Goto);

                Separator menuitem_Channel_Separator_1 = new Separator();
                newContextMenu.Items.Add(menuitem_Channel_Separator_1);

                MenuItem menuitem_Channel_AddToGroup = new MenuItem();
                menuitem_Channel_AddToGroup.Header = Properties.Resources.Menuitem_ContextMenu_Groups;
                menuitem_Channel_AddToGroup.IsEnabled = ((evtaTixMain)this.Tag).tvChannels.HasItems;
                if (menuitem_Channel_AddToGroup.IsEnabled)
                {
                    for (int i = 1; i < AllMsgData.GeneralSetting.PlaylistCollection.Count; i++)
                    {
                        GroupMenuItem groupItem = new GroupMenuItem(AllMsgData.GeneralSetting.PlaylistCollection[i], lvContent.SChInfo.CHGUID);
                        MenuItem subItem = new MenuItem();
                        TextBlock subItemText = new TextBlock();
                        subItemText.Text = groupItem.GroupPlaylistInfo.Name;
                        subItem.Header = subItemText;
                        subItem.IsCheckable = true;
                        subItem.IsChecked = groupItem.IsChecked;
                        subItem.DataContext = groupItem;
                        subItem.Checked += new RoutedEventHandler(this.subItem_Checked);
                        subItem.Unchecked += new RoutedEventHandler(this.subItem_Unchecked);
                        menuitem_Channel_AddToGroup.Items.Add(subItem);
                    }
                }

                newContextMenu.Items.Add(menuitem_Channel_AddToGroup);

                if (this.CurrentSelect_PlaylistInfo.Id != "0")
                {
                    MenuItem menuitem_Channel_RemoveFromGroup = new MenuItem();
                    menuitem_Channel_RemoveFromGroup.Header = Properties.Resources.Menuitem_ContextMenu_Remove_Channels_in_Group;
                    menuitem_Channel_RemoveFromGroup.Click += new RoutedEventHandler(this.menuitem_Remove_Click);
                    newContextMenu.Items.Add(menuitem_Channel_RemoveFromGroup);
                }

                Separator menuitem_Channel_Separator_2 = new Separator();
                newContextMenu.Items.Add(menuitem_Channel_Separator_2);

                MenuItem menuitem_Channel_Delete = new MenuItem();
                menuitem_Channel_Delete.Header = Properties.Resources.Menuitem_ContextMenu_Delete;
                menuitem_Channel_Delete.Click += new RoutedEventHandler(this.listviewItemRemove_Click);
                newContextMenu.Items.Add(menuitem_Channel_Delete);

                MenuItem menuitem_Channel_Rename = new MenuItem();
                menuitem_Channel_Rename.Header = Properties.Resources.Menuitem_ContextMenu_Rename;
                menuitem_Channel_Rename.Click += new RoutedEventHandler(this.menuitem_Rename_Click);
                newContextMenu.Items.Add(menuitem_Channel_Rename);
            }

            return newContextMenu;
        }

        /// <summary>
        /// Menu for several selected channels: Download, Groups, optional Remove, and Delete. Its
        /// group entries are plain click items that only add channels, never remove them.
        /// </summary>
        private ContextMenu ContextMenu_Channel_Mutiple()
        {
            ContextMenu newContextMenu = new ContextMenu();

            MenuItem menuitem_Download = new MenuItem();
            menuitem_Download.Header = Properties.Resources.Menuitem_ContextMenu_Download;
            menuitem_Download.Click += new RoutedEventHandler(this.listviewItemDownloadChannels_Click);
            newContextMenu.Items.Add(menuitem_Download);

            Separator Seperator_1 = new Separator();
            newContextMenu.Items.Add(Seperator_1);

            MenuItem menuitem_AddToGroup = new MenuItem();
            menuitem_AddToGroup.Header = Properties.Resources.Menuitem_ContextMenu_Groups;
            menuitem_AddToGroup.IsEnabled = ((evtaTixMain)this.Tag).tvChannels.HasItems;
            if (menuitem_AddToGroup.IsEnabled)
            {
                for (int i = 1; i < AllMsgData.GeneralSetting.PlaylistCollection.Count; i++)
                {
                    // No single channel GUID applies to a multi-row selection, so null is passed.
                    GroupMenuItem groupItem = new GroupMenuItem(AllMsgData.GeneralSetting.PlaylistCollection[i], null);
                    MenuItem subGroupItem = new MenuItem();
                    TextBlock subGroupItemText = new TextBlock();
                    subGroupItemText.Text = groupItem.GroupPlaylistInfo.Name;
                    subGroupItem.Header = subGroupItemText;
                    subGroupItem.DataContext = groupItem;
                    subGroupItem.Click += new RoutedEventHandler(this.subMenu_ChannelsToGroup_Click);
                    menuitem_AddToGroup.Items.Add(subGroupItem);
                }
            }
            newContextMenu.Items.Add(menuitem_AddToGroup);

            if (this.CurrentSelect_PlaylistInfo.Id != "0")
            {
                MenuItem menuitem_Remove = new MenuItem();
                menuitem_Remove.Header = Properties.Resources.Menuitem_ContextMenu_Remove_Channels_in_Group;
                menuitem_Remove.Click += new RoutedEventHandler(this.menuitem_Remove_Click);
                newContextMenu.Items.Add(menuitem_Remove);
            }

            Separator Seperator_2 = new Separator();
            newContextMenu.Items.Add(Seperator_2);

            MenuItem menuitem_Delete = new MenuItem();
            menuitem_Delete.Header = Properties.Resources.Menuitem_ContextMenu_Delete;
            menuitem_Delete.Click += new RoutedEventHandler(this.listviewItemRemove_Click);
            newContextMenu.Items.Add(menuitem_Delete);
            return newContextMenu;
        }

        /// <summary>
        /// Each item carries the album row as its DataContext, which the click handlers read back
        /// from e.OriginalSource. Download is enabled only when IsDownloaded returns false for the
        /// album's channel.
        /// </summary>
        private ContextMenu ContextMenu_Album_Single(listviewContent lvContent)
        {
            ContextMenu newContextMenu = new ContextMenu();
            Separator Seperator_Album_Single_1 = new Separator();

            MenuItem menuitem_Play = new MenuItem();
            menuitem_Play.Header = Properties.Resources.Menuitem_ContextMenu_Play;
            menuitem_Play.DataContext = lvContent;
            menuitem_Play.Click += new RoutedEventHandler(this.menuitem_PlayAlbum_Click);
            newContextMenu.Items.Add(menuitem_Play);

            MenuItem menuitem_Goto = new MenuItem();
            menuitem_Goto.Header = Properties.Resources.Menuitem_ContextMenu_Goto;
            menuitem_Goto.DataContext = lvContent;
            menuitem_Goto.Click += new RoutedEventHandler(this.menuitem_GotoAlbum_Click);
            newContextMenu.Items.Add(menuitem_Goto);

            MenuItem menuitem_Download = new MenuItem();
            menuitem_Download.Header = Properties.Resources.Menuitem_ContextMenu_Download;
            menuitem_Download.IsEnabled = !IsDownloaded(lvContent.SChInfo.CHGUID, true);
            menuitem_Download.DataContext = lvContent;
            menuitem_Download.Click += new RoutedEventHandler(this.menuitem_Download_Album);
            newContextMenu.Items.Add(menuitem_Download);

            return newContextMenu;
        }

        /// <summary>
        /// Same play sequence as the double-click, but always sends the album id and does not check
        /// for a plugin.
        /// </summary>
        private void menuitem_PlayAlbum_Click(object sender, RoutedEventArgs e)
        {
            listviewContent lvContent = (e.OriginalSource as System.Windows.Controls.MenuItem).DataContext as listviewContent;
            CurrentSelect_PlaylistInfo.CurrrentChannelIsDownload = false;
            DFTM.Instance.SendMsg(FunctionList.setPlaylist, CurrentSelect_PlaylistInfo);
            AllMsgData.PlayListInfoInUse = CurrentSelect_PlaylistInfo;
            DFTM.Instance.SendMsg(FunctionList.setChannelInUse, lvContent.SChInfo);
            DFTM.Instance.SendMsg(FunctionList.setChannelAlbum, lvContent.AlbumInfo.Id);
            AllMsgData.CurrentPlayingPosition = PlayingPosition.Channel;
            ((evtaTixMain)this.Tag).OnButtonPlayClick();
        }
        private void menuitem_GotoAlbum_Click(object sender, RoutedEventArgs e)
        {
            listviewContent lvContent = (e.OriginalSource as System.Windows.Controls.MenuItem).DataContext as listviewContent;
            DFTM.Instance.SendMsg(FunctionList.OpenAlbumURL, lvContent.AlbumInfo.AlbumURL);
        }
        /// <summary>
        /// The three download lists are parallel: after clearing them, the album's account,
        /// password and id each sit at index 0. The channel GUID is added to DownloadingChannelGUID
        /// at most once before the main window's library tree shows the download.
        /// </summary>
        private void menuitem_Download_Album(object sender, RoutedEventArgs e)
        {
            listviewContent lvContent = (e.OriginalSource as System.Windows.Controls.MenuItem).DataContext as listviewContent;
            DFTM.Instance.SendMsg(FunctionList.setChannel, lvContent.SChInfo);
            ChannelInfo newChInfo = AllMsgData.aChannel;
            newChInfo.Download_AlbumAccount.Clear();
            newChInfo.Download_AlbumId.Clear();
            newChInfo.Download_AlbumPwd.Clear();

            newChInfo.Download_AlbumAccount.Add(lvContent.AlbumInfo.Account);
            newChInfo.Download_AlbumPwd.Add(lvContent.AlbumInfo.Password);
            newChInfo.Download_AlbumId.Add(lvContent.AlbumInfo.Id);

            DFTM.Instance.SendMsg(FunctionList.setDownloadAlbumInfo, newChInfo);
            DFTM.Instance.SendMsg(FunctionList.DownloadCheck, null);

            if (!AllMsgData.DownloadingChannelGUID.Contains(lvContent.SChInfo.CHGUID))
                AllMsgData.DownloadingChannelGUID.Add(lvContent.SChInfo.CHGUID);

            evtaTixMain win = (evtaTixMain)this.Tag;
            win.tvPhotoLibrary_DisplayDownloading();
            win.tvPhotoLibrary_Hearder_DisplayDownloading();
        }

        /// <summary>
        /// Menu for several album rows; it only offers Download.
        /// </summary>
        private ContextMenu ContextMenu_Album_Mutiple()
        {
            ContextMenu newContextMenu = new ContextMenu();
            MenuItem menuitem_Download = new MenuItem();
            menuitem_Download.Header = Properties.Resources.Menuitem_ContextMenu_Download;
            menuitem_Download.IsEnabled = true;
            menuitem_Download.Click += new RoutedEventHandler(this.menuitem_Download_Albums);
            newContextMenu.Items.Add(menuitem_Download);

            return newContextMenu;
        }

        /// <summary>
        /// Groups the selected albums by channel. The first album of a channel fetches its details
        /// and resets its lists; later albums of the same channel append. Example: selection [A/a1,
        /// B/b1, A/a2] builds A with a1, a2 and B with b1, sends setDownloadAlbumInfo twice and
        /// DownloadCheck once.
        /// </summary>
        private void menuitem_Download_Albums(object sender, RoutedEventArgs e)
        {
            // chKeyList holds the GUIDs of chList in the same order, so Contains tells whether a
            // channel already has an entry.
            List<string> chKeyList = new List<string>();
            List<ChannelInfo> chList = new List<ChannelInfo>();
            for (int i = 0; i < this.listContent.SelectedItems.Count; i++)
            {
                listviewContent lvContent = this.listContent.SelectedItems[i] as listviewContent;

                if (chKeyList.Contains(lvContent.SChInfo.CHGUID))
                {
                    for (int j = 0; j < chList.Count; j++)
                    {
                        if (chList[j].CHGUID == lvContent.SChInfo.CHGUID)
                        {
                            chList[j].Download_AlbumAccount.Add(lvContent.AlbumInfo.Account);
                            chList[j].Download_AlbumPwd.Add(lvContent.AlbumInfo.Password);
                            chList[j].Download_AlbumId.Add(lvContent.AlbumInfo.Id);
                            break;
                        }
                    }
                }
                else
                {
                    DFTM.Instance.SendMsg(FunctionList.setChannel, lvContent.SChInfo);
                    ChannelInfo newChInfo = AllMsgData.aChannel;
                    newChInfo.Download_AlbumAccount.Clear();
                    newChInfo.Download_AlbumId.Clear();
                    newChInfo.Download_AlbumPwd.Clear();

                    newChInfo.Download_AlbumAccount.Add(lvContent.AlbumInfo.Account);
                    newChInfo.Download_AlbumPwd.Add(lvContent.AlbumInfo.Password);
                    newChInfo.Download_AlbumId.Add(lvContent.AlbumInfo.Id);

                    chKeyList.Add(newChInfo.CHGUID);
                    chList.Add(newChInfo);
                }

                if (!AllMsgData.DownloadingChannelGUID.Contains(lvContent.SChInfo.CHGUID))
                    AllMsgData.DownloadingChannelGUID.Add(lvContent.SChInfo.CHGUID);
            }

            for (int i = 0; i < chList.Count; i++)
                DFTM.Instance.SendMsg(FunctionList.setDownloadAlbumInfo, chList[i]);

            DFTM.Instance.SendMsg(FunctionList.DownloadCheck, null);
            evtaTixMain win = (evtaTixMain)this.Tag;
            win.tvPhotoLibrary_DisplayDownloading();
            win.tvPhotoLibrary_Hearder_DisplayDownloading();
        }
        
        /// <summary>
        /// Marks the shown playlist in use, sends it with UpdatePlaylist, then starts the selected
        /// row's channel. It acts on SelectedItem, not on the row the menu was built for.
        /// </summary>
        private void menuitem_Play_Click(object sender, RoutedEventArgs e)
        {
            AllMsgData.CurrentPlayingPosition = PlayingPosition.Channel;
            AllMsgData.PlayListInfoInUse = CurrentSelect_PlaylistInfo;

            PlaylistInfo playInfo = CurrentSelect_PlaylistInfo;
            playInfo.Inuse = true;

            DFTM.Instance.SendMsg(FunctionList.UpdatePlaylist, playInfo);
            DFTM.Instance.SendMsg(FunctionList.setChannelInfo, (this.listContent.SelectedItem as listviewContent).SChInfo.CHGUID);
            AllMsgData.PlayListInfoInUse = playInfo;
            ((evtaTixMain)this.Tag).OnButtonPlayClick();
        }
        /// <summary>
        /// Appends the selected channel's GUID to the group without looking for an existing entry,
        /// then asks for all UI status to be refreshed.
        /// </summary>
        private void subItem_Checked(object sender, RoutedEventArgs e)
        {
            GroupMenuItem groupItem = (sender as MenuItem).DataContext as GroupMenuItem;
            PlaylistInfo group = groupItem.GroupPlaylistInfo;
            listviewContent lvContent = this.listContent.SelectedItem as listviewContent;
            group.Channel_Ids.Add(lvContent.SChInfo.CHGUID);
            DFTM.Instance.SendMsg(FunctionList.UpdatePlaylist, group);
            DFTM.Instance.SendMsg(FunctionList.setAllUIStatus, null);
        }

        /// <summary>
        /// List.Remove takes out only the first matching GUID. When the group is the playlist on
        /// screen, the row is removed from the list as well.
        /// </summary>
        private void subItem_Unchecked(object sender, RoutedEventArgs e)
        {
            GroupMenuItem groupItem = (sender as MenuItem).DataContext as GroupMenuItem;
            PlaylistInfo group = groupItem.GroupPlaylistInfo;
            listviewContent lvContent = this.listContent.SelectedItem as listviewContent;
            group.Channel_Ids.Remove(lvContent.SChInfo.CHGUID);
            DFTM.Instance.SendMsg(FunctionList.UpdatePlaylist, group);

            if (group.Id == CurrentSelect_PlaylistInfo.Id)
            {
                CustomObservableCollection<listviewContent> lvContentList = this.listContent.ItemsSource as CustomObservableCollection<listviewContent>;
                lvContentList.Remove(lvContent);
            }
            DFTM.Instance.SendMsg(FunctionList.setAllUIStatus, null);
        }

        /// <summary>
        /// The URL is read from the details fetched by setChannel, not from the row.
        /// </summary>
        private void gotoItem_Click(object sender, RoutedEventArgs e)
        {
            listviewContent lvContent = this.listContent.SelectedItem as listviewContent;
            DFTM.Instance.SendMsg(FunctionList.setChannel, lvContent.SChInfo);
            ChannelInfo newChInfo = AllMsgData.aChannel;
            DFTM.Instance.SendMsg(FunctionList.OpenChannelURL, newChInfo.ChannelURL);
        }
        
        private void listviewItemRemove_Click(object sender, RoutedEventArgs e)
        {
            this.DeleteChannels();
        }
        /// <summary>
        /// Asks for confirmation with No as the default, then removes the selected channels from
        /// the shown playlist and sends deleteChannels with them. With nothing selected the list is
        /// empty, so ChannelsRemoveFromGroup asks its own remove-from-group question.
        /// </summary>
        private void DeleteChannels()
        {
            string messageBoxTitle = Properties.Resources.MessageBox_Delete_Channel_Caption;
            string messageBoxText = Properties.Resources.MessageBox_Delete_Channel_Message;
            MessageBoxResult questionResult = MessageBox.Show(
                messageBoxText,
                messageBoxTitle,
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning,
                MessageBoxResult.No);

            if (questionResult == MessageBoxResult.No) { return; }

            CustomObservableCollection<listviewContent> lvContentList = this.listContent.ItemsSource as CustomObservableCollection<listviewContent>;
            int counts = this.listContent.SelectedItems.Count;
            List<SimplifyChannelInfo> deleteList = new List<SimplifyChannelInfo>();
            PlaylistInfo currentGroup = CurrentSelect_PlaylistInfo;
            for (int i = 0; i < counts; i++)
            {
                // The rows stay selected: ChannelsRemoveFromGroup reads them from SelectedItems,
                // takes them out of the group and the playing channel, and removes them at its end.
                listviewContent lvContent = this.listContent.SelectedItems[i] as listviewContent;
                deleteList.Add(lvContent.SChInfo);
            }

            // Runs before deleteChannels is sent, so the playing channel is moved on and rows are
            // removed while they are still in the list.
            ChannelsRemoveFromGroup(deleteList);
            DFTM.Instance.SendMsg(FunctionList.deleteChannels, deleteList);
            DFTM.Instance.SendMsg(FunctionList.DownloadCheck, null);
        }
        private void menuitem_Remove_Click(object sender, RoutedEventArgs e)
        {
            // An empty list makes ChannelsRemoveFromGroup ask for confirmation itself.
            this.ChannelsRemoveFromGroup(new List<SimplifyChannelInfo>());
        }
        /// <summary>
        /// deleteList is used only for its count: empty means the user must confirm here. The
        /// selected rows are taken out of the shown playlist; if the playing channel is among them,
        /// play moves to the next remaining row after it, wrapping to the start. Example: rows [A,
        /// B, C, D], playing B, selected B and C: D is chosen; selected B, C and D: A is chosen.
        /// </summary>
        private void ChannelsRemoveFromGroup(List<SimplifyChannelInfo> deleteList)
        {
            if (deleteList.Count == 0)
            {
                string messageBoxTitle = Properties.Resources.Menuitem_ContextMenu_Remove;
                string messageBoxText = Properties.Resources.MessageBox_Delete_Channel_Message_InGroup;
                MessageBoxResult questionResult = MessageBox.Show(
                    messageBoxText,
                    messageBoxTitle,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Warning,
                    MessageBoxResult.No);

                if (questionResult == MessageBoxResult.No) { return; }
            }

            CustomObservableCollection<listviewContent> lvContentList = this.listContent.ItemsSource as CustomObservableCollection<listviewContent>;
            int counts = this.listContent.SelectedItems.Count;
            PlaylistInfo currentGroup = CurrentSelect_PlaylistInfo;
            List<string> deleteKeyList = new List<string>();
            List<listviewContent> deleteLvList = new List<listviewContent>();
            string firstInUseChannelGuid = string.Empty;
            // Stays -1 unless the playlist is in use and the playing channel is among the selected
            // rows.
            int indexOfChannelInUse = -1;
            for (int i = 0; i < counts; i++)
            {
                listviewContent lvContent = this.listContent.SelectedItems[i] as listviewContent;
                deleteLvList.Add(lvContent);
                deleteKeyList.Add(lvContent.SChInfo.CHGUID);
                currentGroup.Channel_Ids.Remove(lvContent.SChInfo.CHGUID);
                if (currentGroup.Inuse)
                {
                    if (lvContent.SChInfo.CHGUID == AllMsgData.ChannelInUse.CHGUID)
                    {
                        indexOfChannelInUse = lvContentList.IndexOf(lvContent);
                    }
                }
            }

            DFTM.Instance.SendMsg(FunctionList.UpdatePlaylist, currentGroup);
            if (indexOfChannelInUse > -1)
            {
                // Checked after the removals above; when no channel is left in the playlist, the
                // channel in use is cleared instead.
                if (currentGroup.Channel_Ids.Count > 0)
                {
                    bool isFindChannel = false;
                    for (int i = indexOfChannelInUse + 1; i < lvContentList.Count; i++)
                    {
                        if (!deleteKeyList.Contains(lvContentList[i].SChInfo.CHGUID))
                        {
                            isFindChannel = true;
                            DFTM.Instance.SendMsg(FunctionList.setChannelInfo, lvContentList[i].SChInfo.CHGUID);
                            break;
                        }
                    }
                    if (!isFindChannel)
                    {
                        for (int i = 0; i < indexOfChannelInUse; i++)
                        {
                            if (!deleteKeyList.Contains(lvContentList[i].SChInfo.CHGUID))
                            {
                                DFTM.Instance.SendMsg(FunctionList.setChannelInfo, lvContentList[i].SChInfo.CHGUID);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    DFTM.Instance.SendMsg(FunctionList.setChannelInUse, null);
                }
            }

            // Rows are removed only after the search, so indexOfChannelInUse still matches
            // positions in lvContentList during it.
            for (int i = 0; i < deleteLvList.Count; i++)
            {
                lvContentList.Remove(deleteLvList[i]);
            }
            DFTM.Instance.SendMsg(FunctionList.setAllUIStatus, null);
        }

        /// <summary>
        /// The menu item has no DataContext of its own, so it takes the one the context menu shares
        /// with the row it opened on. aChannel is read before IsDownloaded sends setChannel again.
        /// A channel IsDownloaded reports true for is sent whole; otherwise it is sent with cleared
        /// album lists.
        /// </summary>
        private void listviewItemDownloadChannel_Click(object sender, RoutedEventArgs e)
        {
            listviewContent lvContent = (e.OriginalSource as System.Windows.FrameworkElement).DataContext as listviewContent;
            DFTM.Instance.SendMsg(FunctionList.setChannel, lvContent.SChInfo);
            ChannelInfo newChInfo = AllMsgData.aChannel;

            if (IsDownloaded(lvContent.SChInfo.CHGUID, false))
            {
                DFTM.Instance.SendMsg(FunctionList.setDownloadChannelInfo, newChInfo);
            }
            else
            {
                newChInfo.Download_AlbumAccount.Clear();
                newChInfo.Download_AlbumId.Clear();
                newChInfo.Download_AlbumPwd.Clear();
                DFTM.Instance.SendMsg(FunctionList.setDownloadAlbumInfo, newChInfo);
            }
            DFTM.Instance.SendMsg(FunctionList.DownloadCheck, null);
            if (!AllMsgData.DownloadingChannelGUID.Contains(lvContent.SChInfo.CHGUID))
                AllMsgData.DownloadingChannelGUID.Add(lvContent.SChInfo.CHGUID);
            evtaTixMain win = (evtaTixMain)this.Tag;
            win.tvPhotoLibrary_DisplayDownloading();
            win.tvPhotoLibrary_Hearder_DisplayDownloading();
        }

        /// <summary>
        /// Starts in-place renaming of the selected row; nothing happens if no row is selected or
        /// its container is not generated. The edit box gets the channel details so the edited name
        /// can be applied to them.
        /// </summary>
        private void menuitem_Rename_Click(object sender, RoutedEventArgs e)
        {
            listviewContent lvContent = this.listContent.SelectedItem as listviewContent;
            if (lvContent == null) return;

            DFTM.Instance.SendMsg(FunctionList.setChannel, lvContent.SChInfo);
            ListViewItem lvItem = this.listContent.ItemContainerGenerator.ContainerFromItem(this.listContent.SelectedItem) as ListViewItem;
            if (lvItem == null) return;
            Border lvItemBorder = VisualTreeHelper.GetChild(lvItem, 0) as Border;
            GridViewRowPresenter lvItemPresenter = VisualTreeHelper.GetChild(lvItemBorder, 0) as GridViewRowPresenter;
            ContentPresenter lvItemContent_2 = VisualTreeHelper.GetChild(lvItemPresenter, 1) as ContentPresenter;
            StackPanel lvItemStackPanel = VisualTreeHelper.GetChild(lvItemContent_2, 0) as StackPanel;
            Listview_EditBox lvSubText = VisualTreeHelper.GetChild(lvItemStackPanel, 1) as Listview_EditBox;
            lvSubText.channelInfo = AllMsgData.aChannel;
            lvSubText.StartEditing(true, lvSubText.Value.ToString());
        }

        /// <summary>
        /// The property window gets the channel details under "ChannelInfo" and the last
        /// right-click screen position under "point".
        /// </summary>
        private void menuitem_Property_Click(object sender, RoutedEventArgs e)
        {
            listviewContent lvContent = (e.OriginalSource as System.Windows.FrameworkElement).DataContext as listviewContent;
            DFTM.Instance.SendMsg(FunctionList.setChannel, lvContent.SChInfo);
            ChannelInfo chInfo = AllMsgData.aChannel;
            Hashtable infoHt = new Hashtable();
            infoHt.Add("ChannelInfo", chInfo);
            infoHt.Add("point", _mousePoint);
            DFTM.Instance.SendMsg(FunctionList.OpenChannelProperty, infoHt);
        }

        /// <summary>
        /// Rows already downloaded or without a plugin are skipped. The refresh and DownloadCheck
        /// run when DownloadingChannelGUID has any entry, which includes GUIDs recorded before this
        /// click.
        /// </summary>
        private void listviewItemDownloadChannels_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < this.listContent.SelectedItems.Count; i++)
            {
                listviewContent lvContent = this.listContent.SelectedItems[i] as listviewContent;
                if (!lvContent.SChInfo.Downloaded && lvContent.IsPluginExist)
                {
                    DFTM.Instance.SendMsg(FunctionList.setChannel, lvContent.SChInfo);
                    ChannelInfo newChInfo = AllMsgData.aChannel;
                    if (IsDownloaded(lvContent.SChInfo.CHGUID, false))
                    {
                        DFTM.Instance.SendMsg(FunctionList.setDownloadChannelInfo, newChInfo);
                    }
                    else
                    {
                        newChInfo.Download_AlbumAccount.Clear();
                        newChInfo.Download_AlbumId.Clear();
                        newChInfo.Download_AlbumPwd.Clear();
                        DFTM.Instance.SendMsg(FunctionList.setDownloadAlbumInfo, newChInfo);
                    }
                    if (!AllMsgData.DownloadingChannelGUID.Contains(lvContent.SChInfo.CHGUID))
                        AllMsgData.DownloadingChannelGUID.Add(lvContent.SChInfo.CHGUID);
                }
            }
            if (AllMsgData.DownloadingChannelGUID.Count > 0)
            {
                evtaTixMain win = (evtaTixMain)this.Tag;
                win.tvPhotoLibrary_DisplayDownloading();
                win.tvPhotoLibrary_Hearder_DisplayDownloading();
                DFTM.Instance.SendMsg(FunctionList.DownloadCheck, null);
            }
        }

        /// <summary>
        /// Adds every selected channel to the group, skipping GUIDs it already holds, then sends
        /// the group once.
        /// </summary>
        private void subMenu_ChannelsToGroup_Click(object sender, RoutedEventArgs e)
        {
            GroupMenuItem groupItem = (sender as MenuItem).DataContext as GroupMenuItem;
            PlaylistInfo group = groupItem.GroupPlaylistInfo;

            for (int i = 0; i < this.listContent.SelectedItems.Count; i++)
            {
                listviewContent lvContent = this.listContent.SelectedItems[i] as listviewContent;
                if (!group.Channel_Ids.Contains(lvContent.SChInfo.CHGUID))
                    group.Channel_Ids.Add(lvContent.SChInfo.CHGUID);
            }

            DFTM.Instance.SendMsg(FunctionList.UpdatePlaylist, group);
            DFTM.Instance.SendMsg(FunctionList.setAllUIStatus, null);
        }

        /// <summary>
        /// F2 renames the row that has focus only when at most one row is selected. Delete does
        /// nothing if any album row is selected; otherwise it deletes channels in playlist "0" or
        /// removes them from any other group, both after confirmation.
        /// </summary>
        private void lvItem_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                if (this.listContent.SelectedItems.Count > 1)
                    return;

                Border lvItemBorder = VisualTreeHelper.GetChild(sender as ListViewItem, 0) as Border;
                GridViewRowPresenter lvItemPresenter = VisualTreeHelper.GetChild(lvItemBorder, 0) as GridViewRowPresenter;
                ContentPresenter lvItemContent_2 = VisualTreeHelper.GetChild(lvItemPresenter, 1) as ContentPresenter;
                StackPanel lvItemStackPanel = VisualTreeHelper.GetChild(lvItemContent_2, 0) as StackPanel;
                Listview_EditBox lvSubText = VisualTreeHelper.GetChild(lvItemStackPanel, 1) as Listview_EditBox;
                // An expanded album row holds a TextBlock there instead (getResponseAlbumList):
                // albums are not renamed.
                if (lvSubText == null) return;
                listviewContent lvContent = (sender as ListViewItem).DataContext as listviewContent;
                DFTM.Instance.SendMsg(FunctionList.setChannel, lvContent.SChInfo);
                ChannelInfo newChInfo = AllMsgData.aChannel;
                lvSubText.channelInfo = newChInfo;
                lvSubText.StartEditing(true, lvSubText.Value.ToString());
            }

            if (e.Key == Key.Delete)
            {
                int AlbumsSelectedCounts = 0;
                for (int i = 0; i < this.listContent.SelectedItems.Count; i++)
                {
                    if ((this.listContent.SelectedItems[i] as listviewContent).BnVisible == Visibility.Hidden)
                        AlbumsSelectedCounts++;
                }
                if (AlbumsSelectedCounts > 0)
                    return;


                if (this.CurrentSelect_PlaylistInfo.Id == "0")
                {
                    this.DeleteChannels();
                }
                else
                {
                    this.ChannelsRemoveFromGroup(new List<SimplifyChannelInfo>());
                }
            }
        }

        /// <summary>
        /// Static so it can be called without a page instance. The flag on evtaTixMain is set
        /// before UpdateChannel is sent, then downloads are checked and all UI status is refreshed.
        /// </summary>
        public static void RenameChannelName(ChannelInfo chInfo)
        {
            evtaTixMain._IsSetChannelInfo = true;
            DFTM.Instance.SendMsg(FunctionList.UpdateChannel, chInfo);
            DFTM.Instance.SendMsg(FunctionList.DownloadCheck, null);
            DFTM.Instance.SendMsg(FunctionList.setAllUIStatus, null);
        }

        /// <summary>
        /// Channel rows open the channel URL from the fetched details; album rows open their own
        /// album URL.
        /// </summary>
        private void Button_Channel_Goto(object sender, RoutedEventArgs e)
        {
            listviewContent lvContent = (sender as Button).DataContext as listviewContent;
            if (lvContent.BnVisible == Visibility.Visible)
            {
                DFTM.Instance.SendMsg(FunctionList.setChannel, lvContent.SChInfo);
                ChannelInfo newChInfo = AllMsgData.aChannel;
                DFTM.Instance.SendMsg(FunctionList.OpenChannelURL, newChInfo.ChannelURL);
            }
            else
            {
                DFTM.Instance.SendMsg(FunctionList.OpenAlbumURL, lvContent.AlbumInfo.AlbumURL);
            }
        }

        /// <summary>
        /// An album row downloads just that album; a channel row follows the same whole-channel or
        /// album-list rule as the Download menu item.
        /// </summary>
        private void Button_Download_Click(object sender, RoutedEventArgs e)
        {
            listviewContent lvContent = (sender as FrameworkElement).DataContext as listviewContent;
            DFTM.Instance.SendMsg(FunctionList.setChannel, lvContent.SChInfo);
            ChannelInfo newChInfo = AllMsgData.aChannel;

            if (lvContent.AlbumInfo != null)
            {
                newChInfo.Download_AlbumAccount.Clear();
                newChInfo.Download_AlbumId.Clear();
                newChInfo.Download_AlbumPwd.Clear();
                newChInfo.Download_AlbumAccount.Add(lvContent.AlbumInfo.Account);
                newChInfo.Download_AlbumPwd.Add(lvContent.AlbumInfo.Password);
                newChInfo.Download_AlbumId.Add(lvContent.AlbumInfo.Id);
                DFTM.Instance.SendMsg(FunctionList.setDownloadAlbumInfo, newChInfo);
            }
            else
            {
                if (IsDownloaded(lvContent.SChInfo.CHGUID, false))
                {
                    DFTM.Instance.SendMsg(FunctionList.setDownloadChannelInfo, newChInfo);
                }
                else
                {
                    newChInfo.Download_AlbumAccount.Clear();
                    newChInfo.Download_AlbumId.Clear();
                    newChInfo.Download_AlbumPwd.Clear();
                    DFTM.Instance.SendMsg(FunctionList.setDownloadAlbumInfo, newChInfo);
                }
            }

            if (!AllMsgData.DownloadingChannelGUID.Contains(lvContent.SChInfo.CHGUID))
                AllMsgData.DownloadingChannelGUID.Add(lvContent.SChInfo.CHGUID);

            DFTM.Instance.SendMsg(FunctionList.DownloadCheck, null);
            evtaTixMain win = (evtaTixMain)this.Tag;
            win.tvPhotoLibrary_DisplayDownloading();
            win.tvPhotoLibrary_Hearder_DisplayDownloading();
        }
        #endregion

        /// <summary>
        /// Sets the play icon in column 0 of each row, and only while channel playback is active
        /// for the playlist shown here. The playing channel's icon is shown when its albums are
        /// collapsed; when expanded, the channel icon is hidden and the album matching
        /// CurrentAlbumId shows it, or the first album if no album id is set. Every other channel
        /// row is hidden.
        /// </summary>
        public void DisplayPlayingIcon(ChannelInfo playingChannel)
        {
            if (playingChannel == null || AllMsgData == null ||
                AllMsgData.CurrentPlayingPosition != PlayingPosition.Channel ||
                this.CurrentSelect_PlaylistInfo == null ||
                this.CurrentSelect_PlaylistInfo.Id != AllMsgData.PlayListInfoInUse.Id)
            {
                return;
            }

            // Generates containers so ContainerFromIndex returns rows instead of null.
            this.listContent.UpdateLayout();
            
            // Lets only the first album row show the icon when the playing channel has no current
            // album id.
            bool IsNotice = true;
            // Any failure, such as a missing album row container, logs a line and ends the pass,
            // leaving later rows as they were.
            try
            {
                for (int i = 0; i < listContent.Items.Count; i++)
                {
                    ListViewItem lvItem = listContent.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem;
                    if (lvItem != null && playingChannel != null)
                    {
                        listviewContent lvContent = lvItem.DataContext as listviewContent;
                        Border lvItemBorder = VisualTreeHelper.GetChild(lvItem, 0) as Border;
                        GridViewRowPresenter lvItemPresenter = lvItemBorder.Child as GridViewRowPresenter;
                        ContentPresenter lvItemContent_1 = VisualTreeHelper.GetChild(lvItemPresenter, 0) as ContentPresenter;
                        ToggleButton lvItemBn = VisualTreeHelper.GetChild(lvItemContent_1, 0) as ToggleButton;
                        if (lvContent.SChInfo.CHGUID == playingChannel.CHGUID)
                        {
                            ContentPresenter lvItemContent_2 = VisualTreeHelper.GetChild(lvItemPresenter, 1) as ContentPresenter;
                            StackPanel lvItemStackPanel = VisualTreeHelper.GetChild(lvItemContent_2, 0) as StackPanel;
                            ToggleButton bnShowAlbums = VisualTreeHelper.GetChild(lvItemStackPanel, 0) as ToggleButton;
                            // A matching row whose show-albums toggle is hidden ends the whole
                            // pass.
                            if (bnShowAlbums.Visibility == Visibility.Hidden) break;
                            if (bnShowAlbums.IsChecked.Value)
                            {
                                i++;
                                ListViewItem lvSubitem = listContent.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem;
                                Border lvSubBorder = VisualTreeHelper.GetChild(lvSubitem, 0) as Border;
                                GridViewRowPresenter lvSubPresenter = VisualTreeHelper.GetChild(lvSubBorder, 0) as GridViewRowPresenter;
                                ContentPresenter lvSubContent_1 = VisualTreeHelper.GetChild(lvSubPresenter, 0) as ContentPresenter;
                                ToggleButton lvSubItemPlayBn = VisualTreeHelper.GetChild(lvSubContent_1, 0) as ToggleButton;
                                listviewContent AlbumContent = lvSubitem.DataContext as listviewContent;
                                if (AlbumContent.BnVisible == Visibility.Hidden)
                                {
                                    lvItemBn.Visibility = Visibility.Hidden;
                                    while (AlbumContent.BnVisible == Visibility.Hidden)
                                    {
                                        if (playingChannel.CurrentAlbumId == null)
                                        {
                                            if (IsNotice)
                                            {
                                                lvSubItemPlayBn.IsChecked = AllMsgData.IsPlaying;
                                                lvSubItemPlayBn.Visibility = Visibility.Visible;
                                                IsNotice = false;
                                            }
                                            else
                                            {
                                                lvSubItemPlayBn.Visibility = Visibility.Hidden;
                                            }
                                        }
                                        else if (playingChannel.CurrentAlbumId == AlbumContent.AlbumInfo.Id)
                                        {
                                            lvSubItemPlayBn.IsChecked = AllMsgData.IsPlaying;
                                            lvSubItemPlayBn.Visibility = Visibility.Visible;
                                        }
                                        else
                                        {
                                            lvSubItemPlayBn.Visibility = Visibility.Hidden;
                                        }

                                        i++;
                                        if (i >= listContent.Items.Count) break;
                                        lvSubitem = listContent.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem;
                                        lvSubBorder = VisualTreeHelper.GetChild(lvSubitem, 0) as Border;
                                        lvSubPresenter = VisualTreeHelper.GetChild(lvSubBorder, 0) as GridViewRowPresenter;
                                        lvSubContent_1 = VisualTreeHelper.GetChild(lvSubPresenter, 0) as ContentPresenter;
                                        lvSubItemPlayBn = VisualTreeHelper.GetChild(lvSubContent_1, 0) as ToggleButton;
                                        AlbumContent = lvSubitem.DataContext as listviewContent;
                                    }
                                    // The inner walk stops on the first row after the albums;
                                    // stepping back lets the outer i++ visit that row. Example:
                                    // rows [X, Y, Y/a1, Y/a2, Z] with Y expanded: the walk ends at
                                    // 4, i-- gives 3, and the outer loop handles Z at 4.
                                    i--;
                                }
                            }
                            else
                            {
                                lvItemBn.IsChecked = AllMsgData.IsPlaying;
                                lvItemBn.Visibility = Visibility.Visible;
                                lvItemBn.UpdateLayout();
                            }
                        }
                        else
                        {
                            lvItemBn.Visibility = Visibility.Hidden;
                        }
                    }
                }
            }
            catch
            {
                Console.WriteLine("Channel In Use Exception");
            }
        }

        /// <summary>
        /// Hides the play icon row by row, stopping at the first row without a container, so rows
        /// after it keep their current icon.
        /// </summary>
        public void DisplayPlayingIcon_Clear()
        {
            for (int i = 0; i < listContent.Items.Count; i++)
            {
                ListViewItem lvItem = listContent.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem;
                if (lvItem == null) break;
                Border lvItemBorder = VisualTreeHelper.GetChild(lvItem, 0) as Border;
                GridViewRowPresenter lvItemPresenter = lvItemBorder.Child as GridViewRowPresenter;
                ContentPresenter lvItemContent_1 = VisualTreeHelper.GetChild(lvItemPresenter, 0) as ContentPresenter;
                ToggleButton lvItemBn = VisualTreeHelper.GetChild(lvItemContent_1, 0) as ToggleButton;
                lvItemBn.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Keeps columns from being dragged below a minimum width: 100 for the Name and Source
        /// columns and 94 for the Action column. Headers are matched by comparing their Content
        /// with the column Header objects.
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb thumb = e.OriginalSource as Thumb;
            if (thumb == null) return;

            GridViewColumnHeader header = thumb.TemplatedParent as GridViewColumnHeader;

            if (header == null || header.Column == null) return;

            if (header.Content == this.gvcName.Header || header.Content == this.gvcSource.Header)
            {
                // ActualWidth is checked during the drag and Width is set back to the minimum, so
                // a column cannot stay narrower than that.
                if (header.Column.ActualWidth < 100) header.Column.Width = 100;
            }
            else if (header.Content == this.gvcAction.Header)
            {
                if (header.Column.ActualWidth < 94) header.Column.Width = 94;
            }
        }
        #endregion
    }
}
