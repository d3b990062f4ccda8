/*
 * Edits an existing Picasa general-account channel in a WPF window. When the window loads, it
 * fills in the localized labels and the channel's account and name, shows a loading panel, and
 * starts a background thread. That thread checks the account through the plugin and fetches its
 * album list. The results are marshalled back to the UI thread with the dispatcher, which builds
 * one check box per album. On Done, the chosen albums, name and play style are written into the
 * same ChannelInfo passed in through MyChannel and handed to the host with SetChannelData.
 * MyChannel and m_plugin must be set before the window loads, and m_host before Done is clicked.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DigitalFrame.StructureDefine;
using DigitalFrame.PluginInterface;
using DigitalFrame.GeneralFunction;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Input;

namespace PicasaPlugin
{
    public partial class General_Modify : System.Windows.Window
    {
        private DFPluginHost myHost;
        public DFPluginHost m_host
        {
            get { return myHost; }
            set { myHost = value; }
        }


        private DFPlugin myPlugin;
        public DFPlugin m_plugin
        {
            get { return myPlugin; }
            set { myPlugin = value; }
        }



        private ChannelInfo _channel;

        /// <summary>
        /// Channel being edited. It is read by the Loaded handler and by the worker thread, and it
        /// is modified in place on Done, so it must be assigned before the window is shown.
        /// </summary>
        public ChannelInfo MyChannel
        {
            get { return _channel; }
            set { _channel = value; }
        }


        /// <summary>
        /// Worker that runs ListAlbum. It is marked as a background thread, so an unfinished check
        /// does not keep the process alive.
        /// </summary>
        Thread checkAccountThread;

        #region constructor
         
        public General_Modify()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(General_Modify_Loaded);
        }
        #endregion

        /// <summary>
        /// Runs once the window has loaded. Labels and channel values are filled first and the
        /// loading panel is shown before the worker starts, so the panel is already visible while
        /// the check runs.
        /// </summary>
        void General_Modify_Loaded(object sender, RoutedEventArgs e)
        {

            #region Language

            this.Title = Properties.Resources.String_Plugin_Name;
            textSourceDescription.Text = Properties.Resources.String_Modify_Source_Description;
            textSource.Text = Properties.Resources.String_Modify_Source;
            textTypeDescription.Text = Properties.Resources.String_Subcribe_Type;
            textType.Text = Properties.Resources.String_Type_GeneralAccount;
            textAccountDescription.Text = Properties.Resources.String_Account_Description;
            textChannelNameDescription.Text = Properties.Resources.String_Fill_Channel_Name;
            bnCancel.Content = Properties.Resources.Button_Cancel;
            bnDefault.Content = Properties.Resources.Button_Default;
            bnDone.Content = Properties.Resources.Button_Confirm;

            bnLoadingCancel.Content = Properties.Resources.Button_Cancel;

            groupboxAlbum.Header = Properties.Resources.GroupBox_Album_Header;
            groupboxPlayStyle.Header = Properties.Resources.GroupBox_PlayStyle_Header;

            rb_Play_All.Content = Properties.Resources.RadioButton_MyAccount_TextBlock_Albums_All;
            rb_Play_Select.Content = Properties.Resources.RadioButton_MyAccount_TextBlock_Albums_Selected;

            rb_PlayRandom_byAlbum.Content = Properties.Resources.RadioButton_PlayStyle_RandomByAlbum;
            rb_PlaySequence.Content = Properties.Resources.RadioButton_PlayStyle_Sequence;

            #endregion

            textTitle.Text = Properties.Resources.String_Modify_Window_Title + MyChannel.Name;
            textAccount.Text = MyChannel.Account;
            textChannelName.Text = MyChannel.Name;

            spLoading.Visibility = Visibility.Visible;
            textLoading.Text = Properties.Resources.String_Modify_Loading;


            #region 検証に入ります

            
            // The lambda passes this.MyChannel, which the worker then reads off the UI thread.
            checkAccountThread = new Thread(new ThreadStart(() =>
                {
                    ListAlbum(this.MyChannel);
                }));
            checkAccountThread.IsBackground = true;
            checkAccountThread.Start();
            
            #endregion
               
        }

        /// <summary>
        /// Runs on the worker thread. It checks a fresh probe channel that carries only the
        /// account, album mode and resource, so the edited channel is never touched by the check.
        /// All control access happens inside Dispatcher.BeginInvoke callbacks.
        /// </summary>
        void ListAlbum(ChannelInfo ch)
        {
            ChannelInfo probeChannel = new ChannelInfo();
            probeChannel.AlbumMode = ALBUMMODE.GENERALACCOUNT;
            probeChannel.Resource = PhotoResource.Picasa;
            probeChannel.Account = ch.Account;

            // The plugin must be a PlugIn. If it is not, the as-cast yields null and the call
            // throws.
            int r = (this.m_plugin as PlugIn).CheckValid(probeChannel);

            // Only these two result codes are handled. Any other value schedules no UI update at
            // all.
            switch (r)
            {
                case 33024:


                    #region 検証成功の処理
                    // The album list is fetched here on the worker thread, before the dispatcher
                    // callback, so this network call does not block the UI thread.
                    AlbumInfoCollection albumCollection = this.m_plugin.RetrieveAlbumList(probeChannel);
                    // BeginInvoke queues the UI update without waiting, so the worker thread ends
                    // right after scheduling it.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
                    {
                        
                        // The album IDs saved in the channel decide which check boxes start out
                        // checked.
                        List<string> tempAlbumID = ch.AlbumId;

                        // A play style other than these two leaves both radio buttons as the XAML
                        // set them.
                        switch (ch.PlayStyle)
                        {
                            case PLAYSTYLE.SEQUENCE:
                                rb_PlaySequence.IsChecked = true;
                                break;
                            case PLAYSTYLE.RANDOM:
                                rb_PlayRandom_byAlbum.IsChecked = true;
                                break;
                        }

                        foreach (AlbumInfo item in albumCollection)
                        {
                            // Each check box keeps its AlbumInfo in DataContext, and
                            // OnButtonDoneClick reads it back from there.
                            CheckBox chk = new CheckBox();
                            chk.FocusVisualStyle = null;
                            chk.Margin = new Thickness(2, 1, 0, 1);
                            chk.Content = item.Title;
                            chk.DataContext = item;
                            chk.IsChecked = tempAlbumID.Contains(item.Id);
                            listbox_Ablums.Items.Add(chk);
                        }

                        // Setting these may also raise the rb_Play_Select Checked or Unchecked
                        // handlers. The list's enabled state is set directly as well, so it
                        // matches PlayAll either way.
                        rb_Play_All.IsChecked = ch.PlayAll;
                        rb_Play_Select.IsChecked = !ch.PlayAll;
                        listbox_Ablums.IsEnabled = !ch.PlayAll;

                        spLoading.Visibility = Visibility.Hidden;
                    }));

                    #endregion

                    break;
                case 33026:
                    #region 檢驗失敗
                    // On this code the loading panel is not hidden and no albums are listed.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
                    {
                        String captionStr = Properties.Resources.String_MessageBox_Connect_Fail_Caption;
                        String messageStr = Properties.Resources.String_MessageBox_Connect_Fail_Message;
                        MessageBox.Show(messageStr, captionStr, MessageBoxButton.OK, MessageBoxImage.Error);
                    }));
                    #endregion
                    break;
            }

        }



        #region 视窗事件处理

        /// <summary>
        /// Lets the borderless header drag the whole window.
        /// </summary>
        void Header_PreviewMouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Suggests a name made of the account plus a localized suffix. It only fills the text box
        /// and saves nothing.
        /// </summary>
        private void OnDefaultButtonClick(object sender, RoutedEventArgs e)
        {
            textChannelName.Text = this.MyChannel.Account + Properties.Resources.GeneralAccount_String_Default_ChannelName;
        }

        private void OnButtonDoneClick(object sender, RoutedEventArgs e)
        {

            // An empty name stops the save before any field of the channel is changed.
            if (textChannelName.Text.Length == 0)
            {
                String captionStr = Properties.Resources.String_MessageBox_ChannelName_Caption;
                String messageStr = Properties.Resources.String_MessageBox_ChannelName_Message;

                MessageBox.Show(messageStr, captionStr, MessageBoxButton.OK, MessageBoxImage.Information);
                
                return;
            }

            // channel refers to the same object as MyChannel, so every assignment below changes
            // the caller's ChannelInfo directly.
            ChannelInfo channel = this.MyChannel;


            if (rb_Play_All.IsChecked == true)
            {
                // In play-all mode the stored album lists are kept as they were.
                channel.PlayAll = true;
            }
            else
            {
                // These are three parallel lists: index i in each refers to the same checked
                // album. For example, the second checked box fills element 1 of all three.
                List<String> tAccounts = new List<string>();
                List<String> tAlbums = new List<string>();
                List<String> tPwds = new List<string>();

                for (int i = 0; i < listbox_Ablums.Items.Count; i++)
                {
                    CheckBox chk = listbox_Ablums.Items[i] as CheckBox;
                    if ((bool)chk.IsChecked)
                    {
                        AlbumInfo tempAlbumInfo = chk.DataContext as AlbumInfo;
                        tAccounts.Add(tempAlbumInfo.Account);
                        tAlbums.Add(tempAlbumInfo.Id);
                        tPwds.Add(tempAlbumInfo.Password);
                    }
                }

                // Nothing checked in select mode aborts before the channel is modified.
                if (tAlbums.Count == 0)
                {
                    String messageStr = Properties.Resources.String_MessageBox_Empty_Album;
                    MessageBox.Show(messageStr);
                    return;
                }

                channel.PlayAll = false;
                channel.AlbumAccount = tAccounts;
                channel.AlbumId = tAlbums;
                channel.AlbumPwd = tPwds;
            }

            // These fields are reset on every save. The URL is a fixed web base followed by the
            // account name, and the resource and source are fixed to Picasa.
            channel.ChannelURL = "http://picasaweb.google.com/" + channel.Account;
            channel.Name = textChannelName.Text;
            channel.Resource = PhotoResource.Picasa;
            channel.Source = "Picasa";

           

            // If neither radio button is checked, PlayStyle keeps its previous value.
            if ((bool)rb_PlaySequence.IsChecked)
            {
                channel.PlayStyle = PLAYSTYLE.SEQUENCE;
            }

            if ((bool)rb_PlayRandom_byAlbum.IsChecked)
            {
                channel.PlayStyle = PLAYSTYLE.RANDOM;
            }

            // The host receives the modified channel together with this plugin, and the window
            // closes only after that call returns.
            this.m_host.SetChannelData(this.m_plugin, channel);
             
            this.Close();
        }

        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Album choices can be edited only in select mode.
        /// </summary>
        private void rb_Play_Select_Checked(object sender, RoutedEventArgs e)
        {
            listbox_Ablums.IsEnabled = true;
        }

        private void rb_Play_Select_Unchecked(object sender, RoutedEventArgs e)
        {
            listbox_Ablums.IsEnabled = false;
        }
        #endregion
    }
}
