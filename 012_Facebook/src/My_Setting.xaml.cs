/*
 * Collects the final channel settings: account name, channel name and, behind an Advance toggle,
 * which albums to play and in what style. setAlbumInformation builds the album check boxes and the
 * radio groups but leaves them out of the layout until the toggle inserts them. The MyChannel
 * setter copies UserName into the account and channel-name boxes, so UserName must be set first.
 * Done validates the input, writes the choices into the channel and its CustomizedData, and stores
 * a second own-album channel in PlugIn.lastChannel. It then hands the first channel to the host
 * through SetChannelData and moves MainWindow to the next page.
 */
namespace Facebook
{
    using DigitalFrame.PluginInterface;
    using DigitalFrame.StructureDefine;
    using System;
    using System.CodeDom.Compiler;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;

    public partial class My_Setting : UserControl
    {
        private ChannelInfo _channel;
        private string _uid;
        private string _username;
        private GroupBox group_Album = new GroupBox();
        private GroupBox group_PlayStyle = new GroupBox();
        /// <summary>
        /// True while the album and play-style groups are inserted into MainStackPanel.
        /// </summary>
        private bool isAdvance;
        private bool isMyaccount;
        private DFPluginHost myHost;
        private DFPlugin myPlugin;
        private ListBox listbox_Albums = new ListBox();
        private RadioButton rb_PlayAll = new RadioButton();
        private RadioButton rb_PlayRandom_byAlbum = new RadioButton();
        private RadioButton rb_PlaySelected = new RadioButton();
        private RadioButton rb_PlaySequence = new RadioButton();
        private StackPanel stackpanel_Albums = new StackPanel();
        private StackPanel stackpanel_PlayStyle = new StackPanel();

        /// <summary>
        /// My picks the subscription type text and is later saved as SubType in the channel data.
        /// </summary>
        public My_Setting(bool My)
        {
            this.InitializeComponent();
            this.IsMyAccount = My;
            this.group_Album.FontSize = 12.0;
            this.group_PlayStyle.FontSize = 12.0;
            this.listbox_Albums.FontSize = 12.0;
            this.rb_PlaySequence.FontSize = 12.0;
            this.rb_PlayRandom_byAlbum.FontSize = 12.0;
            this.rb_PlayAll.FontSize = 12.0;
            this.rb_PlaySelected.FontSize = 12.0;
            this.group_Album.FontFamily = new FontFamily("Arial");
            this.group_PlayStyle.FontFamily = new FontFamily("Arial");
            this.listbox_Albums.FontFamily = new FontFamily("Arial");
            this.rb_PlaySequence.FontFamily = new FontFamily("Arial");
            this.rb_PlayRandom_byAlbum.FontFamily = new FontFamily("Arial");
            this.rb_PlayAll.FontFamily = new FontFamily("Arial");
            this.rb_PlaySelected.FontFamily = new FontFamily("Arial");
            this.group_Album.Header = Facebook.Properties.Resources.GroupBox_Album_Header;
            this.group_PlayStyle.Header = Facebook.Properties.Resources.GroupBox_PlayStyle_Header;
            this.rb_PlaySequence.Content = Facebook.Properties.Resources.RadioButton_PlayStyle_Sequence;
            this.rb_PlayRandom_byAlbum.Content = Facebook.Properties.Resources.RadioButton_PlayStyle_Random_By_Album;
            this.textTypeDescrible.Text = Facebook.Properties.Resources.String_Subcription_Type;
            if (this.IsMyAccount)
            {
                this.textType.Text = Facebook.Properties.Resources.String_Type_MyAccount;
            }
            else
            {
                this.textType.Text = Facebook.Properties.Resources.String_Type_GeneralAccount;
            }
            this.textAccountDescribe.Text = Facebook.Properties.Resources.MyAccount_String_Account_Description;
            this.textSetChannelNameDescribe.Text = Facebook.Properties.Resources.String_Fill_ChannelName;
            this.textAdvance.Text = Facebook.Properties.Resources.String_Advance;
            this.bnDeafaultChannelName.Content = Facebook.Properties.Resources.Button_Default;
            this.bnPreviouse.Content = Facebook.Properties.Resources.Button_Previous;
            this.bnCancel.Content = Facebook.Properties.Resources.Button_Cancel;
            this.bnDone.Content = Facebook.Properties.Resources.Button_Next;
            // Wired before setAlbumInformation checks rb_PlayAll, so that check fires the handler
            // and the album list starts disabled.
            this.rb_PlayAll.Checked += new RoutedEventHandler(this.rb_PlayAll_Checked);
            this.rb_PlayAll.Unchecked += new RoutedEventHandler(this.rb_PlayAll_Unchecked);
        }

        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            ((MainWindow) base.Tag).Close();
        }

