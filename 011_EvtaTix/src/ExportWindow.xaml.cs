/*
 * Runs a two-page export wizard. The first page picks what to export: channels, groups, or
 * everything. For channels or groups, the second page moves ExportItem wrappers between a source
 * list and a destination list. A save dialog then supplies a path, and the chosen data is sent as
 * an export message. The constructor builds master channel and group lists once, and every list
 * reset copies from them. _exportType is set by the first page's Next handler and is read by all
 * later handlers and by OpenSaveFileDialog.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using DigitalFrame.MessageDefine;
using DigitalFrame.TerminalManager;
using DigitalFrame.StructureDefine;
using System;
using System.Collections;
using System.Globalization;
using System.Windows.Data;
using Microsoft.Win32;
using EvtaTix.Properties;

namespace EvtaTix
{
    /// <summary>
    /// Interaction logic for ExportWindow.xaml
    /// </summary>
    public partial class ExportWindow : Window
    {
        /// <summary>
        /// 1 means channels, 2 means groups, 0 means all. If the type list has no selection, the
        /// value is unchanged, so on first use it stays 0 and acts as "all".
        /// </summary>
        private int _exportType;
        /// <summary>
        /// When true, the next call to OpenSaveFileDialog closes the window instead of exporting.
        /// </summary>
        public bool IsExported = false;
        /// <summary>
        /// Master lists in construction order. A item's index here is used as its insertion
        /// position when it moves back into a list box.
        /// </summary>
        List<ExportItem> _channelList = new List<ExportItem>();
        List<ExportItem> _groupList = new List<ExportItem>();
        public ExportWindow(SimplifyChannelInfoCollection allch, PlaylistInfoCollection groups)
        {
            InitializeComponent();

            // Maps CHGUID to its channel so group member ids can be turned into names. Add throws
            // if two channels share a CHGUID.
            Dictionary<string, SimplifyChannelInfo> dicName = new Dictionary<string, SimplifyChannelInfo>();
            foreach (SimplifyChannelInfo item in allch)
            {
                _channelList.Add(new ExportItem(item));
                dicName.Add(item.CHGUID, item);
            }
            foreach (PlaylistInfo info in groups)
            {
                // Playlists whose Id is "0" get no ExportItem and never appear on the group page.
                if (info.Id != "0")
                {
                    List<string> chname = new List<string>();
                    foreach (string item in info.Channel_Ids)
                    {
                        // Member ids that match no channel are dropped, so a group's name list can
                        // be shorter than Channel_Ids.
                        if (dicName.ContainsKey(item))
                        {
                            chname.Add(dicName[item].Name);
                        }
                    }
                    _groupList.Add(new ExportItem(info, chname));
                }
            }
        }

        private void Header_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            this.DragMove();
        }

        private void bnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void gridInit_OnButtonNextClick(object sender, RoutedEventArgs e)
        {
            switch (this.listbox_Type.SelectedIndex)
            {
                case 0:
                    this._exportType = 1; //channel
                    break;

                case 1:
                    this._exportType = 2; //group
                    break;

                case 2:
                    this._exportType = 0; //all
                    break;
            }

            // Choosing "all" skips the selection page. The message then carries empty CHANNEL and
            // GROUP lists, with TYPE "0".
            if (this._exportType == 0)
            {
                this.OpenSaveFileDialog();
            }
            else
            {
                this.gridInit.Visibility = Visibility.Collapsed;
                this.gridSelect.Visibility = Visibility.Visible;

                // Both lists are replaced with new collections, so returning to this page drops
                // any earlier destination picks.
                this.ListBox_Destination.ItemsSource = new ObservableCollection<ExportItem>();
                this.ListBox_Source.ItemsSource = new ObservableCollection<ExportItem>();
                if (_exportType == 1)
                {
                    ListBox_Source.ItemsSource = new ObservableCollection<ExportItem>(_channelList);

                    // Row heights of zero hide the panes that list a group's channel names.
                    // Channels have no members to show.
                    rowSecondSource.Height = new GridLength(0);
                    rowSecondSource.MaxHeight = 0;
                    rowSecondSource.MinHeight = 0;

                    rowSecondDestination.Height = new GridLength(0);
                    rowSecondDestination.MaxHeight = 0;
                    rowSecondDestination.MinHeight = 0;

                    gridsplitter_Source.IsEnabled = false;
                    label_Title.Content = Properties.Resources.ExportWindow_String_Select_Channel;
                    label_Source.Content = Properties.Resources.ExportWindow_String_Select_Channel_Current_Channel_List;
                }
                else if (_exportType == 2)
                {
                    ListBox_Source.ItemsSource = new ObservableCollection<ExportItem>(_groupList);

                    rowSecondSource.Height = new GridLength(50);
                    rowSecondSource.MaxHeight = 100;
                    rowSecondSource.MinHeight = 50;

                    rowSecondDestination.Height = new GridLength(50);
                    rowSecondDestination.MaxHeight = 100;
                    rowSecondDestination.MinHeight = 50;

                    gridsplitter_Source.IsEnabled = true;
                    label_Title.Content = Properties.Resources.ExportWindow_String_Select_Group;
                    label_Source.Content = Properties.Resources.ExportWindow_String_Select_Channel_Current_Group_List;
                }

                // Selecting the first item raises ListBoxSource_SelectionChanged. On the group
                // page, that fills the member-name pane for the initial selection.
                if (this.ListBox_Source.Items.Count != 0)
                {
                    this.ListBox_Source.UpdateLayout();
                    this.ListBox_Source.SelectedIndex = 0;
                }
            }
        }

        private void gridSelect_OnButtonPreviousClick(object sender, RoutedEventArgs e)
        {
            // Only switches the pages. The lists are rebuilt the next time the first page's Next
            // runs.
            this.gridSelect.Visibility = Visibility.Collapsed;
            this.gridInit.Visibility = Visibility.Visible;
        }

        private void gridSelect_OnButtonNextClick(object sender, RoutedEventArgs e)
        {
            this.OpenSaveFileDialog();
        }

        #region  ListBox操作
        private void gridSelect_OnButtonAddSingle(object sender, RoutedEventArgs e)
        {
            ObservableCollection<ExportItem> dest = this.ListBox_Destination.ItemsSource as ObservableCollection<ExportItem>;
            ObservableCollection<ExportItem> src = this.ListBox_Source.ItemsSource as ObservableCollection<ExportItem>;
            // The selection is copied first because src.Remove below changes SelectedItems, which
            // would disturb a loop over it directly.
            List<ExportItem> list = new List<ExportItem>();
            for (int i = 0; i < this.ListBox_Source.SelectedItems.Count; i++)
            {
                list.Add(this.ListBox_Source.SelectedItems[i] as ExportItem);
            }

            foreach (ExportItem item in list)
            {
                // ExportItem does not override Equals, so IndexOf matches by reference. Each item
                // is found in exactly the master list that produced it. If the master index is
                // past the end of dest, the item is appended; otherwise it is inserted at that
                // index. Example with master A,B,C,D and an empty dest: C (2) is appended, giving
                // C. A (0) is inserted at 0, giving A,C. D (3) is appended, giving A,C,D. B (1) is
                // inserted at 1, giving A,B,C,D.
                int i = _channelList.IndexOf(item);
                if (i < 0)
                {
                    i = _groupList.IndexOf(item);
                }

                if (i > dest.Count)
                {
                    dest.Add(item);
                }
                else
                {
                    dest.Insert(i, item);
                }
                src.Remove(item);
            }
        }

        private void gridSelect_OnButtonAddAll(object sender, RoutedEventArgs e)
        {
            // Both collections are replaced. The destination receives every master item in
            // original order, and the source becomes empty.
            this.ListBox_Source.ItemsSource = new ObservableCollection<ExportItem>();
            if (_exportType == 1)
            {
                this.ListBox_Destination.ItemsSource = new ObservableCollection<ExportItem>(_channelList);
            }
            else if (_exportType == 2)
            {
                this.ListBox_Destination.ItemsSource = new ObservableCollection<ExportItem>(_groupList);
            }
        }

        private void gridSelect_OnButtonDeleteSingle(object sender, RoutedEventArgs e)
        {
            // Mirrors the add handler with roles swapped. Here dest is the source list and src is
            // the destination list, so removed items return at about their master position.
            ObservableCollection<ExportItem> dest = this.ListBox_Source.ItemsSource as ObservableCollection<ExportItem>;
            ObservableCollection<ExportItem> src = this.ListBox_Destination.ItemsSource as ObservableCollection<ExportItem>;
            List<ExportItem> list = new List<ExportItem>();
            for (int i = 0; i < this.ListBox_Destination.SelectedItems.Count; i++)
            {
                list.Add(this.ListBox_Destination.SelectedItems[i] as ExportItem);
            }

            foreach (ExportItem item in list)
            {
                int i = _channelList.IndexOf(item);
                if (i < 0)
                {
                    i = _groupList.IndexOf(item);
                }

                if (i > dest.Count)
                {
                    dest.Add(item);
                }
                else
                {
                    dest.Insert(i, item);
                }
                src.Remove(item);
            }
        }

        private void gridSelect_OnButtonDeleteAll(object sender, RoutedEventArgs e)
        {
            // Resets to the initial state: the destination is empty and the source holds the full
            // master list for the current type.
            this.ListBox_Destination.ItemsSource = new ObservableCollection<ExportItem>();
            if (_exportType == 1)
            {
                this.ListBox_Source.ItemsSource = new ObservableCollection<ExportItem>(_channelList);
            }
            else if (_exportType == 2)
            {
                this.ListBox_Source.ItemsSource = new ObservableCollection<ExportItem>(_groupList);
            }
        }

        #endregion
        private void OpenSaveFileDialog()
        {
            // Once IsExported is true, both Next buttons only close the window.
            if (this.IsExported)
            {
                this.Close();
                return;
            }
            List<SimplifyChannelInfo> exportCHInfos = new List<SimplifyChannelInfo>();
            List<PlaylistInfo> playlistInfos = new List<PlaylistInfo>();
            // The message payload uses four keys. PATH is filled only after the dialog is
            // confirmed. TYPE is "0", "1" or "2". CHANNEL and GROUP are the lists filled below.
            Hashtable dic = new Hashtable
            {
                {
                    "PATH",
                    string.Empty
                },
                {
                    "TYPE",
                    this._exportType.ToString()
                },
                {
                    "CHANNEL",
                    exportCHInfos
                },
                {
                    "GROUP",
                    playlistInfos
                }
            };
            // Only the list that matches the export type is filled. The other list is sent empty.
            if (this._exportType == 1)
            {
                ObservableCollection<ExportItem> dest = this.ListBox_Destination.ItemsSource as ObservableCollection<ExportItem>;
                // For types 1 and 2, this reads the destination collection that
                // gridInit_OnButtonNextClick always assigns first.
                foreach (var item in dest)
                {
                    exportCHInfos.Add(item.SChannel);
                }
                dic["CHANNEL"] = exportCHInfos;
            }
            else if (this._exportType == 2)
            {
                ObservableCollection<ExportItem> dest = this.ListBox_Destination.ItemsSource as ObservableCollection<ExportItem>;
                foreach (var item in dest)
                {
                    playlistInfos.Add(item.Playlist);
                }
                dic["GROUP"] = playlistInfos;
            }
            // AddExtension with DefaultExt appends .esgw when the typed name has no extension.
            SaveFileDialog dialog = new SaveFileDialog
            {
                AddExtension = true,
                DefaultExt = "esgw",
                Filter = "EyeStage files|*.esgw"
            };
            bool? nullable = dialog.ShowDialog();
            // ShowDialog returns null, false or true. Only true sends the message. Cancelling
            // sends nothing and leaves the window open.
            if (nullable.HasValue && nullable.Value)
            {
                dic["PATH"] = dialog.FileName;
                DFTM.Instance.SendMsg(UIActionMsg.MSG_EXPORT, dic);
            }
        }

        #region listboxItem DetailChannels
        /// <summary>
        /// Only the group page has a member pane. The pane's TextBlocks are rebuilt from
        /// ChannelNameList on every selection change, and the pane stays empty when nothing is
        /// selected.
        /// </summary>
        private void ListBoxSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this._exportType == 2)
            {
                this.spSourceChannels.Children.Clear();
                if (this.ListBox_Source.SelectedIndex >= 0)
                {
                    // A group with no resolvable members has an empty name list, which leaves the
                    // pane empty.
                    List<string> channels = (this.ListBox_Source.Items[this.ListBox_Source.SelectedIndex] as ExportItem).ChannelNameList;
                    
                    foreach (string chname in channels)
                    {
                        TextBlock txt = new TextBlock();
                        txt.Text = chname;
                        txt.FontFamily = new System.Windows.Media.FontFamily("Arial");
                        txt.FontSize = 12;
                        txt.Margin = new Thickness(5, 3, 0, 2);
                        spSourceChannels.Children.Add(txt);
                    }
                }
            }
        }
        private void ListBoxDestination_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this._exportType == 2)
            {
                this.spDestinationChannels.Children.Clear();
                if (this.ListBox_Destination.SelectedIndex >= 0)
                {
                    // The item is read through its generated container's DataContext.
                    // ContainerFromIndex returns null when no container exists for that index, and
                    // then the pane stays cleared.
                    ListBoxItem lst = this.ListBox_Destination.ItemContainerGenerator.ContainerFromIndex(this.ListBox_Destination.SelectedIndex) as ListBoxItem;
                    if (lst != null)
                    {
                        List<string> channels = (lst.DataContext as ExportItem).ChannelNameList;
                        foreach (string chname in channels)
                        {
                            TextBlock txt = new TextBlock();
                            txt.Text = chname;
                            txt.FontFamily = new System.Windows.Media.FontFamily("Arial");
                            txt.FontSize = 12;
                            txt.Margin = new Thickness(5, 3, 0, 2);
                            spDestinationChannels.Children.Add(txt);
                        }
                    }
                }
            }
        }
        #endregion
    }
    /// <summary>
    /// One-way converter from an item count to a bool: 0 or less gives false, any positive count
    /// gives true. A value that is not a boxed int makes the cast throw.
    /// </summary>
    public class ItemsCountToEnabledConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,CultureInfo culture)
        {
            int count = (int)value;

            return count > 0 ? true : false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only source-to-target binding is supported. Converting back throws.
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Wraps either one channel or one playlist for display in the list boxes. Only the matching
    /// constructor's field is set, so SChannel is null for groups and Playlist is null for
    /// channels. Name is copied once at construction and has no change notification.
    /// </summary>
    public class ExportItem
    {
        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
        }
        private PlaylistInfo _group;
        public PlaylistInfo Playlist
        {
            get
            {
                return _group;
            }
        }
        private SimplifyChannelInfo _schannel;
        public SimplifyChannelInfo SChannel
        {
            get
            {
                return _schannel;
            }
        }
        /// <summary>
        /// Stays an empty list for channel items. The playlist constructor replaces it with the
        /// caller's list, keeping the same reference rather than copying it.
        /// </summary>
        private List<string> _channelNameList = new List<string>();
        public List<string> ChannelNameList
        {
            get
            {
                return _channelNameList;
            }
        }
        public ExportItem(SimplifyChannelInfo schannel)
        {
            _schannel = schannel;
            _name = schannel.Name;
        }
        public ExportItem(PlaylistInfo plInfo, List<string> channelnameList)
        {
            _group = plInfo;
            _name = plInfo.Name;
            _channelNameList = channelnameList;
        }
    }
}
