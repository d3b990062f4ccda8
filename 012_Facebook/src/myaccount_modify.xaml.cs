/*
 * Edits an existing photo channel. The window shows its account and name, checks the stored
 * session and permission on a background thread, and then either lists the albums as checkboxes or
 * shows a re-authorization dialog. ListAlbum turns those checks into a code that selects
 * ListAllOriginalSettings or one of two dialogs. Every UI change from the worker goes through the
 * Dispatcher. MyChannel and m_plugin, which must be a PlugIn, have to be set before the window
 * loads. bnDoneClick writes the edited channel back through m_host and records a minimal
 * PlugIn.lastChannel.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using DigitalFrame.StructureDefine;
using System.Collections;
using System.Windows.Threading;

namespace Facebook
{
    public partial class MyAccount_Modify : Window
    {
        #region members

        private DigitalFrame.PluginInterface.DFPluginHost myHost;
        private DigitalFrame.PluginInterface.DFPlugin myPlugin;

        private ChannelInfo _channel;
        private Thread checkAccountThread = null;
        /// <summary>
        /// Set by the Closed handler. The queued dialog callbacks check it so that no dialog opens
        /// over a window that is already gone.
        /// </summary>
        private bool windowClosed;
        /// <summary>
        /// These hold the authorization dialog that is currently shown, if any. When either is
        /// non-null, a later ListAlbum run takes its re-check branch and closes that dialog first.
        /// </summary>
        private MyAccount_AuthorInValid invalidWindow = null;
        private MyAccount_OfflineValid invalidWindowO = null;
        /// <summary>
        /// Becomes true once a run hits the permission "0" path, code 33026. A later uid-mismatch
        /// run copies it into off.
        /// </summary>
        bool offnext=false;
        /// <summary>
        /// Chooses which caption and message the MyAccount_AuthorInValid dialog shows.
        /// </summary>
        bool off;
        #endregion

        #region properties
        /// <summary>
        /// Gets or sets the host.
        /// </summary>
        /// <value>The host.</value>
        public DigitalFrame.PluginInterface.DFPluginHost m_host
        {
            get { return myHost; }
            set { myHost = value; }
        }
        /// <summary>
        /// Gets or sets the plugin.
        /// </summary>
        /// <value>The plugin.</value>
        public DigitalFrame.PluginInterface.DFPlugin m_plugin
        {
            get { return myPlugin; }
            set { myPlugin = value; }
        }

        /// <summary>
        /// Gets or sets my channel.
        /// </summary>
        /// <value>My channel.</value>
        public ChannelInfo MyChannel
        {
            get { return _channel; }
            set { _channel = value; }
        }
        #endregion

        #region constructor
        /// <summary>
        /// The last session key seen. It is kept across ListAlbum runs so it can be put back into
        /// the plugin when GetSession yields an empty key.
        /// </summary>
        private String sessionkey = "";
        public MyAccount_Modify()
        {
            InitializeComponent();
            // The Closed event can fire while callbacks from the worker thread are still queued,
            // so the flag is set here for them to test.
            this.Closed += delegate { windowClosed = true; };
            
            this.Title = Properties.Resources.String_ModifyChannel_Channel_Source;
            textSourceTitle.Text = Properties.Resources.String_ModifyChannel_Channel_Source_Title;
            textSource.Text = Properties.Resources.String_ModifyChannel_Channel_Source;
            textCategoryTitle.Text = Properties.Resources.String_Subcription_Type;
			textIDTitle.Text = Properties.Resources.MyAccount_String_Account_Description;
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

            // The header is filled on Loaded because it reads MyChannel, which the caller assigns
            // after construction.
            Loaded += new RoutedEventHandler(MyAccount_Modify_Loaded);
        }

        /// <summary>
        /// Handles the Loaded event of the MyAccount_Modify control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void MyAccount_Modify_Loaded(object sender, RoutedEventArgs e)
        {
            // MyChannel must be non-null and its CustomizedData must hold "AlbumUserName", or
            // these lines throw when the window loads.
            textTitle.Text = Properties.Resources.String_ModifyChannel_Title + MyChannel.Name;
            textID.Text = MyChannel.CustomizedData["AlbumUserName"].ToString();
            textChannelName.Text = MyChannel.Name;

            // The loading panel is hidden only by ListAllOriginalSettings. After a dialog path, or
            // after an unhandled code, it stays visible.
            spLoading.Visibility = Visibility.Visible;

            // ListAlbum makes plugin calls that can block, so it runs on a background thread.
            // IsBackground keeps that thread from holding the process open after exit.
            ThreadStart logMeIn = delegate
            {
                ListAlbum(this.MyChannel);
            };
            checkAccountThread = new Thread(logMeIn);
            checkAccountThread.IsBackground = true;
            checkAccountThread.Start();            
        }
        #endregion

        /// <summary>
        /// Stores the channel and labels its type. The SubType entry's ToString must equal exactly
        /// "True" to show the my-account label; any other value, "False" included, shows the
        /// general label. The method touches textCategory, so it must run on the UI thread.
        /// </summary>
        public void SetChannelInfo(ChannelInfo channel)
        {
            MyChannel = channel;
             Console.WriteLine("2AFAFAFAFAFAFAFAFAF " + channel.CustomizedData["SubType"].ToString());
            if (channel.CustomizedData["SubType"].ToString() == "True")
            {
                textCategory.Text = Properties.Resources.String_Type_MyAccount;
            }
            else
            {
                textCategory.Text = Properties.Resources.String_Type_GeneralAccount;
            }
        }

        #region ListAlbum

        /// <summary>
        /// Works out a result code and acts on it. On a first run with no dialog open, the
        /// channel's session_key is loaded into the plugin and validated. A permission of "0" then
        /// yields 33026, "1" yields 33024 whatever the validation said, and any other value keeps
        /// UserLoginValidate's code. A run with a dialog still recorded re-reads the session
        /// instead and compares the logged uid.
        /// </summary>
        public void ListAlbum(ChannelInfo ch)
        {

            int errCode = 0;
           
            // This branch is taken when a dialog from an earlier run is still recorded, so the
            // check is being repeated.
            if (invalidWindow != null || invalidWindowO != null)
            {
                if (invalidWindow != null)
                {
                    // Setting DialogResult to true closes that modal dialog and makes its
                    // ShowDialog return true, so its callback below does not close this window.
                    invalidWindow.DialogResult = true;
                    invalidWindow = null;
                }
                if (invalidWindowO != null)
                {
                    invalidWindowO.DialogResult = true;
                    invalidWindowO = null;
                }
                (m_plugin as PlugIn).GetSession();
                // If GetSession produced no key, the saved key is put back but kept only while the
                // permission check returns "0". Otherwise the plugin's key is cleared. A non-empty
                // key is saved for later runs.
                if ((m_plugin as PlugIn).Sessionkey == "")
                {
                    (m_plugin as PlugIn).Sessionkey = sessionkey;
                    if ((m_plugin as PlugIn).UsrEnablePermission() == "0")
                        (m_plugin as PlugIn).Sessionkey = sessionkey;
                    else
                        (m_plugin as PlugIn).Sessionkey = "";
                }
                else
                    sessionkey = (m_plugin as PlugIn).Sessionkey;

                // A logged-in uid that differs from the channel's "logged_uid" means a different
                // account is signed in. That gives 33030, and off repeats whatever offnext holds.
                if ((m_plugin as PlugIn).GetLoggedUid() != ch.CustomizedData["logged_uid"].ToString())
                {
                    errCode = 33030;
                    off = false;
                    if (offnext) off = true;
                }
                else if ((m_plugin as PlugIn).UsrEnablePermission() == "0")
                {
                    errCode = 33026;
                    offnext = true;
                }
                else if ((m_plugin as PlugIn).UsrEnablePermission() == "1")
                {
                    // The current key is written into the channel's CustomizedData, so a later
                    // save through bnDoneClick stores it.
                    ch.CustomizedData["session_key"] = (m_plugin as PlugIn).Sessionkey;
                    (m_plugin as PlugIn).Sessionkey = (m_plugin as PlugIn).Sessionkey;
                    errCode = (m_plugin as PlugIn).UserLoginValidate();
                }
                
            }
            else
            {
                (m_plugin as PlugIn).Sessionkey = ch.CustomizedData["session_key"].ToString();
                sessionkey = ch.CustomizedData["session_key"].ToString();
                errCode = (m_plugin as PlugIn).UserLoginValidate();
               
                if ((m_plugin as PlugIn).UsrEnablePermission() == "0")
                {
                    errCode = 33026;
                    offnext = true;
                }
                else if ((m_plugin as PlugIn).UsrEnablePermission() == "1")
                {
                    // Permission "1" forces 33024 here, even when UserLoginValidate returned some
                    // other code.
                    errCode = 33024;
                }
            }


            // Only the three codes below act. Any other code leaves the window showing its loading
            // panel.
            switch (errCode)
            {
                case 33024:
                    {              
                        ListAllOriginalSettings();
                    }
                    break;
				case 33030:
                    {
                        // ListAlbum runs on the worker thread, so the dialog is created on the UI
                        // thread through BeginInvoke.
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, 
                            (ThreadStart)delegate
                            {
                                if (windowClosed)
                                {
                                    return;
                                }
                                // Any earlier dialog of this kind is closed before a new one
                                // replaces it.
                                if (invalidWindow != null)
                                {
                                    invalidWindow.DialogResult = true;
                                    invalidWindow = null;

                                }
                                MyAccount_AuthorInValid win =
                                    new MyAccount_AuthorInValid();
                                 win.textTitle = textTitle;
                                 win.Owner = this;
                                 win.m_plugin = m_plugin;                                
                                 win.Tag = this;
                                 win.Channel = ch;
                                 // When off is true, the dialog shows the message used after
                                 // permission was granted. Otherwise it shows the modify caption
                                 // and message.
                                 if (off)
                                 {
                                     win.checkoffline = off;
                                     win.textSubject.Text = Properties.Resources.MyAccount_Authorized_InValid_Message;
                                     win.textDescription.Text = Properties.Resources.MyAccount_String_Login_Description_Granted;
                                 }
                                 else
                                 {
                                     win.checkoffline = off;
                                     win.textSubject.Text = Properties.Resources.MyAccount_Authorized_InValid_Modify_Caption;
                                     win.textDescription.Text = Properties.Resources.MyAccount_Authorized_InValid_Modify_Message;
                                 }
                                 invalidWindow = win;
                                 // ShowDialog blocks inside this callback. Only an explicit false
                                 // result closes this window; true or null keeps it open.
                                 bool? dr = win.ShowDialog();
                                 if (dr.HasValue && !dr.Value)
                                 {
                                     this.Close();
                                 }
                            
                            }
                        );
                              
                    }
                    break;
				case 33026:
                    {
                        // The offline-permission dialog is shown the same way, tracked in
                        // invalidWindowO, and has no message choice.
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                          (ThreadStart)delegate
                          {
                              if (windowClosed)
                              {
                                  return;
                              }
                              if (invalidWindowO != null)
                              {
                                  invalidWindowO.DialogResult = true;
                                  invalidWindowO = null;
                              }
                              MyAccount_OfflineValid winO =
                                  new MyAccount_OfflineValid();
                              winO.textTitle = textTitle;
                              winO.Owner = this;
                              winO.m_plugin = m_plugin;

                              winO.Tag = this;
                              winO.Channel = ch;
                              invalidWindowO = winO;
                              bool? dr = winO.ShowDialog();
                              if (dr.HasValue && !dr.Value)
                              {
                                  this.Close();
                              }

                          }
                      );
                    }
                    break;               
            }
        }        
        #endregion


        /// <summary>
        /// Fetches the album list and fills the form. It is called from ListAlbum, so
        /// RetrieveAlbumList runs on the worker thread and only the UI filling goes through the
        /// Dispatcher.
        /// </summary>
        private void ListAllOriginalSettings()
        {
            // The query channel forces my-album mode and play-all for the lookup. It shares
            // MyChannel's CustomizedData Hashtable by reference rather than copying it.
            ChannelInfo c = new ChannelInfo();
            c.Account = MyChannel.Account;
            c.Password = MyChannel.Password;
            c.AlbumMode = DigitalFrame.StructureDefine.ALBUMMODE.MYALBUM;
            c.Resource = DigitalFrame.StructureDefine.PhotoResource.FACEBOOK;
            c.Source = "Facebook";
            c.PlayAll = true;
            c.CustomizedData = MyChannel.CustomizedData;
            AlbumInfoCollection albumCollection = m_plugin.RetrieveAlbumList(c);
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                (ThreadStart)delegate()
                {      
                    ChannelInfo ch = MyChannel;
                    List<string> _list_account = ch.AlbumAccount;
                    List<string> _list_id = ch.AlbumId;
                    // Any play style other than the two handled leaves both radio buttons as the
                    // markup set them.
                    switch (ch.PlayStyle)
                    {
                        case PLAYSTYLE.SEQUENCE:                          
                            rbSequence.IsChecked = true;
                            break;
                        case PLAYSTYLE.RANDOM:                           
                            rbAlbumRandom.IsChecked = true;
                            break;
                        default:                           
                            break;
                    }                   
                    int checkedAlbumCount = 0;
                    // Each album becomes a checkbox whose DataContext holds its AlbumInfo, which
                    // bnDoneClick reads back. For example, with AlbumId ["a","c"] and albums a, b
                    // and c, boxes a and c start checked.
                    foreach (AlbumInfo albumInfo in albumCollection)
                    {
                        CheckBox checkBox = new CheckBox();
                        checkBox.Margin = new Thickness(2, 1, 0, 1);
                        checkBox.Content = albumInfo.Title;
                        checkBox.DataContext = albumInfo;
                        if (_list_id.Contains(albumInfo.Id))
                        {
                            checkBox.IsChecked = true;
                            checkedAlbumCount++;
                        }
                        else
                        {
                            checkBox.IsChecked = false;
                        }
                        listbox_Albums.Items.Add(checkBox);
                    }

                    Console.WriteLine("list  " + ch.PlayAll.ToString());
                    // With PlayAll true, the "all" button is checked and the album list is
                    // disabled. With PlayAll false, the list is enabled for picking.
                    rb_PlayAll.IsChecked = ch.PlayAll;
                    rb_PlaySelected.IsChecked = !ch.PlayAll;
                    listbox_Albums.IsEnabled = !ch.PlayAll;


                    spLoading.Visibility = Visibility.Hidden;
                }
            );          
        }

        #region

        /// <summary>
        /// Handles the Click event of the bnDone control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void bnDoneClick(object sender, RoutedEventArgs e)
        {
            // An empty channel name stops the save with a message box, and nothing is written.
            if (textChannelName.Text.Length == 0)
            {
                string strCaption = Properties.Resources.String_MessageBox_ChannelName_Caption;
                string strMessage = Properties.Resources.String_MessageBox_ChannelName_Message;
                MessageBox.Show(strMessage, strCaption, MessageBoxButton.OK, MessageBoxImage.Question);
                return;
            }

            ChannelInfo channel = null;
            Hashtable customizedData = null;
            if (MyChannel != null)
            {
                channel = MyChannel;
            }
            else
            {
                channel = new ChannelInfo();
            }

            if (MyChannel != null)
            {
                customizedData = MyChannel.CustomizedData;
            }
            else
            {
                customizedData = new Hashtable();
            }


            // The album lists are rebuilt only in selected mode. In play-all mode the channel
            // keeps its previous AlbumAccount, AlbumId and AlbumPwd.
            if (rb_PlaySelected.IsChecked == true)
            {
                List<string> _list_account = new List<string>();
                List<string> _list_id = new List<string>();
                List<string> _list_password = new List<string>();               

                for (int index = 0; index < listbox_Albums.Items.Count; ++index)
                {
                    CheckBox checkbox = listbox_Albums.Items[index] as CheckBox;
                    if (checkbox.IsChecked == true)
                    {
                        AlbumInfo albumInfo = checkbox.DataContext as AlbumInfo;                   
                        _list_account.Add(albumInfo.Title);
                        _list_id.Add(albumInfo.Id);
                        // A null album password is stored as an empty string, so the three lists
                        // stay aligned index by index.
                        if (albumInfo.Password != null)
                            _list_password.Add(albumInfo.Password);
                        else
                            _list_password.Add(string.Empty);                     
                        
                    }
                }              
                // Selected mode with no box checked shows a message and aborts before anything is
                // saved.
                if (_list_account.Count == 0)
                {
                     MessageBox.Show(Properties.Resources.String_MessageBox_Setting_Album_Empty);         
                     return;
                }
                channel.AlbumAccount = _list_account;
                channel.AlbumId = _list_id;
                channel.AlbumPwd = _list_password;
            }
           

            // If neither play-style button is checked, PlayStyle keeps its earlier value.
            if (rbSequence.IsChecked == true)
                channel.PlayStyle = PLAYSTYLE.SEQUENCE;
            if (rbAlbumRandom.IsChecked == true)
                channel.PlayStyle = PLAYSTYLE.RANDOM;

            channel.Name = textChannelName.Text;
            channel.CustomizedData = customizedData;
          
            if (rb_PlayAll.IsChecked.Value)
                channel.PlayAll = true;
            else
                channel.PlayAll = false;
            
            // The edited channel is handed to the host. In the normal case it is the same object
            // as MyChannel, so the edits also show through that property.
            m_host.SetChannelData(m_plugin, channel);

                // A separate minimal channel carrying only logged_uid and session_key is kept as
                // PlugIn.lastChannel, so later steps can reuse the login. A missing logged_uid
                // entry is stored as null.
                ChannelInfo tmp = new ChannelInfo();
                Hashtable tmpHash = new Hashtable();
                tmp.Resource = PhotoResource.FACEBOOK;
                tmp.Source = "FACEBOOK";
                tmp.AlbumMode = DigitalFrame.StructureDefine.ALBUMMODE.MYALBUM;
                tmp.CustomizedData = tmpHash;
                tmp.PlayAll = true;
                tmp.CustomizedData.Add("logged_uid", customizedData["logged_uid"]);
                tmp.CustomizedData.Add("session_key", channel.CustomizedData["session_key"]);
                PlugIn.lastChannel = tmp;

            this.Close();
        } 
        #endregion
        
        #region

        private void Header_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            this.DragMove();
        }
        
        private void OnButtonCloseClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        
        /// <summary>
        /// The default name is the account's "AlbumUserName" followed by the resource suffix, so it
        /// needs the same CustomizedData entry that loading does.
        /// </summary>
        private void bnDefaultChannelName_Click(object sender, RoutedEventArgs e)
        {
            textChannelName.Text = MyChannel.CustomizedData["AlbumUserName"].ToString() + Properties.Resources.MyAccount_String_Default_Channel_Name;
        }
        #endregion

        
        #region

        /// <summary>
        /// The album list can be used only while "play selected" is checked. This mirrors what
        /// ListAllOriginalSettings sets when the form loads.
        /// </summary>
        private void rb_PlaySelected_Checked(object sender, RoutedEventArgs e)
        {
            listbox_Albums.IsEnabled = true;
        }

        private void rb_PlaySelected_Unchecked(object sender, RoutedEventArgs e)
        {
            listbox_Albums.IsEnabled = false;
        }

        #endregion

       
    }       
}