        private void OnButtonDoneClick(object sender, RoutedEventArgs e)
        {
            // An empty channel name stops here with a message, and nothing is saved.
            if (this.textChannelName.Text.Length == 0)
            {
                string caption = Facebook.Properties.Resources.String_MessageBox_ChannelName_Caption;
                string messageBoxText = Facebook.Properties.Resources.String_MessageBox_ChannelName_Message;
                MessageBox.Show(messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.Question);
            }
            else
            {
                ChannelInfo info;
                Hashtable customizedData;
                // An existing MyChannel is reused and changed in place, including its
                // CustomizedData table; otherwise a fresh channel and table are made.
                if (this.MyChannel != null)
                {
                    info = this.MyChannel;
                }
                else
                {
                    info = new ChannelInfo();
                }
                if (this.MyChannel != null)
                {
                    customizedData = this.MyChannel.CustomizedData;
                }
                else
                {
                    customizedData = new Hashtable();
                }
                bool? isChecked = this.rb_PlaySelected.IsChecked;
                // Album lists are replaced only when play-selected is checked; with play-all they
                // keep whatever the channel already held.
                if (isChecked.HasValue && this.rb_PlaySelected.IsChecked.Value)
                {
                    List<string> albumTitles = new List<string>();
                    List<string> albumIds = new List<string>();
                    List<string> albumPasswords = new List<string>();
                    // The three lists are parallel: index i in each refers to the same checked
                    // album, and a null password is stored as an empty string to keep them
                    // aligned. Example: checked albums A with password p and B with none give
                    // titles [A, B], ids [idA, idB] and passwords [p, empty].
                    for (int i = 0; i < this.listbox_Albums.Items.Count; i++)
                    {
                        CheckBox box = this.listbox_Albums.Items[i] as CheckBox;
                        if (box.IsChecked.Value)
                        {
                            AlbumInfo album = box.DataContext as AlbumInfo;
                            albumTitles.Add(album.Title);
                            albumIds.Add(album.Id);
                            if (album.Password != null)
                            {
                                albumPasswords.Add(album.Password);
                            }
                            else
                            {
                                albumPasswords.Add(string.Empty);
                            }
                        }
                    }
                    // Choosing play-selected with every box unchecked is refused, and the channel
                    // is left unsaved.
                    if (albumTitles.Count == 0)
                    {
                        string text = Facebook.Properties.Resources.String_MessageBox_Setting_Album_Empty;
                        MessageBox.Show(text);
                        return;
                    }
                    info.AlbumAccount = albumTitles;
                    info.AlbumId = albumIds;
                    info.AlbumPwd = albumPasswords;
                }
                // The two play-style buttons share a group, so at most one of these assignments
                // applies; setAlbumInformation checks Sequence by default.
                if (this.rb_PlaySequence.IsChecked.Value)
                {
                    info.PlayStyle = PLAYSTYLE.SEQUENCE;
                }
                if (this.rb_PlayRandom_byAlbum.IsChecked.Value)
                {
                    info.PlayStyle = PLAYSTYLE.RANDOM;
                }
                // Uid must be saved before the next line, which turns the bare uid in ChannelURL
                // into a profile address. Example: ChannelURL 123 stores Uid 123, then ChannelURL
                // becomes the fixed profile prefix followed by 123.
                customizedData.Add("Uid", info.ChannelURL);
                info.ChannelURL = "http://www.facebook.com/home.php#/profile.php?id=" + info.ChannelURL;
                // Hashtable.Add throws if a key already exists, so a reused CustomizedData must
                // not already hold Uid, AlbumUserName or SubType.
                customizedData.Add("AlbumUserName", this._username);
                // Stored as the text True or False.
                customizedData.Add("SubType", this.IsMyAccount.ToString());
                info.Name = this.textChannelName.Text;
                info.CustomizedData = customizedData;
                // PlayAll is only ever cleared here; when play-all is checked the channel keeps
                // its existing PlayAll value.
                if (!this.rb_PlayAll.IsChecked.Value)
                {
                    info.PlayAll = false;
                }
                // info2 is a separate Facebook own-album channel that plays everything. It carries
                // over only the logged_uid and session_key values, is kept in the static
                // PlugIn.lastChannel and is passed to the next page.
                ChannelInfo info2 = new ChannelInfo();
                Hashtable customizedDataExtra = new Hashtable();
                info2.Resource = PhotoResource.FACEBOOK;
                info2.Source = "FACEBOOK";
                info2.AlbumMode = ALBUMMODE.MYALBUM;
                info2.CustomizedData = customizedDataExtra;
                info2.PlayAll = true;
                // customizedData and info.CustomizedData are the same table by now; a missing key
                // reads as null from a Hashtable rather than throwing.
                info2.CustomizedData.Add("logged_uid", customizedData["logged_uid"]);
                info2.CustomizedData.Add("session_key", info.CustomizedData["session_key"]);
                PlugIn.lastChannel = info2;
                // The host receives the edited channel before navigation moves on.
                this.m_host.SetChannelData(this.m_plugin, info);
                ((MainWindow) base.Tag).MySetting_NextTo_MySettingFinal(info2);
            }
        }

