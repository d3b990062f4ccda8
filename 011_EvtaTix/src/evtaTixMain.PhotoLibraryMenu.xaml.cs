/*
 * Builds the right-click menus of the photo library tree and carries out their commands: play,
 * update, delete and open folder, for a channel or an album. The right-button handler picks one of
 * three menus from the data context under the pointer. A null context gives the root menu, a row
 * with SimChannel gives the channel menu, and other rows give the album menu, found by matching
 * channel and album GUIDs. Most row menu items carry their target in their DataContext, and the
 * click handlers read it back from there. The handlers share state through msg: the gallery
 * channel list, download progress, GUID lists of updating, downloading and paused channels, cover
 * cache and per-channel album update lists. They hand work on through DFTM.Instance.SendMsg, while
 * the public methods let other code remove channels or albums from the tree, rename a channel,
 * select a row or open a folder.
 */
using System;
using System.Threading;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DigitalFrame.StructureDefine;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.IO;
using System.Windows.Threading;
using EvtaTix.Properties;
using System.Windows.Interop;
using System.Windows.Media.Effects;
using System.Diagnostics;
using DigitalFrame.TerminalManager;

namespace EvtaTix
{
    ///<summary>
    ///Interaction logic for evtaTixMain.xaml
    ///</summary>
    public partial class evtaTixMain : System.Windows.Window, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
    {

