/*
 * Shows the albums of one photo-library channel as list rows with a cover, a photo count, a
 * progress bar and action buttons, and drives import, update, delete and play requests for them.
 * LoadChannelAlbums finds the channel's albums in the shared message data and adds one row per
 * dispatcher pass through LoadPhotoLibraryChannelDelegate. Each pass fills a per-channel cover
 * cache by sending a message and reading the cover back from AllMsgData. The progress methods
 * reach into each row's generated visual tree by fixed child indexes, so they depend on the row
 * template's layout. Most actions go out through DFTM.Instance.SendMsg or through the main window
 * held in Tag.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Runtime.InteropServices;



using System.Drawing;
using System.Drawing.Imaging;
using System.Xml.Serialization;
using System.Drawing.Printing;

using Microsoft.Win32;
using DigitalFrame.TerminalManager;
using DigitalFrame.StructureDefine;
#endregion


namespace EvtaTix
{
    /// <summary>
    /// Interaction logic for pLibraryChannelPage.xaml
    /// </summary>
    public partial class pLibraryChannelPage : System.Windows.Controls.UserControl
    {
        #region Member Variables
        /// <summary>
        /// Simplified channel whose CHGUID decides whether the page is showing a cached list and
        /// whether this channel is downloading, updating or paused.
        /// </summary>
        private SimplifyChannelInfo _sCh;
        /// <summary>
        /// Full channel record used to look up albums and build download paths, and whose
        /// Download_Album lists are refilled before an update request is sent.
        /// </summary>
        private ChannelInfo _channel;
        /// <summary>
        /// Shared message-center state that this page both reads (albums, settings, progress lists)
        /// and writes (update collections, playing position).
        /// </summary>
        private allMsgCenter _msg;
        /// <summary>
        /// Rows bound to the list view; rebuilt only when a different channel is loaded, otherwise
        /// reused as is.
        /// </summary>
        private CustomObservableCollection<listviewContent> plChannelList;
        /// <summary>
        /// Album collection of the current channel, walked by index one album per dispatcher pass;
        /// null when the channel has no albums entry.
        /// </summary>
        private AlbumInfoCollection _albums;
        #endregion

        #region Win32Library Dll Import
        /// <summary>
        /// Frees the GDI bitmap handle returned by Bitmap.GetHbitmap, which the garbage collector
        /// does not release.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);
        #endregion

        #region Events

        #endregion

        #region Properties
        /// <summary>
        /// The page reads SChannel.CHGUID without null checks in several places, so the owner sets
        /// this before loading or using the menus.
        /// </summary>
        public SimplifyChannelInfo SChannel
        {
            get { return _sCh; }
            set { _sCh = value; }
        }
        
        
        /// <summary>
        /// Stays -1 until the owner assigns it; passed back to the main window with the row index
        /// when an album is opened.
        /// </summary>
        public Int32 _channelIndex = -1;

        /// <summary>
        /// LoadChannelAlbums matches albums against Channel but caches by SChannel, so both need to
        /// describe the same channel.
        /// </summary>
        public ChannelInfo Channel
        {
            get { return _channel; }
            set { _channel = value; }
        }
        

        /// <summary>
        /// Must be set before any load or event handler runs, since nearly every method
        /// dereferences it.
        /// </summary>
        public allMsgCenter AllMsgData
        {
            get { return _msg; }
            set { _msg = value; }
        }

        /// <summary>
        /// GUID of the channel whose rows are in plChannelList; an empty value forces the next
        /// LoadChannelAlbums to rebuild.
        /// </summary>
        String _cacheChannelGUID = String.Empty;
        public String CacheChannelGUID
        {
            get { return _cacheChannelGUID; }
            set { _cacheChannelGUID = value; }
        }


        #endregion

        /// <summary>
        /// Besides building the XAML tree, hooks header thumb drags so the column minimum widths
        /// can be enforced.
        /// </summary>
        public pLibraryChannelPage()
        {
            this.InitializeComponent();
            // Passing true registers for DragDelta even after the header has handled it, so
            // Thumb_DragDelta still runs during a column resize.
            lvPhotoLibraryChannel.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(Thumb_DragDelta), true);
        }

        #region Methods
        /// <summary>
        /// Signature used to queue LoadPhotoLibraryChannelDelegate on the dispatcher with the index
        /// of the next album to show.
        /// </summary>
        private delegate void PLChannelsDelegate(Int32 index);
        /// <summary>
        /// Cover cache keyed by channel GUID and then album GUID; a value is a Bitmap, or null when
        /// the cover has to be fetched again (see DeleteAlbumCover).
        /// </summary>
        Dictionary<String, Dictionary<String, Object>> _allChannelAlbumsList = new Dictionary<String, Dictionary<String, Object>>();
        /// <summary>
        /// Rebinds the cached rows when the same channel is shown again; otherwise asks for a
        /// refresh, finds the channel's albums and starts the one-album-per-pass load.
        /// </summary>
        public void LoadChannelAlbums()
        {
            // Same channel as last time: rows already exist, so only the ItemsSource binding is
            // restored.
            if (_cacheChannelGUID == SChannel.CHGUID)
            {
                lvPhotoLibraryChannel.ItemsSource = plChannelList;
                return;
            }
            // Recording the GUID before loading means a second call during the staggered load
            // takes the rebind path instead of starting another load.
            _cacheChannelGUID = SChannel.CHGUID;

            //This Area is to refresh album's photo account when a channel's kind is photo library.
            Hashtable refreshAlbum = new Hashtable();
            // The request carries the channel under a fresh random GUID key.
            refreshAlbum.Add(System.Guid.NewGuid().ToString(), Channel);
            DFTM.Instance.SendMsg(ProgramController.EyeStage_UI_Send_RefreshImportChannelAlbum, refreshAlbum);

            // Reset first so a channel with no entry in PhotoLibraryAlbums ends up with no albums
            // rather than those of the previous channel.
            _albums = null;
            // PhotoLibraryAlbums is keyed by ChannelInfo objects, so the match is made on CHGUID
            // instead of a key lookup, and the first match wins.
            foreach (DictionaryEntry data in AllMsgData.PhotoLibraryAlbums)
            {
                if ((data.Key as ChannelInfo).CHGUID == Channel.CHGUID)
                {
                    _albums = AllMsgData.PhotoLibraryAlbums[data.Key] as AlbumInfoCollection;
                    break;
                }
            }
            // A new empty list is bound even when there are no albums, so the view is cleared of
            // the previous channel's rows.
            plChannelList = new CustomObservableCollection<listviewContent>();
            lvPhotoLibraryChannel.ItemsSource = plChannelList;
            // Nothing to schedule for a missing or empty album collection.
            if (_albums == null || _albums.Count == 0)
                return;

            //This will let one album cover list one by one.
            this.lvPhotoLibraryChannel.Dispatcher.BeginInvoke(DispatcherPriority.Background, new PLChannelsDelegate(LoadPhotoLibraryChannelDelegate), 0);
        }

        /// <summary>
        /// Adds the row for album number index, then queues itself for index + 1 at Background
        /// priority, so rows appear one by one while input stays responsive; after the last album
        /// it refreshes the progress display.
        /// </summary>
        private void LoadPhotoLibraryChannelDelegate(Int32 index)
        {
            // index comes from the dispatcher chain and stays within 0 to _albums.Count - 1,
            // because the next pass is queued only while index < Count - 1.
            AlbumInfo album = _albums[index];

            listviewContent itemContent;
            Dictionary<String, Object> albumHashtable;
            // Folder of the album's downloaded photos: DownloadPath followed directly by the
            // channel GUID, then a backslash and the album GUID, so DownloadPath is expected to
            // end with a separator.
            String downloadAlbumPath = AllMsgData.GeneralSetting.DownloadPath + Channel.CHGUID + "\\" + album.AlbumGUID;
            // Fetches a cover only for a channel seen for the first time, an album not yet cached,
            // or an album whose cached cover was cleared to null; other passes reuse the cached
            // bitmap.
            if (!_allChannelAlbumsList.ContainsKey(Channel.CHGUID))
            {
                albumHashtable = new Dictionary<String, Object>();
                // The cover is read from AllMsgData.AlbumCoverSingle right after the send, so the
                // code relies on that field holding this path's cover once SendMsg returns.
                DFTM.Instance.SendMsg(ProgramController.EyeStage_UI_Send_GetAlbumCovers, downloadAlbumPath);
                albumHashtable.Add(album.AlbumGUID, AllMsgData.AlbumCoverSingle);
                _allChannelAlbumsList.Add(Channel.CHGUID, albumHashtable);
            }
            else
            {
                // Known channel: the inner dictionary is shared by reference, so the assignments
                // back into the outer dictionary below store the same object.
                albumHashtable = _allChannelAlbumsList[Channel.CHGUID];
                if (!albumHashtable.ContainsKey(album.AlbumGUID))
                {
                    DFTM.Instance.SendMsg(ProgramController.EyeStage_UI_Send_GetAlbumCovers, downloadAlbumPath);
                    albumHashtable.Add(album.AlbumGUID, AllMsgData.AlbumCoverSingle);
                    _allChannelAlbumsList[Channel.CHGUID] = albumHashtable;
                }
                else
                {
                    // A null entry is what DeleteAlbumCover leaves behind, meaning the album's
                    // cover is to be fetched again.
                    if (albumHashtable[album.AlbumGUID] == null)
                    {
                        DFTM.Instance.SendMsg(ProgramController.EyeStage_UI_Send_GetAlbumCovers, downloadAlbumPath);
                        albumHashtable[album.AlbumGUID] = AllMsgData.AlbumCoverSingle;
                        _allChannelAlbumsList[Channel.CHGUID] = albumHashtable;
                    }
                }
            }
            // Read the channel's entry again so the steps below use what the cache holds after the
            // branches above.
            albumHashtable = _allChannelAlbumsList[Channel.CHGUID];
            if (!albumHashtable.ContainsKey(album.AlbumGUID))
                return;

            // The photo count is shown only while the channel is neither downloading nor updating;
            // otherwise the text is null and the progress area takes its place.
            String photoCountStr = null;
            if (this.IsIdle)
                photoCountStr = listviewContent.PhotoCount(downloadAlbumPath).ToString() + " Photos";
            // A cached Bitmap becomes a WPF BitmapSource; a null cover falls back to the bundled
            // gallery_cover.png image.
            if (albumHashtable[album.AlbumGUID] != null)
            {
                Bitmap tmp = albumHashtable[album.AlbumGUID] as Bitmap;

                // GetHbitmap creates a GDI handle, with black filling transparent pixels.
                IntPtr ip = tmp.GetHbitmap(System.Drawing.Color.Black);
                BitmapSource coverSource = Imaging.CreateBitmapSourceFromHBitmap(
                                ip,
                                IntPtr.Zero,
                                Int32Rect.Empty,
                                BitmapSizeOptions.FromEmptyOptions());
                // CreateBitmapSourceFromHBitmap copies the pixels, so the handle can be freed at
                // once; without this each pass would leak one GDI object.
                DeleteObject(ip);
                itemContent = new listviewContent(album, coverSource, photoCountStr);
                // Frozen sources are read-only, which lets WPF share them across threads and skip
                // change tracking.
                coverSource.Freeze();
            }
            else
            {
                BitmapImage defaultCover = new BitmapImage(new Uri(@"pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Images/gallery_cover.png"));
                itemContent = new listviewContent(album, defaultCover, photoCountStr);
                defaultCover.Freeze();
            }
            // Contains uses listviewContent's own equality, so this fresh row is added unless that
            // equality matches a row already in the list.
            if (!plChannelList.Contains(itemContent))
                plChannelList.Add(itemContent);

            // Example with 3 albums: pass 0 queues 1, pass 1 queues 2, and pass 2 (Count - 1) runs
            // the layout and progress step below instead of queuing.
            if (index < _albums.Count - 1)
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new PLChannelsDelegate(LoadPhotoLibraryChannelDelegate), ++index);
            else
            {
                // Forces the row containers to be generated so ProgressBarProgress can reach them
                // by index.
                lvPhotoLibraryChannel.UpdateLayout();
                // Progress is redrawn only when some download or update is under way.
                if (AllMsgData.DownloadProgress.Count > 0 || AllMsgData.UpdateChannelGUID.Count > 0)
                {
                    ProgressBarProgress(AllMsgData.DownloadProgress);
                }
            }
        }

        /// <summary>
        /// Reloads only when the notice concerns the channel now shown; clearing the cache GUID
        /// makes LoadChannelAlbums rebuild instead of rebinding.
        /// </summary>
        public void RefreshPhotoLibraryChannelList(ChannelInfo channel)
        {
            // channel itself is dereferenced, so callers pass a non-null channel.
            if (Channel == null || channel.CHGUID != Channel.CHGUID) return;
            _cacheChannelGUID = String.Empty;
            this.LoadChannelAlbums();
        }

        /// <summary>
        /// Updates each row's progress bar and status text from downloadList, replacing the cover
        /// when an album has just received its first photo.
        /// </summary>
        public void ProgressBarProgress(List<DownloadProgress> downloadList)
        {
            // Skips the work when no channel is set, the channel is neither downloading nor
            // updating, or the row containers are not generated yet, since the visual-tree walk
            // needs real containers.
            if (SChannel == null ||
                ((!AllMsgData.DownloadingChannelGUID.Contains(SChannel.CHGUID) &&
                !AllMsgData.UpdateChannelGUID.Contains(SChannel.CHGUID)) || this.lvPhotoLibraryChannel.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated))
                return;
            // Album GUIDs that are being updated for this channel; stays an empty list when the
            // channel has no entry.
            List<String> updateAlbums = new List<String>();
            if (AllMsgData.UpdateAlbumCollection.ContainsKey(SChannel.CHGUID))
            {
                updateAlbums = AllMsgData.UpdateAlbumCollection[SChannel.CHGUID] as List<String>;
            }
            
            // With no progress entries yet, every realized row is put into the waiting state at
            // zero.
            if (AllMsgData.DownloadProgress.Count == 0)
            {
                for (int i = 0; i < lvPhotoLibraryChannel.Items.Count; i++)
                {
                    // ContainerFromIndex returns null for rows without a container, which are
                    // skipped.
                    ListViewItem listViewItem = (ListViewItem)(this.lvPhotoLibraryChannel.ItemContainerGenerator.ContainerFromIndex(i));
                    if (listViewItem != null)
                    {
                        // Row template path: Border, then GridViewRowPresenter, then the third
                        // column's ContentPresenter, whose StackPanel holds the progress Border at
                        // child 1 and the status TextBlock at child 2.
                        Border brd = VisualTreeHelper.GetChild(listViewItem, 0) as Border;
                        GridViewRowPresenter grp = brd.Child as GridViewRowPresenter;
                        ContentPresenter cp = VisualTreeHelper.GetChild(grp, 2) as ContentPresenter;
                        System.Windows.Controls.StackPanel childSp = VisualTreeHelper.GetChild(cp, 0) as System.Windows.Controls.StackPanel;
                        Border childBorder = childSp.Children[1] as Border;
                        TextBlock childTb = childSp.Children[2] as TextBlock;
                        childBorder.Visibility = Visibility.Visible;
                        childTb.Visibility = Visibility.Visible;
                        (childBorder.Child as System.Windows.Controls.ProgressBar).Value = 0;
                        childTb.Text = Properties.Resources.String_Importing_ProgressBar_Waiting;
                    }
                }
            }
            else
            {
                // Defaults to an empty collection, so when no entry matches this channel the loops
                // below change nothing.
                AlbumInfoCollection albumColl = new AlbumInfoCollection();
                for (int i = 0; i < downloadList.Count; i++)
                {
                    if (downloadList[i].Channel.CHGUID == SChannel.CHGUID)
                    {
                        // Only the first progress entry for this channel is used.
                        albumColl = downloadList[i].AlbumCollection;
                        break;
                    }
                }
                try
                {
                    // Rows are matched by album GUID against the bound collection rather than by
                    // position in the download list.
                    CustomObservableCollection<listviewContent> collection = this.lvPhotoLibraryChannel.ItemsSource as CustomObservableCollection<listviewContent>;
                    
                    for (int i = 0; i < collection.Count; i++)
                    {
                        for (int j = 0; j < albumColl.Count; j++)
                        {
                            // Albums with a photo count of zero are skipped, which also keeps the
                            // progress fraction below from dividing by zero.
                            if (albumColl[j].PhotoCount != 0 &&
                                albumColl[j].AlbumGUID == collection[i].AlbumInfo.AlbumGUID)
                            {
                                // A download count of 1 means the album's first photo has arrived,
                                // so the cover is fetched again and the row item is replaced to
                                // show it.
                                if (albumColl[j].CurrentDownloadCount == 1)
                                {
                                    Dictionary<String, Object> albumHashtable = _allChannelAlbumsList[Channel.CHGUID];
                                    String pa = AllMsgData.GeneralSetting.DownloadPath + Channel.CHGUID + "\\" + albumColl[j].AlbumGUID;
                                    // As in the load step, the new cover is taken from
                                    // AllMsgData.AlbumCoverSingle after the send returns.
                                    DFTM.Instance.SendMsg(ProgramController.EyeStage_UI_Send_GetAlbumCovers, pa);
                                    if (!albumHashtable.ContainsKey(albumColl[j].AlbumGUID))
                                    {
                                        albumHashtable.Add(albumColl[j].AlbumGUID, AllMsgData.AlbumCoverSingle);
                                    }
                                    else
                                    {
                                        albumHashtable[albumColl[j].AlbumGUID] = AllMsgData.AlbumCoverSingle;
                                    }
                                    _allChannelAlbumsList[Channel.CHGUID] = albumHashtable;
                                    // The new row gets null as its photo-count text, since the
                                    // progress area is shown while importing.
                                    if (albumHashtable[albumColl[j].AlbumGUID] != null)
                                    {
                                        Bitmap tmpBitmap = AllMsgData.AlbumCoverSingle as Bitmap;
                                        IntPtr ip = tmpBitmap.GetHbitmap(System.Drawing.Color.Black);
                                        BitmapSource coverSource = Imaging.CreateBitmapSourceFromHBitmap(
                                                        ip,
                                                        IntPtr.Zero,
                                                        Int32Rect.Empty,
                                                        BitmapSizeOptions.FromEmptyOptions());
                                        DeleteObject(ip);
                                        // Assigning by index replaces the bound item, which
                                        // regenerates that row's container.
                                        collection[i] = new listviewContent(albumColl[j], coverSource, null);
                                        coverSource.Freeze();
                                    }
                                    else
                                    {
                                        BitmapImage defaultCover = new BitmapImage(new Uri(@"pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Images/gallery_cover.png"));
                                        collection[i] = new listviewContent(albumColl[j], defaultCover, null);
                                        defaultCover.Freeze();
                                    }
                                    // Refresh and UpdateLayout rebuild the containers so the
                                    // lookup just below finds the row for the replaced item.
                                    this.lvPhotoLibraryChannel.Items.Refresh();
                                    this.lvPhotoLibraryChannel.UpdateLayout();
                                }

                                // The progress area is then updated for this row; breaking out of
                                // the album loop moves on to the next row.
                                ListViewItem listViewItem = (ListViewItem)(lvPhotoLibraryChannel.ItemContainerGenerator.ContainerFromIndex(i));
                                if (listViewItem != null)
                                {
                                    Border brd = VisualTreeHelper.GetChild(listViewItem, 0) as Border;
                                    GridViewRowPresenter grp = brd.Child as GridViewRowPresenter;
                                    ContentPresenter cp = VisualTreeHelper.GetChild(grp, 2) as ContentPresenter;
                                    System.Windows.Controls.StackPanel childSp = VisualTreeHelper.GetChild(cp, 0) as System.Windows.Controls.StackPanel;
                                    Border childBrd = childSp.Children[1] as Border;
                                    TextBlock childTb = childSp.Children[2] as TextBlock;
                                    // A fully downloaded album hides its bar and text; e.g. 12 of
                                    // 12 photos hides them.
                                    if (albumColl[j].CurrentDownloadCount == albumColl[j].PhotoCount)
                                    {
                                        childBrd.Visibility = Visibility.Hidden;
                                        childTb.Visibility = Visibility.Hidden;
                                        break;
                                    }
                                    // The bar's value is the downloaded fraction as a double, e.g.
                                    // 3 of 12 photos gives 0.25.
                                    childBrd.Visibility = Visibility.Visible;
                                    childTb.Visibility = Visibility.Visible;

                                    (childBrd.Child as System.Windows.Controls.ProgressBar).Value = albumColl[j].CurrentDownloadCount / (double)(albumColl[j].PhotoCount);
                                    // Status text is chosen in this order: paused channel,
                                    // downloading channel, album listed for update, then channel
                                    // being updated; the text shows the counts, e.g. ": 3 / 12
                                    // photos".
                                    if (AllMsgData.DownloadingPauseGUID.Contains(SChannel.CHGUID))
                                    {
                                        childTb.Text = Properties.Resources.String_Importing_ProgressBar_Importing_Paused + " : " + albumColl[j].CurrentDownloadCount + " / " + albumColl[j].PhotoCount + " photos ";
                                        break;
                                    }
                                    else if (AllMsgData.DownloadingChannelGUID.Contains(SChannel.CHGUID))
                                    {
                                        childTb.Text = Properties.Resources.String_Importing_ProgressBar_Importing + " : " + albumColl[j].CurrentDownloadCount + " / " + albumColl[j].PhotoCount + " photos ";
                                        break;
                                    }
                                    else
                                    {
                                        if (updateAlbums.Count > 0 && updateAlbums.Contains(albumColl[j].AlbumGUID))
                                        {
                                            childTb.Text = Properties.Resources.String_Importing_ProgressBar_Updating + " : " + albumColl[j].CurrentDownloadCount + " / " + albumColl[j].PhotoCount + " photos ";
                                            break;
                                        }
                                        else if(AllMsgData.UpdateChannelGUID.Contains(SChannel.CHGUID))
                                            childTb.Text = Properties.Resources.String_Importing_ProgressBar_Updating + " : " + albumColl[j].CurrentDownloadCount + " / " + albumColl[j].PhotoCount + " photos ";
                                    }
                                    // With none of the cases matched, the text is left as it was.
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex) { Console.WriteLine(ex.Message); }
            }
        }

        /// <summary>
        /// Puts the row of one album into the waiting state with an empty bar, used when a single
        /// album update is queued.
        /// </summary>
        public void ProgressBarProgress_SpecifyAlbumUpdate(String albumGUID)
        {
            // Nothing is done until the row containers exist.
            if (this.lvPhotoLibraryChannel.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                CustomObservableCollection<listviewContent> collection = this.lvPhotoLibraryChannel.ItemsSource as CustomObservableCollection<listviewContent>;
                for (Int32 i = 0; i < collection.Count; i++)
                {
                    if (collection[i].AlbumInfo.AlbumGUID == albumGUID)
                    {
                        ListViewItem listViewItem = (ListViewItem)(lvPhotoLibraryChannel.ItemContainerGenerator.ContainerFromIndex(i));
                        // A matching row without a container ends the whole method, leaving any
                        // later rows untouched.
                        if (listViewItem == null)
                            return;

                        Border brd = VisualTreeHelper.GetChild(listViewItem, 0) as Border;
                        GridViewRowPresenter grp = brd.Child as GridViewRowPresenter;
                        ContentPresenter cp = VisualTreeHelper.GetChild(grp, 2) as ContentPresenter;
                        System.Windows.Controls.StackPanel childSp = VisualTreeHelper.GetChild(cp, 0) as System.Windows.Controls.StackPanel;
                        Border childBrd = childSp.Children[1] as Border;
                        TextBlock childTb = childSp.Children[2] as TextBlock;
                        childBrd.Visibility = Visibility.Visible;
                        childTb.Visibility = Visibility.Visible;
                        (childBrd.Child as System.Windows.Controls.ProgressBar).Value = 0;
                        // This uses a fixed literal rather than the resource string used by the
                        // other waiting states.
                        childTb.Text = "Waiting...";
                        }
                    }
                
            }
        }

        /// <summary>
        /// Hides the progress bar and status text on every realized row.
        /// </summary>
        public void ProgressBarProgressClear(string chGUID)
        {
            // Only a mismatching channel stops the clear; with no channel set, the rows are
            // cleared anyway.
            if (SChannel != null && SChannel.CHGUID != chGUID)
                return;
            // Without generated containers, no rows are touched.
            if (this.lvPhotoLibraryChannel.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                for (int i = 0; i < lvPhotoLibraryChannel.Items.Count; i++)
                {
                    ListViewItem listViewItem = (ListViewItem)(this.lvPhotoLibraryChannel.ItemContainerGenerator.ContainerFromIndex(i));
                    if (listViewItem != null)
                    {
                        Border brd = VisualTreeHelper.GetChild(listViewItem, 0) as Border;
                        GridViewRowPresenter grp = brd.Child as GridViewRowPresenter;
                        ContentPresenter cp = VisualTreeHelper.GetChild(grp, 2) as ContentPresenter;
                        System.Windows.Controls.StackPanel childSp = VisualTreeHelper.GetChild(cp, 0) as System.Windows.Controls.StackPanel;
                        // Children 1 and 2 of the progress column's StackPanel are the bar's
                        // Border and the status TextBlock.
                        childSp.Children[1].Visibility = Visibility.Hidden;
                        childSp.Children[2].Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the selection overlay on the cover and the row's action buttons when a row is
        /// selected.
        /// </summary>
        private void lvPhotoLibraryChannel_Selected(object sender, RoutedEventArgs e)
        {
            Border brd = VisualTreeHelper.GetChild((sender as ListViewItem), 0) as Border;
            GridViewRowPresenter grp = brd.Child as GridViewRowPresenter;
            // Column index 1 of the row presenter holds the cover Grid; its child 1 is the overlay
            // element.
            ContentPresenter cp = VisualTreeHelper.GetChild(grp, 1) as ContentPresenter;
            Grid coverGrid = VisualTreeHelper.GetChild(cp, 0) as Grid;
            coverGrid.Children[1].Visibility = Visibility.Visible;

            // Column index 4 holds the StackPanel of action buttons.
            ContentPresenter actionCp = VisualTreeHelper.GetChild(grp, 4) as ContentPresenter;
            System.Windows.Controls.StackPanel childSp2 = VisualTreeHelper.GetChild(actionCp, 0) as System.Windows.Controls.StackPanel;
            childSp2.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Reverses lvPhotoLibraryChannel_Selected with the same visual-tree indexes, hiding the
        /// overlay and the action buttons.
        /// </summary>
        private void lvPhotoLibraryChannel_UnSelected(object sender, RoutedEventArgs e)
        {
            Border brd = VisualTreeHelper.GetChild((sender as ListViewItem), 0) as Border;
            GridViewRowPresenter grp = brd.Child as GridViewRowPresenter;
            ContentPresenter cp = VisualTreeHelper.GetChild(grp, 1) as ContentPresenter;
            Grid coverGrid = VisualTreeHelper.GetChild(cp, 0) as Grid;
            coverGrid.Children[1].Visibility = Visibility.Hidden;

            ContentPresenter actionCp = VisualTreeHelper.GetChild(grp, 4) as ContentPresenter;
            System.Windows.Controls.StackPanel childSp2 = VisualTreeHelper.GetChild(actionCp, 0) as System.Windows.Controls.StackPanel;
            childSp2.Visibility = System.Windows.Visibility.Hidden;
        }
        
        /// <summary>
        /// Opens the clicked album's download folder through the main window, which the code
        /// expects to find in Tag.
        /// </summary>
        void Button_Album_Goto(object sender, RoutedEventArgs e)
        {
            listviewContent content = (sender as Button).DataContext as listviewContent;
            // The button's DataContext is the row's listviewContent, which supplies the album GUID
            // for the path.
            String pa = AllMsgData.GeneralSetting.DownloadPath + SChannel.CHGUID + "\\" + content.AlbumInfo.AlbumGUID;
            (this.Tag as evtaTixMain).GoToFolder(pa);
        }

        /// <summary>
        /// Marks the album now playing in this channel with a playing or paused icon and hides the
        /// icon on every other row.
        /// </summary>
        public void DisplayPlayingIcon(ChannelInfo channelInUse)
        {
            // Runs only for the channel shown here, and only while playback comes from the photo
            // library.
            if (channelInUse == null || AllMsgData.CurrentPlayingPosition != PlayingPosition.PhotoLibrary || SChannel.CHGUID != channelInUse.CHGUID) return;

            if (this.lvPhotoLibraryChannel.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                CustomObservableCollection<listviewContent> collection =
                    lvPhotoLibraryChannel.ItemsSource as CustomObservableCollection<listviewContent>;
                // Layout is forced before the loop so containers exist for the rows being checked.
                lvPhotoLibraryChannel.UpdateLayout();
                for (int i = 0; i < collection.Count; i++)
                {
                    ListViewItem listViewItem = (ListViewItem)(lvPhotoLibraryChannel.ItemContainerGenerator.ContainerFromIndex(i));
                    if (listViewItem != null)
                    {
                        Border brd = VisualTreeHelper.GetChild(listViewItem, 0) as Border;
                        // The first column's ContentPresenter holds the status Image; this path
                        // skips the GridViewRowPresenter step used elsewhere.
                        ContentPresenter cp = VisualTreeHelper.GetChild(brd.Child, 0) as ContentPresenter;
                        System.Windows.Controls.Image img = VisualTreeHelper.GetChild(cp, 0) as System.Windows.Controls.Image;
                        // The playing row is found by comparing album GUIDs with the channel's
                        // CurrentAlbumId.
                        if (collection[i].AlbumInfo.AlbumGUID == channelInUse.CurrentAlbumId)
                        {
                            img.Visibility = Visibility.Visible;
                            if (AllMsgData.IsPlaying)
                                img.Source = new BitmapImage(new Uri(@"pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Images/icon_playing now.png"));
                            else
                                img.Source = new BitmapImage(new Uri(@"pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Images/icon_pause now.png"));
                        }
                        else
                            img.Visibility = Visibility.Hidden;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Opens the double-clicked album in the main window's gallery view by channel index and
        /// row index.
        /// </summary>
        private void lvPhotoLibraryChannel_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListViewItem item = sender as ListViewItem;
            // IndexFromContainer gives the row's position in the list, which matches its position
            // in plChannelList.
            Int32 index = lvPhotoLibraryChannel.ItemContainerGenerator.IndexFromContainer(item);

            (this.Tag as evtaTixMain).tvPhotoLibrary_MyGallery_Select(_channelIndex, index);
        }

        /// <summary>
        /// Builds a fresh context menu for the clicked row on each right-button release and
        /// attaches it to that row.
        /// </summary>
        private void lvPhotoLibraryChannel_PreviewMouseRightButtonUp(object sender, MouseEventArgs e)
        {
            listviewContent content = (sender as ListViewItem).DataContext as listviewContent;

            // Menu order: Play, separator, update this album, update all, separator, delete, go to
            // folder.
            ContextMenu cm = new ContextMenu();
            //Play album
            MenuItem play_item = new MenuItem();
            play_item.Header = Properties.Resources.Menuitem_ContextMenu_Play;
            play_item.DataContext = content;
            play_item.Click += new RoutedEventHandler(menuitem_Play_Click);
            cm.Items.Add(play_item);
            //Separator
            Separator sep = new Separator();
            cm.Items.Add(sep);
            //Update Current Album
            MenuItem refreshCurrentAlbum_item = new MenuItem();
            refreshCurrentAlbum_item.Header = Properties.Resources.Menuitem_ContextMenu_Update_Current_Album;
            refreshCurrentAlbum_item.Click += new RoutedEventHandler(menuitem_UpdateAlbum_Click);
            cm.Items.Add(refreshCurrentAlbum_item);
            //Update All Albums
            MenuItem refreshAllAlbums_item = new MenuItem();
            refreshAllAlbums_item.Header = Properties.Resources.Menuitem_ContextMenu_Update_All_Channels;
            refreshAllAlbums_item.InputGestureText = null;
            // Update all runs through a shared command; InputGestureText is set to null so no
            // shortcut text is shown.
            refreshAllAlbums_item.Command = CustomShortCutCommands.UpdateAllCommand;
            cm.Items.Add(refreshAllAlbums_item);
            //Separator
            sep = new Separator();
            cm.Items.Add(sep);
            //Delete
            MenuItem delete_item = new MenuItem();
            delete_item.Header = Properties.Resources.Menuitem_ContextMenu_Delete;
            // Delete is disabled while the channel is downloading or updating.
            delete_item.IsEnabled = !AllMsgData.DownloadingChannelGUID.Contains(this.SChannel.CHGUID) && !AllMsgData.UpdateChannelGUID.Contains(this.SChannel.CHGUID);
            delete_item.Click += new RoutedEventHandler(menuitem_Delete_Click);
            cm.Items.Add(delete_item);

            MenuItem linkto_item = new MenuItem();
            linkto_item.Header = Properties.Resources.Menuitem_ContextMenu_Goto;
            // The folder path is stored in the menu item's DataContext and read back by
            // menuitem_Goto_Click.
            String downloadPath = AllMsgData.GeneralSetting.DownloadPath + SChannel.CHGUID + "\\" + content.AlbumInfo.AlbumGUID;
            linkto_item.DataContext = downloadPath;
            linkto_item.Click += new RoutedEventHandler(menuitem_Goto_Click); 
            cm.Items.Add(linkto_item);
            (sender as ListViewItem).ContextMenu = cm;
        }

        /// <summary>
        /// Switches playback to this channel's album: sets the playing position, then sends
        /// playlist, channel and album changes in that order before pressing play.
        /// </summary>
        void menuitem_Play_Click(object sender, RoutedEventArgs e)
        {
            AllMsgData.CurrentPlayingPosition = PlayingPosition.PhotoLibrary;

            // The first playlist in the settings is used, so the collection has to contain at
            // least one playlist.
            PlaylistInfo pl = AllMsgData.GeneralSetting.PlaylistCollection[0];
            pl.CurrrentChannelIsDownload = true;
            DFTM.Instance.SendMsg(ProgramController.EyeStage_UI_Send_ChangePlaylist, pl);
            // The channel is sent after the playlist and before the album, so the album id applies
            // to the newly chosen channel.
            DFTM.Instance.SendMsg(ProgramController.EyeStage_UI_Send_ChangeChannel, SChannel);

            listviewContent lvc = (sender as FrameworkElement).DataContext as listviewContent;
            // The album id comes from the Play item's DataContext, set to the row content when the
            // menu was built.
            DFTM.Instance.SendMsg(ProgramController.EyeStage_UI_Send_ChangeAlbum,lvc.AlbumInfo.Id);

            (this.Tag as evtaTixMain).OnButtonPlayClick();
        }

        /// <summary>
        /// Queues the selected albums for update: checks the channel still exists, records it and
        /// the albums as updating, clears their cached covers, shows the waiting state and sends
        /// the request.
        /// </summary>
        void menuitem_UpdateAlbum_Click(object sender, RoutedEventArgs e)
        {
            // GUIDs of all current channels, used to refuse an update for a channel no longer in
            // the list.
            List<String> updateArray = new List<String>();
            SimplifyChannelInfoCollection ch = AllMsgData.ChannelChCollection;
            for (int i = 0; i < ch.Count; i++)
            {
                updateArray.Add(ch[i].CHGUID);
            }
            if (!updateArray.Contains(SChannel.CHGUID))
            {
                String caption = Properties.Resources.String_Update_MessageBox_Caption;
                String message = Properties.Resources.String_Update_MessageBox_Message;
                MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // The channel GUID is added once, so repeated updates do not create duplicates.
            if (!AllMsgData.UpdateChannelGUID.Contains(SChannel.CHGUID))
                AllMsgData.UpdateChannelGUID.Add(SChannel.CHGUID);

            Hashtable update_hashtable = AllMsgData.UpdateAlbumCollection;
            List<String> updateAlbums = new List<String>();
            // Gets or creates this channel's list of album GUIDs being updated; a new list is
            // stored at once so later code finds it.
            if (update_hashtable.ContainsKey(SChannel.CHGUID))
            {
                updateAlbums = update_hashtable[Channel.CHGUID] as List<String>;
            }
            else
            {
                update_hashtable.Add(SChannel.CHGUID, updateAlbums);
            }
            
            // ci refers to Channel itself, so clearing and refilling its Download_Album lists
            // changes the page's channel record.
            ChannelInfo ci = Channel;
            ci.Download_AlbumAccount.Clear();
            ci.Download_AlbumId.Clear();
            ci.Download_AlbumPwd.Clear();
            // The three Download_Album lists are filled in step, so entry n of each belongs to the
            // same selected album.
            for (int i = 0; i < lvPhotoLibraryChannel.SelectedItems.Count; i++)
            {
                listviewContent lc = lvPhotoLibraryChannel.SelectedItems[i] as listviewContent;
                ci.Download_AlbumAccount.Add(lc.AlbumInfo.Account);
                ci.Download_AlbumPwd.Add(lc.AlbumInfo.Password);
                ci.Download_AlbumId.Add(lc.AlbumInfo.Id);
                if (!updateAlbums.Contains(lc.AlbumInfo.AlbumGUID))
                    updateAlbums.Add(lc.AlbumInfo.AlbumGUID);
                // Clearing the cached cover makes the next load or first-photo progress fetch it
                // again.
                DeleteAlbumCover(Channel.CHGUID, lc.AlbumInfo.AlbumGUID);
                ListViewItem listViewItem = (ListViewItem)(lvPhotoLibraryChannel.ItemContainerGenerator.ContainerFromItem(lc));
                // Selected rows without a container still get queued; only the waiting display is
                // skipped.
                if (listViewItem == null)
                    continue;

                Border brd = VisualTreeHelper.GetChild(listViewItem, 0) as Border;
                GridViewRowPresenter grp = brd.Child as GridViewRowPresenter;
                ContentPresenter cp = VisualTreeHelper.GetChild(grp, 2) as ContentPresenter;
                System.Windows.Controls.StackPanel childSp = VisualTreeHelper.GetChild(cp, 0) as System.Windows.Controls.StackPanel;
                Border childBrd = childSp.Children[1] as Border;
                TextBlock childTb = childSp.Children[2] as TextBlock;
                childBrd.Visibility = Visibility.Visible;
                childTb.Visibility = Visibility.Visible;
                (childBrd.Child as System.Windows.Controls.ProgressBar).Value = 0;
                childTb.Text = Properties.Resources.String_Importing_ProgressBar_Waiting;
            }
            // The list is stored back before the request is sent, so progress updates can find
            // these album GUIDs.
            update_hashtable[SChannel.CHGUID] = updateAlbums;
            AllMsgData.UpdateAlbumCollection = update_hashtable;
            evtaTixMain parent = (evtaTixMain)this.Tag;
            // The main window redraws its tree header and channel entries as downloading before
            // the update request goes out.
            parent.tvPhotoLibrary_Hearder_DisplayDownloading();
            parent.tvPhotoLibrary_DisplayDownloading();
            // The request carries the channel record with the Download_Album lists filled above.
            DFTM.Instance.SendMsg(ProgramController.EyeStage_UI_Send_UpdatePhotolibraryAlbums, ci);
        }

        void menuitem_Delete_Click(object sender, RoutedEventArgs e)
        {
            DeleteAlbums();
        }

        /// <summary>
        /// After a Yes answer, removes the selected albums from the list and cache, informs the
        /// main window, sends the delete request, and clears the channel's download state once no
        /// rows remain.
        /// </summary>
        private void DeleteAlbums()
        {
            if (this.SChannel == null)
                return;

            String caption = Properties.Resources.MessageBox_Delete_Album_Caption;
            String message = Properties.Resources.MessageBox_Delete_Album_Message;

            // No is the default button, so pressing Enter does not delete.
            MessageBoxResult result = MessageBox.Show(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No);
            if (result == MessageBoxResult.No)
                return;

            // The delete entries use AllMsgData.aChannel read right after this send, so the code
            // relies on the send filling that field for this channel.
            DFTM.Instance.SendMsg(ProgramController.EyeStage_UI_Send_TransimitStructure, this.SChannel);

            // Each delete entry is a Hashtable with that channel as the key and the album as the
            // value.
            ChannelInfo delChannel = AllMsgData.aChannel;
            CustomObservableCollection<listviewContent> collection = this.lvPhotoLibraryChannel.ItemsSource as CustomObservableCollection<listviewContent>;

            List<Hashtable> deleteList = new List<Hashtable>();
            List<String> deleteGUIDList = new List<String>();

            // The count is taken first because removing a row from the bound collection also
            // removes it from SelectedItems; each pass therefore takes the current first selected
            // item, e.g. 3 selected rows take index 0 three times.
            Int32 count = this.lvPhotoLibraryChannel.SelectedItems.Count;
            for (Int32 i = 0; i < count; i++)
            {
                listviewContent content = this.lvPhotoLibraryChannel.SelectedItems[0] as listviewContent;
                Hashtable hashtable = new Hashtable();
                hashtable.Add(delChannel, content.AlbumInfo);
                deleteList.Add(hashtable);
                // The album's cover is dropped from the cache so a reload fetches it again.
                _allChannelAlbumsList[Channel.CHGUID].Remove(content.AlbumInfo.AlbumGUID);
                deleteGUIDList.Add(content.AlbumInfo.AlbumGUID);
                collection.Remove(content);
            }
            (this.Tag as evtaTixMain).PhotoLibraryDeleteAlbums(SChannel, deleteGUIDList);
            // The request lists every deleted album, not one message per album.
            DFTM.Instance.SendMsg(ProgramController.EyeStage_UI_Send_DeleteAlbum, deleteList);
            // The channel's download and update state is cleared only when it was active and the
            // delete left no albums.
            if (AllMsgData.DownloadingChannelGUID.Contains(this.SChannel.CHGUID)
                || AllMsgData.DownloadingPauseGUID.Contains(this.SChannel.CHGUID)
                || AllMsgData.UpdateChannelGUID.Contains(this.SChannel.CHGUID))
            {
                if (this.lvPhotoLibraryChannel.Items.Count == 0)
                {
                    AllMsgData.UpdateChannelGUID.Remove(this.SChannel.CHGUID);
                    AllMsgData.DownloadingPauseGUID.Remove(this.SChannel.CHGUID);
                    AllMsgData.DownloadingChannelGUID.Remove(this.SChannel.CHGUID);
                    // Only the first progress entry for the channel is removed.
                    for (Int32 i = 0; i < AllMsgData.DownloadProgress.Count; i++)
                    {
                        if (AllMsgData.DownloadProgress[i].Channel.CHGUID == this.SChannel.CHGUID)
                        {
                            AllMsgData.DownloadProgress.RemoveAt(i);
                            break;
                        }
                    }
                    (this.Tag as evtaTixMain).tvPhotoLibrary_DisplayDownloading();
                }
            }
        }

        /// <summary>
        /// Opens the folder path stored in the Go to menu item's DataContext.
        /// </summary>
        void menuitem_Goto_Click(object sender, RoutedEventArgs e)
        {
            // ToString on the DataContext returns the stored path string itself.
            String str = (e.OriginalSource as FrameworkElement).DataContext.ToString();
            (this.Tag as evtaTixMain).GoToFolder(str);
        }

        /// <summary>
        /// Keeps each column at a minimum width while it is being resized: Name 200, Content 120,
        /// Action 70; e.g. dragging Name down to 150 sets it back to 200.
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb thumb = e.OriginalSource as Thumb;
            GridViewColumnHeader header = thumb.TemplatedParent as GridViewColumnHeader;

            if (header == null)
                return;

            // Columns are identified by comparing the header's content with each column's Header
            // object by reference.
            if (header.Content == gvcName.Header)
            {
                if (header.Column.ActualWidth < 200)
                {
                    header.Column.Width = 200;
                }
            }
            else if (header.Content == gvcContent.Header)
            {
                if (header.Column.ActualWidth < 120)
                {
                    header.Column.Width = 120;
                }
            }
            else if (header.Content == gvcAction.Header)
            {
                if (header.Column.ActualWidth < 70)
                {
                    header.Column.Width = 70;
                }
            }
        }

        /// <summary>
        /// Enter with exactly one selected album opens it like a double-click; Delete starts the
        /// confirmed delete of all selected albums.
        /// </summary>
        private void lvPhotoLibraryChannel_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // The row index is taken from sender as a ListViewItem, as in the double-click
            // handler.
            if (e.Key == Key.Return && lvPhotoLibraryChannel.SelectedItems.Count == 1)
            {
                ListViewItem item = sender as ListViewItem;
                Int32 index = lvPhotoLibraryChannel.ItemContainerGenerator.IndexFromContainer(item);

                (this.Tag as evtaTixMain).tvPhotoLibrary_MyGallery_Select(_channelIndex, index);
            }

            // The key check is separate, so Delete works with any number of selected rows;
            // DeleteAlbums still asks for confirmation.
            if (e.Key == Key.Delete)
            {
                this.DeleteAlbums();
            }
        }

        /// <summary>
        /// Sets a cached cover to null so the next load or first-photo progress fetches it again; a
        /// channel or album not in the cache is left alone.
        /// </summary>
        public void DeleteAlbumCover(String channelGUID, String albumGUID)
        {
            // Both keys are checked first, so unknown GUIDs never throw.
            if (_allChannelAlbumsList.ContainsKey(channelGUID))
                if (_allChannelAlbumsList[channelGUID].ContainsKey(albumGUID))
                    _allChannelAlbumsList[channelGUID][albumGUID] = null;
        }

        /// <summary>
        /// True when the current channel is neither updating nor downloading; used to decide
        /// whether rows show a photo count.
        /// </summary>
        private Boolean IsIdle
        {
            get
            {
                // SChannel is dereferenced here, so it has to be set before rows load.
                if (!AllMsgData.UpdateChannelGUID.Contains(this.SChannel.CHGUID) && !AllMsgData.DownloadingChannelGUID.Contains(this.SChannel.CHGUID))
                    return true;
                return false;
            }
        }
    }
}
