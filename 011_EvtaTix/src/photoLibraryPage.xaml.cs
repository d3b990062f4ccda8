/*
 * Shows the photo library as a list view of channels, each row holding a cover image, a plugin
 * name and the channel info. The shared message center in AllMsgData supplies the channel list,
 * covers, plugins and the GUID sets for downloading, paused and updating channels. The page reads
 * and changes those sets, sends requests through DFTM.Instance.SendMsg, and calls back into the
 * main window held in Tag. Rows are loaded lazily through dispatcher calls at background priority.
 * Progress, status and playing icons are drawn by walking each row's visual tree by fixed child
 * indexes, so these methods depend on the row template's exact layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Interop;  
using System.Runtime.InteropServices;

using EvtaTix.Properties;
using DigitalFrame.StructureDefine;
using DigitalFrame.TerminalManager;
using DFMessageDefine;

using System.Windows.Threading;

namespace EvtaTix
{
    /// <summary>
    /// MyGallery.xaml 的交互逻辑
    /// </summary>
    public partial class photoLibraryPage : UserControl
    {
        #region Data Members

        /// <summary>
        /// Collection bound as the list view's ItemsSource; row order follows
        /// AllMsgData.PhotoLibraryChCollection, and later lookups match rows to channels by CHGUID.
        /// </summary>
        CustomObservableCollection<listviewContent> photoLibraryList;

        /// <summary>
        /// Shared message center; it must be set through AllMsgData before LoadPhotoLibraryPage or
        /// any event handler runs, since nearly every method reads it.
        /// </summary>
        allMsgCenter _allMsgData;

        /// <summary>
        /// Win32 import used to free the GDI bitmap handles that System.Drawing.Bitmap.GetHbitmap
        /// allocates; each handle must be deleted or it stays allocated in the process.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        #endregion

        #region Propertys

        public allMsgCenter AllMsgData { get => _allMsgData; set => _allMsgData = value; }

        #endregion

        #region Construction

        public photoLibraryPage()
        {
            // InitializeComponent must run first so lvPhotoLibrary exists; passing true to
            // AddHandler lets Thumb_DragDelta run even for drag events already marked handled by
            // the column header.
            InitializeComponent();

            //左，上拖动最小宽度限制 
            this.lvPhotoLibrary.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(Thumb_DragDelta), true);
        }

        #endregion

        /// <summary>
        /// 加载相册
        /// </summary>
        #region Load Page

        public void LoadPhotoLibraryPage()
        {
            // Builds the list from scratch when there is no collection yet, the collection is
            // empty, or the view lost its ItemsSource; otherwise it only inserts channels that are
            // missing.
            if (photoLibraryList == null || photoLibraryList.Count == 0 || lvPhotoLibrary.ItemsSource == null)
            {
                // Binding the new empty collection before scheduling the loads lets each
                // background load add its row straight into the view.
                photoLibraryList = new CustomObservableCollection<listviewContent>();
                lvPhotoLibrary.ItemsSource = photoLibraryList;

                for (int i = 0; i < AllMsgData.PhotoLibraryChCollection.Count; i++)
                {
                    // One dispatcher call per channel index at Background priority, so rows appear
                    // one by one without blocking the UI thread; each call runs
                    // LoadPhotoLibraryDelegate with that index.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new PhotoLibraryDelegate(LoadPhotoLibraryDelegate), i);
                }
            }
            else
            {
                // Incremental path runs only when the channel collection has more entries than the
                // view; equal or fewer counts change nothing here.
                if (AllMsgData.PhotoLibraryChCollection.Count > lvPhotoLibrary.Items.Count)
                {
                    photoLibraryList = lvPhotoLibrary.ItemsSource as CustomObservableCollection<listviewContent>;

                    SimplifyChannelInfoCollection schannelCol = AllMsgData.PhotoLibraryChCollection;
                    for (int i = 0; i < schannelCol.Count; i++)
                    {
                        // Walks both lists in step and inserts at each position where the GUIDs
                        // differ. Example: channels A,B,C against rows A,C; at i=1 B differs from
                        // C so B is inserted at 1, and at i=2 C now matches C.
                        if (i < photoLibraryList.Count && schannelCol[i].CHGUID != photoLibraryList[i].SChInfo.CHGUID)
                        {
                            //Find the Guid; if not find, add this channel
                            AddPhotoLibraryChannel(i, schannelCol[i]);
                        }
                        else if (i >= photoLibraryList.Count)
                        {
                            //If not exist; add this channel
                            AddPhotoLibraryChannel(i, schannelCol[i]);
                        }
                    }
                }

            }

            // The playing icon and progress are redrawn only for an already downloaded channel in
            // use and when any download or update is pending, which restores row state after the
            // list changes.
            if (AllMsgData.ChannelInUse != null && AllMsgData.ChannelInUse.Downloaded)
            {
                DisplayPlayingIcon(AllMsgData.ChannelInUse);
            }
            if (AllMsgData.DownloadingChannelGUID.Count != 0 || AllMsgData.UpdateChannelGUID.Count != 0)
            {
                PhotoLibraryPage_DownloadProgress(AllMsgData.DownloadProgress);
            }

        }

        /// <summary>
        /// Builds the row for one channel index; called from the dispatcher queue, so it runs after
        /// LoadPhotoLibraryPage has returned.
        /// </summary>
        void LoadPhotoLibraryDelegate(int index)
        {
            SimplifyChannelInfo series = AllMsgData.PhotoLibraryChCollection[index];

            // Plugin name falls back to the literal N/A when the channel has no plugin GUID or the
            // plugin is not registered.
            string pluginName = "N/A";
            string language = AllMsgData.GeneralSetting.Language;

            if (series.PluginGUID != null && AllMsgData.PluginList.ContainsKey(series.PluginGUID))
            {
                DigitalFrame.PluginInterface.DFPlugin plugin = AllMsgData.PluginList[series.PluginGUID] as DigitalFrame.PluginInterface.DFPlugin;
                pluginName = plugin.GetPluginName(language);
            }

            // A row is made only when PhotoLibraryCovers has a key for the channel, even if its
            // value is null; without the key the call only refreshes the playing icon and
            // progress.
            if (AllMsgData.PhotoLibraryCovers.ContainsKey(series.CHGUID))
            {
                object obj = AllMsgData.PhotoLibraryCovers[series.CHGUID];  //Cover
                listviewContent tmp;
                // A null cover value gets the default gallery cover image loaded from the
                // application assembly's resources through a WPF pack URI.
                if (obj == null)
                {
                    //if we didn't get a cover
                    BitmapImage item = new BitmapImage(new Uri("pack://application:,,,/" + typeof(evtaTixMain).Assembly.GetName().Name + ";component/Images/gallery_cover.png"));
                    tmp = new listviewContent(item, pluginName, series);
                    // Freezing after the row is built makes the image read-only and usable from
                    // any thread.
                    item.Freeze();
                }
                else
                {
                    //Draw the cover
                    System.Drawing.Bitmap bitmap = obj as System.Drawing.Bitmap;
                    // Two GDI handles are made from the bitmap; only hBitmap feeds the
                    // BitmapSource, and both are released with DeleteObject once the BitmapSource
                    // exists.
                    IntPtr retVal = bitmap.GetHbitmap(System.Drawing.Color.Black);
                    IntPtr hBitmap = bitmap.GetHbitmap();

                    BitmapSource bm = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    DeleteObject(retVal);
                    DeleteObject(hBitmap);

                    tmp = new listviewContent(bm, pluginName, series);
                    bm.Freeze();
                }

                // The row is skipped when the collection already reports containing an equal
                // entry, so repeated loads of the same index do not add it twice.
                if (photoLibraryList.Contains(tmp) == false)
                {
                    photoLibraryList.Add(tmp);
                }

                //After the first channel was drawn; try to select it immediately
                if (index == 0)
                {
                    // UpdateLayout forces container generation so ContainerFromIndex(0) can return
                    // the first row's ListViewItem; without it the container is usually null at
                    // this point.
                    lvPhotoLibrary.UpdateLayout();
                    ListViewItem FirstItem = lvPhotoLibrary.ItemContainerGenerator.ContainerFromIndex(0) as ListViewItem;
                    if (FirstItem != null)
                    {
                        FirstItem.IsSelected = true;
                    }
                }
            }
            else
            {
                // Forces layout so the containers needed by DisplayPlayingIcon and
                // PhotoLibraryPage_DownloadProgress exist before they walk the rows.
                lvPhotoLibrary.UpdateLayout();
                if (AllMsgData.ChannelInUse != null && AllMsgData.ChannelInUse.Downloaded)
                {
                    DisplayPlayingIcon(AllMsgData.ChannelInUse);
                }
                if (AllMsgData.DownloadingChannelGUID.Count != 0 || AllMsgData.UpdateChannelGUID.Count != 0)
                {
                    PhotoLibraryPage_DownloadProgress(AllMsgData.DownloadProgress);
                }
            }
        }

        /// <summary>
        /// Requests a fresh cover for the channel first, then rebuilds its row from whatever cover
        /// PhotoLibraryCovers holds at this moment.
        /// </summary>
        public void RefreshPhotoLibraryList(ChannelInfo channel)
        {
            DFTM.Instance.SendMsg(OPCode.Get_Photo_Library_Channel_Cover, channel.CHGUID);

            // Returns after sending the request when the page was never loaded, so no row exists
            // to refresh.
            if (photoLibraryList == null)
                return;

            for (int i = 0; i < photoLibraryList.Count; i++)
            {
                if (photoLibraryList[i].SChInfo.CHGUID == channel.CHGUID)
                {
                    // Reads the cover by the channel's GUID; a null value leads to the default
                    // cover in the else branch.
                    object obj = AllMsgData.PhotoLibraryCovers[channel.CHGUID];
                    listviewContent temp = photoLibraryList[i];

                    if (obj != null)
                    {
                        System.Drawing.Bitmap bitmap = obj as System.Drawing.Bitmap;
                        //BitmapSouce源
                        IntPtr retVal = bitmap.GetHbitmap(System.Drawing.Color.Black);
                        IntPtr hBitmap = bitmap.GetHbitmap();

                        BitmapSource bm = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                        DeleteObject(retVal);
                        DeleteObject(hBitmap);

                        // Replacing the row with a new object keeps its plugin name and channel
                        // info but swaps the image; the collection's replace notifies the view of
                        // the change.
                        photoLibraryList[i] = new listviewContent(bm, temp.ChannelResource, temp.SChInfo);
                        bm.Freeze();
                    }
                    else
                    {
                        BitmapImage item = new BitmapImage(new Uri("pack://application:,,,/" + typeof(evtaTixMain).Assembly.GetName().Name + ";component/Images/gallery_cover.png"));
                        photoLibraryList[i] = new listviewContent(item, temp.ChannelResource, temp.SChInfo);
                        item.Freeze();
                    }

                    // Items.Refresh regenerates the row containers so the new cover appears; the
                    // loop stops at the first row with a matching GUID.
                    lvPhotoLibrary.Items.Refresh();

                    break;
                }
            }
        }

        #endregion

        /// <summary>
        /// 添加一个相册
        /// </summary>
        #region Add a channel

        void AddPhotoLibraryChannel(int index, SimplifyChannelInfo schannel)
        {
            // Same plugin name lookup as LoadPhotoLibraryDelegate, with N/A when the plugin is not
            // registered.
            string pluginName = "N/A";
            string language = AllMsgData.GeneralSetting.Language;

            if (schannel.PluginGUID != null && AllMsgData.PluginList.ContainsKey(schannel.PluginGUID))
            {
                DigitalFrame.PluginInterface.DFPlugin plugin = AllMsgData.PluginList[schannel.PluginGUID] as DigitalFrame.PluginInterface.DFPlugin;
                pluginName = plugin.GetPluginName(language);
            }

            // Requests the channel's cover before reading PhotoLibraryCovers; the value read right
            // after is whatever the table holds at that moment.
            DFTM.Instance.SendMsg(OPCode.Get_Photo_Library_Channel_Cover, schannel.CHGUID);

            //Draw the cover
            object obj = AllMsgData.PhotoLibraryCovers[schannel.CHGUID];

            if (obj != null)
            {

                // Bitmap>>BitSource;
                System.Drawing.Bitmap bitmap = obj as System.Drawing.Bitmap;

                IntPtr retVal = bitmap.GetHbitmap(System.Drawing.Color.Black);
                IntPtr hBitmap = bitmap.GetHbitmap();

                BitmapSource bm = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap,
                    IntPtr.Zero, Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
                DeleteObject(retVal);
                DeleteObject(hBitmap);

                // Inserts at the given index so row order keeps following
                // PhotoLibraryChCollection; index must lie between 0 and the current row count.
                photoLibraryList.Insert(index, new listviewContent(bm, pluginName, schannel));
                bm.Freeze();


            }
            else
            {
                BitmapImage item = new BitmapImage(new Uri("pack://application:,,,/" + typeof(evtaTixMain).Assembly.GetName().Name + ";component/Images/gallery_cover.png"));
                photoLibraryList.Insert(index, new listviewContent(item, pluginName, schannel));
                item.Freeze();
            }

            // Refresh and UpdateLayout regenerate containers so later visual tree walks find the
            // inserted row.
            lvPhotoLibrary.Items.Refresh();
            lvPhotoLibrary.UpdateLayout();
        }
        #endregion

        #region Download UI Update

        /// <summary>
        /// Draws download state into each row from the progress list and the shared GUID sets, and
        /// removes finished channels from those sets.
        /// </summary>
        public void PhotoLibraryPage_DownloadProgress(List<DownloadProgress> downloadList)
        {
            // Forces container generation; the whole method does nothing unless all containers are
            // generated, since it reads each row's visual tree.
            lvPhotoLibrary.UpdateLayout();
            if (lvPhotoLibrary.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                // With no progress entries but pending downloads or updates, every queued row is
                // shown as waiting at zero progress and the method returns.
                if (downloadList.Count == 0)
                {
                    if (AllMsgData.DownloadingChannelGUID.Count > 0 || AllMsgData.UpdateChannelGUID.Count > 0)
                    {
                        for (int j = 0; j < lvPhotoLibrary.Items.Count; j++)
                        {
                            ListViewItem lvItem = lvPhotoLibrary.ItemContainerGenerator.ContainerFromIndex(j) as ListViewItem;

                            if (lvItem != null)
                            {
                                listviewContent lvContent = lvItem.DataContext as listviewContent;

                                if (AllMsgData.DownloadingChannelGUID.Contains(lvContent.SChInfo.CHGUID) || AllMsgData.UpdateChannelGUID.Contains(lvContent.SChInfo.CHGUID))
                                {
                                    // Path through the row template: the row's Border holds a
                                    // GridViewRowPresenter whose cell 2 presents a StackPanel;
                                    // that panel's child 1 is the progress grid and child 2 the
                                    // status text.
                                    Border border = VisualTreeHelper.GetChild(lvItem, 0) as Border;
                                    GridViewRowPresenter presenter = border.Child as GridViewRowPresenter;
                                    ContentPresenter content = VisualTreeHelper.GetChild(presenter, 2) as ContentPresenter;

                                    StackPanel methodPanel = VisualTreeHelper.GetChild(content, 0) as StackPanel;
                                    Grid buttonGrid = methodPanel.Children[1] as Grid;
                                    TextBlock stateText = methodPanel.Children[2] as TextBlock;

                                    buttonGrid.Visibility = Visibility.Visible;
                                    stateText.Visibility = Visibility.Visible;

                                    (buttonGrid.Children[0] as ProgressBar).Value = 0;

                                    stateText.Text = Properties.Resources.String_Importing_ProgressBar_Waiting;

                                }
                            }
                        }

                        return;
                    }


                }
                try
                {
                    for (int i = 0; i < lvPhotoLibrary.Items.Count; i++)
                    {
                        ListViewItem lvItem = lvPhotoLibrary.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem;

                        if (lvItem != null)
                        {
                            listviewContent lvContent = lvItem.DataContext as listviewContent;

                            // Stays true when no progress entry claims this row as paused,
                            // updating or downloading; such rows are handled below as waiting.
                            bool free = true;

                            for (int j = 0; j < downloadList.Count; j++)
                            {
                                if (downloadList[j].Channel.CHGUID == lvContent.SChInfo.CHGUID)
                                {
                                    ChannelInfo sch = downloadList[j].Channel;

                                    // A channel with zero total photos ends the whole method here,
                                    // which also avoids dividing by zero; rows after it keep their
                                    // previous state.
                                    if (sch.DownloadTotalPhoto == 0)
                                        return;

                                    Border border = VisualTreeHelper.GetChild(lvItem, 0) as Border;
                                    GridViewRowPresenter presenter = border.Child as GridViewRowPresenter;
                                    ContentPresenter content = VisualTreeHelper.GetChild(presenter, 2) as ContentPresenter;

                                    StackPanel methodPanel = VisualTreeHelper.GetChild(content, 0) as StackPanel;
                                    Grid buttonGrid = methodPanel.Children[1] as Grid;
                                    TextBlock stateText = methodPanel.Children[2] as TextBlock;

                                    buttonGrid.Visibility = Visibility.Visible;
                                    stateText.Visibility = Visibility.Visible;


                                    ProgressBar pb = buttonGrid.Children[0] as ProgressBar;
                                    // Progress is a fraction of the total. Example: 30 of 120
                                    // photos gives 0.25, and the status text ends with 30 / 120
                                    // photos.
                                    pb.Value = sch.DownloadCurrentPhoto / (double)sch.DownloadTotalPhoto;

                                    // Paused is checked before updating and downloading, so a
                                    // paused channel always shows the paused text and the resume
                                    // button.
                                    if (AllMsgData.DownloadingPauseGUID.Contains(lvContent.SChInfo.CHGUID))
                                    {
                                        free = false;
                                        StackPanel buttonPanel = buttonGrid.Children[1] as StackPanel;
                                        // The action area is progress grid child 1, a StackPanel
                                        // whose first child StackPanel holds a Grid; its child 0
                                        // is the pause button and child 1 the resume button.
                                        Grid statusbuttonGrid = (buttonPanel.Children[0] as StackPanel).Children[0] as Grid;
                                        statusbuttonGrid.Children[0].Visibility = Visibility.Hidden;
                                        statusbuttonGrid.Children[1].Visibility = Visibility.Visible;

                                        stateText.Text = Properties.Resources.String_Importing_ProgressBar_Importing_Paused + " : " + sch.DownloadCurrentPhoto.ToString() + " / " + sch.DownloadTotalPhoto.ToString() + " photos";
                                    }
                                    else if (AllMsgData.UpdateChannelGUID.Contains(lvContent.SChInfo.CHGUID))
                                    {
                                        free = false;
                                        stateText.Text = Properties.Resources.String_Importing_ProgressBar_Updating + " : " + sch.DownloadCurrentPhoto.ToString() + " / " + sch.DownloadTotalPhoto.ToString() + " photos";
                                    }
                                    else if (AllMsgData.DownloadingChannelGUID.Contains(lvContent.SChInfo.CHGUID))
                                    {
                                        free = false;
                                        stateText.Text = Properties.Resources.String_Importing_ProgressBar_Importing + " : " + sch.DownloadCurrentPhoto.ToString() + " / " + sch.DownloadTotalPhoto.ToString() + " photos";
                                    }

                                    // When the current count reaches the total the row's progress
                                    // UI is hidden and the channel is taken out of the downloading
                                    // and updating sets.
                                    if (sch.DownloadCurrentPhoto == sch.DownloadTotalPhoto)
                                    {
                                        //下载完成
                                        buttonGrid.Visibility = Visibility.Hidden;
                                        stateText.Visibility = Visibility.Hidden;

                                        if (AllMsgData.DownloadingChannelGUID.Contains(sch.CHGUID))
                                        {
                                            AllMsgData.DownloadingChannelGUID.Remove(sch.CHGUID);
                                        }
                                        if (AllMsgData.UpdateChannelGUID.Contains(sch.CHGUID))
                                        {
                                            AllMsgData.UpdateChannelGUID.Remove(sch.CHGUID);
                                        }
                                        // The main window is read from Tag; its tree header is
                                        // redrawn only when no download or update is left, while
                                        // the album progress and tree entries are updated for each
                                        // finished channel.
                                        evtaTixMain _evtaTixMain = this.Tag as evtaTixMain;
                                        //绘制Tree的进度
                                        if (AllMsgData.DownloadingChannelGUID.Count == 0 && AllMsgData.UpdateChannelGUID.Count == 0)
                                        {
                                            _evtaTixMain.tvPhotoLibrary_Hearder_DisplayDownloading();
                                        }
                                        _evtaTixMain.PhotoLibrary_ClearAlbumDownloadProgress(sch.CHGUID);

                                        _evtaTixMain.tvPhotoLibrary_DisplayDownloading();

                                    }
                                    // Stops after the first matching progress entry for this row.
                                    break;
                                }
                            }

                            // Rows without a matching progress entry that are still queued for
                            // download or update show zero progress and the waiting text, and keep
                            // the resume button if paused.
                            if (free == true)
                            {
                                if (AllMsgData.UpdateChannelGUID.Contains(lvContent.SChInfo.CHGUID) || AllMsgData.DownloadingChannelGUID.Contains(lvContent.SChInfo.CHGUID))
                                {
                                    Border border = VisualTreeHelper.GetChild(lvItem, 0) as Border;
                                    GridViewRowPresenter presenter = border.Child as GridViewRowPresenter;
                                    ContentPresenter content = VisualTreeHelper.GetChild(presenter, 2) as ContentPresenter;

                                    StackPanel methodPanel = VisualTreeHelper.GetChild(content, 0) as StackPanel;
                                    Grid buttonGrid = methodPanel.Children[1] as Grid;
                                    TextBlock stateText = methodPanel.Children[2] as TextBlock;

                                    buttonGrid.Visibility = Visibility.Visible;
                                    stateText.Visibility = Visibility.Visible;
                                    if (AllMsgData.DownloadingPauseGUID.Contains(lvContent.SChInfo.CHGUID))
                                    {
                                        StackPanel buttonPanel = buttonGrid.Children[1] as StackPanel;
                                        Grid statusbuttonGrid = (buttonPanel.Children[0] as StackPanel).Children[0] as Grid;

                                        statusbuttonGrid.Children[0].Visibility = Visibility.Hidden;
                                        statusbuttonGrid.Children[1].Visibility = Visibility.Visible;
                                    }
                                    ProgressBar pb = buttonGrid.Children[0] as ProgressBar;

                                    pb.Value = 0;

                                    stateText.Text = Properties.Resources.String_Importing_ProgressBar_Waiting;
                                }
                            }
                        }
                    }
                }
                catch (Exception exp)
                {
                    // Any failure in the row walk is written to the console with the method name,
                    // line and column of the top stack frame, and the remaining rows are not
                    // drawn.
                    Console.WriteLine("My Gallery Exception");
                    var callStack = new StackTrace(exp, true);
                    System.Console.WriteLine(callStack.GetFrame(0).GetMethod().Name);
                    System.Console.WriteLine("Line: " + callStack.GetFrame(0).GetFileLineNumber());
                    System.Console.WriteLine("Column: " + callStack.GetFrame(0).GetFileColumnNumber());
                }
            }
        }

        /// <summary>
        /// Hides the progress grid and status text of the first row whose GUID matches the finished
        /// channel; it does nothing unless the containers are generated.
        /// </summary>
        public void PhotoLibraryPage_ClearDownloadedChannel(ChannelInfo finishedChannel)
        {
            if (lvPhotoLibrary.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                CustomObservableCollection<listviewContent> rows = lvPhotoLibrary.ItemsSource as CustomObservableCollection<listviewContent>;
                for (int i = 0; i < rows.Count; i++)
                {
                    if (rows[i].SChInfo.CHGUID == finishedChannel.CHGUID)
                    {
                        // ContainerFromItem returns null for a row without a generated container;
                        // the loop still stops at the first match.
                        ListViewItem lvItem = lvPhotoLibrary.ItemContainerGenerator.ContainerFromItem(rows[i]) as ListViewItem;

                        if (lvItem != null)
                        {
                            Border border = VisualTreeHelper.GetChild(lvItem, 0) as Border;
                            GridViewRowPresenter presenter = border.Child as GridViewRowPresenter;
                            ContentPresenter content = VisualTreeHelper.GetChild(presenter, 2) as ContentPresenter;

                            StackPanel methodPanel = VisualTreeHelper.GetChild(content, 0) as StackPanel;
                            methodPanel.Children[1].Visibility = Visibility.Hidden;
                            methodPanel.Children[2].Visibility = Visibility.Hidden;
                        }
                        break;
                    }
                }
            }

        }


        #endregion

        #region Events

        /// <summary>
        /// Double-clicking a row outside its image asks the main window to select that row's index,
        /// passing -1 as the second argument.
        /// </summary>
        private void lvPhotoLibrary_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Clicks whose source is an Image are ignored here, so the image's own handling is not
            // followed by a selection change.
            if (e.OriginalSource is System.Windows.Controls.Image)
                return;

            ListViewItem listViewItem = sender as ListViewItem;
            int index = lvPhotoLibrary.ItemContainerGenerator.IndexFromContainer(listViewItem);

            ((evtaTixMain)this.Tag).tvPhotoLibrary_MyGallery_Select(index, -1);

        }

        /// <summary>
        /// Selecting a row shows child 1 of the Grid in cell 1 and the StackPanel of buttons in
        /// cell 4; lvPhotoLibrary_UnSelected hides the same two elements.
        /// </summary>
        private void lvPhotoLibrary_Selected(object sender, RoutedEventArgs e)
        {
            ListViewItem listViewItem = sender as ListViewItem;
            Border border = VisualTreeHelper.GetChild(listViewItem, 0) as Border;

            GridViewRowPresenter presenter = border.Child as GridViewRowPresenter;
            ContentPresenter content = VisualTreeHelper.GetChild(presenter, 1) as ContentPresenter;

            Grid methodPanel = VisualTreeHelper.GetChild(content, 0) as Grid;
            methodPanel.Children[1].Visibility = Visibility.Visible;

            ContentPresenter contentBtn = VisualTreeHelper.GetChild(presenter, 4) as ContentPresenter;
            StackPanel methodBtn = VisualTreeHelper.GetChild(contentBtn, 0) as StackPanel;
            methodBtn.Visibility = Visibility.Visible;
        }

        private void lvPhotoLibrary_UnSelected(object sender, RoutedEventArgs e)
        {
            ListViewItem listViewItem = sender as ListViewItem;
            Border border = VisualTreeHelper.GetChild(listViewItem, 0) as Border;

            GridViewRowPresenter presenter = border.Child as GridViewRowPresenter;
            ContentPresenter content = VisualTreeHelper.GetChild(presenter, 1) as ContentPresenter;

            Grid methodPanel = VisualTreeHelper.GetChild(content, 0) as Grid;
            methodPanel.Children[1].Visibility = Visibility.Hidden;

            ContentPresenter contentBtn = VisualTreeHelper.GetChild(presenter, 4) as ContentPresenter;
            StackPanel methodBtn = VisualTreeHelper.GetChild(contentBtn, 0) as StackPanel;
            methodBtn.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Pauses the row's channel: requests its full channel data, then sends the pause message
        /// with AllMsgData.aChannel, relying on that field holding this channel right after the
        /// request.
        /// </summary>
        private void Button_Pause_Click(object sender, RoutedEventArgs e)
        {
            listviewContent listContent = ((e.OriginalSource as Button).DataContext as listviewContent);
            SimplifyChannelInfo series = listContent.SChInfo;

            DFTM.Instance.SendMsg(OPCode.Get_Channel_Data, series);

            ChannelInfo channel = AllMsgData.aChannel;
            DFTM.Instance.SendMsg(OPCode.Photo_Library_Channel_Pause_Download, channel);

            Button btn = e.OriginalSource as Button;
            // The pause button sits in a Grid whose child 1 is the resume button; the pause button
            // is hidden and resume shown.
            Grid grid = VisualTreeHelper.GetParent(btn) as Grid;
            btn.Visibility = Visibility.Hidden;
            grid.Children[1].Visibility = Visibility.Visible;

            // Walks four parents up from the button grid to reach the name cell's StackPanel,
            // whose child 2 is the status text.
            var parentStackPanel = (VisualTreeHelper.GetParent(grid) as StackPanel);
            var grandParentStackPanel = VisualTreeHelper.GetParent(parentStackPanel) as StackPanel;
            var progressGrid = VisualTreeHelper.GetParent(grandParentStackPanel) as Grid;
            var nameCellPanel = VisualTreeHelper.GetParent(progressGrid) as StackPanel;
            TextBlock status = nameCellPanel.Children[2] as TextBlock;
            string statusText = status.Text;
            // A downloading channel gets the paused string; an updating channel keeps its current
            // text with the word Update replaced by Paused, so the second check wins when the GUID
            // is in both sets.
            if (AllMsgData.DownloadingChannelGUID.Contains(series.CHGUID))
            {
                status.Text = Properties.Resources.String_Progressbar_Status_Downloading_Paused;
            }
            if (AllMsgData.UpdateChannelGUID.Contains(series.CHGUID))
            {
                status.Text = statusText.Replace("Update", "Paused");
            }

            // Adding to the pause set makes PhotoLibraryPage_DownloadProgress show the paused text
            // and resume button on later redraws.
            AllMsgData.DownloadingPauseGUID.Add(series.CHGUID);

        }

        /// <summary>
        /// Reverses Button_Pause_Click: sends the resume message, shows the pause button again,
        /// sets the downloading or updating status text and removes the GUID from the pause set.
        /// </summary>
        private void Button_Resume_Click(object sender, RoutedEventArgs e)
        {
            listviewContent listContent = ((e.OriginalSource as Button).DataContext as listviewContent);
            SimplifyChannelInfo series = listContent.SChInfo;

            DFTM.Instance.SendMsg(OPCode.Get_Channel_Data, series);

            ChannelInfo channel = AllMsgData.aChannel;
            DFTM.Instance.SendMsg(OPCode.Photo_Library_Channel_Resume_Download, channel);

            Button btn = e.OriginalSource as Button;
            Grid grid = VisualTreeHelper.GetParent(btn) as Grid;
            btn.Visibility = Visibility.Hidden;
            grid.Children[0].Visibility = Visibility.Visible;

            var parentStackPanel = (VisualTreeHelper.GetParent(grid) as StackPanel);
            var grandParentStackPanel = VisualTreeHelper.GetParent(parentStackPanel) as StackPanel;
            var progressGrid = VisualTreeHelper.GetParent(grandParentStackPanel) as Grid;
            var nameCellPanel = VisualTreeHelper.GetParent(progressGrid) as StackPanel;
            TextBlock status = nameCellPanel.Children[2] as TextBlock;
            if (AllMsgData.DownloadingChannelGUID.Contains(series.CHGUID))
            {
                status.Text = Properties.Resources.String_Progressbar_Status_Downloading;
            }
            if (AllMsgData.UpdateChannelGUID.Contains(series.CHGUID))
            {
                status.Text = Properties.Resources.String_Progressbar_Status_Updating;
            }
            AllMsgData.DownloadingPauseGUID.Remove(series.CHGUID);
        }

        /// <summary>
        /// Stops the row's download: drops its progress entry, sends the stop message, resets the
        /// buttons, hides the progress UI and clears the channel from all three GUID sets.
        /// </summary>
        private void Button_Stop_Click(object sender, RoutedEventArgs e)
        {
            listviewContent listContent = ((e.OriginalSource as Button).DataContext as listviewContent);
            SimplifyChannelInfo series = listContent.SChInfo;

            DFTM.Instance.SendMsg(OPCode.Get_Channel_Data, series);

            int i;
            // Removes only the first progress entry whose channel GUID matches.
            for (i = 0; i < AllMsgData.DownloadProgress.Count; i++)
            {
                if (AllMsgData.DownloadProgress[i].Channel.CHGUID == series.CHGUID)
                {
                    AllMsgData.DownloadProgress.RemoveAt(i);
                    break;
                }
            }

            ChannelInfo channel = AllMsgData.aChannel;
            DFTM.Instance.SendMsg(OPCode.Photo_Library_Channel_Stop_Download, channel);

            // Unlike pause and resume this walks logical parents from sender; the first child of
            // the button panel is the Grid holding the pause and resume buttons, reset to show
            // pause.
            Button btn = sender as Button;
            StackPanel stackpannel = btn.Parent as StackPanel;
            Grid grid;
            grid = stackpannel.Children[0] as Grid;
            grid.Children[0].Visibility = Visibility.Visible;
            grid.Children[1].Visibility = Visibility.Hidden;

            // Three parents up is the name cell panel; its children 1 and 2, the progress grid and
            // status text, are hidden.
            var parent = stackpannel.Parent as StackPanel;
            var parentGrid = parent.Parent as Grid;
            var parentStackpannel = parentGrid.Parent as StackPanel;

            parentStackpannel.Children[1].Visibility = Visibility.Hidden;
            parentStackpannel.Children[2].Visibility = Visibility.Hidden;

            if (AllMsgData.DownloadingChannelGUID.Contains(series.CHGUID))
            {
                AllMsgData.DownloadingChannelGUID.Remove(series.CHGUID);
            }
            if (AllMsgData.DownloadingPauseGUID.Contains(series.CHGUID))
            {
                AllMsgData.DownloadingPauseGUID.Remove(series.CHGUID);
            }
            if (AllMsgData.UpdateChannelGUID.Contains(series.CHGUID))
            {
                AllMsgData.UpdateChannelGUID.Remove(series.CHGUID);
            }
            // The main window tree and header are redrawn after the sets change so they no longer
            // count this channel.
            evtaTixMain _evtaTixMain = this.Tag as evtaTixMain;
            _evtaTixMain.tvPhotoLibrary_DisplayDownloading();
            _evtaTixMain.tvPhotoLibrary_Hearder_DisplayDownloading();

        }

        private void Button_Goto_Click(object sender, RoutedEventArgs e)
        {
            listviewContent temp = (sender as Button).DataContext as listviewContent;
            // The folder path is the download path followed directly by the channel GUID, with no
            // separator added here.
            string foldPath = AllMsgData.GeneralSetting.DownloadPath + temp.SChInfo.CHGUID;

            ((evtaTixMain)this.Tag).GoToFolder(foldPath);
        }

        /// <summary>
        /// Plays the row's channel: marks the first playlist in the settings as playing a
        /// downloaded channel, sends that change, sets the current channel, then tells the main
        /// window to play.
        /// </summary>
        private void Button_Play_Click(object sender, RoutedEventArgs e)
        {
            listviewContent temp = (sender as FrameworkElement).DataContext as listviewContent;
            // Index 0 is used, so the playlist collection must hold at least one entry.
            PlaylistInfo playlist = AllMsgData.GeneralSetting.PlaylistCollection[0];
            playlist.CurrrentChannelIsDownload = true;
            DFTM.Instance.SendMsg(OPCode.PlayListSettingChanged, playlist);

            DFTM.Instance.SendMsg(OPCode.Photo_Library_Set_Current_Channel, temp.SChInfo);
            AllMsgData.CurrentPlayingPosition = PlayingPosition.PhotoLibrary;

            ((evtaTixMain)this.Tag).OnButtonPlayClick();
        }

        /// <summary>
        /// Starts an update for the row's channel, but only if its GUID is in ChannelChCollection;
        /// otherwise a warning box is shown and nothing is sent.
        /// </summary>
        private void Button_Update_Channel_Click(object sender, RoutedEventArgs e)
        {
            listviewContent temp = (sender as Button).DataContext as listviewContent;

            List<string> subChannelList = new List<string>();
            SimplifyChannelInfoCollection subChannels = AllMsgData.ChannelChCollection;
            for (int i = 0; i < subChannels.Count; i++)
            {
                subChannelList.Add(subChannels[i].CHGUID);
            }

            if (subChannelList.Contains(temp.SChInfo.CHGUID))
            {
                // The GUID is added to the update set at most once.
                if (!AllMsgData.UpdateChannelGUID.Contains(temp.SChInfo.CHGUID))
                {
                    AllMsgData.UpdateChannelGUID.Add(temp.SChInfo.CHGUID);
                }


                evtaTixMain _evtaTixMain = this.Tag as evtaTixMain;
                _evtaTixMain.tvPhotoLibrary_Hearder_DisplayDownloading();
                _evtaTixMain.tvPhotoLibrary_DisplayDownloading();

                CustomObservableCollection<listviewContent> rows = lvPhotoLibrary.ItemsSource as CustomObservableCollection<listviewContent>;
                // The row is looked up by reference first, then by GUID; if neither finds it the
                // update is still sent, only without drawing the waiting state.
                int index = rows.IndexOf(temp);

                if (index < 0)
                {
                    for (int i = 0; i < rows.Count; i++)
                    {
                        if (rows[i].SChInfo.CHGUID == temp.SChInfo.CHGUID)
                        {
                            index = i;
                            break;
                        }
                    }

                    //if we don't find
                    if (index < 0)
                    {
                        DFTM.Instance.SendMsg(OPCode.Get_Channel_Data, temp.SChInfo);

                        ChannelInfo sendchannel = AllMsgData.aChannel;
                        DFTM.Instance.SendMsg(OPCode.Update_Photo_Library_Channel, sendchannel);
                        return;
                    }

                }

                // Assumes the row at the found index has a generated container; the template walk
                // then sets the progress to zero and the waiting text.
                ListViewItem lvItem = lvPhotoLibrary.ItemContainerGenerator.ContainerFromIndex(index) as ListViewItem;
                Border border = VisualTreeHelper.GetChild(lvItem, 0) as Border;
                GridViewRowPresenter presenter = border.Child as GridViewRowPresenter;
                ContentPresenter content = VisualTreeHelper.GetChild(presenter, 2) as ContentPresenter;

                StackPanel methodPanel = VisualTreeHelper.GetChild(content, 0) as StackPanel;
                Grid buttonGrid = methodPanel.Children[1] as Grid;
                TextBlock stateText = methodPanel.Children[2] as TextBlock;

                buttonGrid.Visibility = Visibility.Visible;
                stateText.Visibility = Visibility.Visible;

                (buttonGrid.Children[0] as ProgressBar).Value = 0;

                stateText.Text = Properties.Resources.String_Importing_ProgressBar_Waiting;

                // Requests the channel data and sends the update with AllMsgData.aChannel, the
                // same request-then-read order used by the pause, resume and stop handlers.
                DFTM.Instance.SendMsg(OPCode.Get_Channel_Data, temp.SChInfo);

                ChannelInfo channel = AllMsgData.aChannel;
                DFTM.Instance.SendMsg(OPCode.Update_Photo_Library_Channel, channel);
                return;
            }
            else
            {
                string strCaption = Properties.Resources.String_Update_MessageBox_Caption;
                string msg = Properties.Resources.String_Update_MessageBox_Message;
                MessageBox.Show(msg, strCaption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }


        }

        #endregion

        #region Display Icons

        /// <summary>
        /// Shows the toggle button in cell 0 only on the row whose GUID matches the channel in use
        /// and hides it on every other generated row.
        /// </summary>
        public void DisplayPlayingIcon(ChannelInfo channelInUse)
        {
            if (channelInUse == null)
                return;

            // Icons are drawn only when playback comes from the photo library; otherwise rows keep
            // their current icons.
            if (AllMsgData.CurrentPlayingPosition != PlayingPosition.PhotoLibrary)
            {
                return;
            }

            lvPhotoLibrary.UpdateLayout();

            foreach (var item in lvPhotoLibrary.Items)
            {
                ListViewItem lvItem = lvPhotoLibrary.ItemContainerGenerator.ContainerFromItem(item) as ListViewItem;

                if (lvItem != null)
                {
                    listviewContent listContent = lvItem.Content as listviewContent;
                    Border border = VisualTreeHelper.GetChild(lvItem, 0) as Border;

                    GridViewRowPresenter presenter = border.Child as GridViewRowPresenter;
                    ContentPresenter content = VisualTreeHelper.GetChild(presenter, 0) as ContentPresenter;

                    ToggleButton toggleBtn = VisualTreeHelper.GetChild(content, 0) as ToggleButton;
                    toggleBtn.Visibility = listContent.SChInfo.CHGUID == channelInUse.CHGUID ? Visibility.Visible : Visibility.Hidden;
                    // The toggle's checked state mirrors AllMsgData.IsPlaying on every generated
                    // row, visible or not.
                    toggleBtn.IsChecked = AllMsgData.IsPlaying;
                }
            }

        }

        //Display unchecked
        public void DisplayPlayingIcon_Clear()
        {
            // Hides the playing toggle on every row, stopping at the first row whose container has
            // not been generated.
            lvPhotoLibrary.UpdateLayout();

            foreach (var item in lvPhotoLibrary.Items)
            {
                ListViewItem lvItem = lvPhotoLibrary.ItemContainerGenerator.ContainerFromItem(item) as ListViewItem;

                if (lvItem != null)
                {
                    Border border = VisualTreeHelper.GetChild(lvItem, 0) as Border;

                    GridViewRowPresenter presenter = border.Child as GridViewRowPresenter;
                    ContentPresenter content = VisualTreeHelper.GetChild(presenter, 0) as ContentPresenter;

                    ToggleButton toggleBtn = VisualTreeHelper.GetChild(content, 0) as ToggleButton;
                    toggleBtn.Visibility = Visibility.Hidden;
                }
                else
                {
                    break;
                }
            }
        }

        //Context Menus
        private void lvPhotoLibrary_PreviewMouseRightButtonUp(object sender, MouseEventArgs e)
        {
            // Builds a new context menu on each right-button release and assigns it to the clicked
            // row, so the menu always carries that row's data.
            var temp = (sender as ListViewItem).DataContext as listviewContent;
            ContextMenu contextMenu = new ContextMenu();

            MenuItem menuitem_Play = new MenuItem();

            menuitem_Play.Header = Properties.Resources.Menuitem_ContextMenu_Play;
            // The Play item carries the row as DataContext; menuitem_Play_Click reads it back from
            // the click source.
            menuitem_Play.DataContext = temp;
            menuitem_Play.Click += new RoutedEventHandler(menuitem_Play_Click);
            contextMenu.Items.Add(menuitem_Play);

            Separator sp = new Separator();
            contextMenu.Items.Add(sp);

            MenuItem menuitem_UpdateSelect = new MenuItem();
            menuitem_UpdateSelect.Header = Properties.Resources.Menuitem_ContextMenu_Update_Selected_Channels;
            menuitem_UpdateSelect.Click += new RoutedEventHandler(menuitem_UpdateSelect_Click);
            contextMenu.Items.Add(menuitem_UpdateSelect);

            MenuItem menuitem_UpdateAll = new MenuItem();
            menuitem_UpdateAll.Header = Properties.Resources.Menuitem_ContextMenu_Update_All_Channels;

            // Update all runs through a shared routed command instead of a click handler; the
            // gesture text is cleared so no shortcut hint is shown.
            menuitem_UpdateAll.InputGestureText = null;
            menuitem_UpdateAll.Command = CustomShortCutCommands.UpdateAllCommand;


            contextMenu.Items.Add(menuitem_UpdateAll);

            sp = new Separator();
            contextMenu.Items.Add(sp);

            MenuItem menuitem_Delete = new MenuItem();
            menuitem_Delete.Header = Properties.Resources.Menuitem_ContextMenu_Delete;
            menuitem_Delete.Click += new RoutedEventHandler(menuitem_Delect_Click);
            contextMenu.Items.Add(menuitem_Delete);

            MenuItem menuitem_GotoFolder = new MenuItem();
            menuitem_GotoFolder.Header = Properties.Resources.Menuitem_ContextMenu_Goto;
            // The Goto item carries the folder path string itself as DataContext, read back by
            // menuitem_Goto_Click.
            menuitem_GotoFolder.DataContext = AllMsgData.GeneralSetting.DownloadPath + temp.SChInfo.CHGUID;
            menuitem_GotoFolder.Click += new RoutedEventHandler(menuitem_Goto_Click);
            contextMenu.Items.Add(menuitem_GotoFolder);

            (sender as ListViewItem).ContextMenu = contextMenu;

        }

        private void menuitem_Play_Click(object sender, RoutedEventArgs e)
        {
            // If the click source holds no row, the playlist and channel messages are skipped, yet
            // the play position is still set and the main window asked to play.
            listviewContent temp = (e.OriginalSource as FrameworkElement).DataContext as listviewContent;
            PlaylistInfo playlist = AllMsgData.GeneralSetting.PlaylistCollection[0];
            if (temp != null)
            {
                playlist.CurrrentChannelIsDownload = true;
                DFTM.Instance.SendMsg(OPCode.PlayListSettingChanged, playlist);
                DFTM.Instance.SendMsg(OPCode.Photo_Library_Set_Current_Channel, temp.SChInfo);
            }
            AllMsgData.CurrentPlayingPosition = PlayingPosition.PhotoLibrary;

            ((evtaTixMain)this.Tag).OnButtonPlayClick();
        }

        /// <summary>
        /// Starts updates for all selected rows whose GUIDs are in ChannelChCollection and shows
        /// one warning afterward if any selected row was not.
        /// </summary>
        private void menuitem_UpdateSelect_Click(object sender, RoutedEventArgs e)
        {
            List<string> subChannelList = new List<string>();
            SimplifyChannelInfoCollection subChannels = AllMsgData.ChannelChCollection;
            for (int i = 0; i < subChannels.Count; i++)
            {
                subChannelList.Add(subChannels[i].CHGUID);
            }
            bool missingLiveChannel = false;
            for (int i = 0; i < lvPhotoLibrary.SelectedItems.Count; i++)
            {
                listviewContent temp = lvPhotoLibrary.SelectedItems[i] as listviewContent;

                //Only online channel can update
                if (subChannelList.Contains(temp.SChInfo.CHGUID))
                {
                    if (!AllMsgData.UpdateChannelGUID.Contains(temp.SChInfo.CHGUID))
                    {
                        AllMsgData.UpdateChannelGUID.Add(temp.SChInfo.CHGUID);
                    }


                    // Ensures the cover table has a key for the channel, with a null value when
                    // absent; LoadPhotoLibraryDelegate only builds rows for channels with a key.
                    if (!AllMsgData.PhotoLibraryCovers.ContainsKey(temp.SChInfo.CHGUID))
                    {
                        AllMsgData.PhotoLibraryCovers[temp.SChInfo.CHGUID] = null;
                    }

                    evtaTixMain _evtaTixMain = this.Tag as evtaTixMain;
                    _evtaTixMain.tvPhotoLibrary_Hearder_DisplayDownloading();
                    _evtaTixMain.tvPhotoLibrary_DisplayDownloading();
                    // Each channel is requested and then sent from AllMsgData.aChannel in turn, so
                    // every update message goes out with the data fetched just before it.
                    DFTM.Instance.SendMsg(OPCode.Get_Channel_Data, temp.SChInfo);

                    ChannelInfo channel = AllMsgData.aChannel;
                    DFTM.Instance.SendMsg(OPCode.Update_Photo_Library_Channel, channel);
                }
                else
                {
                    missingLiveChannel = true;
                }

            }
            if (missingLiveChannel)
            {
                string strCaption = Properties.Resources.String_Update_MessageBox_Caption;
                string msg = Properties.Resources.String_Update_MessageBox_Message;
                MessageBox.Show(msg, strCaption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            // Redraws progress at once so the newly queued rows show their waiting state.
            PhotoLibraryPage_DownloadProgress(AllMsgData.DownloadProgress);
        }

        private void menuitem_Delect_Click(object sender, RoutedEventArgs e)
        {
            DeleteChannels();
        }

        /// <summary>
        /// Asks for confirmation with No as the default, then removes every selected row, its
        /// channel entry, its cover and any download state, and finally informs the main window and
        /// sends one delete message.
        /// </summary>
        private void DeleteChannels()
        {
            string caption = Properties.Resources.MessageBox_Delete_Channel_Caption;
            string msg = Properties.Resources.MessageBox_Delete_Channel_Message;
            MessageBoxResult result = MessageBox.Show(msg, caption, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);

            if (result == MessageBoxResult.No)
            {
                return;
            }
            List<listviewContent> selectedItems = new List<listviewContent>();
            List<SimplifyChannelInfo> sendChannelList = new List<SimplifyChannelInfo>();
            CustomObservableCollection<listviewContent> rows = lvPhotoLibrary.ItemsSource as CustomObservableCollection<listviewContent>;

            evtaTixMain _evtaTixMain = this.Tag as evtaTixMain;

            int i;
            // Selected items are copied to a list first because removing rows from the bound
            // collection also changes SelectedItems during the loop.
            for (i = 0; i < lvPhotoLibrary.SelectedItems.Count; i++)
            {
                selectedItems.Add(lvPhotoLibrary.SelectedItems[i] as listviewContent);
            }

            List<DownloadProgress> downloadProgress = AllMsgData.DownloadProgress;

            for (i = 0; i < selectedItems.Count; i++)
            {
                listviewContent ch = selectedItems[i];

                // Channels that are downloading, paused or updating also lose their GUID set
                // entries and first matching progress entry; idle channels only lose the row and
                // channel entry.
                if (AllMsgData.DownloadingChannelGUID.Contains(ch.SChInfo.CHGUID) || AllMsgData.DownloadingPauseGUID.Contains(ch.SChInfo.CHGUID) || AllMsgData.UpdateChannelGUID.Contains(ch.SChInfo.CHGUID))
                {
                    sendChannelList.Add(ch.SChInfo);
                    //Capture the channel content and guid

                    rows.Remove(ch);
                    AllMsgData.PhotoLibraryChCollection.Remove(ch.SChInfo);

                    AllMsgData.DownloadingChannelGUID.Remove(ch.SChInfo.CHGUID);
                    AllMsgData.DownloadingPauseGUID.Remove(ch.SChInfo.CHGUID);
                    AllMsgData.UpdateChannelGUID.Remove(ch.SChInfo.CHGUID);

                    for (int j = 0; j < downloadProgress.Count; j++)
                    {
                        if (downloadProgress[j].Channel.CHGUID == ch.SChInfo.CHGUID)
                        {
                            downloadProgress.RemoveAt(j);
                            break;
                        }
                    }
                }
                else
                {
                    //Capture the channel content and guid
                    rows.Remove(ch);
                    AllMsgData.PhotoLibraryChCollection.Remove(ch.SChInfo);
                    sendChannelList.Add(ch.SChInfo);
                }

                // Finds the cover by string key and removes it, breaking right away because the
                // table cannot be enumerated further after it changes.
                foreach (DictionaryEntry thumb in AllMsgData.PhotoLibraryCovers)
                {
                    if (thumb.Key as string == ch.SChInfo.CHGUID)
                    {
                        AllMsgData.PhotoLibraryCovers.Remove(thumb.Key);
                        break;
                    }
                }
            }

            _evtaTixMain.PhotoLibraryDeleteChannels(sendChannelList);

            // The tree views are redrawn only when no download, pause or update remains.
            if (AllMsgData.DownloadingChannelGUID.Count == 0 &&
                AllMsgData.DownloadingPauseGUID.Count == 0 &&
                AllMsgData.UpdateChannelGUID.Count == 0
                )
            {
                _evtaTixMain.tvPhotoLibrary_DisplayDownloading();
                _evtaTixMain.tvPhotoLibrary_Hearder_DisplayDownloading();
            }

            // The delete message goes out after the local state and the main window are updated,
            // with the same list given to PhotoLibraryDeleteChannels.
            DFTM.Instance.SendMsg(OPCode.Delete_Photo_Library_Channel, sendChannelList);

        }

        private void menuitem_Goto_Click(object sender, RoutedEventArgs e)
        {
            string fp = (e.OriginalSource as FrameworkElement).DataContext.ToString();
            ((evtaTixMain)this.Tag).GoToFolder(fp);
        }

        /// <summary>
        /// Keeps columns from shrinking past minimum widths while dragging: 250 for the name
        /// column, 120 for content and 70 for action. A drag to 200 on the name column snaps back
        /// to 250.
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb _thumb = e.OriginalSource as Thumb;

            // Only thumbs templated inside a column header are handled; other thumbs return early.
            GridViewColumnHeader header = _thumb.TemplatedParent as GridViewColumnHeader;
            if (header == null)
            {
                return;
            }

            // Columns are told apart by comparing the header content with each column's Header
            // object by reference.
            if (header.Content == gvcName.Header)
            {
                if (header.Column.ActualWidth < 250)
                {
                    header.Column.Width = 250;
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
        /// Enter with exactly one selected row opens it in the main window the same way as a double
        /// click; Delete runs the confirm-and-delete flow for the whole selection.
        /// </summary>
        private void lvPhotoLibrary_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return && lvPhotoLibrary.SelectedItems.Count == 1)
            {
                ListViewItem listViewItem = sender as ListViewItem;
                int index = lvPhotoLibrary.ItemContainerGenerator.IndexFromContainer(listViewItem);
                ((evtaTixMain)this.Tag).tvPhotoLibrary_MyGallery_Select(index, -1);
            }

            if (e.Key == System.Windows.Input.Key.Delete)
            {
                DeleteChannels();
            }

        }

        #endregion


        #region Help Class/Functions

        /// <summary>
        /// Signature matching LoadPhotoLibraryDelegate so it can be queued through
        /// Dispatcher.BeginInvoke with the channel index as its argument.
        /// </summary>
        private delegate void PhotoLibraryDelegate(int index);

        #endregion


    }
}
