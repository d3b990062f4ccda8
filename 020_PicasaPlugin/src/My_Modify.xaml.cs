/*
 * Lets the user edit an existing account channel: on load it fills the labels from localized
 * resources, shows a loading panel and starts a background thread that checks the stored
 * credentials through the plugin. Based on the result, that thread hands work back to the UI
 * thread to fill the album lists and play options from the channel's saved settings, ask for a
 * login again, or report a connection failure. On confirm, the chosen play mode, selected albums
 * and name are written into the channel info and passed to the host. m_host, m_plugin (as a
 * PlugIn) and MyChannel must be set before the window loads, because Loaded and the later handlers
 * read them without checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Threading;

using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;


namespace PicasaPlugin
{
    /// <summary>
    /// 一般修改帳號頻道的 Window
    /// </summary>
    public partial class My_Modify : Window
    {
        /// <summary>
        /// Worker started in Loaded that runs ListAlbum, so the credential check does not block the
        /// window while it runs.
        /// </summary>
        private Thread checkAccountThread;
        /// <summary>
        /// Set by the Closed handler and read by the login-failure callback so that no dialog is
        /// opened for a window that has already closed; both run on the UI thread.
        /// </summary>
        private bool windowClosed;

        private DFPluginHost myHost;
        private DFPlugin myPlugin;
        DigitalFrame.StructureDefine.ChannelInfo _channel;


        /// <summary>
        /// 建構子
        /// </summary>
        public My_Modify()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(My_Modify_Loaded);
            // Only raises the flag; a check that is still running is not stopped, so its queued
            // callbacks can still run after closing.
            this.Closed += delegate { windowClosed = true; };
        }

        /// <summary>
        /// Loaded Event!
        /// 
        /// 初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void My_Modify_Loaded(object sender, RoutedEventArgs e)
        {
            #region ## 顯示語系 ##
            #region ## window title ##
            this.Title = Properties.Resources.String_Plugin_Name;
            #endregion

            #region ## button ##
            bnCancel.Content = Properties.Resources.Button_Cancel;
            bnDefault.Content = Properties.Resources.Button_Default;
            bnDone.Content = Properties.Resources.Button_Confirm;
            bnLoadingCancel.Content = Properties.Resources.Button_Cancel;
            #endregion

            #region ## string ##
            textChannelNameDescription.Text = Properties.Resources.String_Fill_Channel_Name;
            textSourceDescription.Text = Properties.Resources.String_Modify_Source_Description;
            textSource.Text = Properties.Resources.String_Modify_Source;
            textTypeDescription.Text = Properties.Resources.String_Subcribe_Type;
            textType.Text = Properties.Resources.String_Type_MyAccount;
            textAccountDescription.Text = Properties.Resources.MyAccount_Modify_Account_Description;


            // The heading shows the channel's current name, read from MyChannel before any edit.
            textTitle.Text = Properties.Resources.String_Modify_Window_Title + MyChannel.Name;

            text_AllPublicAlbums.Text = Properties.Resources.MyAccount_CheckBox_Album_Public + " : ";
            text_AllPrivateAlbums.Text = Properties.Resources.MyAccount_CheckBox_Album_Private + " : ";

            groupboxAlbum.Header = Properties.Resources.GroupBox_Album_Header;
            groupboxPlayStyle.Header = Properties.Resources.GroupBox_PlayStyle_Header;
            
            rb_PlayRandom_byAlbum.Content = Properties.Resources.RadioButton_PlayStyle_RandomByAlbum;
            rb_PlaySequence.Content = Properties.Resources.RadioButton_PlayStyle_Sequence;
            
            rb_PlayAll.Content = Properties.Resources.RadioButton_MyAccount_TextBlock_Albums_All;
            rb_PlaySelected.Content = Properties.Resources.RadioButton_MyAccount_TextBlock_Albums_Selected;


            textLoading.Text = Properties.Resources.String_Modify_Loading;
            #endregion
            #endregion

            textAccount.Text = MyChannel.Account;
            textChannelName.Text = MyChannel.Name;
            // The loading panel stays visible until ListAllOriginalSettings hides it at its end.
            spLoading.Visibility = System.Windows.Visibility.Visible;
            checkAccountThread = new Thread(delegate() { ListAlbum(MyChannel); });
            // A background thread does not keep the process alive once the foreground threads have
            // ended.
            checkAccountThread.IsBackground = true;
            checkAccountThread.Start();
        }

        #region ## 插件 properties ##
        /// <summary>
        /// 插件主機
        /// </summary>
        public DigitalFrame.PluginInterface.DFPluginHost m_host
        {
            get { return myHost; }
            set { myHost = value; }
        }

        /// <summary>
        /// 插件
        /// </summary>
        public DigitalFrame.PluginInterface.DFPlugin m_plugin
        {
            get { return myPlugin; }
            set { myPlugin = value; }
        }
        #endregion


        #region ## 其他 properties ##
        /// <summary>
        /// 此視窗正在修改的頻道
        /// </summary>
        public DigitalFrame.StructureDefine.ChannelInfo MyChannel
        {
            get { return _channel; }
            set { _channel = value; }
        }
        #endregion


        //#################################################################


        /// <summary>
        /// 列出帳號中的所有相簿
        /// 
        /// (Thread)
        /// </summary>
        /// <param name="ch"></param>
        void ListAlbum(DigitalFrame.StructureDefine.ChannelInfo ch)
        {
            // The check uses a fresh ChannelInfo that carries only the stored account and password
            // plus fixed album mode, resource and source values, so nothing typed on screen takes
            // part in it.
            DigitalFrame.StructureDefine.ChannelInfo test_ch = new DigitalFrame.StructureDefine.ChannelInfo();

            test_ch.Account = ch.Account;
            test_ch.Password = ch.Password;
            test_ch.AlbumMode = DigitalFrame.StructureDefine.ALBUMMODE.MYALBUM;
            test_ch.Resource = DigitalFrame.StructureDefine.PhotoResource.Picasa;
            test_ch.Source = "Picasa";

            // CheckValid returns an int, so each case casts a PicasaErrorCode value to int to
            // compare.
            int result = (m_plugin as PlugIn).CheckValid(test_ch);
            switch (result)
            {
                case (int)PicasaErrorCode.ALBUMCORRECT:
                    // UI elements may only be touched on the thread that owns them, so every
                    // result that changes the window is queued onto the Dispatcher instead of
                    // running here.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart)delegate()
                    {
                        ListAllOriginalSettings();
                    });
                    break;
                case (int)PicasaErrorCode.AUTHFAIL:
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart)delegate()
                    {
                        // If the user closed the window while the check was running, the dialog is
                        // skipped rather than being given a closed owner.
                        if (windowClosed)
                        {
                            return;
                        }
                        My_LoginFail loginFailDialog = new My_LoginFail();
                        loginFailDialog.Owner = this;
                        loginFailDialog.m_plugin = this.m_plugin;
                        loginFailDialog.setInformation(ch);
                        loginFailDialog.Tag = this;
                        // ShowDialog returns a nullable bool; a false result closes this window as
                        // well, and a true one goes on to load the album list.
                        if (!(bool)loginFailDialog.ShowDialog())
                        {
                            this.Close();
                        }
                        else
                        {
                            ListAllOriginalSettings();
                        }
                    });
                    break;
                // No UI work is queued for this result, so the window stays on its loading panel.
                case (int)PicasaErrorCode.NOTFOUND:
                    break;
                case (int)PicasaErrorCode.CONNECTFAIL:
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart)delegate()
                    {
                        string captiontext = Properties.Resources.String_MessageBox_Connect_Fail_Caption;
                        string messagetext = Properties.Resources.String_MessageBox_Connect_Fail_Message;
                        MessageBox.Show(messagetext, captiontext, MessageBoxButton.OK, MessageBoxImage.Error);
                    });
                    break;
            }
        }

        /// <summary>
        /// 列出所有原設定值
        /// </summary>
        void ListAllOriginalSettings()
        {
            #region ## 設定為原本數值 ##
            // Builds the same credential-only probe as ListAlbum and asks the plugin for every
            // album of the account; this runs on the UI thread.
            DigitalFrame.StructureDefine.ChannelInfo test_ch = new DigitalFrame.StructureDefine.ChannelInfo();
            test_ch.Account = MyChannel.Account;
            test_ch.Password = MyChannel.Password;
            test_ch.AlbumMode = DigitalFrame.StructureDefine.ALBUMMODE.MYALBUM;
            test_ch.Resource = DigitalFrame.StructureDefine.PhotoResource.Picasa;
            test_ch.Source = "Picasa";
            AlbumInfoCollection result = m_plugin.RetrieveAlbumList(test_ch);

            #region ## 把帳戶下所有相簿列出來 ##
            DigitalFrame.StructureDefine.ChannelInfo ch_info = MyChannel;
            List<string> acc = ch_info.AlbumAccount;
            List<string> id = ch_info.AlbumId;
            DigitalFrame.StructureDefine.PLAYSTYLE playstyle = ch_info.PlayStyle;

            //play style
            switch (playstyle)
            {
                // A play style other than these two leaves both radio buttons as they were.
                case DigitalFrame.StructureDefine.PLAYSTYLE.SEQUENCE:
                    rb_PlaySequence.IsChecked = true;
                    break;
                case DigitalFrame.StructureDefine.PLAYSTYLE.RANDOM:
                    rb_PlayRandom_byAlbum.IsChecked = true;
                    break;
                default:
                    break;
            }

            //album list
            foreach (DigitalFrame.StructureDefine.AlbumInfo item in result)
            {
                CheckBox box = new CheckBox();
                box.Margin = new Thickness(2, 1, 0, 1);
                box.Content = item.Title;
                box.DataContext = item;
                // Restores earlier choices by matching album ids: with saved AlbumId {"a1","a3"}
                // and albums a1, a2, a3 returned, only the boxes for a1 and a3 start checked.
                box.IsChecked = id.Contains(item.Id);
                // Albums are split between two list boxes by IsPublic; each box keeps its
                // AlbumInfo in DataContext so OnButtonDoneClick can read it back.
                if (item.IsPublic)
                {
                    listbox_PublicAlbums.Items.Add(box);
                }
                else
                {
                    listbox_PrivateAlbums.Items.Add(box);
                }
            }

            rb_PlayAll.IsChecked = MyChannel.PlayAll;
            // Exactly one of the two radio buttons is checked, from the saved PlayAll value.
            rb_PlaySelected.IsChecked = !MyChannel.PlayAll;
            border_AlbumList.IsEnabled = !MyChannel.PlayAll; //不知道為什麼用binding會失敗，只好出此下策....
            #endregion
            #endregion

            spLoading.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Click Event!
        /// 
        /// [button] default click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnDefaultButtonClick(object sender, RoutedEventArgs e)
        {
            // The suggested name is the account followed by a localized suffix, e.g. account "amy"
            // gives "amy" plus that suffix text.
            textChannelName.Text = MyChannel.Account + Properties.Resources.MyAccount_String_Default_Channel_Name;
        }

        /// <summary>
        /// MouseLeftButtonDown Event!
        /// 
        /// [title bar] 
        /// 
        /// drag "this" window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Header_PreviewMouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            // DragMove needs the left mouse button to be down, which this
            // PreviewMouseLeftButtonDown handler guarantees.
            DragMove();
        }

        /// <summary>
        /// Click Event!
        /// 
        /// [button] confirm button click event!
        /// 
        /// confirm information & save
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnButtonDoneClick(object sender, RoutedEventArgs e)
        {
            //未填頻道名稱
            if (textChannelName.Text.Length == 0)
            {
                string captiontext = Properties.Resources.String_MessageBox_ChannelName_Caption;
                string messagetext = Properties.Resources.String_MessageBox_ChannelName_Message;
                MessageBox.Show(messagetext, captiontext, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                DigitalFrame.StructureDefine.ChannelInfo ch_info = MyChannel;

                //先弄好相簿資料
                if (rb_PlayAll.IsChecked == true)
                {
                    // When all albums are played, the album account, id and password lists keep
                    // whatever values they had before.
                    ch_info.PlayAll = true;
                }
                else
                {
                    ch_info.PlayAll = false;

                    // Three parallel lists: index i in each describes the same album, e.g. a
                    // checked public a1 and a checked private a3 give AlbumId ["a1","a3"] and the
                    // matching accounts and passwords at the same positions.
                    List<string> acc = new List<string>();
                    List<string> id = new List<string>();
                    List<string> pwd = new List<string>();

                    //for public album
                    for (int i = 0; i < listbox_PublicAlbums.Items.Count; i++)
                    {
                        CheckBox checkbox = listbox_PublicAlbums.Items[i] as CheckBox;
                        if (checkbox.IsChecked == true)
                        {
                            DigitalFrame.StructureDefine.AlbumInfo info = checkbox.DataContext as DigitalFrame.StructureDefine.AlbumInfo;
                            acc.Add(info.Account);
                            id.Add(info.Id);
                            pwd.Add(info.Password);
                        }
                    }

                    //for private album
                    for (int i = 0; i < listbox_PrivateAlbums.Items.Count; i++)
                    {
                        CheckBox checkbox = listbox_PrivateAlbums.Items[i] as CheckBox;
                        if (checkbox.IsChecked == true)
                        {
                            DigitalFrame.StructureDefine.AlbumInfo info = checkbox.DataContext as DigitalFrame.StructureDefine.AlbumInfo;
                            acc.Add(info.Account);
                            id.Add(info.Id);
                            pwd.Add(info.Password);
                        }
                    }

                    // Nothing was checked in either list; the user is told so and the method
                    // returns without saving or closing.
                    if (acc.Count == 0)
                    {
                        string messagetext = Properties.Resources.String_MessageBox_Empty_Album;
                        MessageBox.Show(messagetext);
                        return;
                    }
                    ch_info.AlbumAccount = acc;
                    ch_info.AlbumId = id;
                    ch_info.AlbumPwd = pwd;
                }

                //再設定其他資料
                if ((bool)rb_PlaySequence.IsChecked)
                {
                    ch_info.PlayStyle = DigitalFrame.StructureDefine.PLAYSTYLE.SEQUENCE;
                }
                else if ((bool)rb_PlayRandom_byAlbum.IsChecked)
                {
                    ch_info.PlayStyle = DigitalFrame.StructureDefine.PLAYSTYLE.RANDOM;
                }

                // The channel URL is rebuilt from a fixed web-album address plus the stored
                // account name.
                ch_info.ChannelURL = "http://picasaweb.google.com/" + ch_info.Account;
                ch_info.Name = textChannelName.Text;
                // Sets PlayAll again from the same radio button, matching the value chosen above.
                ch_info.PlayAll = rb_PlayAll.IsChecked.Value;
                // The updated channel info goes to the host together with this plugin before the
                // window closes.
                m_host.SetChannelData(this.m_plugin, ch_info);
                this.Close();
            }
        }

        /// <summary>
        /// Click Event!
        /// 
        /// [button] cancel button click event!
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Together with the Unchecked handler below, this keeps the album list usable only while
        /// "play selected" is chosen; ListAllOriginalSettings sets the starting state.
        /// </summary>
        private void rb_PlaySelected_Checked(object sender, RoutedEventArgs e)
        {
            this.border_AlbumList.IsEnabled = true;
        }

        private void rb_PlaySelected_UnChecked(object sender, RoutedEventArgs e)
        {
            this.border_AlbumList.IsEnabled = false;
        }
    }
}