        /// <summary>
        /// Hands the current channel back to MainWindow along with the step back.
        /// </summary>
        private void OnButtonPreviousClick(object sender, RoutedEventArgs e)
        {
            ((MainWindow) base.Tag).MySetting_PreviousTo_MyFriends(this.MyChannel);
        }

        private void OnDefaultClick(object sender, RoutedEventArgs e)
        {
            // Example: user name Ann gives Ann followed by the localized default channel-name
            // suffix.
            this.textChannelName.Text = this._username + Facebook.Properties.Resources.MyAccount_String_Default_Channel_Name;
        }

        private void rb_PlayAll_Checked(object sender, RoutedEventArgs e)
        {
            this.listbox_Albums.IsEnabled = false;
        }

        private void rb_PlayAll_Unchecked(object sender, RoutedEventArgs e)
        {
            this.listbox_Albums.IsEnabled = true;
        }

        /// <summary>
        /// Call once: each call adds the same radio buttons and list box to panels again, which WPF
        /// rejects for elements that already have a parent. Every album starts checked with its
        /// AlbumInfo as DataContext, which Done reads back.
        /// </summary>
        public void setAlbumInformation(AlbumInfoCollection albums)
        {
            this.stackpanel_Albums.Orientation = Orientation.Vertical;
            this.listbox_Albums.Height = 75.0;
            this.listbox_Albums.BorderBrush = new SolidColorBrush(Color.FromArgb(0xff, 0x55, 0x55, 0x61));
            this.listbox_Albums.Margin = new Thickness(10.0, 2.0, 0.0, 0.0);
            foreach (AlbumInfo info in albums)
            {
                CheckBox box = new CheckBox();
                box.Margin = new Thickness(2.0, 1.0, 0.0, 1.0);
                box.Content = info.Title;
                box.DataContext = info;
                box.IsChecked = true;
                this.listbox_Albums.Items.Add(box);
            }
            this.rb_PlayAll.Content = Facebook.Properties.Resources.RadioButton_MyAccount_TextBlock_Albums_All;
            this.rb_PlayAll.FocusVisualStyle = null;
            this.rb_PlayAll.GroupName = "Albums";
            this.rb_PlayAll.Margin = new Thickness(0.0, 2.0, 0.0, 3.0);
            this.rb_PlaySelected.Content = Facebook.Properties.Resources.RadioButton_MyAccount_TextBlock_Albums_Selected;
            this.rb_PlaySelected.FocusVisualStyle = null;
            this.rb_PlaySelected.GroupName = "Albums";
            this.rb_PlaySelected.Margin = new Thickness(0.0, 5.0, 0.0, 3.0);
            this.stackpanel_Albums.Children.Add(this.rb_PlayAll);
            this.stackpanel_Albums.Children.Add(this.rb_PlaySelected);
            this.stackpanel_Albums.Children.Add(this.listbox_Albums);
            this.rb_PlaySequence.GroupName = "PlayStyle";
            this.rb_PlayRandom_byAlbum.GroupName = "PlayStyle";
            this.rb_PlaySequence.Margin = new Thickness(0.0, 3.0, 0.0, 2.0);
            this.rb_PlayRandom_byAlbum.Margin = new Thickness(0.0, 3.0, 0.0, 2.0);
            this.rb_PlaySequence.IsChecked = true;
            this.stackpanel_PlayStyle.Children.Add(this.rb_PlaySequence);
            this.stackpanel_PlayStyle.Children.Add(this.rb_PlayRandom_byAlbum);
            this.stackpanel_Albums.Margin = new Thickness(0.0, 5.0, 0.0, 0.0);
            this.stackpanel_PlayStyle.Margin = new Thickness(0.0, 5.0, 0.0, 0.0);
            this.group_Album.Content = this.stackpanel_Albums;
            this.group_PlayStyle.Content = this.stackpanel_PlayStyle;
            this.group_Album.Margin = new Thickness(0.0, 14.0, 0.0, 0.0);
            this.group_PlayStyle.Margin = new Thickness(0.0, 14.0, 0.0, 0.0);
            // Checked last, after the handlers exist and the list is built, so rb_PlayAll_Checked
            // disables the album list at once.
            this.rb_PlayAll.IsChecked = true;
        }

