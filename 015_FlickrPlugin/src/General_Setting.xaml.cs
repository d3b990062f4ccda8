/*
 * Builds the settings page for a general-account Flickr channel and saves its choices into the
 * channel through the host. The host, the plugin and MyChannel are set from outside; setting
 * MyChannel fills the default channel name and the account text. setAlbumInfo builds the advanced
 * album and play-style groups in code. The advanced link inserts those groups into MainStackPanel
 * or removes them, and resizes the MainWindow held in Tag. Done checks the name and selected
 * albums, writes play mode, style, name and URL into the channel, passes it to
 * m_host.SetChannelData and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;

namespace FlickrPlugin
{
    /// <summary>
    /// Interaction logic for General_Setting.xaml
    /// </summary>
    public partial class General_Setting : System.Windows.Controls.UserControl
    {
        #region Properties

        /// <summary>
        /// Receives the finished channel in OnButtonDoneClick, so it must be set before Done is
        /// pressed.
        /// </summary>
        private DFPluginHost myHost;
        /// <summary>
        /// Passed back to the host with the channel, and cast to PlugIn to look up the user id; any
        /// other DFPlugin type makes that cast throw.
        /// </summary>
        private DFPlugin myPlugin;

        /// <summary>
        /// 宿主設定
        /// </summary>
        public DFPluginHost m_host
        {
            get
            {
                return myHost;
            }
            set
            {
                myHost = value;
            }
        }

        /// <summary>
        /// Plugin設定
        /// </summary>
        public DFPlugin m_plugin
        {
            get
            {
                return myPlugin;
            }
            set
            {
                myPlugin = value;
            }
        }

        /// <summary>
        /// Source of the account used for the default name and URL, and the object Done fills in
        /// before handing it to the host.
        /// </summary>
        private DigitalFrame.StructureDefine.ChannelInfo _channel;

        /// <summary>
        /// 外部傳入的ChannelInfo
        /// </summary>
        public DigitalFrame.StructureDefine.ChannelInfo MyChannel
        {
            set
            {
                _channel = value;
                // The default name is the account followed by a localized suffix, the same formula
                // OnDefaultClick uses; a null value throws here before anything is stored in the
                // text boxes.
                textChannelName.Text = _channel.Account + Properties.Resources.GeneralAccount_String_Default_ChannelName;
                textAccount.Text = _channel.Account;
            }
            get
            {
                return _channel;
            }
        }
        
        #endregion

        // Declare UI

        // Album
        StackPanel stackpanel_Album = new StackPanel();
        /// <summary>
        /// These controls are created once per page, so the advanced toggle can insert and remove
        /// the same instances as often as it is clicked.
        /// </summary>
        StackPanel stackpanel_PlayStyle = new StackPanel();

        System.Windows.Controls.GroupBox group_Album = new System.Windows.Controls.GroupBox();
        System.Windows.Controls.GroupBox group_PlayStyle = new System.Windows.Controls.GroupBox();

        System.Windows.Controls.CheckBox checkbox_Album = new System.Windows.Controls.CheckBox();
        RadioButton rb_PlaySequence = new RadioButton();
        RadioButton rb_PlayRandom_byAlbum = new RadioButton();
        /// <summary>
        /// rb_PlayAll and rb_PlaySelected have no GroupName, so WPF groups them by their shared
        /// parent, stackpanel_Album, which makes them mutually exclusive.
        /// </summary>
        RadioButton rb_PlayAll = new RadioButton();
        RadioButton rb_PlaySelected = new RadioButton();
        System.Windows.Controls.ListBox listbox_Albums = new System.Windows.Controls.ListBox();

        /// <summary>
        /// Constructor
        /// </summary>
        public General_Setting()
        {
            // Must run first, because the named text blocks and buttons set below come from the
            // XAML it loads.
            InitializeComponent();

            // 本地化.....
            textSetChannelNameDescribe.Text = Properties.Resources.String_Fill_ChannelName;
            textTypeDescribe.Text = Properties.Resources.String_Subcription_Type;
            textType.Text = Properties.Resources.String_Type_GeneralAccount;
            textAccountDescribe.Text = Properties.Resources.GeneralAccount_String_Account_Description;
            textAdvance.Text = Properties.Resources.String_Advance;

            bnDefault.Content = Properties.Resources.Button_Default;
            bnPrevious.Content = Properties.Resources.Button_Previous;
            bnDone.Content = Properties.Resources.Button_Done;
            bnCancel.Content = Properties.Resources.Button_Cancel;

            // ADVANCE
            rb_PlayAll.Content = Properties.Resources.RadioButton_MyAccount_TextBlock_Albums_All;
            rb_PlaySelected.Content = Properties.Resources.RadioButton_MyAccount_TextBlock_Albums_Selected;

            // Together with the Unchecked handler this keeps the album list usable only while
            // "selected albums" is the chosen mode.
            rb_PlaySelected.Checked += new RoutedEventHandler(rb_PlaySelected_Checked);
            rb_PlaySelected.Unchecked += new RoutedEventHandler(rb_PlaySelected_Unchecked);

            // Font Config  2014.4.2
            group_Album.FontSize = 12;
            // These controls are built in code, so their font is set explicitly on each one.
            group_PlayStyle.FontSize = 12;

            checkbox_Album.FontSize = 12;

            rb_PlaySequence.FontSize = 12;
            rb_PlayRandom_byAlbum.FontSize = 12;

            rb_PlayAll.FontSize = 12;
            rb_PlaySelected.FontSize = 12;

            listbox_Albums.FontSize = 12;

            group_Album.FontFamily = new FontFamily("Arial");
            group_PlayStyle.FontFamily = new FontFamily("Arial");

            checkbox_Album.FontFamily = new FontFamily("Arial");

            rb_PlayAll.FontFamily = new FontFamily("Arial");
            rb_PlayRandom_byAlbum.FontFamily = new FontFamily("Arial");

            rb_PlaySelected.FontFamily = new FontFamily("Arial");

            rb_PlaySequence.FontFamily = new FontFamily("Arial");

            // Font Config
        }

        /// <summary>
        /// Fires when rb_PlayAll is chosen, because choosing it unchecks rb_PlaySelected in the
        /// same panel.
        /// </summary>
        void rb_PlaySelected_Unchecked(object sender, RoutedEventArgs e)
        {
            listbox_Albums.IsEnabled = false;
        }

        void rb_PlaySelected_Checked(object sender, RoutedEventArgs e)
        {
            listbox_Albums.IsEnabled = true;
        }

        /// <summary>
        /// 列出可播放的相簿
        /// </summary>
        public void setAlbumInfo(AlbumInfoCollection albumCollection)
        {
            listbox_Albums.Height = 75;
            listbox_Albums.MinHeight = 75;

            stackpanel_Album.Orientation = Orientation.Vertical;
            stackpanel_PlayStyle.Orientation = Orientation.Vertical;
                        
            checkbox_Album.Margin = new Thickness(0, 3, 0, 2);
            // Replaces the text the constructor gave rb_PlayAll.
            rb_PlayAll.Content = Properties.Resources.GeneralAccount_CheckBox_Album_Content;
            checkbox_Album.FocusVisualStyle = null;
            checkbox_Album.IsChecked = true;
            checkbox_Album.Click += new RoutedEventHandler(checkbox_Album_Click);


            group_Album.Header = Properties.Resources.GroupBox_Album_Header;
            group_PlayStyle.Header = Properties.Resources.GroupBox_PlayStyle_Header;

            rb_PlaySequence.Content = Properties.Resources.RadioButton_PlayStyle_Sequence;
            rb_PlayRandom_byAlbum.Content = Properties.Resources.RadioButton_PlayStyle_Random_By_Album;

            // The play-style buttons share an explicit group name, so they exclude each other and
            // not the album-mode buttons.
            rb_PlaySequence.GroupName = "PlayStyle";
            rb_PlayRandom_byAlbum.GroupName = "PlayStyle";

            rb_PlaySequence.IsChecked = true;

            rb_PlaySequence.FocusVisualStyle = null;
            rb_PlayRandom_byAlbum.FocusVisualStyle = null;

            rb_PlaySequence.Margin = new Thickness(0, 3, 0, 2);
            rb_PlayRandom_byAlbum.Margin = new Thickness(0, 3, 0, 2);

            // A null collection leaves the list empty; choosing "selected" then makes Done report
            // that no album is set.
            if (albumCollection != null)
            {
                foreach (AlbumInfo albumInfo in albumCollection)
                {
                    // 列出所有非加密相簿
                    if (albumInfo.IsPublic == true)
                    {
                        System.Windows.Controls.CheckBox cb = new System.Windows.Controls.CheckBox();
                        cb.Content = albumInfo.Title;
                        cb.DataContext = albumInfo;
                        cb.FocusVisualStyle = null;
                        cb.Margin = new Thickness(2, 1, 0, 1);
                        cb.IsChecked = true;
                        listbox_Albums.Items.Add(cb);
                    }
                }
            }

            rb_PlayAll.Margin = new Thickness(0, 2, 0, 3);
            rb_PlayAll.FocusVisualStyle = null;

            rb_PlaySelected.Margin = new Thickness(0, 5, 0, 3);
            rb_PlaySelected.FocusVisualStyle = null;

            stackpanel_Album.Children.Add(rb_PlayAll);
            stackpanel_Album.Children.Add(rb_PlaySelected);
            stackpanel_Album.Children.Add(listbox_Albums);

            stackpanel_PlayStyle.Children.Add(rb_PlaySequence);
            stackpanel_PlayStyle.Children.Add(rb_PlayRandom_byAlbum);

            stackpanel_Album.Margin = new Thickness(0, 5, 0, 0);
            stackpanel_PlayStyle.Margin = new Thickness(0, 5, 0, 0);

            group_Album.Content = stackpanel_Album;
            group_PlayStyle.Content = stackpanel_PlayStyle;

            group_Album.Margin = new Thickness(0, 14, 0, 0);
            group_PlayStyle.Margin = new Thickness(0, 14, 0, 0);

            // Starts in play-all mode with the list disabled, so nothing in the list affects the
            // result unless the user switches to "selected".
            rb_PlayAll.IsChecked = true;
            rb_PlaySelected.IsChecked = false;
            listbox_Albums.IsEnabled = false;
        }

        void checkbox_Album_Click(object sender, RoutedEventArgs e)
        {
            // Every list item is a CheckBox added in setAlbumInfo, so the cast holds; the master
            // state is copied to each item and an indeterminate state copies nothing.
            if (checkbox_Album.IsChecked.HasValue)
            {
                for (int i = 0; i < listbox_Albums.Items.Count; i++)
                {
                    CheckBox cb = listbox_Albums.Items[i] as CheckBox;
                    cb.IsChecked = checkbox_Album.IsChecked;
                }
            }

        }

        /// <summary>
        /// Derives the master state from the item boxes: none checked gives false, some gives
        /// indeterminate, all gives true. For 5 items with 2 checked, 5 - 2 = 3 &gt; 0 gives null;
        /// with 5 checked only the second test applies and gives true.
        /// </summary>
        void checkbox_Click(object sender, RoutedEventArgs e)
        {
            int total = 0;
            for (int i = 0; i < listbox_Albums.Items.Count; i++)
            {
                CheckBox cb = listbox_Albums.Items[i] as CheckBox;
                if (cb.IsChecked == true)
                {
                    total++;
                }
            }

            if (total == 0)
            {
                checkbox_Album.IsChecked = false;
            }
            else
            {
                if (listbox_Albums.Items.Count - total > 0)
                {
                    checkbox_Album.IsChecked = null;
                }

                if (total == listbox_Albums.Items.Count)
                {
                    checkbox_Album.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// True while the two advanced groups are inside MainStackPanel; each click flips it.
        /// </summary>
        private bool isAdvance = false;
        private void TextAdvance_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // Tag must hold the MainWindow, otherwise the cast throws; the window grows to 450 to
            // make room for the groups and returns to 300 when they are removed.
            this.isAdvance = !this.isAdvance;

            if (isAdvance == true)
            {
                ((MainWindow)this.Tag).Height = 450;

                textAdvance.Text = Properties.Resources.String_Advance_BackNormal;
                // Assumes MainStackPanel already has at least four children, so the groups land
                // right after them.
                MainStackPanel.Children.Insert(4, group_Album);
                MainStackPanel.Children.Insert(5, group_PlayStyle);

            }
            else
            {
                ((MainWindow)this.Tag).Height = 300;

                textAdvance.Text = Properties.Resources.String_Advance;
                // Removing index 5 before 4 matters: removing 4 first would shift group_PlayStyle
                // down to 4, and RemoveAt(5) would then remove an unrelated element.
                MainStackPanel.Children.RemoveAt(5);
                MainStackPanel.Children.RemoveAt(4);
            }
        }

        #region Event Handler

        private void OnDefaultClick(object sender, RoutedEventArgs e)
        {
            // Recomputes the same default as the MyChannel setter, so MyChannel must already be
            // set.
            this.textChannelName.Text = this.MyChannel.Account + Properties.Resources.GeneralAccount_String_Default_ChannelName;
        }

        /// <summary>
        /// Going back is left to the owning MainWindow.
        /// </summary>
        private void OnButtonPreviousClick(object sender, RoutedEventArgs e)
        {
            ((MainWindow)this.Tag).General_PreviousAccount();
        }

        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            ((MainWindow)this.Tag).Close();
        }

        private void OnButtonDoneClick(object sender, RoutedEventArgs e)
        {
            // An empty name only shows a message; nothing is saved and the page stays open. Only
            // the length is checked, so a name of spaces passes.
            if (textChannelName.Text.Length == 0)
            {
                string Message = Properties.Resources.String_MessageBox_ChannelName_Message;
                string Caption = Properties.Resources.String_MessageBox_ChannelName_Caption;
                System.Windows.MessageBoxResult result = System.Windows.MessageBox.Show(Message, Caption,
                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Question);
            }
            else
            {
                ChannelInfo newChannel = this.MyChannel;

                #region Set Album Info

                // The album lists are rewritten only in "selected" mode; in play-all mode the
                // lists already on the channel are left as they were.
                if (rb_PlaySelected.IsChecked == true)
                {
                    // The three lists run in parallel: index i in each describes the same album.
                    List<string> albumAccount = new List<string>();
                    List<string> albumId = new List<string>();
                    List<string> albumPwd = new List<string>();

                    for (int i = 0; i < listbox_Albums.Items.Count; i++)
                    {
                        CheckBox cb = listbox_Albums.Items[i] as CheckBox;

                        if (cb.IsChecked == true)
                        {
                            AlbumInfo album = cb.DataContext as AlbumInfo;
                            albumAccount.Add(album.Account);
                            albumId.Add(album.Id);
                            // A missing password becomes an empty string, so the lists keep equal
                            // length; two checked albums where the second has no password give
                            // AlbumPwd = [password, ""].
                            if (album.Password != null)
                            {
                                albumPwd.Add(album.Password);
                            }
                            else
                            {
                                albumPwd.Add(string.Empty);
                            }
                        }
                    }

                    // With no album checked it warns and returns without saving or closing.
                    if (albumAccount.Count == 0)
                    {
                        string errMessage = Properties.Resources.String_MessageBox_Setting_Album_Empty;
                        System.Windows.MessageBox.Show(errMessage);

                        return;
                    }

                    newChannel.AlbumAccount = albumAccount;
                    newChannel.AlbumId = albumId;
                    newChannel.AlbumPwd = albumPwd;
                }

                #endregion

                newChannel.PlayAll = rb_PlayAll.IsChecked.Value;
                // The URL ends with the user id that PlugIn.GetUserId returns for the channel's
                // account.
                newChannel.ChannelURL = "http://www.flickr.com/photos/"+((PlugIn)this.m_plugin).GetUserId(newChannel.Account);

                newChannel.Name = textChannelName.Text;
                newChannel.Source = "Flickr";

                // Sequence is the default; if neither style button is checked, PlayStyle keeps the
                // value the channel already had.
                if (rb_PlaySequence.IsChecked == true)
                {
                    newChannel.PlayStyle = PLAYSTYLE.SEQUENCE;
                }

                if (rb_PlayRandom_byAlbum.IsChecked == true)
                {
                    newChannel.PlayStyle = PLAYSTYLE.RANDOM;
                }

                // The host gets the channel before the window closes.
                m_host.SetChannelData(m_plugin, newChannel);
                ((MainWindow)this.Tag).Close();
            }
        }
        #endregion
    }
}