        /// <summary>
        /// A new ContextMenu is built on every right-button release and attached to the element it
        /// belongs to, so the menu always matches the row under the pointer at that moment.
        /// </summary>
        void tvPhotoLibrary_PreviewMouseRightButtonUp(object sender, MouseEventArgs e)
        {
            #region Open menu

                // OriginalSource is the innermost element hit. On a row its DataContext is the
                // bound treeviewContent; anywhere else this yields null and selects the root menu.
                treeviewContent ctxTVI = (e.OriginalSource as FrameworkElement).DataContext as treeviewContent;
                
                ContextMenu menu = new ContextMenu();
                // The Opened and Closed handlers read menu.DataContext, so each branch below sets
                // it to the TreeViewItem the menu is attached to.
                menu.Opened += tvPhotoLibrary_contextMenuOpened;
                menu.Closed += tvPhotoLibrary_contextMenuClosed;
                
                if (ctxTVI == null)
                {
                    MenuItem menuitem_Play = new MenuItem();
                    menuitem_Play.Header = Properties.Resources.Menuitem_ContextMenu_Play;
                    // Play and Update All are disabled when the root item has no channel rows.
                    menuitem_Play.IsEnabled = tvPhotoLibrary.HasItems;
                    menuitem_Play.Click += new RoutedEventHandler(menuitem_Play_MyGallery);
                    menu.Items.Add(menuitem_Play);

                    //Separator
                    Separator separator = new Separator();
                    menu.Items.Add(separator);

                    MenuItem menuitem_UpdateSelChs = new MenuItem();
                    menuitem_UpdateSelChs.Header = Properties.Resources.Menuitem_ContextMenu_Update_Selected_Channels;
                    // Update Selected acts on the selection in the PhotoLibraryPage list view, not
                    // the tree, so it is enabled by that list's selection count.
                    menuitem_UpdateSelChs.IsEnabled = this.PhotoLibraryPage.lvPhotoLibrary.SelectedItems.Count > 0;
                    menuitem_UpdateSelChs.Click += new RoutedEventHandler(menuitem_UpdateSelectChannels_Click);                   
                    menu.Items.Add(menuitem_UpdateSelChs);

                    MenuItem menuitem_UpdateAllChs = new MenuItem();
                    menuitem_UpdateAllChs.Header = Properties.Resources.Menuitem_ContextMenu_Update_All_Channels;
                    menuitem_UpdateAllChs.IsEnabled = tvPhotoLibrary.HasItems;
                    // Clearing InputGestureText lets the text come from the command, if the
                    // command defines one. The command is routed to DORMETRO_EyeStage so it
                    // reaches the handler bound there. The copies in the row branches set no
                    // CommandTarget and route from keyboard focus instead.
                    menuitem_UpdateAllChs.InputGestureText = null;
                    menuitem_UpdateAllChs.Command = CustomShortCutCommands.UpdateAllCommand;
                    menuitem_UpdateAllChs.CommandTarget = this.DORMETRO_EyeStage;

                    menu.Items.Add(menuitem_UpdateAllChs);

                    // The root item becomes the menu's DataContext and owner, so the open and
                    // close handlers can reach its template.
                    menu.DataContext = tvPhotoLibrary;
                    tvPhotoLibrary.ContextMenu = menu;
                }
                else
                {
                    // Channel rows are direct children of the root, so the root's generator finds
                    // their containers. An album row belongs to its channel's generator and gives
                    // null here, so it falls to the album branch, as does any row without
                    // SimChannel.
                    TreeViewItem searchItem = tvPhotoLibrary.ItemContainerGenerator.ContainerFromItem(ctxTVI) as TreeViewItem;
                    if (searchItem != null && ctxTVI.SimChannel != null)
                    {
                        // Channel menu: Play, Update Current Channel, Update All, Delete and Go to
                        // folder, separated into groups.
                        MenuItem menuitem_Play = new MenuItem();
                        menuitem_Play.Header = Properties.Resources.Menuitem_ContextMenu_Play;
                        menuitem_Play.DataContext = ctxTVI;                          
                        menuitem_Play.Click += new RoutedEventHandler(menuitem_Play_MyGallery_Channel);
                        menu.Items.Add(menuitem_Play);

                        //Separator
                        Separator separator = new Separator();
                        menu.Items.Add(separator);

                        MenuItem menuitem_UpdateSelCh = new MenuItem();
                        menuitem_UpdateSelCh.Header = Properties.Resources.Menuitem_ContextMenu_Update_Current_Channel;
                        // Update Current Channel carries the SimplifyChannelInfo itself, which
                        // menuitem_UpdateSelectChannel_Click casts back from the sender.
                        menuitem_UpdateSelCh.DataContext = ctxTVI.SimChannel;
                        menuitem_UpdateSelCh.Click += new RoutedEventHandler(menuitem_UpdateSelectChannel_Click);
                        menu.Items.Add(menuitem_UpdateSelCh);

                        MenuItem menuitem_UpdateAllChs = new MenuItem();
                        menuitem_UpdateAllChs.Header = Properties.Resources.Menuitem_ContextMenu_Update_All_Channels;
                        menuitem_UpdateAllChs.InputGestureText = null;
                        menuitem_UpdateAllChs.Command = CustomShortCutCommands.UpdateAllCommand;
                        menu.Items.Add(menuitem_UpdateAllChs);

                        //Separator
                        separator = new Separator();
                        menu.Items.Add(separator);

                        MenuItem menuitem_Delete = new MenuItem();
                        menuitem_Delete.Header = Properties.Resources.Menuitem_ContextMenu_Delete;
                        // searchItem.DataContext is the same treeviewContent that ctxTVI came
                        // from; the delete handler casts it back from the sender.
                        menuitem_Delete.DataContext = searchItem.DataContext;
                        menuitem_Delete.Click += new RoutedEventHandler(menuItem_Delete_MyGallery_Channel);
                        menu.Items.Add(menuitem_Delete);

                        MenuItem menuitem_Goto = new MenuItem();
                        menuitem_Goto.Header = Properties.Resources.Menuitem_ContextMenu_Goto;
                        // The channel folder is DownloadPath with the channel GUID appended
                        // directly, so DownloadPath must already end with a path separator for
                        // this to name a subfolder.
                        string datacontext = msg.GeneralSetting.DownloadPath + ctxTVI.SimChannel.CHGUID;
                        menuitem_Goto.DataContext = datacontext;
                        menuitem_Goto.Click += new RoutedEventHandler(gotoItem_Click);
                        menu.Items.Add(menuitem_Goto);

                        menu.DataContext = searchItem;
                        searchItem.ContextMenu = menu;
                    }
                    else
                    {
                        // The album row is reached through the containers. The code first finds
                        // the channel whose GUID equals the album's AlbumChannelInfo GUID, then
                        // that channel's child whose AlbumGUID matches. If nothing matches, no
                        // menu is attached.
                        for (int i = 0; i < tvPhotoLibrary.Items.Count; i++)
                        {
                            TreeViewItem channelItem = tvPhotoLibrary.ItemContainerGenerator.ContainerFromIndex(i) as TreeViewItem;
                            treeviewContent channel = channelItem.DataContext as treeviewContent;
                            if (channel.SimChannel.CHGUID == ctxTVI.AlbumChannelInfo.CHGUID)
                            {
                                for (int j = 0; j < channelItem.Items.Count; j++)
                                {
                                    TreeViewItem albumItem = channelItem.ItemContainerGenerator.ContainerFromIndex(j) as TreeViewItem;
                                    treeviewContent album = albumItem.DataContext as treeviewContent;
                                    if (album.AlbumInfo.AlbumGUID == ctxTVI.AlbumInfo.AlbumGUID)
                                    {
                                        // Album menu: Play, Update Current Album, Update All,
                                        // Delete and Go to folder, each item holding the matched
                                        // album row's treeviewContent.
                                        MenuItem menuitem_Play = new MenuItem();
                                        menuitem_Play.Header = Properties.Resources.Menuitem_ContextMenu_Play;
                                        menuitem_Play.DataContext = album;
                                        menuitem_Play.Click += new RoutedEventHandler(menuitem_Play_MyGallery_Album);
                                        menu.Items.Add(menuitem_Play);

                                        //Separator
                                        Separator separator = new Separator();
                                        menu.Items.Add(separator);

                                        MenuItem menuitem_UpdateSelAlbum = new MenuItem();
                                        menuitem_UpdateSelAlbum.Header = Properties.Resources.Menuitem_ContextMenu_Update_Current_Album;
                                        menuitem_UpdateSelAlbum.DataContext = album;
                                        menuitem_UpdateSelAlbum.Click += new RoutedEventHandler(updateAlbumItem_Click);
                                        menu.Items.Add(menuitem_UpdateSelAlbum);

                                        MenuItem menuitem_updateAllChs = new MenuItem();
                                        menuitem_updateAllChs.Header = Properties.Resources.Menuitem_ContextMenu_Update_All_Channels;
                                        menuitem_updateAllChs.InputGestureText = null;
                                        menuitem_updateAllChs.Command = CustomShortCutCommands.UpdateAllCommand;
                                        menu.Items.Add(menuitem_updateAllChs);

                                        //Separator
                                        separator = new Separator();
                                        menu.Items.Add(separator);

                                        MenuItem menuitem_Delete = new MenuItem();
                                        menuitem_Delete.Header = Properties.Resources.Menuitem_ContextMenu_Delete;
                                        menuitem_Delete.DataContext = album;
                                        // Delete is disabled while the owning channel's GUID is in
                                        // DownloadingChannelGUID or UpdateChannelGUID, that is,
                                        // while it is downloading or updating.
                                        menuitem_Delete.IsEnabled = !msg.DownloadingChannelGUID.Contains(channel.SimChannel.CHGUID) && !msg.UpdateChannelGUID.Contains(channel.SimChannel.CHGUID);
                                        menuitem_Delete.Click += new RoutedEventHandler(menuItem_Delete_MyGallery_Album);
                                        menu.Items.Add(menuitem_Delete);

                                        MenuItem menuitem_Goto = new MenuItem();
                                        menuitem_Goto.Header = Properties.Resources.Menuitem_ContextMenu_Goto;

                                        // The album folder is one level below the channel folder:
                                        // DownloadPath, channel GUID, a backslash, then the album
                                        // GUID.
                                        string datacontext = msg.GeneralSetting.DownloadPath + album.AlbumChannelInfo.CHGUID + "\\" + album.AlbumInfo.AlbumGUID;
                                        menuitem_Goto.DataContext = datacontext;
                                        menuitem_Goto.Click += new RoutedEventHandler(gotoItem_Click);


                                        menu.Items.Add(menuitem_Goto);

                                        menu.DataContext = albumItem;
                                        albumItem.ContextMenu = menu;
                                        // This break leaves the album loop. The outer break then
                                        // stops the channel scan once the owning channel is found,
                                        // even if no album in it matched.
                                        break;
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
            #endregion Open menu
        }

        /// <summary>
        /// Plays the whole gallery from the root menu. It sets the photo library as the playing
        /// position, flags the first playlist entry as a downloaded channel and sends it, then
        /// requests play of the first gallery channel.
        /// </summary>
        private void menuitem_Play_MyGallery(object sender, RoutedEventArgs e)
        {     
            msg.CurrentPlayingPosition = PlayingPosition.PhotoLibrary;
            // Both PlaylistCollection and PhotoLibraryChCollection are indexed at 0, so both must
            // hold at least one entry.
            PlaylistInfo plinfo = msg.GeneralSetting.PlaylistCollection[0];
            plinfo.CurrrentChannelIsDownload = true;
            // The playlist info is sent before the play request, and OnButtonPlayClick comes last;
            // the channel and album play handlers keep the same order.
            DFTM.Instance.SendMsg(MessageList.SetPlayListInfoEventKey, plinfo);
            DFTM.Instance.SendMsg(MessageList.PlaySelectedPhotoLibraryEventKey, msg.PhotoLibraryChCollection[0]);

            OnButtonPlayClick();
        }

        /// <summary>
        /// Queues an update for each selected list row whose channel still exists in the network
        /// channel list. Rows without a match set missingLiveChannel and trigger one warning after
        /// the loop, not one per row.
        /// </summary>
        private void menuitem_UpdateSelectChannels_Click(object sender, RoutedEventArgs e)
        {
            if (this.PhotoLibraryPage.lvPhotoLibrary.SelectedItems.Count == 0)
            {
                MessageBox.Show("No My Gallery Channel Selected");
                return;
            }

            // The GUIDs of msg.ChannelChCollection are gathered into a list on each click and used
            // as the membership test for every selected row.
            List<string> networkchGuids = new List<string>();
            SimplifyChannelInfoCollection netchCols = msg.ChannelChCollection;
            for (int index = 0; index < netchCols.Count; index++)
            {
                networkchGuids.Add(netchCols[index].CHGUID);
            }

            bool missingLiveChannel = false;
            for (int index = 0; index < this.PhotoLibraryPage.lvPhotoLibrary.SelectedItems.Count; index++)
            {
                listviewContent tmp = this.PhotoLibraryPage.lvPhotoLibrary.SelectedItems[index] as listviewContent;
                if (networkchGuids.Contains(tmp.SChInfo.CHGUID))
                {
                    // UpdateChannelGUID is kept free of duplicates: a GUID is added only when
                    // absent, so updating the same channel twice leaves one entry.
                    if (!msg.UpdateChannelGUID.Contains(tmp.SChInfo.CHGUID))
                    {
                        msg.UpdateChannelGUID.Add(tmp.SChInfo.CHGUID);
                    }

                    // msg.aChannel is read right after the DownloadChannelGUIDEventKey send and
                    // forwarded as the full ChannelInfo with UpdateChannelBlockEventKey, so these
                    // two sends must stay in this order.
                    DFTM.Instance.SendMsg(MessageList.DownloadChannelGUIDEventKey, tmp.SChInfo);
                    ChannelInfo fullchinfo = msg.aChannel;
                    DFTM.Instance.SendMsg(MessageList.UpdateChannelBlockEventKey, fullchinfo);
                }
                else
                {
                    missingLiveChannel = true;
                }
            }
            if (missingLiveChannel == true)
            {
                // Display message box
                MessageBox.Show(Properties.Resources.String_Update_MessageBox_Message, Properties.Resources.String_Update_MessageBox_Caption, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            // The list page progress and tree header are refreshed once after the loop, whether or
            // not any row matched.
            PhotoLibraryPage.PhotoLibraryPage_DownloadProgress(msg.DownloadProgress);
            tvPhotoLibrary_Hearder_DisplayDownloading();
        }

        /// <summary>
        /// Plays a single channel with the same setup as the gallery play. The channel comes from
        /// the clicked item rather than index 0.
        /// </summary>
        private void menuitem_Play_MyGallery_Channel(object sender, RoutedEventArgs e)
        {        
            msg.CurrentPlayingPosition = PlayingPosition.PhotoLibrary;
            PlaylistInfo plinfo = msg.GeneralSetting.PlaylistCollection[0];
            plinfo.CurrrentChannelIsDownload = true;
            DFTM.Instance.SendMsg(MessageList.SetPlayListInfoEventKey, plinfo);

            // OriginalSource is the clicked MenuItem, whose DataContext was set to the row's
            // treeviewContent when the menu was built.
            treeviewContent ctxTVI = (e.OriginalSource as FrameworkElement).DataContext as treeviewContent;
            DFTM.Instance.SendMsg(MessageList.PlaySelectedPhotoLibraryEventKey, ctxTVI.SimChannel);

            OnButtonPlayClick();
        }

        /// <summary>
        /// Deletes a channel after a Yes/No prompt that defaults to No. The channel is removed from
        /// the gallery structures in msg and from both the tree and the list view, and then DFTM is
        /// sent a one-element delete list.
        /// </summary>
        private void menuItem_Delete_MyGallery_Channel(object sender, RoutedEventArgs e)
        {
            treeviewContent ctxTVI = (sender as FrameworkElement).DataContext as treeviewContent;            

             String Messagebox_message = Properties.Resources.MessageBox_Delete_Channel_Message;
            String Messagebox_caption = Properties.Resources.MessageBox_Delete_Channel_Caption;

            MessageBoxResult msgresult = MessageBox.Show(Messagebox_message, Messagebox_caption, MessageBoxButton.YesNo, MessageBoxImage.Warning,MessageBoxResult.No);

            if (msgresult == MessageBoxResult.No)
                return ;




            CustomObservableCollection<treeviewContent> channels = tvPhotoLibrary.ItemsSource as CustomObservableCollection<treeviewContent>;

            List<SimplifyChannelInfo> deletChannelList = new List<SimplifyChannelInfo>();
            deletChannelList.Add(ctxTVI.SimChannel);

            // Only the first matching entry is removed from PhotoLibraryChCollection and from
            // DownloadProgress. Each RemoveAt is followed by break, so no loop reads indices
            // shifted by the removal.
            for (int dci = 0; dci < msg.PhotoLibraryChCollection.Count; dci++)
            {
                if (msg.PhotoLibraryChCollection[dci].CHGUID == ctxTVI.SimChannel.CHGUID)
                {
                    msg.PhotoLibraryChCollection.RemoveAt(dci);                    
                    break;
                }
            }
            for (int p = 0; p < msg.DownloadProgress.Count; p++)
            {
                ChannelInfo tempCh = msg.DownloadProgress[p].Channel;
                if (tempCh.CHGUID == ctxTVI.SimChannel.CHGUID)
                {
                    msg.DownloadProgress.RemoveAt(p);
                    break;
                }

            }

            msg.DownloadingChannelGUID.Remove(ctxTVI.SimChannel.CHGUID);
            msg.DownloadingPauseGUID.Remove(ctxTVI.SimChannel.CHGUID);


            tvPhotoLibrary_Hearder_DisplayDownloading();     
            CustomObservableCollection<listviewContent> lvchannels = this.PhotoLibraryPage.lvPhotoLibrary.ItemsSource as CustomObservableCollection<listviewContent>;
            if (lvchannels != null)
            {
                // The foreach breaks right after Remove, so enumeration does not go on over the
                // changed collection.
                foreach (listviewContent item in lvchannels)
                {
                    if (item.SChInfo.CHGUID == ctxTVI.SimChannel.CHGUID)
                    {
                        lvchannels.Remove(item);
                        break;
                    }

                }
            }

            // Cover cache entries are keyed by channel GUID. The matching key is removed, and the
            // loop breaks before enumerating the table further.
            foreach (DictionaryEntry cItem in msg.PhotoLibraryCovers)
            {
                if (cItem.Key as string == ctxTVI.SimChannel.CHGUID)
                {
                    msg.PhotoLibraryCovers.Remove(cItem.Key);
                    break;
                }
            }


            // The tree row is removed last, after ctxTVI has served every lookup above. If no
            // channels remain, the root is collapsed.
            channels.Remove(ctxTVI);
            DFTM.Instance.SendMsg(MessageList.DeleteChannelInfo_GUIDdEventKey, deletChannelList);
            if (channels.Count == 0)
                tvPhotoLibrary.IsExpanded = false;
           
        }

        /// <summary>
        /// Removes the tree rows of channels deleted elsewhere, matched by CHGUID. Matches are
        /// collected first and removed in a second loop, because the first loop enumerates the
        /// collection being changed. Only the tree is touched; msg state is left as it is.
        /// </summary>
        public void PhotoLibraryDeleteChannels(List<SimplifyChannelInfo> deleteList)
        {
            CustomObservableCollection<treeviewContent> channels = tvPhotoLibrary.ItemsSource as CustomObservableCollection<treeviewContent>;
            List<treeviewContent> deleteTreeList = new List<treeviewContent>();
            foreach (treeviewContent cItem in channels)
            {
                foreach (SimplifyChannelInfo dItem in deleteList)
                {
                    if (cItem.SimChannel.CHGUID == dItem.CHGUID)
                    {
                        deleteTreeList.Add(cItem);
                    }
                }
            }

            for (int i = 0; i < deleteTreeList.Count; i++)
            {
                channels.Remove(deleteTreeList[i]);
            }

            if (channels.Count == 0)
                tvPhotoLibrary.IsExpanded = false;
        }

        /// <summary>
        /// Updates one channel from its row menu. If the channel is no longer in
        /// msg.ChannelChCollection, it shows a warning and stops. Otherwise it marks the channel
        /// for update, clears its cached cover and refreshes the three progress displays before
        /// sending, unlike the multi-select handler, which sends first.
        /// </summary>
        private void menuitem_UpdateSelectChannel_Click(object sender, RoutedEventArgs e)
        {
            SimplifyChannelInfo channel = (sender as MenuItem).DataContext as SimplifyChannelInfo;
            List<string> networkchGuids = new List<string>();
            SimplifyChannelInfoCollection netchCols = msg.ChannelChCollection;
            for (int index = 0; index < netchCols.Count; index++)
            {
                networkchGuids.Add(netchCols[index].CHGUID);
            }

            if (!networkchGuids.Contains(channel.CHGUID))
            {
                MessageBox.Show(Properties.Resources.String_Update_MessageBox_Message, Properties.Resources.String_Update_MessageBox_Caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (!msg.UpdateChannelGUID.Contains(channel.CHGUID))
            {
                msg.UpdateChannelGUID.Add(channel.CHGUID);
            }
            if (msg.PhotoLibraryCovers.ContainsKey(channel.CHGUID))
            {
                // The cover entry is set to null rather than removed, so the key stays and a later
                // ContainsKey still finds it.
                msg.PhotoLibraryCovers[channel.CHGUID] = null;
            }
            PhotoLibraryPage.PhotoLibraryPage_DownloadProgress(msg.DownloadProgress);
            tvPhotoLibrary_Hearder_DisplayDownloading();
            tvPhotoLibrary_DisplayDownloading();

            // The same send-then-read order as in the multi-select handler: msg.aChannel is taken
            // right after DownloadChannelGUIDEventKey.
            DFTM.Instance.SendMsg(MessageList.DownloadChannelGUIDEventKey, channel);
            ChannelInfo fullchinfo = msg.aChannel;
            DFTM.Instance.SendMsg(MessageList.UpdateChannelBlockEventKey, fullchinfo);
        }
        /// <summary>
        /// Plays one album. It finds the gallery channel whose GUID matches the album's channel,
        /// sends that channel and then the album Id, and starts playback. If no channel matches,
        /// nothing is sent, but OnButtonPlayClick still runs.
        /// </summary>
        private void menuitem_Play_MyGallery_Album(object sender, RoutedEventArgs e)
        {
            msg.CurrentPlayingPosition = PlayingPosition.PhotoLibrary;
            PlaylistInfo plinfo = msg.GeneralSetting.PlaylistCollection[0];
            plinfo.CurrrentChannelIsDownload = true;
            DFTM.Instance.SendMsg(MessageList.SetPlayListInfoEventKey, plinfo);

            treeviewContent ctxTVI = (e.OriginalSource as FrameworkElement).DataContext as treeviewContent;
            foreach (SimplifyChannelInfo item in msg.PhotoLibraryChCollection)
            {
                if (item.CHGUID == ctxTVI.AlbumChannelInfo.CHGUID)
                {
                    DFTM.Instance.SendMsg(MessageList.PlaySelectedPhotoLibraryEventKey, item);
                    DFTM.Instance.SendMsg(MessageList.PlaySelectedPhotoLibraryAlbumIdEventKey, ctxTVI.AlbumInfo.Id);


                    break;
                }
                
            }

            OnButtonPlayClick();
        }

        /// <summary>
        /// Deletes an album after a prompt that defaults to No. DFTM receives a list holding one
        /// Hashtable that maps the album's ChannelInfo to its AlbumInfo. The row is then removed
        /// from its channel's TreeMenu.
        /// </summary>
        private void menuItem_Delete_MyGallery_Album(object sender, RoutedEventArgs e)
        {
            treeviewContent ctxTVI = (sender as FrameworkElement).DataContext as treeviewContent;
            
            String Messagebox_message = Properties.Resources.MessageBox_Delete_Album_Message;
            String Messagebox_caption = Properties.Resources.MessageBox_Delete_Album_Caption;

            if (MessageBox.Show(Messagebox_message, Messagebox_caption, MessageBoxButton.YesNo, MessageBoxImage.Warning,MessageBoxResult.No) == MessageBoxResult.No)
                return ;


            CustomObservableCollection<treeviewContent> channels = tvPhotoLibrary.ItemsSource as CustomObservableCollection<treeviewContent>;

            List<Hashtable> deleteList = new List<Hashtable>();
            Hashtable hashtable = new Hashtable();

            hashtable.Add(ctxTVI.AlbumChannelInfo, ctxTVI.AlbumInfo);
            deleteList.Add(hashtable);

            DFTM.Instance.SendMsg(MessageList.DeleteMypublicMyGallery, deleteList);


            // Every channel row is scanned, with no break. The channel row itself stays in the
            // tree even when its last album is removed.
            for (int i = 0; i < channels.Count; i++)
            {
                if (channels[i].SimChannel.CHGUID == ctxTVI.AlbumChannelInfo.CHGUID)
                {
                    channels[i].TreeMenu.Remove(ctxTVI);
                    // When the channel has no albums left, its GUID leaves the update, paused and
                    // downloading lists, and its first DownloadProgress entry is dropped before
                    // the tree progress display is refreshed.
                    if (channels[i].TreeMenu.Count == 0)
                    {
                        msg.UpdateChannelGUID.Remove(ctxTVI.AlbumChannelInfo.CHGUID);

                        msg.DownloadingPauseGUID.Remove(ctxTVI.AlbumChannelInfo.CHGUID);

                        msg.DownloadingChannelGUID.Remove(ctxTVI.AlbumChannelInfo.CHGUID);



                        for (int dPindex = 0; dPindex < msg.DownloadProgress.Count; dPindex++)
                        {
                            if (msg.DownloadProgress[dPindex].Channel.CHGUID == ctxTVI.AlbumChannelInfo.CHGUID)
                            {
                                msg.DownloadProgress.RemoveAt(dPindex);
                                break;
                            }
                        }
                        tvPhotoLibrary_DisplayDownloading();
                    }
                }
            }


        }

        /// <summary>
        /// Removes album rows of one channel, given album GUIDs from elsewhere. The channel is
        /// found by GUID and its matching albums are collected, then removed in a second pass so
        /// TreeMenu is not changed while its indices are scanned.
        /// </summary>
        public void PhotoLibraryDeleteAlbums(SimplifyChannelInfo sChinfo, List<string> delectAlbums)
        {
            CustomObservableCollection<treeviewContent> channels = tvPhotoLibrary.ItemsSource as CustomObservableCollection<treeviewContent>;

            List<treeviewContent> deleteTreeList = new List<treeviewContent>();
            int chindex = -1;
            for (int i = 0; i < channels.Count; i++)
            {
                if (channels[i].SimChannel.CHGUID == sChinfo.CHGUID)
                {
                    chindex = i;//find the channel
                    for (int j=0;j<channels[i].TreeMenu.Count;j++)
                    {
                        if (delectAlbums.Contains( channels[i].TreeMenu[j].AlbumInfo.AlbumGUID))
                        {
                            deleteTreeList.Add( channels[i].TreeMenu[j]);
                        }
                    }
                    break;
                }
            }

            // chindex stays -1 when no channel matched, so an unknown channel returns with no
            // change. Album GUIDs that match no row are simply ignored.
            if (chindex == -1)
            {
                return;
            }
            for (int i = 0; i < deleteTreeList.Count; i++)
            {
                channels[chindex].TreeMenu.Remove(deleteTreeList[i]);
            }
        }

        /// <summary>
        /// Updates one album. It checks that the channel still exists in ChannelChCollection and
        /// marks it in UpdateChannelGUID. It then records the album GUID for the channel in
        /// msg.UpdateAlbumCollection, narrows the channel's download album lists to this album,
        /// removes its cover and sends the ChannelInfo with UpdateChannelBlockEventKey.
        /// </summary>
        private void updateAlbumItem_Click(object sender, RoutedEventArgs e)
        {
            treeviewContent ctxTVI = (sender as MenuItem).DataContext as treeviewContent;
            List<string> networkchGuids = new List<string>();
            SimplifyChannelInfoCollection netchCols = msg.ChannelChCollection;
            for (int index = 0; index < netchCols.Count; index++)
            {
                networkchGuids.Add(netchCols[index].CHGUID);
            }

            if (!networkchGuids.Contains(ctxTVI.AlbumChannelInfo.CHGUID))
            {
                MessageBox.Show(Properties.Resources.String_Update_MessageBox_Message, Properties.Resources.String_Update_MessageBox_Caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (!msg.UpdateChannelGUID.Contains(ctxTVI.AlbumChannelInfo.CHGUID))
            {
                msg.UpdateChannelGUID.Add(ctxTVI.AlbumChannelInfo.CHGUID);
            }

            List<string> tempAlbumList = new List<string>();
            Hashtable updateDic = msg.UpdateAlbumCollection;
            // UpdateAlbumCollection maps a channel GUID to a List<string> of album GUIDs. A new
            // empty list is stored at once, so the Add below fills the same instance; an existing
            // list is reused. For example, updating album A and then album B of channel C leaves C
            // mapped to [A, B], and updating A again adds nothing.
            if (updateDic.ContainsKey(ctxTVI.AlbumChannelInfo.CHGUID))
            {
                tempAlbumList = updateDic[ctxTVI.AlbumChannelInfo.CHGUID] as List<string>;
            }
            else
            {
                updateDic.Add(ctxTVI.AlbumChannelInfo.CHGUID, tempAlbumList);
            }

            tvPhotoLibrary_DisplayDownloading();
            tvPhotoLibrary_Hearder_DisplayDownloading();
            this.PhotoLibraryPage.PhotoLibraryPage_DownloadProgress(msg.DownloadProgress);
            this.PhotoLibraryChannelPage.ProgressBarProgress_SpecifyAlbumUpdate(ctxTVI.AlbumInfo.AlbumGUID);

             ChannelInfo chInfo = ctxTVI.AlbumChannelInfo;


             AlbumInfo selectAlnInfo = ctxTVI.AlbumInfo;
             // The account, Id and password lists are cleared and refilled together, so each ends
             // up holding one entry, at index 0, for this album.
             chInfo.Download_AlbumAccount.Clear();
             chInfo.Download_AlbumId.Clear();
             chInfo.Download_AlbumPwd.Clear();
             chInfo.Download_AlbumAccount.Add(selectAlnInfo.Account);
             chInfo.Download_AlbumId.Add(selectAlnInfo.Id);
             chInfo.Download_AlbumPwd.Add(selectAlnInfo.Password);

             if (!tempAlbumList.Contains(ctxTVI.AlbumInfo.AlbumGUID))
             {
                 tempAlbumList.Add(ctxTVI.AlbumInfo.AlbumGUID);
                 updateDic[ctxTVI.AlbumChannelInfo.CHGUID] = tempAlbumList;
             }
             this.PhotoLibraryChannelPage.DeleteAlbumCover(chInfo.CHGUID, selectAlnInfo.AlbumGUID);
               // Sent last, after the album lists were narrowed and the GUID recorded.
               DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(MessageList.UpdateChannelBlockEventKey, chInfo);
        }

        /// <summary>
        /// Reads the folder path that the menu builder stored as the Go to item's DataContext.
        /// </summary>
        private void gotoItem_Click(object sender, RoutedEventArgs e)
        {
            string datacontext = (e.OriginalSource as FrameworkElement).DataContext.ToString();
            GoToFolder(datacontext);
        }

        /// <summary>
        /// Only a path that exists as a folder or a file is opened; anything else shows the
        /// invalid-path message. Process.Start runs on a BackgroundWorker thread after a 10 ms
        /// pause, so the UI thread returns at once.
        /// </summary>
        public void GoToFolder(string folderPath)
        {
            if (Directory.Exists(folderPath) || File.Exists(folderPath))
            {                
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += new DoWorkEventHandler((object obj, DoWorkEventArgs e) =>
                {
                    Thread.Sleep(10);
                    Process.Start(folderPath);
                });
                worker.RunWorkerAsync();               
            }
            else
                MessageBox.Show(Properties.Resources.String_Invalid_Folder_Path);
        }

        /// <summary>
        /// Shows the second child of the row template's root Grid while the menu is open; the
        /// Closed handler hides it again. A menu whose DataContext is not a TreeViewItem skips
        /// this. The template's first visual child must be a Grid with at least two children.
        /// </summary>
        private void tvPhotoLibrary_contextMenuOpened(object sender, RoutedEventArgs e)
        {
            TreeViewItem tmpTVI = (sender as FrameworkElement).DataContext as TreeViewItem;
            if (tmpTVI != null)
            {
                Grid templatGrid = VisualTreeHelper.GetChild(tmpTVI, 0) as Grid;
                templatGrid.Children[1].Visibility = Visibility.Visible;
            }
        }

        private void tvPhotoLibrary_contextMenuClosed(object sender, RoutedEventArgs e)
        {
            TreeViewItem tmpTVI = (sender as FrameworkElement).DataContext as TreeViewItem;
            if (tmpTVI != null)
            {
                Grid templatGrid = VisualTreeHelper.GetChild(tmpTVI, 0) as Grid;
                // Hidden keeps the element's layout space, so the row does not shift when the menu
                // closes.
                templatGrid.Children[1].Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// On a mouse release over a row, this sets the channel used by Treeview_Gallery_EditBox. A
        /// channel row supplies the full ChannelInfo, taken from msg.aChannel right after the
        /// DownloadChannelGUIDEventKey send. An album row supplies its own AlbumChannelInfo.
        /// Releases outside a row return at once.
        /// </summary>
        private void tvPhotoLibrary_MouseUp(object sender, MouseButtonEventArgs e)
        {
            treeviewContent ctxTVI = (e.OriginalSource as FrameworkElement).DataContext as treeviewContent;

            if (ctxTVI == null)
                return;

            ChannelInfo updatechannel = new ChannelInfo();
            if (ctxTVI.SimChannel != null)
            {
                DFTM.Instance.SendMsg(MessageList.DownloadChannelGUIDEventKey, ctxTVI.SimChannel);
                updatechannel = msg.aChannel; 
            }
            else 
            {
                updatechannel = ctxTVI.AlbumChannelInfo;
            }
            Treeview_Gallery_EditBox._channelInfo = updatechannel;
        }



        #region "PublicMyGallery_Function"

        /// <summary>
        /// Static: it only sends the ChannelInfo under DownloadChannelInfoEventKey. The tree row's
        /// name is set by RefreshPhotoLibrary.
        /// </summary>
        public static void RenamePhotoLibraryName(ChannelInfo chInfo)
        {
            DFTM.Instance.SendMsg(MessageList.DownloadChannelInfoEventKey, chInfo);
        }
        /// <summary>
        /// Copies the new Name onto the first tree row whose SimChannel GUID matches, skipping rows
        /// with a null SimChannel. The index runs over tvPhotoLibrary.Items while reading channels,
        /// so both must hold the same rows in the same order.
        /// </summary>
        public void RefreshPhotoLibrary(ChannelInfo chInfo)
        {
            CustomObservableCollection<treeviewContent> channels = tvPhotoLibrary.ItemsSource as CustomObservableCollection<treeviewContent>;

            for (int i = 0; i < tvPhotoLibrary.Items.Count; i++)
            {
                if (channels[i].SimChannel != null)
                {
                    if (channels[i].SimChannel.CHGUID == chInfo.CHGUID)
                    {
                        channels[i].SimChannel.Name = chInfo.Name;
                        break;
                    }
                }
            }
            tvPhotoLibrary.ItemsSource = channels;
        }

        /// <summary>
        /// The root and then the channel are expanded, and layout is forced, so their item
        /// containers exist before ContainerFromIndex is called. An albumIndex of -1 or less
        /// focuses the channel row; otherwise the album row gets focus. For example, (2, 0) expands
        /// the third channel and focuses its first album, while (2, -1) focuses the third channel.
        /// A missing container means nothing gets focus.
        /// </summary>
        public void tvPhotoLibrary_MyGallery_Select(int channelIndex, int albumIndex)
        {
            tvPhotoLibrary.IsExpanded = true;
            tvPhotoLibrary.UpdateLayout();
            TreeViewItem selectedChannel = tvPhotoLibrary.ItemContainerGenerator.ContainerFromIndex(channelIndex) as TreeViewItem;

            if (albumIndex > -1)
            {
                if (selectedChannel != null)
                {
                    selectedChannel.IsExpanded = true;
                    selectedChannel.UpdateLayout();
                    TreeViewItem selectedAlbum = selectedChannel.ItemContainerGenerator.ContainerFromIndex(albumIndex) as TreeViewItem;
                    if (selectedAlbum != null)
                    {
                        selectedAlbum.Focus();
                    }
                }
            }
            else
            {
                if (selectedChannel != null)
                {
                    selectedChannel.Focus();
                }
            }


        }
        #endregion "PublicMyGallery_Function"
        /// <summary>
        /// Returns the total byte length of all files under d, recursing depth-first into
        /// subdirectories, and adds one to the filecount field per file. filecount is not reset
        /// here, so repeated calls keep adding to it. For example, a folder with files of 100 and
        /// 50 bytes and a subfolder with one 25-byte file returns 175 and raises filecount by 3.
        /// </summary>
        private long DirSize(DirectoryInfo d)
        {
            long size = 0;
            // Add file sizes.
            FileInfo[] fis = d.GetFiles();
            foreach (FileInfo fi in fis)
            {

                size += fi.Length;

                filecount++;
            }
            // Add subdirectory sizes.
            DirectoryInfo[] dis = d.GetDirectories();
            foreach (DirectoryInfo di in dis)
            {
                size += DirSize(di);
            }
            return size;


        }
    }
}