        /// <summary>
        /// Toggles the advanced groups and resizes MainWindow between 500 and 300 to fit them.
        /// </summary>
        private void TextAdvence_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            this.isAdvance = !this.isAdvance;
            if (this.isAdvance)
            {
                ((MainWindow) base.Tag).Height = 500.0;
                this.textAdvance.Text = Facebook.Properties.Resources.String_Advance_BackNormal;
                // Indexes 3 and 4 put the groups right after the first three children defined in
                // XAML.
                this.MainStackPanel.Children.Insert(3, this.group_Album);
                this.MainStackPanel.Children.Insert(4, this.group_PlayStyle);
                this.MainStackPanel.UpdateLayout();
            }
            else
            {
                ((MainWindow) base.Tag).Height = 300.0;
                this.textAdvance.Text = Facebook.Properties.Resources.String_Advance;
                // Index 4 is removed before 3; removing 3 first would shift group_PlayStyle down
                // to 3, and RemoveAt(4) would then take a different child.
                this.MainStackPanel.Children.RemoveAt(4);
                this.MainStackPanel.Children.RemoveAt(3);
            }
        }

        public DigitalFrame.StructureDefine.ChannelInfo MyChannel
        {
            get
            {
                return this._channel;
            }
            set
            {
                this._channel = value;
                // Uses _username as it stands when the channel is set, so UserName must be
                // assigned earlier or both boxes show only the suffix.
                this.textAccount.Text = this._username;
                this.textChannelName.Text = this._username + Facebook.Properties.Resources.MyAccount_String_Default_Channel_Name;
            }
        }

        public DFPluginHost m_host
        {
            get
            {
                return this.myHost;
            }
            set
            {
                this.myHost = value;
            }
        }

        public DFPlugin m_plugin
        {
            get
            {
                return this.myPlugin;
            }
            set
            {
                this.myPlugin = value;
            }
        }

        public string UserId
        {
            get
            {
                return this._uid;
            }
            set
            {
                this._uid = value;
            }
        }

        public string UserName
        {
            get
            {
                return this._username;
            }
            set
            {
                this._username = value;
            }
        }

        public bool IsMyAccount
        {
            get
            {
                return this.isMyaccount;
            }
            set
            {
                this.isMyaccount = value;
            }
        }
    }
}
