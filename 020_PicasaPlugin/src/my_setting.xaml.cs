/*
 * Runs the last page of subscribing to a Picasa account's photos as a frame channel. On it the
 * user names the channel and, in an advanced view, chooses which albums to play and in what order.
 * Before the page is used, the caller sets the host, the plugin and MyChannel, calls setAlbumInfo
 * to build the album and play-style groups in code, and sets Tag to the hosting MainWindow. The
 * advanced link adds those groups to MainStackPanel or takes them out, and resizes the window to
 * match. Done checks the name and the album choice, writes them into the channel, passes the
 * channel to the host and closes the window.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;

namespace PicasaPlugin
{
    /// <summary>
    /// For user to subcribe picasa photo, user name is required
    /// </summary>
    public partial class My_Setting : UserControl
    {
        /// <summary>
        /// Host and plugin are only used together, in the SetChannelData call made by Done, so both
        /// must be set before the user can press Done.
        /// </summary>
        private DFPluginHost myHost;
        private DFPlugin myPlugin;
        /// <summary>
        /// Stays null until MyChannel is assigned; Done then falls back to a new ChannelInfo and an
        /// empty Hashtable.
        /// </summary>
        private ChannelInfo _channel;

        /// <summary>
        /// digital frame host
        /// </summary>
        public DFPluginHost m_host
        {
            get { return myHost; }
            set { myHost = value; }
        }

        /// <summary>
        /// plugin
        /// </summary>
        public DFPlugin m_plugin
        {
            get { return myPlugin; }
            set { myPlugin = value; }
        }

        /// <summary>
        /// get or set channel information, used to be setting source and playstyle
        /// </summary>
        public ChannelInfo MyChannel
        {
            get { return _channel; }
            set
            {
                // Assigning a channel also refills the account box and resets the channel name to
                // the account followed by the localized default-name suffix, so any name typed
                // earlier is overwritten.
                _channel = value;
                textAccount.Text = _channel.Account;
                textChannelName.Text = MyChannel.Account + Properties.Resources.MyAccount_String_Default_Channel_Name;
            }
        }

        /// <summary>
        /// These controls are built in code, not XAML. They are not shown until setAlbumInfo puts
        /// them together and the advanced link inserts the two group boxes into MainStackPanel.
        /// </summary>
        private Border border_albums = new Border();
        private StackPanel stackpanel_albums = new StackPanel();
        private StackPanel stackpanel_PlayStyle = new StackPanel();
        /// <summary>
        /// Public and private albums are listed separately; each item is a CheckBox whose
        /// DataContext is its AlbumInfo.
        /// </summary>
        private ListBox listbox_PublicAlbums = new ListBox();
        private ListBox listbox_PrivateAlbums = new ListBox();
        private GroupBox group_Album = new GroupBox();
        private GroupBox group_PlayStyle = new GroupBox();
        private RadioButton rb_PlaySequence = new RadioButton();
        private RadioButton rb_PlayRandom_byAlbum = new RadioButton();
        private RadioButton rb_PlayAll = new RadioButton();
        private RadioButton rb_PlaySelected = new RadioButton();
        /// <summary>
        /// True while the advanced groups are hidden, which means the next click on the advanced
        /// link shows them; it flips after every click.
        /// </summary>
        public bool isAdvance = true;

        /// <summary>
        /// setting-window
        /// </summary>
        public My_Setting()
        {
            // InitializeComponent must run first so the text blocks and buttons named in XAML
            // exist before their localized text is set.
            InitializeComponent();

            //Localization
            textTypeDescrible.Text = Properties.Resources.String_Subcribe_Type;
            textType.Text = Properties.Resources.String_Type_MyAccount;
            textAccountDescribe.Text = Properties.Resources.String_Account_Description;
            textSetChannelNameDescribe.Text = Properties.Resources.String_Fill_Channel_Name;
            textAdvance.Text = Properties.Resources.String_Advance;

            bnCancel.Content = Properties.Resources.Button_Cancel;
            bnDefaultChannel.Content = Properties.Resources.Button_Default;
            bnDone.Content = Properties.Resources.Button_Done;
            bnPrevious.Content = Properties.Resources.Button_Previous;

            // Choosing all albums disables the album border, so its checkboxes cannot be changed.
            // Picking the selected-albums button in the same group unchecks this one, and that
            // enables them again.
            rb_PlayAll.Checked += new RoutedEventHandler(rb_PlayAll_Checked);
            rb_PlayAll.Unchecked += new RoutedEventHandler(rb_PlayAll_Unchecked);

            group_Album.Header = Properties.Resources.GroupBox_Album_Header;
            group_PlayStyle.Header = Properties.Resources.GroupBox_PlayStyle_Header;
            rb_PlayAll.Content = Properties.Resources.RadioButton_MyAccount_TextBlock_Albums_All;
            rb_PlaySelected.Content = Properties.Resources.RadioButton_MyAccount_TextBlock_Albums_Selected;
            rb_PlaySequence.Content = Properties.Resources.RadioButton_PlayStyle_Sequence;
            rb_PlayRandom_byAlbum.Content = Properties.Resources.RadioButton_PlayStyle_RandomByAlbum;

            listbox_PublicAlbums.BorderBrush = new SolidColorBrush(Color.FromArgb(0xff, 0x55, 0x55, 0x61));
            listbox_PrivateAlbums.BorderBrush = new SolidColorBrush(Color.FromArgb(0xff, 0x55, 0x55, 0x61));

            listbox_PublicAlbums.MinHeight = 75;
            listbox_PrivateAlbums.MinHeight = 75;

            // Every control built in code gets the same 12-point Arial here, so the two groups
            // match each other.
            group_Album.FontSize = 12;
            group_PlayStyle.FontSize = 12;
            listbox_PublicAlbums.FontSize = 12;
            listbox_PrivateAlbums.FontSize = 12;
            rb_PlaySequence.FontSize = 12;
            rb_PlayRandom_byAlbum.FontSize = 12;
            rb_PlayAll.FontSize = 12;
            rb_PlaySelected.FontSize = 12;

            group_Album.FontFamily = new FontFamily("Arial");
            group_PlayStyle.FontFamily = new FontFamily("Arial");
            listbox_PublicAlbums.FontFamily = new FontFamily("Arial");
            listbox_PrivateAlbums.FontFamily = new FontFamily("Arial");
            rb_PlaySequence.FontFamily = new FontFamily("Arial");
            rb_PlayRandom_byAlbum.FontFamily = new FontFamily("Arial");
            rb_PlayAll.FontFamily = new FontFamily("Arial");
            rb_PlaySelected.FontFamily = new FontFamily("Arial");
        }

        /// <summary>
        /// radio button
        /// </summary>
        private void rb_PlayAll_Checked(object sender, RoutedEventArgs e)
        {
            border_albums.IsEnabled = false;
        }

        /// <summary>
        /// radio button
        /// </summary>
        private void rb_PlayAll_Unchecked(object sender, RoutedEventArgs e)
        {
            border_albums.IsEnabled = true;
        }

        /// <summary>
        /// create all album information in the album lists
        /// </summary>
        /// <param name="albums">collection of album info</param>
        public void setAlbumInfo(AlbumInfoCollection albums)
        {
            // Every album starts checked, so switching to selected albums at first selects all of
            // them; IsPublic alone decides which list gets the box.
            foreach (AlbumInfo album in albums)
            {
                CheckBox cb = new CheckBox();
                cb.Margin = new Thickness(2, 1, 0, 1);
                cb.Content = album.Title;
                // The AlbumInfo is kept as DataContext so Done can read its account, id and
                // password back from a checked box.
                cb.DataContext = album;
                cb.IsChecked = true;
                if (album.IsPublic) listbox_PublicAlbums.Items.Add(cb);
                else listbox_PrivateAlbums.Items.Add(cb);
            }

            // A shared group name makes "all" and "selected" mutually exclusive.
            rb_PlayAll.GroupName = "RadioButton_Album";
            rb_PlaySelected.GroupName = "RadioButton_Album";
            rb_PlayAll.FocusVisualStyle = null;
            rb_PlaySelected.FocusVisualStyle = null;

            rb_PlayAll.Margin = new Thickness(0, 5, 0, 0);
            rb_PlaySelected.Margin = new Thickness(0, 10, 0, 0);

            // Layout order inside the album group is the all button, the selected button, then the
            // bordered lists.
            stackpanel_albums.Children.Add(rb_PlayAll);
            stackpanel_albums.Children.Add(rb_PlaySelected);

            border_albums.BorderBrush = Brushes.Gray;
            border_albums.BorderThickness = new Thickness(1);
            border_albums.Margin = new Thickness(0, 5, 0, 5);

            // The fixed 140-pixel height makes both lists scroll together inside the border
            // instead of stretching the group.
            ScrollViewer sv = new ScrollViewer();
            sv.FocusVisualStyle = null;
            sv.Height = 140;
            sv.Margin = new Thickness(5, 0, 0, 0);

            StackPanel sp = new StackPanel();
            sp.Margin = new Thickness(5, 0, 0, 0);
            sp.Orientation = Orientation.Vertical;

            TextBlock tb1 = new TextBlock();
            tb1.Foreground = Brushes.Blue;
            tb1.Margin = new Thickness(0, 5, 0, 0);
            tb1.Text = Properties.Resources.MyAccount_CheckBox_Album_Public + " : ";
            sp.Children.Add(tb1);
            listbox_PublicAlbums.Margin = new Thickness(0, 3, 0, 0);
            sp.Children.Add(listbox_PublicAlbums);

            Separator sep = new Separator();
            sep.Margin = new Thickness(0, 5, 0, 0);
            sp.Children.Add(sep);

            TextBlock tb2 = new TextBlock();
            tb2.Foreground = Brushes.Blue;
            tb2.Margin = new Thickness(0, 5, 0, 0);
            tb2.Text = Properties.Resources.MyAccount_CheckBox_Album_Private + " : ";
            sp.Children.Add(tb2);
            listbox_PrivateAlbums.Margin = new Thickness(0, 3, 0, 0);
            sp.Children.Add(listbox_PrivateAlbums);

            sv.Content = sp;
            border_albums.Child = sv;
            stackpanel_albums.Children.Add(border_albums);

            rb_PlaySequence.GroupName = "PlayStyle";
            rb_PlayRandom_byAlbum.GroupName = "PlayStyle";

            rb_PlaySequence.Margin = new Thickness(0, 2, 0, 3);
            rb_PlayRandom_byAlbum.Margin = new Thickness(0, 2, 0, 3);
            // Sequence starts checked, so a play style is already selected when Done reads the two
            // buttons.
            rb_PlaySequence.IsChecked = true;
            stackpanel_PlayStyle.Children.Add(rb_PlaySequence);
            stackpanel_PlayStyle.Children.Add(rb_PlayRandom_byAlbum);
            stackpanel_PlayStyle.Margin = new Thickness(0, 5, 0, 0);

            // Without this call the group boxes inserted by the advanced link would show only
            // their headers.
            group_Album.Content = stackpanel_albums;
            group_PlayStyle.Content = stackpanel_PlayStyle;

            group_Album.Margin = new Thickness(0, 14, 0, 0);
            group_PlayStyle.Margin = new Thickness(0, 14, 0, 0);

            // Checking all albums as the last step raises the Checked handler, which disables the
            // border that is now fully built. The album lists therefore start locked until the
            // user picks selected albums.
            rb_PlayAll.IsChecked = true;
        }

        /// <summary>
        /// click advance setting, used to show or hide the album and play style settings.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextAdvence_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // Both groups are inserted at indexes 3 and 4, ahead of whatever child was at index 3.
            if (isAdvance)
            {
                // Tag must hold the hosting MainWindow. The window grows to 550 to fit the groups
                // and goes back to 300 when they are removed.
                textAdvance.Text = Properties.Resources.String_Advance_BackNormal;
                (this.Tag as MainWindow).Height = 550;
                MainStackPanel.Children.Insert(3, group_Album);
                MainStackPanel.Children.Insert(4, group_PlayStyle);
            }
            else
            {
                (this.Tag as MainWindow).Height = 300;
                textAdvance.Text = Properties.Resources.String_Advance;
                // Remove index 4 before index 3. Removing 3 first would shift the play-style group
                // down to 3 and the advanced link would be removed instead.
                MainStackPanel.Children.RemoveAt(4);
                MainStackPanel.Children.RemoveAt(3);
            }
            isAdvance = !isAdvance;
        }

        /// <summary>
        /// restore the default channel name
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDefaultClick(object sender, RoutedEventArgs e)
        {
            // Gives the same default as the MyChannel setter: the account followed by the
            // localized suffix.
            textChannelName.Text = MyChannel.Account + Properties.Resources.MyAccount_String_Default_Channel_Name;
        }

        /// <summary>
        /// turn back to the previous page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnButtonPreviousClick(object sender, RoutedEventArgs e)
        {
            (this.Tag as MainWindow).MyAccountPrevious_toLogin();
        }

        /// <summary>
        /// complete the subcribing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnButtonDoneClick(object sender, RoutedEventArgs e)
        {
            //為被空值
            if (textChannelName.Text.Length == 0)
            {
                // An empty name stops Done with a warning; the host is not called and the window
                // stays open.
                string caption = Properties.Resources.String_MessageBox_ChannelName_Caption;
                string message = Properties.Resources.String_MessageBox_ChannelName_Message;
                MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            //以現有的channel 宣告channelinfo
            ChannelInfo channel = null;
            Hashtable customizedData = null;
            // An existing channel is updated in place and keeps its own customized data table.
            if (MyChannel != null) channel = MyChannel;
            else channel = new ChannelInfo();

            if (MyChannel != null) customizedData = MyChannel.CustomizedData;
            else customizedData = new Hashtable();

            //播放型態
            if (rb_PlayAll.IsChecked == true) channel.PlayAll = true;
            else
            {
                // For selected albums, three parallel lists are filled so that index k in each
                // holds the account, id and password of the same album. Public albums come first,
                // then private ones, each in list order. For example, a checked public A, an
                // unchecked public B and a checked private C give two entries, A's and then C's.
                channel.PlayAll = false;
                List<string> account = new List<string>();
                List<string> id = new List<string>();
                List<string> pw = new List<string>();
                for (int i = 0; i < listbox_PublicAlbums.Items.Count; i++)
                {
                    CheckBox cb = listbox_PublicAlbums.Items[i] as CheckBox;
                    if (cb.IsChecked == true)
                    {
                        AlbumInfo album = cb.DataContext as AlbumInfo;
                        account.Add(album.Account);
                        id.Add(album.Id);
                        pw.Add(album.Password);
                    }
                }
                for (int i = 0; i < listbox_PrivateAlbums.Items.Count; i++)
                {
                    CheckBox cb = listbox_PrivateAlbums.Items[i] as CheckBox;
                    if (cb.IsChecked == true)
                    {
                        AlbumInfo album = cb.DataContext as AlbumInfo;
                        account.Add(album.Account);
                        id.Add(album.Id);
                        pw.Add(album.Password);
                    }
                }
                // If no box is checked in either list, the user is told and Done returns before
                // the host is called. PlayAll has already been set to false on the channel by
                // then.
                if (account.Count == 0)
                {
                    string errorMessage = Properties.Resources.String_MessageBox_Empty_Album;
                    MessageBox.Show(errorMessage);
                    return;
                }
                // These three lists are replaced only when selected albums are used; with play
                // all, the channel's existing lists are left as they were.
                channel.AlbumAccount = account;
                channel.AlbumId = id;
                channel.AlbumPwd = pw;
            }

            //播放方式
            if (rb_PlaySequence.IsChecked == true) channel.PlayStyle = PLAYSTYLE.SEQUENCE;
            // The two buttons share a group and sequence starts checked, so after setAlbumInfo
            // exactly one of these two assignments takes effect.
            if (rb_PlayRandom_byAlbum.IsChecked == true) channel.PlayStyle = PLAYSTYLE.RANDOM;
            // The channel URL is the fixed Picasa Web address followed by the channel's own
            // Account, not the text in the account box.
            channel.ChannelURL = "http://picasaweb.google.com/" + channel.Account;
            channel.Name = textChannelName.Text;
            channel.CustomizedData = customizedData;
            // The host receives the finished channel for this plugin before the hosting window
            // closes.
            m_host.SetChannelData(m_plugin, channel);
            (this.Tag as MainWindow).Close();
        }

        /// <summary>
        /// Close
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            (this.Tag as MainWindow).Close();
        }
    }
}
