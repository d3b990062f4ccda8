/*
 * A WPF settings page that configures a channel subscribing to a general account's photo albums.
 * Setting MyChannel fills the name and account boxes, and setAlbumInfo builds two code-made
 * groups: album choice, with one check box per public album, and play style. These groups appear
 * in MainStackPanel only while the advanced link is toggled on. Done checks the name and album
 * choice, writes the choices into the same ChannelInfo object, passes it to the host and closes
 * the MainWindow held in Tag. MyChannel must be set before Default or Done is clicked, because
 * both read its Account.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using DigitalFrame.StructureDefine;
using DigitalFrame.GeneralFunction;

namespace PicasaPlugin
{
    /// <summary>
    /// Interaction logic for General_Setting.xaml
    /// </summary>
    public partial class General_Setting : UserControl
    {
        /// <summary>
        /// Host and plugin passed together to SetChannelData when Done is clicked.
        /// </summary>
        private DigitalFrame.PluginInterface.DFPluginHost myHost;
        private DigitalFrame.PluginInterface.DFPlugin myPlugin;
        /// <summary>
        /// Stays null until MyChannel is assigned; Done edits this object in place rather than a
        /// copy.
        /// </summary>
        private ChannelInfo _channel;

        public DigitalFrame.PluginInterface.DFPluginHost m_host
        {
            get { return myHost; }
            set { myHost = value; }
        }

        public DigitalFrame.PluginInterface.DFPlugin m_plugin
        {
            get { return myPlugin; }
            set { myPlugin = value; }
        }

        public ChannelInfo MyChannel
        {
            get { return _channel; }
            // The setter dereferences the value, so assigning null throws here.
            set
            {
                _channel = value;
                // The default channel name is the account followed by a resource suffix, so
                // account "abc" gives "abc" plus that suffix.
                textChannelName.Text = _channel.Account + Properties.Resources.GeneralAccount_String_Default_ChannelName;
                textAccount.Text = _channel.Account;
            }
        }

        /// <summary>
        /// These advanced-option controls are created in code, not in the XAML, and are not on
        /// screen until the advanced link inserts their groups.
        /// </summary>
        StackPanel stackpanel_Album = new StackPanel();
        StackPanel stackpanel_PlayStyle = new StackPanel();
        GroupBox group_Album = new GroupBox();
        GroupBox group_PlayStyle = new GroupBox();

        RadioButton rb_PlaySequence = new RadioButton();
        RadioButton rb_PlayRandom_byAlbum = new RadioButton();

        ListBox listbox_Albums = new ListBox();
        RadioButton rb_Play_All = new RadioButton();
        RadioButton rb_Play_Select = new RadioButton();

        /// <summary>
        /// True means the advanced groups are hidden, so the next click on the link will show them.
        /// </summary>
        bool isAdvance = true;

        public General_Setting()
        {
            InitializeComponent();

            textTypeDescribe.Text = Properties.Resources.String_Subcribe_Type;
            textType.Text = Properties.Resources.String_Type_GeneralAccount;
            textAccountDescribe.Text = Properties.Resources.MyAccount_Modify_Account_Description;
            textAdvance.Text = Properties.Resources.String_Advance;
            textSetChannelNameDescribe.Text = Properties.Resources.String_Fill_Channel_Name;
            bnCancel.Content = Properties.Resources.Button_Cancel;
            bnDefaultChannel.Content = Properties.Resources.Button_Default;
            bnDone.Content = Properties.Resources.Button_Done;
            bnPrevious.Content = Properties.Resources.Button_Previous;

            // Because these controls are built in code, their font size and family are set here.
            group_Album.FontSize = 12;
            group_PlayStyle.FontSize = 12;
            rb_PlaySequence.FontSize = 12;
            rb_PlayRandom_byAlbum.FontSize = 12;

            listbox_Albums.FontSize = 12;
            rb_Play_All.FontSize = 12;
            rb_Play_Select.FontSize = 12;

            group_Album.FontFamily = new FontFamily("Arial");
            group_PlayStyle.FontFamily = new FontFamily("Arial");
            rb_PlaySequence.FontFamily = new FontFamily("Arial");
            rb_PlayRandom_byAlbum.FontFamily = new FontFamily("Arial");

            listbox_Albums.FontFamily = new FontFamily("Arial");
            rb_Play_All.FontFamily = new FontFamily("Arial");
            rb_Play_Select.FontFamily = new FontFamily("Arial");

            // These handlers are attached before setAlbumInfo checks rb_Play_All, so that check
            // fires Checked and the album list starts disabled.
            rb_Play_All.Checked += new RoutedEventHandler(rb_Play_All_Checked);
            rb_Play_All.Unchecked += new RoutedEventHandler(rb_Play_All_Unchecked);
        }

        /// <summary>
        /// The album list is usable only while "selected albums" is chosen.
        /// </summary>
        void rb_Play_All_Checked(object sender, RoutedEventArgs e)
        {
            listbox_Albums.IsEnabled = false;

        }

        void rb_Play_All_Unchecked(object sender, RoutedEventArgs e)
        {
            listbox_Albums.IsEnabled = true;
        }

        /// <summary>
        /// Builds the content of both advanced groups; until it runs, those groups are empty.
        /// </summary>
        public void setAlbumInfo(AlbumInfoCollection albumCollection)
        {
            #region Album Choise

            listbox_Albums.MinHeight = 75;
            listbox_Albums.Height = 75;
            listbox_Albums.Margin = new Thickness(0, 5, 0, 0);

            stackpanel_Album.Orientation = Orientation.Vertical;
            stackpanel_PlayStyle.Orientation = Orientation.Vertical;


            group_Album.Header = Properties.Resources.GroupBox_Album_Header;
            group_PlayStyle.Header = Properties.Resources.GroupBox_PlayStyle_Header;

            rb_PlaySequence.Content = Properties.Resources.RadioButton_PlayStyle_Sequence;
            rb_PlayRandom_byAlbum.Content = Properties.Resources.RadioButton_PlayStyle_RandomByAlbum;

            // A shared GroupName makes the two play-style buttons mutually exclusive, and sequence
            // play is the default.
            rb_PlaySequence.GroupName = "PlayStyle";
            rb_PlayRandom_byAlbum.GroupName = "PlayStyle";

            rb_PlaySequence.IsChecked = true;

            rb_PlaySequence.FocusVisualStyle = null;
            rb_PlayRandom_byAlbum.FocusVisualStyle = null;

            rb_PlaySequence.Margin = new Thickness(0, 3, 0, 0);
            rb_PlayRandom_byAlbum.Margin = new Thickness(0, 3, 0, 0);

            // A null collection leaves the list empty. Only public albums are listed, each checked
            // by default, and the AlbumInfo is kept in DataContext so that Done can read it back.
            if (albumCollection != null)
            {
                foreach (AlbumInfo album in albumCollection)
                {
                    if (album.IsPublic)
                    {
                        CheckBox check = new CheckBox();

                        check.Content = album.Title;
                        check.DataContext = album;
                        check.Margin = new Thickness(2, 1, 0, 1);
                        check.IsChecked = true;
                        listbox_Albums.Items.Add(check);
                    }
                }
            }

            rb_Play_All.GroupName = "Albums";
            rb_Play_Select.GroupName = "Albums";
            rb_Play_All.Margin = new Thickness(0, 2, 0, 3);
            rb_Play_Select.Margin = new Thickness(0, 5, 0, 0);
            
            rb_Play_All.Content = Properties.Resources.RadioButton_MyAccount_TextBlock_Albums_All;
            rb_Play_Select.Content = Properties.Resources.RadioButton_MyAccount_TextBlock_Albums_Selected;

            rb_Play_All.FocusVisualStyle = null;
            rb_Play_Select.FocusVisualStyle = null;

            stackpanel_Album.Children.Add(rb_Play_All);
            stackpanel_Album.Children.Add(rb_Play_Select);
            stackpanel_Album.Children.Add(listbox_Albums);

            stackpanel_PlayStyle.Children.Add(rb_PlaySequence);
            stackpanel_PlayStyle.Children.Add(rb_PlayRandom_byAlbum);

            group_Album.Content = stackpanel_Album;
            group_PlayStyle.Content = stackpanel_PlayStyle;

            group_Album.Margin = new Thickness(0, 14, 0, 0);
            group_PlayStyle.Margin = new Thickness(0, 14, 0, 0);

            // Selecting "all albums" here triggers rb_Play_All_Checked, which disables the list.
            rb_Play_All.IsChecked = true;

            #endregion
        }
        
        /// <summary>
        /// Restores the same account-plus-suffix name that the MyChannel setter writes.
        /// </summary>
        private void OnDefaultClick(object sender, RoutedEventArgs e)
        {
            textChannelName.Text = MyChannel.Account + Properties.Resources.GeneralAccount_String_Default_ChannelName;
        }

        /// <summary>
        /// Alternates between a 450-high window showing the advanced groups and a 300-high window
        /// without them.
        /// </summary>
        private void TextAdvance_MouseLeftButtonDown(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (isAdvance == true)
            {
                ((MainWindow)this.Tag).Height = 450;
                textAdvance.Text = Properties.Resources.String_Advance_BackNormal;
                // Indexes 4 and 5 put the groups straight before the advanced link, the fifth
                // child (index 4) of MainStackPanel, which moves down to index 6.
                MainStackPanel.Children.Insert(4, group_Album);
                MainStackPanel.Children.Insert(5, group_PlayStyle);
            }
            else
            {
                ((MainWindow)this.Tag).Height = 300;
                textAdvance.Text = Properties.Resources.String_Advance;
                // Index 5 is removed before 4, because removing 4 first would shift
                // group_PlayStyle down and RemoveAt(5) would then remove the advanced link.
                MainStackPanel.Children.RemoveAt(5);
                MainStackPanel.Children.RemoveAt(4);
            }

            isAdvance = !isAdvance;
        }

        /// <summary>
        /// Tag must hold the hosting MainWindow; the cast throws otherwise.
        /// </summary>
        private void OnButtonPreviousClick(object sender, RoutedEventArgs e)
        {
            ((MainWindow)this.Tag).General_PreviousAccount();
        }

        /// <summary>
        /// Gathers the settings into MyChannel and hands it to the host; a failed check returns
        /// early and leaves the window open.
        /// </summary>
        private void OnButtonDoneClick(object sender, RoutedEventArgs e)
        {
            // Only an empty name is rejected; a name made only of spaces is accepted.
            if (textChannelName.Text.Length == 0)
            {
                string head = Properties.Resources.String_MessageBox_ChannelName_Caption;
                string message = Properties.Resources.String_MessageBox_ChannelName_Message;
                MessageBox.Show(message, head, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            ChannelInfo data = this.MyChannel;

            // IsChecked is a nullable bool, so "all albums" counts only when it is explicitly
            // true.
            if (rb_Play_All.IsChecked.HasValue && rb_Play_All.IsChecked.Value == true)
            {
                data.PlayAll = true;
            }
            else
            {
                data.PlayAll = false;
                // The three lists are filled in parallel, so the same index in each refers to the
                // same album.
                List<string> selectAccount = new List<string>();
                List<string> selectAlbumId = new List<string>();
                List<string> selectAlbumPwd = new List<string>();

                for (int i = 0; i < listbox_Albums.Items.Count; i++)
                {
                    CheckBox check = (CheckBox)listbox_Albums.Items[i];

                    if (check.IsChecked.Value == true)
                    {
                        AlbumInfo album = (AlbumInfo)check.DataContext;

                        selectAccount.Add(album.Account);
                        selectAlbumId.Add(album.Id);
                        selectAlbumPwd.Add(album.Password);
                    }
                }

                // Choosing "selected albums" with nothing checked shows a message and saves
                // nothing.
                if (selectAccount.Count == 0)
                {
                    string message = Properties.Resources.String_MessageBox_Empty_Album;
                    MessageBox.Show(message);
                    return;
                }
                data.AlbumAccount = selectAccount;
                data.AlbumId = selectAlbumId;
                data.AlbumPwd = selectAlbumPwd;
            }

            // The channel URL is the Picasa Web base address plus the account name.
            data.ChannelURL = "http://picasaweb.google.com/" + data.Account;
            data.Name = textChannelName.Text;
            data.Source = "Picasa";

            // If neither play-style button is checked, which happens when setAlbumInfo never ran,
            // PlayStyle keeps its previous value.
            if (rb_PlaySequence.IsChecked.Value == true)
            {
                data.PlayStyle = PLAYSTYLE.SEQUENCE;
            }

            if (rb_PlayRandom_byAlbum.IsChecked.Value == true)
            {
                data.PlayStyle = PLAYSTYLE.RANDOM;
            }

            // Closing follows the hand-off, so the window closes only after the data has been
            // passed to the host.
            m_host.SetChannelData(m_plugin, data);
            ((MainWindow)this.Tag).Close();
        }

        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            ((MainWindow)this.Tag).Close();
        }
    }
}
