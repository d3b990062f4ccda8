/*
 * Builds the settings page that turns a validated Flickr account channel into a saved
 * subscription. The owning MainWindow, expected in Tag, sets MyChannel, which fills in the account
 * and the default channel name. It also calls setAlbumInformation with the album list, which
 * assembles in code an album group of radio buttons and per-album checkboxes plus a play-style
 * group. These groups stay detached until the Advance text toggles them into MainStackPanel. A
 * tri-state master checkbox and the per-album checkboxes keep each other in sync through their
 * click handlers. Done reads all these controls into the channel, passes it to the host's
 * SetChannelData and closes the window.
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
    /// Interaction logic for My_Setting.xaml
    /// </summary>
    public partial class My_Setting : UserControl
    {
        /// <summary>
        /// Receives the finished channel in OnButtonDoneClick, so it has to be set before Done is
        /// pressed.
        /// </summary>
        private DFPluginHost myHost;
        private DFPlugin myPlugin;
        /// <summary>
        /// When set, Done updates and saves this same object and its CustomizedData instead of
        /// creating new ones.
        /// </summary>
        private ChannelInfo _channel;

        //stack panel to add albums checkbox,
        //stack panel to add playing style radiobutton
        private StackPanel stackpanel_Album = new StackPanel();
        private StackPanel stackpanel_PlayStyle = new StackPanel();

        //add Album list, start playing list
        private ListBox listbox_Albums = new ListBox();


        //group album, group Play-style
        private GroupBox group_Album = new GroupBox();
        private GroupBox group_PlayStyle = new GroupBox();

        //checkbox all public album selected, all private album
        private CheckBox checkbox_AllPublicAlbums = new CheckBox();
        private CheckBox checkbox_AllPrivateAlbums = new CheckBox();

        //radiobutton decide squence album, random order
        private RadioButton rb_PlaySequence = new RadioButton();
        /// <summary>
        /// Both play-style buttons get GroupName PlayStyle in setAlbumInformation, so only one can
        /// be checked; sequence is checked there as the default.
        /// </summary>
        private RadioButton rb_PlayRandom_byAlbum = new RadioButton();

        //redaiobutton "Play all album / play selected album
        private RadioButton rb_PlayAll = new RadioButton();
        /// <summary>
        /// Both share GroupName Albums. rb_PlayAll also controls whether the album list is enabled,
        /// and its state becomes channel.PlayAll on Done.
        /// </summary>
        private RadioButton rb_PlaySelected = new RadioButton();

        /// <summary>
        /// Plugin interface like "CreateChannel","SyncChannel"...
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
        /// Plugin Data, like "pluginName","pluginType"....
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
        /// Channel data, contain "Album"/"Account"/"TotalPhotoCount"/"CustomizedData".....
        /// </summary>
        public ChannelInfo MyChannel
        {
            get
            {
                return _channel;
            }
            // The setter dereferences the new value at once, so assigning null throws. The name
            // box gets the account plus the localized default suffix, which is the same text
            // OnDefaultClick restores.
            set
            {
                _channel = value;
                // 1. Fill account origin "Show url"(URL-Auto) or "Account name"(URL-Manual)
                // 1.2 Fill default ChannelName.
                textAccount.Text = _channel.Account;
                textChannelName.Text = MyChannel.Account + FlickrPlugin.Properties.Resources.MyAccount_String_Default_Channel_Name;
            }
        }


        public My_Setting()
        {
            InitializeComponent();


            // Every control built in code gets size 12 Arial in these two blocks.
            checkbox_AllPublicAlbums.FontSize = 12;
            checkbox_AllPrivateAlbums.FontSize = 12;
            group_Album.FontSize = 12;
            group_PlayStyle.FontSize = 12;
            listbox_Albums.FontSize = 12;
            rb_PlaySequence.FontSize = 12;
            rb_PlayRandom_byAlbum.FontSize = 12;
            rb_PlayAll.FontSize = 12;
            rb_PlaySelected.FontSize = 12;
            

            checkbox_AllPublicAlbums.FontFamily = new FontFamily("Arial");
            checkbox_AllPrivateAlbums.FontFamily = new FontFamily("Arial");
            group_Album.FontFamily = new FontFamily("Arial");
            group_PlayStyle.FontFamily = new FontFamily("Arial");
            listbox_Albums.FontFamily = new FontFamily("Arial");
            rb_PlaySequence.FontFamily = new FontFamily("Arial");
            rb_PlayRandom_byAlbum.FontFamily = new FontFamily("Arial");
            rb_PlayAll.FontFamily = new FontFamily("Arial");
            rb_PlaySelected.FontFamily = new FontFamily("Arial");
			
            //Set UI resources
            group_Album.Header = FlickrPlugin.Properties.Resources.GroupBox_Album_Header;
            group_PlayStyle.Header = FlickrPlugin.Properties.Resources.GroupBox_PlayStyle_Header;
            checkbox_AllPrivateAlbums.Content = FlickrPlugin.Properties.Resources.MyAccount_CheckBox_Album_Private;
            rb_PlaySequence.Content = FlickrPlugin.Properties.Resources.RadioButton_PlayStyle_Sequence;
            rb_PlayRandom_byAlbum.Content = FlickrPlugin.Properties.Resources.RadioButton_PlayStyle_Random_By_Album;

            //Set UI resources
            textTypeDescrible.Text = FlickrPlugin.Properties.Resources.String_Subcription_Type;
            textType.Text = FlickrPlugin.Properties.Resources.String_Type_MyAccount;
            textAccountDescribe.Text = FlickrPlugin.Properties.Resources.MyAccount_String_Account_Description;
            textSetChannelNameDescribe.Text = FlickrPlugin.Properties.Resources.String_Fill_ChannelName;
            textAdvance.Text = FlickrPlugin.Properties.Resources.String_Advance;
            bnDeafaultChannelName.Content = FlickrPlugin.Properties.Resources.Button_Default;
            bnPreviouse.Content = FlickrPlugin.Properties.Resources.Button_Previous;
            bnCancel.Content = FlickrPlugin.Properties.Resources.Button_Cancel;
            bnDone.Content = FlickrPlugin.Properties.Resources.Button_Done;

            //for pretty
            rb_PlayAll.Checked += new RoutedEventHandler(rb_PlayAll_Checked);
            rb_PlayAll.Unchecked += new RoutedEventHandler(rb_PlayAll_Unchecked);
        }



        // --------------- [ Follow is UI event process ] -------- //
        void rb_PlayAll_Unchecked(object sender, RoutedEventArgs e)
        {
            listbox_Albums.IsEnabled = true;
        }

        /// <summary>
        /// Checked and Unchecked fire as the Albums radio group switches. The list is greyed out
        /// while Play All is chosen, because Done reads the per-album selection only in Play
        /// Selected mode.
        /// </summary>
        void rb_PlayAll_Checked(object sender, RoutedEventArgs e)
        {
            listbox_Albums.IsEnabled = false;
        }

        /// <summary>
        /// Returns the wizard to the login page through the MainWindow held in Tag.
        /// </summary>
        private void OnButtonPreviousClick(object sender, RoutedEventArgs e)
        {
            ((MainWindow)this.Tag).MyAccountPrevious_toLogin();
        }

        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            ((MainWindow)this.Tag).Close();
        }

        private void OnDefaultClick(object sender, RoutedEventArgs e)
        {
            //add account to default string
            textChannelName.Text = MyChannel.Account + Properties.Resources.MyAccount_String_Default_Channel_Name;

        }

        #region -  Advance Page UI Construct -
        /// <summary>
        /// Fills the advanced controls from the album list and wires their handlers. Nothing
        /// becomes visible until the Advance toggle inserts the two groups into the page.
        /// </summary>
        public void setAlbumInformation(AlbumInfoCollection albums)
        {
            //stackpanel_Album Setting
            stackpanel_Album.Orientation = System.Windows.Controls.Orientation.Vertical;

            //checkbox_AllPublicAlbums Setting
            checkbox_AllPublicAlbums.Margin = new Thickness(0, 3, 0, 3);

            //listbox_Albums Setting
            listbox_Albums.Height = 75;
            listbox_Albums.BorderBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0x55, 0x55, 0x61));
            listbox_Albums.Margin = new Thickness(10, 2, 0, 0);



            //checkbox_AllPrivateAlbums Setting
            checkbox_AllPrivateAlbums.Margin = new Thickness(0, 5, 0, 5);

            //for public album list checkbox
            CheckBox listCheckBox;
            // Every album gets a checked CheckBox, but only public albums are added to the list
            // and wired to checkboxPublic_Click. Private albums are created here but never listed.
            foreach (AlbumInfo oneAlbumInfo in albums)
            {

                listCheckBox = new CheckBox();


                listCheckBox.Margin = new Thickness(2, 1, 0, 1);
                listCheckBox.Content = oneAlbumInfo.Title;
                // Done reads the album's Account, Id and Password back from this DataContext.
                listCheckBox.DataContext = oneAlbumInfo;
                listCheckBox.IsChecked = true;

                //if public album then ad event else no  
                if (oneAlbumInfo.IsPublic)
                {
                    listCheckBox.Click += new RoutedEventHandler(checkboxPublic_Click);
                    listbox_Albums.Items.Add(listCheckBox);
                }
            }



            //rb_PlayAll Setting
            rb_PlayAll.Content = FlickrPlugin.Properties.Resources.RadioButton_MyAccount_TextBlock_Albums_All;
            rb_PlayAll.FocusVisualStyle = null;
            rb_PlayAll.GroupName = "Albums";
            rb_PlayAll.Margin = new Thickness(0, 2, 0, 3);

            //rb_PlaySelected Setting
            rb_PlaySelected.Content = FlickrPlugin.Properties.Resources.RadioButton_MyAccount_TextBlock_Albums_Selected;
            rb_PlaySelected.FocusVisualStyle = null;
            rb_PlaySelected.GroupName = "Albums";
            rb_PlaySelected.Margin = new Thickness(0, 5, 0, 3);



            //stackpane_Album add control
            stackpanel_Album.Children.Add(rb_PlayAll);
            stackpanel_Album.Children.Add(rb_PlaySelected);
            stackpanel_Album.Children.Add(listbox_Albums);
            stackpanel_Album.Children.Add(checkbox_AllPrivateAlbums);



            //rb_PlaySequence_byTime Setting
            rb_PlaySequence.GroupName = "PlayStyle";

            //rb_PlayRandom_byAlbum Setting
            rb_PlayRandom_byAlbum.GroupName = "PlayStyle";

            rb_PlaySequence.Margin = new Thickness(0, 3, 0, 2);
            rb_PlayRandom_byAlbum.Margin = new Thickness(0, 3, 0, 2);
            rb_PlaySequence.IsChecked = true;


            //stackpanel_PlayStyle add control
            stackpanel_PlayStyle.Children.Add(rb_PlaySequence);
            stackpanel_PlayStyle.Children.Add(rb_PlayRandom_byAlbum);


            //stackpanel Margin
            stackpanel_Album.Margin = new Thickness(0, 5, 0, 0);
            stackpanel_PlayStyle.Margin = new Thickness(0, 5, 0, 0);

            //group_Album add stackpanel
            group_Album.Content = stackpanel_Album;

            //group_PlayStyle add stackpane_PayStyle
            group_PlayStyle.Content = stackpanel_PlayStyle;

            //group margin
            group_Album.Margin = new Thickness(0, 14, 0, 0);
            group_PlayStyle.Margin = new Thickness(0, 14, 0, 0);

            //default checked
            checkbox_AllPublicAlbums.IsChecked = true;
            checkbox_AllPublicAlbums.FocusVisualStyle = null;
            checkbox_AllPrivateAlbums.FocusVisualStyle = null;
            // The master checkbox starts checked to match every list item starting checked.
            checkbox_AllPublicAlbums.Click += new RoutedEventHandler(checkbox_AllPublicAlbums_Click);

            //all albums checked to default
            rb_PlayAll.IsChecked = true;
        }

        /// <summary>
        /// Copies the master checkbox state onto each list item. The indeterminate (null) state is
        /// skipped, so a mixed selection is never overwritten with null.
        /// </summary>
        private void checkbox_AllPublicAlbums_Click(object sender, RoutedEventArgs e)
        {
            if (checkbox_AllPublicAlbums.IsChecked.HasValue)
            {
                for (int i = 0; i < listbox_Albums.Items.Count; i++)
                {
                    CheckBox tempCheckBox = listbox_Albums.Items[i] as CheckBox;
                    // Every item was added as a CheckBox by setAlbumInformation, so the cast
                    // yields a control.
                    tempCheckBox.IsChecked = checkbox_AllPublicAlbums.IsChecked;
                }
            }
        }


        /// <summary>
        /// Updates checkbox "AllPublicAlbums" from the album list items.
        /// if no item checked
        ///     uncheck
        /// else if some items checked
        ///     NULL
        /// else
        ///     check
        /// </summary>
        private void checkboxPublic_Click(object sender, RoutedEventArgs e)
        {
            // Counts the checked items to derive the tri-state master value. With 5 listed albums:
            // 0 checked gives false and returns early, 2 checked gives null, and 5 checked gives
            // true. The two later tests are mutually exclusive, so once the count is non-zero
            // exactly one of them applies.
            int checkedCount = 0;
            //Check how many checked
            for (int i = 0; i < listbox_Albums.Items.Count; i++)
            {
                CheckBox tempCheckBox = listbox_Albums.Items[i] as CheckBox;

                if (tempCheckBox.IsChecked == true)
                {
                    checkedCount++;
                }
            }


            //"checkedCount" == 0 All of the album check item are non checked
            if (checkedCount == 0)
            {
                checkbox_AllPublicAlbums.IsChecked = false;
                return;
            }


            //"listbox_Albums.Items.Count" - "checkedCount" > 0 meaning some album list checkbox check is null.
            if ((listbox_Albums.Items.Count - checkedCount) > 0)
            {
                checkbox_AllPublicAlbums.IsChecked = null;

            }
            //
            if (checkedCount == listbox_Albums.Items.Count)
            {
                checkbox_AllPublicAlbums.IsChecked = true;
            }
        }
        #endregion
        /// <summary>
        /// Tracks whether the advanced groups are currently inserted; the toggle relies on it to
        /// know that indexes 3 and 4 hold them.
        /// </summary>
        private bool isAdvance = false;
        private void TextAdvence_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            isAdvance = !isAdvance;



            if (isAdvance)
            {
                ((MainWindow)this.Tag).Height = 500;
                textAdvance.Text = FlickrPlugin.Properties.Resources.String_Advance_BackNormal;
                // The groups go in at positions 3 and 4 of MainStackPanel, right after its first
                // three children, and the window grows from 300 to 500 to make room.
                MainStackPanel.Children.Insert(3, group_Album);
                MainStackPanel.Children.Insert(4, group_PlayStyle);
                MainStackPanel.UpdateLayout();
            }
            else
            {
                ((MainWindow)this.Tag).Height = 300;
                textAdvance.Text = FlickrPlugin.Properties.Resources.String_Advance;
                // Index 4 is removed before 3. Removing 3 first would shift group_PlayStyle down
                // to 3, and the second call would then remove the child that follows it.
                MainStackPanel.Children.RemoveAt(4);
                MainStackPanel.Children.RemoveAt(3);
            }
        }

        //Generate Channel object
        private void OnButtonDoneClick(object sender, RoutedEventArgs e)
        {
            //Check channel name can't is null
            if (textChannelName.Text.Length == 0)
            {
                // An empty channel name stops Done before anything is changed or saved.
                string caption = Properties.Resources.String_MessageBox_ChannelName_Caption;
                string messageBoxText = Properties.Resources.String_MessageBox_ChannelName_Message;
                MessageBox.Show(messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.Question);
                return;
            }

            #region - Channel information setting -
            // Reusing MyChannel also reuses its CustomizedData, so values already stored in that
            // table survive. Without MyChannel, a new channel and a new table are created.
            ChannelInfo channel = null;
            System.Collections.Hashtable hashtable = null;

            if (MyChannel != null)
            {
                channel = MyChannel;  //Synchronous album mode  
            }
            else
            {
                channel = new ChannelInfo();
            }


            if (MyChannel != null)
            {
                hashtable = MyChannel.CustomizedData;
            }
            else
            {
                hashtable = new System.Collections.Hashtable();
            }


            #region Set hideAllPrivate in CustomizedData
            // The key is overwritten when present and added otherwise, because Hashtable.Add
            // throws on a duplicate key. If the checkbox were indeterminate, neither branch runs
            // and any existing value stays.
            if (checkbox_AllPrivateAlbums.IsChecked == true)
            {

                if (hashtable.ContainsKey("hideAllPrivate"))
                {
                    hashtable["hideAllPrivate"] = "yes";
                }
                else
                {
                    hashtable.Add("hideAllPrivate", "yes");
                }
            }
            else if (checkbox_AllPrivateAlbums.IsChecked == false)
            {
                if (hashtable.ContainsKey("hideAllPrivate"))
                {
                    hashtable["hideAllPrivate"] = "no";
                }
                else
                {
                    hashtable.Add("hideAllPrivate", "no");
                }
            }
            #endregion

            #region Set play all albums or selected albums in channel's albumsID
            /// CheckBox "PlayAllAlbums" is null
            /// CheckBox "listBoxAlbums" item
            /// if channel item is check
            ///     add to collection
            /// else
            ///     not handle
            /// 
            /// if collection == 0
            ///     show information(No any checked item).
            /// else
            ///     fill account collection to channel's AccountCollection
            ///     fill albumID collection to channel's AlbumID
            ///     fill albumPWD collection to channel's AlbumPwd
            /// 
            /// 

            //Set albums
            if (rb_PlaySelected.IsChecked == true)
            {
                // These are three parallel lists: index i in each one describes the same selected
                // album.
                List<string> accountCollection = new List<string>();
                List<string> albumIdCollection = new List<string>();
                List<string> albumPwdCollection = new List<string>();

                //Add selected albums to collection.
                for (int i = 0; i < listbox_Albums.Items.Count; i++)
                {
                    CheckBox tempCheckBox = listbox_Albums.Items[i] as CheckBox;

                    if (tempCheckBox.IsChecked == true)
                    {
                        AlbumInfo tempInfo = tempCheckBox.DataContext as AlbumInfo;

                        accountCollection.Add(tempInfo.Account);
                        albumIdCollection.Add(tempInfo.Id);
                        // A null password is stored as an empty string, so the password list stays
                        // the same length as the id list.
                        if (tempInfo.Password != null)
                        {
                            albumPwdCollection.Add(tempInfo.Password);
                        }
                        else
                        {
                            albumPwdCollection.Add(String.Empty);
                        }
                    }
                }





                //if no any select (Collection count == 0), send out message
                //else
                if (accountCollection.Count == 0)
                {
                    // With Play Selected chosen but nothing checked, Done shows a message and
                    // returns without saving.
                    string messageBoxText = FlickrPlugin.Properties.Resources.String_MessageBox_Setting_Album_Empty;
                    MessageBox.Show(messageBoxText);
                    return;
                }


                // In Play All mode these three lists are left untouched, so any earlier values on
                // a reused channel remain.
                channel.AlbumAccount = accountCollection;
                channel.AlbumId = albumIdCollection;
                channel.AlbumPwd = albumPwdCollection;
            }
            #endregion

            #region Choice play style
            // If neither play-style button is checked, PlayStyle keeps whatever value the channel
            // already had.
            if (rb_PlaySequence.IsChecked == true)
            {
                channel.PlayStyle = PLAYSTYLE.SEQUENCE;
            }
            else if (rb_PlayRandom_byAlbum.IsChecked == true)
            {
                channel.PlayStyle = PLAYSTYLE.RANDOM;
            }
            #endregion

            // The channel address is the Flickr photos base address plus the user id that the
            // plugin resolves from the account name.
            channel.ChannelURL = "http://www.flickr.com/photos/" + (this.m_plugin as FlickrPlugin.PlugIn).GetUserId(channel.Account);
            channel.Name = textChannelName.Text;
            // Assigning the table back also attaches it in the case where it was newly created for
            // a new channel.
            channel.CustomizedData = hashtable;
            // PlayAll is set from the radio button only when that button has a definite checked
            // state.
            if (rb_PlayAll.IsChecked.HasValue)
                channel.PlayAll = rb_PlayAll.IsChecked.Value;
            #endregion

            //將頻道資料儲存
            m_host.SetChannelData(m_plugin, channel);

            //頻道設定視窗關閉(only my account)
            ((MainWindow)this.Tag).Close();
        }

    }
}
