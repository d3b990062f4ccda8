/*
 * Handles the final login step. The authorize button asks the plugin to start authentication. Next
 * builds a fresh Facebook channel in my-album mode and runs checkValid on a background thread.
 * That thread fetches the session, validates it and loads the logged-in user and the friends'
 * info. It then goes back to the UI thread through the Dispatcher, where it either navigates on or
 * shows the login-failure dialog. Tag must be the MainWindow and m_plugin a PlugIn.
 */
using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using Facebook.User;
using System.Diagnostics;
using System.Windows.Threading;
using System.Security.Cryptography;
namespace Facebook
{
    /// <summary>
    /// my_login_3.xaml 的互動邏輯
    /// </summary>
    public partial class My_Login_3 : UserControl
    {

        private DFPlugin myPlugin = null;
        private ChannelInfo channel;
        /// <summary>
        /// Runs as a background thread, so it does not keep the process alive when the window
        /// closes.
        /// </summary>
        private Thread checkAccountThread;
        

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
        public ChannelInfo myChannel
        {
            get
            {
                return channel;
            }
            set
            {
                channel = value;
            }
        }
        

        public delegate void MyAccountDelegate();

        public My_Login_3()
        {
            InitializeComponent();
            bnNext.Content = Properties.Resources.Button_Next;
            bnCancel.Content = Properties.Resources.Button_Cancel;
            Loaded += new RoutedEventHandler(My_Login_Loaded);
        }

        private void My_Login_Loaded(object sender, RoutedEventArgs e)
        {
            textHeader.Text = Properties.Resources.MyAccount_String_Login_Header_Granted;
            textDescription.Text = Properties.Resources.MyAccount_String_Login_Description_Granted;
            textDescription_2.Text = Properties.Resources.MyAccount_String_Login_Description_Granted_2;
            bnFacebookAuthorize.Content = Properties.Resources.Button_Facebook_Authorize_Granted;
            gridGotoWebPageText.Visibility = Visibility.Hidden;
            progressbar.Visibility = Visibility.Hidden;
            textFacebook_1.Text = Properties.Resources.MyAccount_String_WithoutFacebookAccount_Description;
            textFacebook_2.Text = Properties.Resources.MyAccount_String_WithoutFacebookAccount_GotoFacebook;
        }

        

        private void OnButtonPreviousClick(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Tag).MyFriends_PreviousTo_MyLogin();
        }
        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Tag).Close();
        }

        /// <summary>
        /// Opens the Facebook home page for users without an account; if the launch fails, the
        /// error is ignored.
        /// </summary>
        private void textFacebook_2_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("http://www.facebook.com/");
            }
            catch (Exception ex)
            {
                return;
            }
        }

        /// <summary>
        /// Enables Next and hides both the authorize button and the web-page hint, then hands
        /// authentication to the plugin.
        /// </summary>
        private void OnButtonFacebookAuthorize(object sender, RoutedEventArgs e)
        {
            bnNext.IsEnabled = true;
            bnFacebookAuthorize.Visibility = Visibility.Collapsed;
            gridGotoWebPageText.Visibility = Visibility.Hidden;
            (myPlugin as PlugIn).startAuthenticate();
        }

        private void OnButtonNextClick(object sender, RoutedEventArgs e)
        {
            // Shows the progress bar and disables Next so a second check cannot start while one is
            // running. On the invalid-session path, initUI turns them back.
            progressbar.IsIndeterminate = true;
            progressbar.Visibility = Visibility.Visible;
            bnNext.IsEnabled = false;
            // A new channel is made on every click. Its CustomizedData starts as an empty
            // Hashtable that checkValid fills with logged_uid and then session_key.
            channel = new ChannelInfo();
            Hashtable hashTable = new Hashtable();
            channel.Resource = PhotoResource.FACEBOOK;
            channel.Source = "FACEBOOK";
            channel.AlbumMode = ALBUMMODE.MYALBUM;
            channel.CustomizedData = hashTable;
            channel.PlayAll = true;
            ThreadStart ts = delegate()
            {
                checkValid();
            };
            checkAccountThread = new Thread(ts);
            checkAccountThread.IsBackground = true;
            checkAccountThread.Start();
        }

        /// <summary>
        /// Runs on the worker thread, so it touches plugin and channel data only. All control and
        /// window work is posted to the Dispatcher.
        /// </summary>
        private void checkValid()
        {
            (myPlugin as PlugIn).GetSession();
            int result=(myPlugin as PlugIn).UserLoginValidate();
            switch(result){
                case ((int)PlugIn.checkSign.valid):
                    // logged_uid is added here on the worker thread, while session_key is added
                    // later inside the Dispatcher callback.
                    string loggedUid = (myPlugin as PlugIn).GetLoggedUid();
                    channel.CustomizedData.Add("logged_uid", loggedUid);
                    UserList loggedUsers = (myPlugin as PlugIn).GetUsersInfo(loggedUid);
                    // The first user in the reply to GetUsersInfo for the logged-in uid is taken
                    // as that user's own info.
                    UserList.user logged_user_info = loggedUsers.users[0];
                    ArrayList friendList = (myPlugin as PlugIn).GetFriendList();
                    UserList friendsInfo = null;
                    // If GetFriendList returns null, friendsInfo stays null and is passed on to
                    // the next page as null.
                    if (friendList != null)
                    {
                        friendsInfo = (myPlugin as PlugIn).GetUsersInfo(friendList);
                    }
                    this.Dispatcher.BeginInvoke(
                        System.Windows.Threading.DispatcherPriority.Normal,
                        new ThreadStart(delegate()
                        {
                            channel.CustomizedData.Add("session_key", (myPlugin as PlugIn).Sessionkey);
                            // Permission "1" goes straight to the friends page. Any other value
                            // goes back to the permission step, carrying the same channel and user
                            // data.
                            if ((myPlugin as PlugIn).UsrEnablePermission() == "1")
                                {
                                    ((MainWindow)Tag).MyLogin_NextTo_MyFriends(channel, logged_user_info, friendsInfo);
                                }
                                else
                                {
                                    ((MainWindow)Tag).MyLogin_NextTo_MyLogin2(channel, logged_user_info, friendsInfo);
                                }
                            }
                        ));
                        break;
                // For an invalid session key, the UI is reset first so Next works again after the
                // failure dialog closes.
                case ((int)PlugIn.checkSign.API_EC_INVALID_SESSION_KEY):
                        this.Dispatcher.BeginInvoke(
                        System.Windows.Threading.DispatcherPriority.Normal,
                        new ThreadStart(delegate()
                            {
                                initUI();
                                // The failure dialog is modal and centred on the MainWindow;
                                // closing it can start authentication again through the plugin.
                                var win = new My_login_fail()
                                {
                                    m_plugin = m_plugin,
                                    Owner=(MainWindow)Tag,
                                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                                };
                                win.ShowDialog();
                             }
                        ));
                        break;
                    }
            
        }
        
        /// <summary>
        /// Puts the page back in its idle state, with Next enabled as the default button and the
        /// progress bar collapsed and no longer animating.
        /// </summary>
        private void initUI()
        {
            bnNext.IsEnabled = true;
            bnNext.IsDefault = true;
            progressbar.IsIndeterminate = false;
            progressbar.Visibility = Visibility.Collapsed;
        }
        
    }
}
