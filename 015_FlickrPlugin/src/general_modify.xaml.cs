/*
 * Edits an existing Flickr general-account channel in its own window: the album list, the play
 * style, whether all albums or only some are played, and the channel name. The caller must set
 * MyChannel (directly or through SetChannelInfo), m_plugin and m_host before the window loads,
 * because the Loaded handler reads MyChannel and the worker thread calls m_plugin. Loading fetches
 * the album list on a background thread, then builds one check box per album back on the UI
 * thread, each carrying its AlbumInfo as DataContext. Confirming copies the choices onto
 * MyChannel, hands it to m_host.SetChannelData and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DigitalFrame.StructureDefine;
using DigitalFrame.PluginInterface;
using System.Threading;
using System.Windows.Threading;


namespace FlickrPlugin
{
    /// <summary>
    /// General_Modify.xaml 的互動邏輯
    /// </summary>
    public partial class General_Modify : Window
    {
        #region 宣告
        private DFPluginHost myHost;
        private DFPlugin myPlugin;

        /// <summary>
        /// Only fills the fixed localized texts here; anything that depends on the channel waits
        /// for Loaded, since the channel is usually assigned after construction.
        /// </summary>
        public General_Modify()
        {
            InitializeComponent();

            #region 加載語言
            this.Title = Properties.Resources.String_ModifyChannel_Channel_Source;
            textTitle.Text = Properties.Resources.String_ModifyChannel_Title;
            textSourceTitle.Text = Properties.Resources.String_ModifyChannel_Channel_Source_Title;
            textSource.Text = Properties.Resources.String_ModifyChannel_Channel_Source;
            textCategoryTitle.Text = Properties.Resources.String_Subcription_Type;
            textCategory.Text = Properties.Resources.String_Type_GeneralAccount;
            textIDTitle.Text = Properties.Resources.GeneralAccount_Modify_Account_Description;
            textChannelNameTitle.Text = Properties.Resources.String_Fill_ChannelName;

            textLoading.Text = Properties.Resources.String_ModifyChannel_Loading;
            bnDefaultChannelName.Content = Properties.Resources.Button_Default;
            bnDone.Content = Properties.Resources.Button_Confirm;
            bnCancel.Content = Properties.Resources.Button_Cancel;
            bnCancelLoading.Content = Properties.Resources.Button_Cancel;
            groupBoxChannels.Header = Properties.Resources.GroupBox_Album_Header;
            groupBoxPlayStyle.Header = Properties.Resources.GroupBox_PlayStyle_Header;
            rbSequence.Content = Properties.Resources.RadioButton_PlayStyle_Sequence;
            rbAlbumRandom.Content = Properties.Resources.RadioButton_PlayStyle_Random_By_Album;
            rb_PlayAll.Content = Properties.Resources.RadioButton_MyAccount_TextBlock_Albums_All;
            rb_PlaySelected.Content = Properties.Resources.RadioButton_MyAccount_TextBlock_Albums_Selected;
            #endregion

            this.Loaded += new RoutedEventHandler(General_Modify_Loaded);
        }

        /// <summary>
        /// Shows the current name and account at once, then leaves the slow album fetch to a worker
        /// thread so the window can paint its loading panel meanwhile.
        /// </summary>
        void General_Modify_Loaded(object sender, RoutedEventArgs e)
        {
            
            // Appends to the localized title already placed there by the constructor, so the
            // heading reads as that text followed by the channel name.
            textTitle.Text += MyChannel.Name;
            textChannelName.Text = MyChannel.Name;
            textID.Text = MyChannel.Account;

            ThreadStart threadStart = new ThreadStart(
                delegate()
                {
                    ListAlbum(MyChannel);
                }
            );
            checkAccountThread = new System.Threading.Thread(threadStart);
            // A background thread does not keep the process alive, so closing the application
            // while Flickr is still answering does not hang on this fetch.
            checkAccountThread.IsBackground = true;
            checkAccountThread.Start();
        }

        public DFPluginHost m_host
        {
            get { return myHost; }
            set { myHost = value; }
        }

        public DFPlugin m_plugin
        {
            get { return myPlugin; }
            set { myPlugin = value; }
        }

        #region MyChannel
        private ChannelInfo _channel;

        public ChannelInfo MyChannel
        {
            get { return _channel; }
            set { _channel = value; }
        }
        #endregion

        #endregion

        public void SetChannelInfo(ChannelInfo channel)
        {
            MyChannel = channel;
        }

        /// <summary>
        /// Holds the worker started in General_Modify_Loaded.
        /// </summary>
        Thread checkAccountThread;

        /// <summary>
        /// Runs on the worker thread. It asks the plugin for albums using a fresh ChannelInfo
        /// carrying only the account, password and fixed Flickr general-account settings, then
        /// queues all control updates to the UI thread.
        /// </summary>
        private void ListAlbum(ChannelInfo channel)
        {
            ChannelInfo c = new ChannelInfo();
            c.Account = channel.Account;
            c.Password = channel.Password;
            c.AlbumMode = ALBUMMODE.GENERALACCOUNT;
            c.Resource = PhotoResource.Flickr;
            c.Source = "Flickr";
            

            // Blocks this worker thread, not the UI, until the plugin returns the collection.
            AlbumInfoCollection albumCollection = m_plugin.RetrieveAlbumList(c);
            
            #region 設定頁面初始值
            
            // WPF controls may only be touched from the thread that created them, so every change
            // below goes through the window's Dispatcher.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new ThreadStart(
                    delegate()
                    {
                        List<string> selectedAlbumId = channel.AlbumId;

                        // Any other PlayStyle value leaves both radio buttons as the XAML set
                        // them.
                        switch (channel.PlayStyle)
                        {
                            case PLAYSTYLE.SEQUENCE:
                                rbSequence.IsChecked = true;
                                break;
                            case PLAYSTYLE.RANDOM:
                                rbAlbumRandom.IsChecked = true;
                                break;
                        }
                                                
                        int countChecked = 0;

                        foreach (AlbumInfo a in albumCollection)
                        {
                            CheckBox t = new CheckBox();
                            t.Content = a.Title;
                            t.Margin = new Thickness(2, 1, 0, 1);
                            t.Content = a.Title;
                            t.FocusVisualStyle = null;
                            // Keeps the AlbumInfo on the check box so bnDoneClick can read the
                            // album's account, id and password back from it.
                            t.DataContext = a;

                            // Example: if the channel's AlbumId holds "a1" and "a3" and Flickr
                            // returns a1, a2 and a3, only the a1 and a3 boxes start checked.
                            if (selectedAlbumId.Contains(a.Id))
                            {
                                t.IsChecked = true;
                                countChecked++;
                            }
                            else
                            {
                                t.IsChecked = false;
                            }

                            listbox_Albums.Items.Add(t);
                        }

                        rb_PlayAll.IsChecked = channel.PlayAll;
                        rb_PlaySelected.IsChecked = !channel.PlayAll;
                        // The list can only be edited in play-selected mode; the radio button
                        // handlers at the end of the class keep this in step afterwards.
                        listbox_Albums.IsEnabled = !channel.PlayAll;
                        spLoading.Visibility = Visibility.Hidden;
                    }
                )
            );
            #endregion
        }

        #region 視窗及按鈕相關事件

        /// <summary>
        /// DragMove only works while the left button is held, which this preview mouse-down event
        /// guarantees.
        /// </summary>
        private void Header_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            //拖動視窗
            this.DragMove();
        }

        private void OnButtonCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion

        #region 頁面事件

        private void OnDefaultButtonClick(object sender, RoutedEventArgs e)
        {
            // Example: for account "bob" the name becomes "bob" followed by the localized
            // default-name suffix.
            textChannelName.Text = MyChannel.Account + Properties.Resources.GeneralAccount_String_Default_ChannelName;
        }

        /// <summary>
        /// Rejects an empty name. Otherwise it writes the form back onto MyChannel, hands it to the
        /// host and closes.
        /// </summary>
        private void bnDoneClick(object sender, RoutedEventArgs e)
        {
            if (textChannelName.Text.Length == 0)
            {
                string title = Properties.Resources.String_MessageBox_ChannelName_Caption;
                MessageBox.Show(title);
            }
            else
            {
                ChannelInfo channel = MyChannel;

                // The album lists are rebuilt only in play-selected mode; in play-all mode the
                // lists already on the channel are left as they were.
                if (rb_PlaySelected.IsChecked == true)
                {
                    List<string> AlbumAccount = new List<string>();
                    List<string> AlbumId = new List<string>();
                    List<string> AlbumPwd = new List<string>();

                    // The three lists stay index-aligned, one entry per checked album in list
                    // order. A null password is stored as an empty string so the lists stay
                    // aligned: two checked albums, the second without a password, give AlbumPwd of
                    // the first password and "".
                    for (int i = 0; i < listbox_Albums.Items.Count; i++)
                    {
                        CheckBox c = listbox_Albums.Items[i] as CheckBox;
                        if (c.IsChecked == true)
                        {
                            AlbumInfo album = c.DataContext as AlbumInfo;
                            AlbumAccount.Add(album.Account);
                            AlbumId.Add(album.Id);
                            if (album.Password != null)
                            {
                                AlbumPwd.Add(album.Password);
                            }
                            else
                            {
                                AlbumPwd.Add(String.Empty);
                            }
                        }
                    }

                    // Returns before anything is written to the channel, so the window stays open
                    // and the channel is unchanged.
                    if (AlbumAccount.Count == 0)
                    {
                        string title = Properties.Resources.String_MessageBox_Setting_Album_Empty;
                        MessageBox.Show(title);
                        return;
                    }
                    channel.AlbumAccount = AlbumAccount;
                    channel.AlbumId = AlbumId;
                    channel.AlbumPwd = AlbumPwd;
                }

                channel.Name = textChannelName.Text;
                channel.Source = "Flickr";

                // If neither style button is checked, the channel keeps its previous PlayStyle.
                if (rbSequence.IsChecked == true)
                {
                    channel.PlayStyle = PLAYSTYLE.SEQUENCE;
                }
                if (rbAlbumRandom.IsChecked == true)
                {
                    channel.PlayStyle = PLAYSTYLE.RANDOM;
                }
                // IsChecked is a nullable bool; a null state leaves PlayAll unchanged.
                if (rb_PlayAll.IsChecked != null)
                {
                    channel.PlayAll = rb_PlayAll.IsChecked.Value;
                }

                m_host.SetChannelData(m_plugin, channel);

                Close();
            }
        }

        #endregion

        private void rb_PlaySelected_Checked(object sender, RoutedEventArgs e)
        {
            listbox_Albums.IsEnabled = true;
        }

        /// <summary>
        /// Together with the Checked handler, this enables the album list only while play-selected
        /// is chosen.
        /// </summary>
        private void rb_PlaySelected_Unchecked(object sender, RoutedEventArgs e)
        {
            listbox_Albums.IsEnabled = false;
        }

    }
}
