/*
 * Handles the permission step of the login. The authorize button opens the OAuth authorize page in
 * the browser and enables Next. Next then asks the plugin whether permission was granted, which is
 * the case when UsrEnablePermission returns "1". The ismodify flag chooses between two hosts: when
 * it is set, Tag is a MyAccount_Modify whose albums are refreshed, and otherwise Tag is the
 * MainWindow, which moves on to step three. If permission is missing in either mode, a modal
 * permission-failure window is shown and the user stays on this page.
 */
using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;
using System;
using System.Windows;
using System.Windows.Controls;
using Facebook.User;
using System.Diagnostics;
namespace Facebook
{
    /// <summary>
    /// my_login_2.xaml 的互動邏輯
    /// </summary>
    public partial class My_Login_2 : UserControl
    {

        /// <summary>
        /// The host, plugin and channel are set by whoever creates this control. m_plugin must be a
        /// PlugIn, because every permission check casts it to that type.
        /// </summary>
        private DFPluginHost myHost = null;

        private DFPlugin myPlugin = null;

        private ChannelInfo _channel;
        /// <summary>
        /// Set to true when an existing account is being edited. It decides which type
        /// OnButtonNextClick casts Tag to.
        /// </summary>
        public Boolean ismodify = false;  //是否為修改帳戶

       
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

        public ChannelInfo m_channel
        {
            get
            {
                return _channel;
            }
            set
            {
                _channel = value;
            }
        }


        public My_Login_2()
        {
            InitializeComponent();
            bnFacebookAuthorize.Content = Properties.Resources.Button_Flickr_Authorize_2;
            bnNext.Content = Properties.Resources.Button_Next;
            bnCancel.Content = Properties.Resources.Button_Cancel;
            Loaded += new RoutedEventHandler(My_Login_Loaded);
        }

        private void My_Login_Loaded(object sender, RoutedEventArgs e)
        {
            bnFacebookAuthorize.Visibility = Visibility.Visible;
            progressbar.Visibility = Visibility.Hidden;
            textHeader.Text = Properties.Resources.MyAccount_String_Login_Header_2;
            textDescription.Text = Properties.Resources.MyAccount_String_Login_Description_21;
            textDescription_2.Text = textDescription_2.Text= Properties.Resources.MyAccount_String_Login_Description_Granted_2;

        }

        private void OnButtonPreviousClick(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Tag).MyFriends_PreviousTo_MyLogin();
        }
        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Tag).Close();
        }

        private void OnButtonFacebookAuthorize(object sender, RoutedEventArgs e)
        {
            // Next is enabled and the authorize button hidden before the browser is launched, so
            // Next stays usable even if the launch fails.
            bnNext.IsEnabled = true;
            bnFacebookAuthorize.Visibility = Visibility.Hidden;
            try
            {
                // Asks for the user_photos, friends_photos and offline_access scopes, all in a
                // popup display.
                string url =
                    "https://graph.facebook.com/oauth/authorize?client_id=YOUR_APP_ID" +
                    "&redirect_uri=http://login.facebook.com/desktopapp.php?api_key=YOUR_API_KEY" +
                    "&display=popup" +
                    "&scope=user_photos,friends_photos,offline_access";

                Process.Start(url);
            }
            catch (Exception ex)
            {
                return;
            }
        }
        
        private void OnButtonNextClick(object sender, RoutedEventArgs e)
        {
            if (ismodify) //是否為修改帳號
            {
                if ((myPlugin as PlugIn).UsrEnablePermission() == "1")
                {

                    // The dialog's Tag is this page and it receives the channel being edited.
                    MyAccount_AuthorInValid win2 = new MyAccount_AuthorInValid()
                    {
                        m_plugin = m_plugin,
                        Tag = this,
                        Channel = _channel,
                    };
                    win2.textSubject.Text = Properties.Resources.MyAccount_Authorized_InValid_Modify_Caption;
                    win2.textDescription.Text = Properties.Resources.MyAccount_Authorized_InValid_Modify_Message;
                    // ShowDialog blocks until the dialog closes. Only after that is ListAlbum
                    // called on the MyAccount_Modify in Tag, so the album list reloads after the
                    // user has seen the message.
                    win2.ShowDialog();
                    ((MyAccount_Modify)Tag).ListAlbum(_channel);

                }
                else
                {
                    // In modify mode Tag is not a MainWindow, so the owner is taken from the
                    // visual tree with Window.GetWindow.
                    var win2 = new My_login_fail_permission()
                    {
                        m_plugin = m_plugin,
                        Owner = Window.GetWindow(this),
                        WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                    };
                    win2.ShowDialog();
                }

            } //是否為修改帳號
            else
            {
                // In a new setup, a granted permission flags a third-time login on the MainWindow
                // before it moves to login step three.
                if ((myPlugin as PlugIn).UsrEnablePermission() == "1")
                {
                    ((MainWindow)Tag).Is_3rd_time_login = true;
                    ((MainWindow)Tag).MyLogin2_NextTo_MyLogin3();
                }
                else
                {
                    var win2 = new My_login_fail_permission()
                    {
                        m_plugin = m_plugin,
                        Owner = (MainWindow)Tag,
                        WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                    };
                    win2.ShowDialog();
                }
            }
        }


       
    }
}
