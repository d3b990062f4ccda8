/*
 * Runs a multi-step wizard that imports channels and playlist groups, already parsed from an
 * import file, and sends them out as DFTM messages. SetImportInfo fills the window's channel and
 * group lists from a Hashtable. _importType (0 whole file, 1 channels, 2 groups) decides which
 * panels ImportingFile, LoadGridSaveFile and the Previous/Next handlers show. The select panel
 * moves ImportItems between the source and destination list boxes. On the save panel the first OK
 * answers an add/replace or create-group question, and the next OK starts DoWork on a background
 * thread. DoWork runs its UI reads and most messages through the dispatcher, and once both
 * IsGetChannelInfo and IsGetGeneralSetting have been set true, SaveImportFileDone switches the
 * window to its finished state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using DigitalFrame.StructureDefine;
using DigitalFrame.TerminalManager;

namespace EvtaTix
{
    public partial class ImportWindow
    {
        /// <summary>
        /// Wraps the anonymous methods that DoWork passes to Dispatcher.Invoke.
        /// </summary>
        delegate void ImportStatus();

        /// <summary>
        /// DoWork reads and replaces the PlaylistCollection of the given setting object, and the
        /// whole-file replace path sends the live channel list to standby.
        /// </summary>
        public ImportWindow(GeneralSetting currentGeneralSetting, SimplifyChannelInfoCollection livechannelList)
        {
            InitializeComponent();

            _GeneralSetting = currentGeneralSetting;
            _liveChannelList = livechannelList;
        }
        #region Field
        /// <summary>
        /// 0 imports the whole file, 1 imports selected channels, 2 imports selected groups. Any
        /// other value matches no case in the switches, so ImportingFile hides the init panel and
        /// shows nothing else.
        /// </summary>
        private int _importType;
        /// <summary>
        /// Every channel from the import info, in file order. The add and delete handlers use each
        /// item's index here to place it back in roughly its original position.
        /// </summary>
        private List<ImportItem> _channelList = new List<ImportItem>();
        /// <summary>
        /// Every group from the import info. For group import each item also carries the imported
        /// channels it references.
        /// </summary>
        private List<ImportItem> _groupList = new List<ImportItem>();
        private DigitalFrame.StructureDefine.GeneralSetting _GeneralSetting;
        private SimplifyChannelInfoCollection _liveChannelList;
        /// <summary>
        /// The file name is shown on the select panel, and for channel import it is the default
        /// name of the new group.
        /// </summary>
        private string _importPath = String.Empty;//json , esgw
        private BackgroundWorker worker;
        /// <summary>
        /// Non-null while an import is running. SaveImportFileDone acts only while it is set, and
        /// then clears it.
        /// </summary>
        private Thread thread_SaveImportFile;
        /// <summary>
        /// Together with _isGetGeneralSetting, this is set only through the write-only properties,
        /// which finish the import once both are true.
        /// </summary>
        private bool _isGetChannelInfo = false;
        private bool _isGetGeneralSetting = false;
        #endregion

        #region Field About Import FileList

        /// <summary>
        /// Once true, the save panel's OK button closes the window instead of importing.
        /// </summary>
        private bool IsImported = false;
        /// <summary>
        /// Browse resets this to true, and the Next handler continues only while it is true.
        /// </summary>
        public bool _isFileValid = true;
        #endregion

        #region Set Import Info

        /// <summary>
        /// Expects TYPE as a numeric string, PATH as a string, CHANNEL as List&lt;ChannelInfo&gt;
        /// and GROUP as List&lt;PlaylistInfo&gt;. A missing or wrongly typed CHANNEL or GROUP entry
        /// comes back null from the "as" cast, and the foreach over it throws.
        /// </summary>
        public void SetImportInfo(Hashtable info)
        {
            // If TYPE is missing or not numeric, TryParse leaves _importType at 0, which selects
            // the whole-file path.
            int.TryParse(info["TYPE"] as string, out _importType);
            _importPath = info["PATH"] as string;

            // Clearing first means a second call replaces the lists rather than appending to them.
            _groupList.Clear();
            _channelList.Clear();

            List<ChannelInfo> channelList = info["CHANNEL"] as List<ChannelInfo>;
            // Indexes the file's channels by CHGUID so group channel ids can be resolved. Two
            // channels with the same CHGUID make Dictionary.Add throw.
            Dictionary<string, ChannelInfo> ImportDicChannels = new Dictionary<string, ChannelInfo>();
            foreach (ChannelInfo channel in channelList)
            {
                _channelList.Add(new ImportItem(channel));
                ImportDicChannels.Add(channel.CHGUID, channel);
            }

            List<PlaylistInfo> groupList = info["GROUP"] as List<PlaylistInfo>;
            // Only group import resolves channels, because its selection panels list the channel
            // names of each group. For example, a playlist with ids [A, X], where X is not in the
            // file, gets a channel list holding only A.
            if (_importType == 2)
            {
                foreach (PlaylistInfo playlist in groupList)
                {
                    List<string> chs = playlist.Channel_Ids;
                    List<ChannelInfo> chList = new List<ChannelInfo>();

                    foreach (string chid in chs)
                    {
                        // Ids with no matching channel in the file are skipped without error.
                        if (ImportDicChannels.ContainsKey(chid))
                        {
                            chList.Add(ImportDicChannels[chid]);
                        }
                    }

                    _groupList.Add(new ImportItem(playlist, chList));
                }
            }
            else
            {
                // For other import types every group is stored with an empty channel list.
                foreach (PlaylistInfo playlist in groupList)
                {
                    _groupList.Add(new ImportItem(playlist, new List<ChannelInfo>()));
                }
            }
        }

        #endregion

        #region Event
        /// <summary>
        /// Lets the user drag the borderless window by its header.
        /// </summary>
        void Header_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        void bnCloseClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #region Init Window
        /// <summary>
        /// Accepts a single .esgw file. Cancelling the dialog leaves the previously shown name and
        /// the Next button unchanged. The full path is kept in the ToolTip, and the Next handler
        /// reads it back from there.
        /// </summary>
        private void gridInit_OnButtonBrowseClick(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "EyeStage files|*.esgw";
            openFileDialog.Multiselect = false;

            var result = openFileDialog.ShowDialog();

            // The flag is reset here, before Next hands the new path on and then checks it.
            _isFileValid = true;
            if (result.HasValue && result.Value)
            {
                textblock_FileFullName.Text = Path.GetFileName(openFileDialog.FileName);
                textblock_FileFullName.ToolTip = openFileDialog.FileName;

                bnNext.IsEnabled = true;
            }
        }
        private void gridInit_OnButtonNextClick(object sender, RoutedEventArgs e)
        {
            // Requires that Browse has chosen a file, because the ToolTip is otherwise null and
            // ToString throws. The validity flag is checked only after the path has been passed to
            // the main window's handler.
            string path = textblock_FileFullName.ToolTip.ToString();
            ((evtaTixMain)Tag).menuitem_ImportFile_SendPathtoControlCenter(path);
            if (_isFileValid)
            {
                ImportingFile(false);
            }
        }
        /// <summary>
        /// IsFromRelation true hides the Previous button of the first panel shown, so the wizard
        /// cannot step back to file selection. Whole-file import skips the select panel and goes
        /// straight to the save panel. Channel and group import fill the source list with a copy,
        /// so moving items never changes _channelList or _groupList.
        /// </summary>
        public void ImportingFile(bool IsFromRelation)
        {
            gridInit.Visibility = Visibility.Collapsed;
            switch (_importType)
            {
                case 0://import file
                    bn_gridSaveFile_Previous.Visibility = IsFromRelation ? Visibility.Collapsed : Visibility.Visible;
                    LoadGridSaveFile(true);
                    break;
                case 1://Channel
                    gridSelect_bnPrevious.Visibility = IsFromRelation ? Visibility.Collapsed : Visibility.Visible;
                    gridSelect.Visibility = Visibility.Visible;

                    textblock_Source.Text = Path.GetFileName(_importPath);
                    textblock_Source.ToolTip = _importPath;

                    ListBox_Source.ItemsSource = new ObservableCollection<ImportItem>(_channelList);

                    // Channel import has no per-item channel names to show, so the second source
                    // and destination rows collapse to zero height and the splitter is disabled.
                    rowSecondSource.Height = new GridLength(0);
                    rowSecondSource.MaxHeight = 0;
                    rowSecondSource.MinHeight = 0;

                    rowSecondDestination.Height = new GridLength(0);
                    rowSecondDestination.MaxHeight = 0;
                    rowSecondDestination.MinHeight = 0;
                    gridsplitter_Source.IsEnabled = false;

                    label_Title.Content = EvtaTix.Properties.Resources.ImportWindow_String_Select_Channel;
                    textblock_Destination.Text = EvtaTix.Properties.Resources.ImportWindow_String_ToBeImported_Channel;
                    break;
                case 2: //Group
                    gridSelect_bnPrevious.Visibility = IsFromRelation ? Visibility.Collapsed : Visibility.Visible;
                    gridSelect.Visibility = Visibility.Visible;

                    textblock_Source.Text = Path.GetFileName(_importPath);
                    textblock_Source.ToolTip = _importPath;

                    ListBox_Source.ItemsSource = new ObservableCollection<ImportItem>(_groupList);

                    // Group import restores the second rows to between 50 and 100 units high so
                    // the selected group's channel names can be shown.
                    rowSecondSource.Height = new GridLength(50);
                    rowSecondSource.MaxHeight = 100;
                    rowSecondSource.MinHeight = 50;

                    rowSecondDestination.Height = new GridLength(50);
                    rowSecondDestination.MaxHeight = 100;
                    rowSecondDestination.MinHeight = 50;
                    gridsplitter_Source.IsEnabled = true;

                    label_Title.Content = EvtaTix.Properties.Resources.ImportWindow_String_Select_Group;
                    textblock_Destination.Text = EvtaTix.Properties.Resources.ImportWindow_String_ToBeImported_Group;
                    break;
            }

            // Selecting the first item fires SelectionChanged, which fills the channel-name panel
            // for group import. UpdateLayout runs first so the list has laid out its items.
            if (ListBox_Source.Items.Count != 0)
            {
                ListBox_Source.UpdateLayout();
                ListBox_Source.SelectedIndex = 0;
            }
            // The destination always starts empty when this panel is entered.
            ListBox_Destination.ItemsSource = new ObservableCollection<ImportItem>();
        }
        #endregion

        #region Select Window
        /// <summary>
        /// Returns from the select panel to file selection. The lists are rebuilt the next time
        /// ImportingFile runs.
        /// </summary>
        private void gridSelect_OnButtonPreviousClick(object sender, RoutedEventArgs e)
        {
            gridSelect.Visibility = Visibility.Collapsed;
            gridInit.Visibility = Visibility.Visible;
        }
        private void gridSelect_OnButtonNextClick(object sender, RoutedEventArgs e)
        {
            gridSelect.Visibility = Visibility.Collapsed;
            LoadGridSaveFile(true);
        }

        /// <summary>
        /// IsReset true sets the radio choice back to Yes. The Previous handler passes false so it
        /// can rebuild the question without losing the user's answer. Group import hides the radio
        /// buttons and shows the Import button right away.
        /// </summary>
        private void LoadGridSaveFile(bool IsReset)
        {
            switch (_importType)
            {
                case 0:
                    text_ImportTipMessage.Text = EvtaTix.Properties.Resources.ImportWindow_String_ImportAll_Message;
                    spRadioButton.Visibility = Visibility.Visible;
                    textbox_NewGroup.Visibility = Visibility.Collapsed;

                    textblock_radio01.Text = EvtaTix.Properties.Resources.ImportWindow_String_ImportAll_Add;
                    // Joins the two replace texts with a blank line between them.
                    textblock_radio02.Text = EvtaTix.Properties.Resources.ImportWindow_String_ImportAll_Replace_01
                                             + "\n\n" +
                                             EvtaTix.Properties.Resources.ImportWindow_String_ImportAll_Replace_02;

                    if (IsReset)
                    {
                        rb_Yes.IsChecked = true;
                    }
                    gridSaveFile_bnImport.Content = EvtaTix.Properties.Resources.Button_Next;
                    break;
                case 1:
                    text_ImportTipMessage.Text = EvtaTix.Properties.Resources.ImportWindow_String_Save_File;

                    textblock_radio01.Text = EvtaTix.Properties.Resources.ChangeMyGalleryLocation_Button_Yes;
                    textblock_radio02.Text = EvtaTix.Properties.Resources.ChangeMyGalleryLocation_Button_No;

                    textbox_NewGroup.Visibility = Visibility.Visible;
                    // The default group name is the import file's name without its extension. It
                    // is selected so that typing replaces it.
                    textbox_NewGroup.Text = Path.GetFileNameWithoutExtension(_importPath);
                    textbox_NewGroup.Focus();
                    textbox_NewGroup.SelectAll();

                    if (IsReset)
                    {
                        rb_Yes.IsChecked = true;
                    }

                    spRadioButton.Visibility = Visibility.Visible;
                    gridSaveFile_bnImport.Content = EvtaTix.Properties.Resources.Button_Next;
                    break;
                case 2:
                    spRadioButton.Visibility = Visibility.Hidden;
                    text_ImportTipMessage.Text = EvtaTix.Properties.Resources.ImportWindow_String_Import_Tip_Add;
                    gridSaveFile_bnImport.Content = EvtaTix.Properties.Resources.ImportWindow_Button_Import;
                    break;
            }

            gridSaveFile.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Copies the selected items into a list first, because removing items from the source
        /// collection changes SelectedItems while it is being read. Each item is inserted at its
        /// index in the full list, or appended if that index is past the destination's end. For
        /// example, with channels A, B, C, D and destination [A], moving D (index 3, Count 1)
        /// appends it, and moving B (index 1) inserts it to give [A, B].
        /// </summary>
        private void gridSelect_OnButtonAddSingle(object sender, RoutedEventArgs e)
        {
            ObservableCollection<ImportItem> destinationList = ListBox_Destination.ItemsSource as ObservableCollection<ImportItem>;
            ObservableCollection<ImportItem> sourceList = ListBox_Source.ItemsSource as ObservableCollection<ImportItem>;

            List<ImportItem> importItemList = new List<ImportItem>();
            for (int i = 0; i < ListBox_Source.SelectedItems.Count; i++)
            {
                importItemList.Add(ListBox_Source.SelectedItems[i] as ImportItem);
            }

            foreach (ImportItem importItem in importItemList)
            {
                // An item belongs to whichever list is active, so it is looked up in the channel
                // list first and then in the group list.
                int index = _channelList.IndexOf(importItem);
                if (index < 0)
                {
                    index = _groupList.IndexOf(importItem);
                }

                if (index > destinationList.Count)
                {
                    destinationList.Add(importItem);
                }
                else
                {
                    destinationList.Insert(index, importItem);
                }

                sourceList.Remove(importItem);
            }
        }
        /// <summary>
        /// Moves everything by building both collections again from the full lists, so the
        /// destination ends up in original file order.
        /// </summary>
        private void gridSelect_OnButtonAddAll(object sender, RoutedEventArgs e)
        {
            ListBox_Source.ItemsSource = new ObservableCollection<ImportItem>();
            if (_importType == 1)
            {
                ListBox_Destination.ItemsSource = new ObservableCollection<ImportItem>(_channelList);
            }
            else if (_importType == 2)
            {
                ListBox_Destination.ItemsSource = new ObservableCollection<ImportItem>(_groupList);
            }
        }
        /// <summary>
        /// Mirrors the add handler. Here "destinationList" is the source list box's collection and
        /// "sourceList" is the destination's, because items travel back to the source.
        /// </summary>
        private void gridSelect_OnButtonDeleteSingle(object sender, RoutedEventArgs e)
        {
            ObservableCollection<ImportItem> destinationList = ListBox_Source.ItemsSource as ObservableCollection<ImportItem>;
            ObservableCollection<ImportItem> sourceList = ListBox_Destination.ItemsSource as ObservableCollection<ImportItem>;

            List<ImportItem> importItemList = new List<ImportItem>();
            for (int i = 0; i < ListBox_Destination.SelectedItems.Count; i++)
            {
                importItemList.Add(ListBox_Destination.SelectedItems[i] as ImportItem);
            }

            foreach (ImportItem importItem in importItemList)
            {
                int index = _channelList.IndexOf(importItem);
                if (index < 0)
                {
                    index = _groupList.IndexOf(importItem);
                }

                // Uses the same rule as adding: insert at the original index, or append when that
                // index is past the end.
                if (index > destinationList.Count)
                {
                    destinationList.Add(importItem);
                }
                else
                {
                    destinationList.Insert(index, importItem);
                }

                sourceList.Remove(importItem);
            }
        }

        /// <summary>
        /// Empties the destination and rebuilds the source in file order from the active full list.
        /// </summary>
        private void gridSelect_OnButtonDeleteAll(object sender, RoutedEventArgs e)
        {
            ListBox_Destination.ItemsSource = new ObservableCollection<ImportItem>();
            if (_importType == 1)
            {
                ListBox_Source.ItemsSource = new ObservableCollection<ImportItem>(_channelList);
            }
            else if (_importType == 2)
            {
                ListBox_Source.ItemsSource = new ObservableCollection<ImportItem>(_groupList);
            }
        }
        #endregion

        #region Save File Window

        /// <summary>
        /// Group import always returns to the select panel. For the other types, hidden radio
        /// buttons mean the confirmation stage is showing, so the question is rebuilt without
        /// resetting it. Otherwise the wizard goes back to file selection (type 0) or the select
        /// panel (type 1).
        /// </summary>
        private void gridSaveFile_OnButtonPreviousClick(object sender, RoutedEventArgs e)
        {
            if(_importType==2)
            {
                gridSaveFile.Visibility = Visibility.Collapsed;
                gridSelect.Visibility = Visibility.Visible;
            }
            else
            {
                if (spRadioButton.Visibility != Visibility.Visible)
                {
                    LoadGridSaveFile(false);
                }
                else
                {
                    gridSaveFile.Visibility = Visibility.Collapsed;

                    if (_importType == 0)
                    {
                        gridInit.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        gridSelect.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Does one of three things. After an import it closes the window. For types 0 and 1, the
        /// first press while the radio buttons are visible moves to a confirmation stage. The next
        /// press, or the first press for group import, validates the input and starts the import.
        /// </summary>
        private void gridSaveFile_OnButtonOKClick(object sender, RoutedEventArgs e)
        {
            if (IsImported)
            {
                Close();
                return;
            }

            Console.WriteLine("-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-");
            if (spRadioButton.Visibility == Visibility.Visible && _importType != 2)
            {
                // Hiding the radio buttons is what marks the confirmation stage, both for the next
                // OK press and for the Previous handler.
                spRadioButton.Visibility = Visibility.Hidden;
                gridSaveFile_bnImport.Content = EvtaTix.Properties.Resources.ImportWindow_Button_Import;

                switch (_importType)
                {
                    case 0:
                        // The tip shown depends on whether Yes (add) or No (replace) was chosen
                        // for a whole-file import.
                        if (rb_Yes.IsChecked.Value)
                        {
                            text_ImportTipMessage.Text = EvtaTix.Properties.Resources.ImportWindow_String_Import_Tip_Add;
                        }
                        else
                        {
                            text_ImportTipMessage.Text = EvtaTix.Properties.Resources.ImportWindow_String_Import_Tip_Replace;
                        }
                        break;
                    case 1:
                        text_ImportTipMessage.Text = EvtaTix.Properties.Resources.ImportWindow_String_Import_Tip_Add;
                        break;
                }
            }
            else
            {
                if (_importType == 1)
                {
                    // For channel import the group name is trimmed and must be non-empty and not
                    // already used by an existing playlist. Otherwise focus goes back to the text
                    // box and the import does not start.
                    string newGroupName = textbox_NewGroup.Text.Trim();
                    if (newGroupName.Length == 0)
                    {
                        MessageBox.Show("Please Fill in the Group Name");
                        textbox_NewGroup.Focus();
                        textbox_NewGroup.SelectAll();
                        return;
                    }
                    if(allMsgCenter.IsExistPlaylistName(_GeneralSetting.PlaylistCollection,newGroupName))
                    {
                        MessageBox.Show("Group name already existed");
                        textbox_NewGroup.Focus();
                        textbox_NewGroup.SelectAll();
                        return;
                    }
                }

                // Disables every wizard panel and hides the close button while the worker runs.
                // SaveImportFileDone shows the close button again.
                gridDone.Visibility = Visibility.Visible;
                gridInit.IsEnabled = false;
                gridSelect.IsEnabled = false;
                gridSaveFile.IsEnabled = false;
                gridSaveFile.Visibility = Visibility.Collapsed;

                textWaiting.Text = EvtaTix.Properties.Resources.ImportWindow_String_Import_Waiting_01
                                   + "\n\n" +
                                   EvtaTix.Properties.Resources.ImportWindow_String_Import_Waiting_02;

                progressWaiting.IsIndeterminate = true;
                bnClose.Visibility = System.Windows.Visibility.Hidden;
                
                // A background thread does not keep the process alive if the application exits
                // during the import.
                thread_SaveImportFile = new Thread(delegate ()
                {
                    DoWork();
                });
                thread_SaveImportFile.IsBackground = true;
                thread_SaveImportFile.Start();
            }
        }

        /// <summary>
        /// Puts the window into the same finished state that SaveImportFileDone sets, without
        /// reloading channels or stopping a thread.
        /// </summary>
        private void worker_Disposed(object sender, EventArgs e)
        {
            IsImported = true;

            gridInit.IsEnabled = false;
            gridSelect.IsEnabled = false;
            gridSaveFile.IsEnabled = false;

            progressWaiting.IsIndeterminate = false;
            progressWaiting.Visibility = Visibility.Hidden;
            gridDone_bnDone.Visibility = Visibility.Visible;

            textWaiting.Text = EvtaTix.Properties.Resources.ImportWindow_String_Import_Complete;

            bnClose.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Runs on the import thread. Dispatcher.Invoke blocks until the UI thread has run the
        /// delegate, so control reads and the Tag main window calls happen in order there. Types 0
        /// and 1 do all their work inside the dispatcher, while group import runs its loop on this
        /// thread. The last two messages are sent for every import type.
        /// </summary>
        private void DoWork()
        {

            // Reads the destination collection on the UI thread. Whole-file import does not use
            // it.
            ObservableCollection<ImportItem> importList = null;
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new ImportStatus(delegate
                {
                    importList = ListBox_Destination.ItemsSource as ObservableCollection<ImportItem>;
                }));
            List<ChannelInfo> importChannels = new List<ChannelInfo>();
            List<string> chList = new List<string>();

            // This refers to the same collection object held by _GeneralSetting, unless the
            // replace path swaps it for a new one.
            PlaylistInfoCollection _PlaylistCollection = _GeneralSetting.PlaylistCollection;

            if (_importType == 0)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new ImportStatus(delegate
                    {
                        //增加直接取代舊的回應
                        if (rb_No.IsChecked == true)
                        {
                            //看是要直接送待機畫面
                            var channellist = new List<SimplifyChannelInfo>();
                            foreach (SimplifyChannelInfo channel in _liveChannelList)
                            {
                                channellist.Add(channel);
                            }
                            DFTM.Instance.SendMsg(DFTM_ACTION.ACT_STREAMING_LIVE_TO_STANDBY, channellist);

                            //然後清scheduleplayinginfocollection
                            PlaylistInfoCollection newp = new PlaylistInfoCollection();
                            // Only the first existing playlist survives, with its channel ids
                            // cleared, so the collection must hold at least one playlist.
                            PlaylistInfo pi = _PlaylistCollection[0];
                            pi.Channel_Ids.Clear();
                            newp.Add(pi);
                            _PlaylistCollection = newp;
                            //clear UI treeview playlist and channels
                            ((evtaTixMain)Tag).tvChannels.ItemsSource = null;

                        }
                        #region 步驟1，先新增頻道
                        // Whole-file import sends every channel from the file, whatever is in the
                        // list boxes.
                        if (_channelList.Count > 0)
                        {
                            ChannelInfo channelInfo;
                            foreach (ImportItem importItem in _channelList)
                            {
                                channelInfo = importItem.Channel;
                                importChannels.Add(channelInfo);
                                chList.Add(channelInfo.CHGUID);
                            }
                            DFTM.Instance.SendMsg(DFTM_ACTION.ACT_CHANNEL_ALREADY, importChannels);
                        }
                        #endregion 步驟1

                        #region 步驟2，再新增遊戲群組

                        string GroupName;

                        foreach (ImportItem importItem in _groupList)
                        {
                            GroupName = importItem.Playlist.Name;

                            // allMsgCenter.GetPlaylistName writes the name to use, checked against
                            // _PlaylistCollection, into GroupName, and that name then replaces the
                            // playlist's own name before it is added.
                            allMsgCenter.GetPlaylistName(importItem.Playlist.Name, _PlaylistCollection, out GroupName);

                            importItem.Playlist.Name = GroupName;
                            _PlaylistCollection.Add(importItem.Playlist);
                        }

                        // After the groups are added, the collection is sorted by name, stored
                        // back into the setting and sent as a general setting update.
                        _PlaylistCollection.SortByPlaylistName();

                        _GeneralSetting.PlaylistCollection = _PlaylistCollection;

                        //將_GeneralSetting內容寫回 ipe 內
                        DFTM.Instance.SendMsg(DFTM_ACTION.ACT_UPDATE_GENERGALSETTING, _GeneralSetting);

                        #endregion 步驟2

                    }));
            }
            else if (_importType == 1)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new ImportStatus(delegate
                {

                    // 先新增頻道
                    ChannelInfo channelInfo;
                    // chList keeps each CHGUID once for the new group, while importChannels keeps
                    // every selected channel.
                    foreach (ImportItem importItem in importList)
                    {
                        channelInfo = importItem.Channel;
                        if (!chList.Contains(channelInfo.CHGUID))
                        {
                            chList.Add(channelInfo.CHGUID);
                        }

                        importChannels.Add(channelInfo);
                    }
                    if (importChannels.Count > 0)
                    {
                        DFTM.Instance.SendMsg(DFTM_ACTION.ACT_CHANNEL_ALREADY, importChannels);
                    }
                    //新增群組 
                    if (rb_Yes.IsChecked.Value)
                    {
                        // The new group gets a fresh GUID id, the text box name and the selected
                        // channel ids. It is only created when Yes was chosen.
                        PlaylistInfo newPlaylist = new PlaylistInfo();
                        newPlaylist.Id = Guid.NewGuid().ToString();
                        newPlaylist.Name = textbox_NewGroup.Text;
                        newPlaylist.Channel_Ids = chList;
                        DFTM.Instance.SendMsg(DFTM_ACTION.ACT_INCLUDE_A_LIST, newPlaylist);
                        ((evtaTixMain)Tag).tvChannels.IsExpanded = true;
                    }

                }));

            }
            else if (_importType == 2)
            {

                // Each selected group is renamed through GetPlaylistName, its channel ids are
                // gathered without duplicates, and the group is added to the collection.
                foreach (ImportItem importItem in importList)
                {
                    PlaylistInfo newPlayList = importItem.Playlist;

                    string playlistName = importItem.Playlist.Name;
                    allMsgCenter.GetPlaylistName(importItem.Playlist.Name, _PlaylistCollection, out playlistName);
                    newPlayList.Name = playlistName;

                    foreach (string id in newPlayList.Channel_Ids)
                    {
                        if (!chList.Contains(id))
                        {
                            chList.Add(id);
                        }
                    }

                    _PlaylistCollection.Add(newPlayList);
                }

                _PlaylistCollection.SortByPlaylistName();

                _GeneralSetting.PlaylistCollection = _PlaylistCollection;
                //將_GeneralSetting內容寫回 ipe 內
                DFTM.Instance.SendMsg(DFTM_ACTION.ACT_UPDATE_GENERGALSETTING, _GeneralSetting);

                // Only file channels that some imported group references are sent. For example,
                // with file channels A, B, C and one selected group holding [A, C], only A and C
                // are sent.
                foreach (ImportItem importItem in _channelList)
                {
                    if (chList.Contains(importItem.Channel.CHGUID))
                    {
                        importChannels.Add(importItem.Channel);
                    }
                }
                if (importChannels.Count > 0)
                {
                    DFTM.Instance.SendMsg(DFTM_ACTION.ACT_CHANNEL_ALREADY, importChannels);
                }
            }

            DFTM.Instance.SendMsg(DFTM_ACTION.ACT_GETCHANNELINFO, null);

            DFTM.Instance.SendMsg(DFTM_ACTION.ACT_MESSAGECENTER_MODE, null);
        }

        /// <summary>
        /// This property is write-only. Whichever flag is set true second calls SaveImportFileDone.
        /// The flags are never reset here, but once the thread reference has been cleared, later
        /// calls do nothing.
        /// </summary>
        public bool IsGetChannelInfo
        {
            set
            {
                _isGetChannelInfo = value;
                if (_isGetGeneralSetting && _isGetChannelInfo)
                {
                    SaveImportFileDone();
                }
            }
        }
        public bool IsGetGeneralSetting
        {
            set
            {
                _isGetGeneralSetting = value;
                if (_isGetChannelInfo && _isGetGeneralSetting)
                {
                    SaveImportFileDone();
                }
            }
        }

        /// <summary>
        /// Must run on the UI thread because it updates controls. The non-null thread check makes
        /// its work happen once per import: it reloads the main window's channels, stops the worker
        /// and shows the Done button.
        /// </summary>
        private void SaveImportFileDone()
        {
            if (thread_SaveImportFile != null)
            {
                IsImported = true;
                ((evtaTixMain)Tag).Import_ReloadChannels();
                Console.WriteLine("*****@import Line 304");
                // Stops the worker thread if it is still running, then drops the reference so
                // later calls skip this block.
                thread_SaveImportFile.Abort();

                thread_SaveImportFile = null;

                // Making Done the default button lets Enter finish the wizard. The Import button
                // is disabled so it cannot be pressed again.
                gridDone_bnDone.Focus();
                gridSaveFile_bnImport.IsDefault = false;
                gridSaveFile_bnImport.IsEnabled = false;

                gridDone_bnDone.IsDefault = true;

                gridInit.IsEnabled = false;
                gridSelect.IsEnabled = false;
                gridSaveFile.IsEnabled = false;

                progressWaiting.IsIndeterminate = false;
                progressWaiting.Visibility = Visibility.Hidden;
                gridDone_bnDone.Visibility = Visibility.Visible;

                textWaiting.Text = EvtaTix.Properties.Resources.ImportWindow_String_Import_Complete;

                bnClose.Visibility = Visibility.Visible;
            }
            Console.WriteLine("*****@import Line 313");
        }

        #endregion

        #region SelectionChanged
        /// <summary>
        /// Only group import shows channel names. The panel is cleared and then refilled with one
        /// TextBlock for each name in the selected group's ChannelNameList.
        /// </summary>
        private void ListBoxSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_importType == 2)
            {
                spSourceChannels.Children.Clear();
                // SelectedIndex is -1 when nothing is selected, and the panel is then left empty.
                if (ListBox_Source.SelectedIndex >= 0)
                {
                    List<string> channels = (ListBox_Source.Items[ListBox_Source.SelectedIndex] as ImportItem).ChannelNameList;
                    foreach (string channelName in channels)
                    {
                        TextBlock tbChannelName = new TextBlock();
                        tbChannelName.Text = channelName;
                        tbChannelName.FontFamily = new System.Windows.Media.FontFamily("Arial");
                        tbChannelName.FontSize = 12;
                        tbChannelName.Margin = new Thickness(5, 3, 0, 2);
                        spSourceChannels.Children.Add(tbChannelName);
                    }
                }
            }
        }
        /// <summary>
        /// Reads the selected group through its list item container's DataContext. If that
        /// container has not been generated yet, the name panel is left empty.
        /// </summary>
        private void ListBoxDestination_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_importType == 2)
            {
                spDestinationChannels.Children.Clear();
                if (ListBox_Destination.SelectedIndex >= 0)
                {
                    ListBoxItem selectedItem = ListBox_Destination.ItemContainerGenerator.ContainerFromIndex(ListBox_Destination.SelectedIndex) as ListBoxItem;
                    if (selectedItem != null)
                    {
                        List<string> channels = (selectedItem.DataContext as ImportItem).ChannelNameList;
                        foreach (string channelName in channels)
                        {
                            TextBlock tbChannelName = new TextBlock();
                            tbChannelName.Text = channelName;
                            tbChannelName.FontFamily = new System.Windows.Media.FontFamily("Arial");
                            tbChannelName.FontSize = 12;
                            tbChannelName.Margin = new Thickness(5, 3, 0, 2);
                            spDestinationChannels.Children.Add(tbChannelName);
                        }
                    }

                }
            }
        }
        #endregion
        #endregion
    }
}
