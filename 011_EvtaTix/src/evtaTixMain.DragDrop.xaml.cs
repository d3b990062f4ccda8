/*
 * Lets the user drag selected rows from the live channel list view onto two tree view nodes: onto
 * a playlist under the channels node, which adds those channels to the playlist, or onto the photo
 * library node, which queues those channels for download. A left-button press records a start
 * point. Moving past the system drag threshold copies the selection into the shared
 * selectedListItems field and runs DoDragDrop, which blocks until the drop or cancel. The drop
 * handlers read selectedListItems rather than the drag data object. A separate refresh pass then
 * shows or hides a downloading icon on each photo library channel, and it re-schedules itself
 * through ItemContainerGenerator.StatusChanged until the child containers exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using DigitalFrame.StructureDefine;
using Microsoft.Win32;
using System.Windows.Media.Effects;
using System.Windows.Ink;
using System.Net.NetworkInformation;
namespace EvtaTix
{
    public partial class evtaTixMain : System.Windows.Window
    {
        #region Init DragDrop

        /// <summary>
        /// Each node's handlers also receive drag events that bubble up from its child items, so
        /// one set of handlers covers the node and all of its children.
        /// </summary>
        private void Init_DragDrop()
        {
            // Runs first because it sets livechannelListview, which the list view handlers below
            // read.
            Re_Init_ListviewDragDrop();
            // Treeview Channel DragDrop
            tvChannels.AddHandler(System.Windows.DragDrop.DragEnterEvent, new System.Windows.DragEventHandler(channelTreeviewitem_DragEnter));
            tvChannels.AddHandler(System.Windows.DragDrop.DragOverEvent, new System.Windows.DragEventHandler(channelTreeviewitem_DragOver));
            tvChannels.AddHandler(System.Windows.DragDrop.DropEvent, new System.Windows.DragEventHandler(channelTreeviewitem_Drop));

            // PhotoLibrary tvPhotoLibrary DragDrop
            tvPhotoLibrary.AddHandler(System.Windows.DragDrop.DragEnterEvent, new System.Windows.DragEventHandler(tvPhotoLibrary_DragEnter));
            tvPhotoLibrary.AddHandler(System.Windows.DragDrop.DragOverEvent, new System.Windows.DragEventHandler(tvPhotoLibrary_DragOver));
            tvPhotoLibrary.AddHandler(System.Windows.DragDrop.DropEvent, new System.Windows.DragEventHandler(tvPhotoLibrary_Drop));

        }

        /// <summary>
        /// Handlers are attached with +=, so calling this again without detaching them makes each
        /// mouse event run its handler twice.
        /// </summary>
        private void Re_Init_ListviewDragDrop()
        {
            ChannelsPage.listContent.PreviewMouseLeftButtonDown += listView_PreviewMouseLeftButtonDown;
            ChannelsPage.listContent.PreviewMouseMove += listView_PreviewMouseMove;
            livechannelListview = ChannelsPage.listContent;
        }

        #region listview dragdrop
        private void listView_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // This sentinel has a negative X, so the _startPoint.X > 0 check in the mouse move
            // handler fails and no drag can start from this press unless the line below overwrites
            // it.
            _startPoint = new System.Windows.Point(-1000, -1000);

            // Presses within 20 pixels of the list view's top edge keep the sentinel, so no drag
            // ever begins there.
            if (e.GetPosition(this.livechannelListview).Y < 20)
            {
                return;
            }

            // Taken relative to the window (null) because the mouse move handler also measures
            // against the window, so the two points can be compared.
            _startPoint = e.GetPosition(null);

        }

        private void listView_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // IsDragging stays true while DoDragDrop runs, which stops a second drag from starting
            // inside the first.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed && !IsDragging)
            {
                int currentIndex = this.GetCurrentIndex(e.GetPosition);
                // A negative index from GetCurrentIndex means no row is under the pointer, and the
                // handler returns.
                if (currentIndex < 0 || currentIndex > livechannelListview.Items.Count) return;


                listviewContent lvc = livechannelListview.Items[currentIndex] as listviewContent;
                // A drag starts only when the pointer is over a row that is already selected and
                // the press stored a real start point.
                if (_startPoint.X > 0 && livechannelListview.SelectedItems.Contains(lvc))
                {
                    System.Windows.Point mousePos = e.GetPosition(null);

                    // For example, with a horizontal threshold of 4, a press at X=100 followed by
                    // a move to X=105 starts the drag (5 > 4), while a move of exactly 4 does not.
                    if (Math.Abs(mousePos.X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                        Math.Abs(mousePos.Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
                    {
                        StartDrag(e);
                    }
                }
            }
        }

        private void StartDrag(System.Windows.Input.MouseEventArgs e)
        {

            // Clearing first keeps items from an earlier drag out of this one.
            selectedListItems.Clear();
            IsDragging = true;

            for (int i = 0; i < livechannelListview.SelectedItems.Count; i++)
            {
                selectedListItems.Add((listviewContent)livechannelListview.SelectedItems[i]);
            }

            if (selectedListItems.Count > 0)
            {
                // DoDragDrop blocks until the drop or cancel, so the drop handlers have already
                // read selectedListItems by the time it returns.
                var effect = System.Windows.DragDrop.DoDragDrop(livechannelListview, selectedListItems, System.Windows.DragDropEffects.Copy | System.Windows.DragDropEffects.Move);
            }
            // Reset after DoDragDrop returns, whether the drag ended in a drop or was cancelled.
            IsDragging = false;
        }

        private void TreeViewItem_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;

            System.Windows.Point targetPoint = e.GetPosition(item);

            // Returns when the pointer is left of the item or below its bottom edge.
            if (targetPoint.X < 0 || targetPoint.Y > item.ActualHeight) return;

            // The pointer's height within the item as a fraction, for example Y=10 in a 40-pixel
            // item gives 0.25.
            double ratio = targetPoint.Y / item.ActualHeight;
            if (ratio < 0.2 && ratio > 0.8)
            {

            }
        }
        #endregion

        //Device Drop Channels
        private void channelTreeviewitem_DragEnter(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.Move;
            // Expanding the node on entry makes its playlist children visible as drop targets.
            tvChannels.IsExpanded = true;
        }

        private void channelTreeviewitem_DragOver(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.Move;
            // The element under the pointer carries a treeviewContent only when it belongs to a
            // playlist child item; over the node itself the value is null.
            treeviewContent tc = (e.OriginalSource as FrameworkElement).DataContext as treeviewContent;
            if (tc == null)
            {
                // tvitem非子項目，皆判定是tvChannels節點
                TreeViewItem tvItem = sender as TreeViewItem;
                if (tvItem == null) return;
                tvChannels.IsSelected = true;
                tvChannels.IsExpanded = true;

            }
            else
            {
                // Selects the playlist item under the pointer, which highlights the current drop
                // target.
                TreeViewItem item = tvChannels.ItemContainerGenerator.ContainerFromItem(tc) as TreeViewItem;

                if (item != null)
                {
                    item.IsSelected = true;
                }
            }
        }

        private void channelTreeviewitem_Drop(object sender, DragEventArgs e)
        {
            treeviewContent tc = (e.OriginalSource as FrameworkElement).DataContext as treeviewContent;

            // Only a drop on a playlist child changes a playlist; a drop on the node itself skips
            // straight to the reset below.
            if (tc != null)
            {
                var currentPlayListInfo = tc.PlayListInfo;
                for (int i = 0; i < selectedListItems.Count; i++)
                {
                    // The Contains check keeps Channel_Ids free of duplicates; for example,
                    // existing [A] with A and B dragged in gives [A, B].
                    if (!currentPlayListInfo.Channel_Ids.Contains(selectedListItems[i].SChInfo.CHGUID))
                    {
                        currentPlayListInfo.Channel_Ids.Add(selectedListItems[i].SChInfo.CHGUID);
                    }
                }
                DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(DFMessageDefine.DF_MSG_ID.LIVECHANNEL_UPDATE_PLAYLIST, currentPlayListInfo);
                // Update Live Channels page
                if ((gridRightContent.Child as UserControl).Name == "LiveChannels")
                {
                    ChannelsPage.CurrentSelect_PlaylistInfo = currentPlayListInfo;
                    ChannelsPage.LoadChannelList();
                }
            }

            // Sent on every drop, including drops that added nothing.
            DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(DFMessageDefine.DF_MSG_ID.TVMENU_INIT);
            selectedListItems.Clear();
            // With Effects set to None, the DoDragDrop call in StartDrag returns None.
            e.Effects = DragDropEffects.None;
        }

        //======================================
        private void tvPhotoLibrary_DragEnter(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.Move;

            tvPhotoLibrary.Focus();
            if (!tvPhotoLibrary.IsExpanded)
            {
                tvPhotoLibrary.IsExpanded = true;
                // UpdateLayout makes the newly expanded node build its child containers right
                // away.
                tvPhotoLibrary.UpdateLayout();
            }
        }

        private void tvPhotoLibrary_DragOver(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.Move;
        }

        private void tvPhotoLibrary_Drop(object sender, DragEventArgs e)
        {
            // downloadCh records GUIDs already collected so each channel is sent only once, and
            // downloadChList holds the matching ChannelInfo objects.
            List<string> downloadCh = new List<string>();
            List<DigitalFrame.StructureDefine.ChannelInfo> downloadChList = new List<DigitalFrame.StructureDefine.ChannelInfo>();
            for (int i = 0; i < selectedListItems.Count; i++)
            {
                listviewContent lvc = selectedListItems[i];
                // Items whose IsPluginExist is false are skipped, so they get neither a download
                // task nor a downloading mark.
                if (lvc.IsPluginExist)
                {
                    //check if channel exist
                    if (!downloadCh.Contains(lvc.SChInfo.CHGUID))
                    {
                        //Get Channel all info
                        DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(DFMessageDefine.DF_MSG_ID.TVMENU_GET_CHINFO_BY_GUID, lvc.SChInfo);
                        // The full channel info is read from msg.aChannel straight after the
                        // request is sent.
                        ChannelInfo aChannel = msg.aChannel;
                        if (lvc.AlbumInfo != null)
                        {
                            // The first album dragged for a channel replaces the album lists on
                            // the fetched info, so the task carries only the albums that were
                            // dragged.
                            aChannel.Download_AlbumAccount.Clear();
                            aChannel.Download_AlbumId.Clear();
                            aChannel.Download_AlbumPwd.Clear();
                            aChannel.Download_AlbumAccount.Add(lvc.AlbumInfo.Account);
                            aChannel.Download_AlbumPwd.Add(lvc.AlbumInfo.Password);
                            aChannel.Download_AlbumId.Add(lvc.AlbumInfo.Id);
                        }
                        downloadCh.Add(aChannel.CHGUID);
                        downloadChList.Add(aChannel);
                    }
                    //if Channel exist, add Album info
                    else if (lvc.AlbumInfo != null)
                    {
                        for (int j = 0; j < downloadChList.Count; j++)
                        {
                            if (downloadChList[j].CHGUID == lvc.SChInfo.CHGUID)
                            {
                                downloadChList[j].Download_AlbumAccount.Add(lvc.AlbumInfo.Account);
                                downloadChList[j].Download_AlbumPwd.Add(lvc.AlbumInfo.Password);
                                downloadChList[j].Download_AlbumId.Add(lvc.AlbumInfo.Id);
                                break;
                            }
                        }
                    }
                    // Marks the channel as downloading so the icon refresh below shows it; the
                    // check avoids duplicates.
                    if (!msg.DownloadingChannelGUID.Contains(lvc.SChInfo.CHGUID))
                    {
                        msg.DownloadingChannelGUID.Add(lvc.SChInfo.CHGUID);
                    }
                }
            }

            // Sends one update task per distinct channel.
            for (int i = 0; i < downloadChList.Count; i++)
            {
                DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(DFMessageDefine.DF_MSG_ID.TVMENU_RUN_UPDATE_TASK, downloadChList[i]);
            }

            tvPhotoLibrary_DisplayDownloading();
            tvPhotoLibrary_Hearder_DisplayDownloading();
            DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(DFMessageDefine.DF_MSG_ID.TVMENU_INIT);
            e.Effects = DragDropEffects.None;
        }

        /// <summary>
        /// Lets ItemContainerGenerator_StatusChanged queue the refresh on the dispatcher.
        /// </summary>
        public delegate void TreeviewDownloadDelegate();
        #region for downloading icon display update
        // Display Downloading 
        public void tvPhotoLibrary_DisplayDownloading()
        {
            // When the node is collapsed there are no child containers to update, so the method
            // returns.
            if (!tvPhotoLibrary.IsExpanded) return;
            List<string> DownloadingGUID = msg.DownloadingChannelGUID;
            List<string> UpdatingGUID = msg.UpdateChannelGUID;
            CustomObservableCollection<treeviewContent> tvcs = tvPhotoLibrary.ItemsSource as CustomObservableCollection<treeviewContent>;

            // Displaying Downloading Icon
            if (tvPhotoLibrary.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                tvPhotoLibrary.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
                return;
            }

            try
            {
                // for channels
                for (int i = 0; i < tvcs.Count; i++)
                {
                    TreeViewItem tv = tvPhotoLibrary.ItemContainerGenerator.ContainerFromIndex(i) as TreeViewItem;

                    // UpdateLayout brings the item's visual tree and its own child generator up to
                    // date before they are inspected.
                    tv.UpdateLayout();
                    // Expand sub items
                    if (tv.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated
                        && DownloadingGUID.Contains(tvcs[i].SimChannel.CHGUID))
                    {
                        tv.IsExpanded = true;
                        tv.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
                        break;
                    }
                    // Child item is not empty, show downloading icon for all: since data combining
                    if (VisualTreeHelper.GetChildrenCount(tv) != 0)
                    {
                        // Reaches the icon through a fixed template path: the first Grid child,
                        // its first StackPanel, that panel's second child ContentPresenter, the
                        // presenter's StackPanel, then the fourth child Image; any change to the
                        // template makes a cast return null, and the exception that follows ends
                        // the pass in the catch.
                        Grid grid = VisualTreeHelper.GetChild(tv, 0) as Grid;
                        StackPanel sp = (grid.Children[0] as StackPanel);
                        ContentPresenter cp = sp.Children[1] as ContentPresenter;
                        StackPanel sp2 = VisualTreeHelper.GetChild(cp, 0) as StackPanel;

                        Image DownloadingIcon = sp2.Children[3] as Image;
                        // The icon shows while the channel is either downloading or updating;
                        // Hidden keeps its layout space reserved.
                        if (DownloadingGUID.Contains(tvcs[i].SimChannel.CHGUID) || UpdatingGUID.Contains(tvcs[i].SimChannel.CHGUID))
                        {
                            DownloadingIcon.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            DownloadingIcon.Visibility = Visibility.Hidden;
                        }
                    }
                    // if child item empty, select first song to add into Downloading Channels list
                    else
                    {
                        // For an item with no visual children, the full channel info is fetched
                        // and passed to AddPhotoLibraryAlbums.
                        SimplifyChannelInfo sci = tvcs[i].SimChannel;
                        DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(DFMessageDefine.DF_MSG_ID.TVMENU_GET_CHINFO_BY_GUID, sci);
                        ChannelInfo aChannel = msg.aChannel;
                        AddPhotoLibraryAlbums(aChannel);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            ItemContainerGenerator generator = sender as ItemContainerGenerator;
            // Other states, such as GeneratingContainers, are ignored.
            if (generator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                // Queued through BeginInvoke rather than called directly, so the refresh runs
                // after the generator has finished raising this notification.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new evtaTixMain.TreeviewDownloadDelegate(tvPhotoLibrary_DisplayDownloading));

            }
        }
        #endregion
        #endregion
    }
}
