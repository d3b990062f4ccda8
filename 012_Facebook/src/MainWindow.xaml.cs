using System.Collections;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DigitalFrame.StructureDefine;
using DigitalFrame.PluginInterface;
using Facebook.User;

namespace Facebook
{
    /// <summary>
    /// The new-subscription wizard: hosts one page at a time in gridMainContent, each page with
    /// this window in Tag. Welcome (or Category when a last account is kept) → My_Login_3
    /// (→ My_Login_2 without the offline permission) → My_Friends_List → My_Setting →
    /// My_Setting_Final.
    /// </summary>
    public partial class MainWindow : Window
    {
        private DFPluginHost myHost = null;
        private DFPlugin myPlugin = null;

        private Welcome welcome = new Welcome();
        private Category category = new Category();
        private My_Logout my_logout = new My_Logout();
        private My_Login_3 my_login_3 = new My_Login_3();
        private My_Login_2 my_login_2 = new My_Login_2();
        private My_Friends_List my_friends_list;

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

        /// <summary>
        /// Set when the login page is reached again after the offline permission was granted.
        /// </summary>
        public bool Is_3rd_time_login { get; set; }
        /// <summary>
        /// The user chose a new account on the Category page.
        /// </summary>
        public bool Is_NewAccount_Mode { get; set; }
        /// <summary>
        /// The friends page was reached with the last account.
        /// </summary>
        public bool Is_Last { get; set; }

        public MainWindow()
        {
            InitializeComponent();

            welcome.Tag = this;
            category.Tag = this;
            my_logout.Tag = this;
            my_login_3.Tag = this;
            my_login_2.Tag = this;
            this.Loaded += new RoutedEventHandler(MainWindow_Loaded);
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.Title = Properties.Resources.TextBlock_MainTitle;
            this.textTitle.Text = Properties.Resources.TextBlock_MainTitle;
            if (PlugIn.lastChannel != null)
            {
                ShowPage(category);
            }
            else
            {
                ShowPage(welcome);
            }
        }

        private void ShowPage(UIElement page)
        {
            this.gridMainContent.Children.Clear();
            this.gridMainContent.Children.Add(page);
        }

        private void Header_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            this.DragMove();
        }

        private void OnButtonCloseClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The login page as for a first visit: Next waits for the authorization to start.
        /// </summary>
        private void ShowLogin()
        {
            my_login_3.m_plugin = m_plugin;
            my_login_3.bnFacebookAuthorize.Visibility = Visibility.Visible;
            my_login_3.bnNext.IsEnabled = false;
            ShowPage(my_login_3);
        }

        /// <summary>
        /// 0: sign in (Welcome); 1: the last account (Category), whose session and friends are
        /// read off the UI thread. Its session no longer valid, the login page is shown.
        /// </summary>
        public void SubcribeType(int index)
        {
            switch (index)
            {
                case 0:
                    Is_Last = false;
                    ShowLogin();
                    break;
                case 1:
                    Is_Last = true;
                    PlugIn plugin = m_plugin as PlugIn;
                    ChannelInfo channel = new ChannelInfo();
                    channel.Resource = PhotoResource.FACEBOOK;
                    channel.Source = "FACEBOOK";
                    channel.AlbumMode = ALBUMMODE.MYALBUM;
                    channel.PlayAll = true;
                    channel.CustomizedData = new Hashtable();
                    channel.CustomizedData.Add("logged_uid", PlugIn.lastChannel.CustomizedData["logged_uid"]);
                    channel.CustomizedData.Add("session_key", PlugIn.lastChannel.CustomizedData["session_key"]);
                    Thread load = new Thread(delegate()
                    {
                        plugin.Sessionkey = channel.CustomizedData["session_key"].ToString();
                        if (plugin.UserLoginValidate() != (int)PlugIn.checkSign.valid)
                        {
                            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(ShowLogin));
                            return;
                        }
                        UserList.user me = plugin.GetUsersInfo(channel.CustomizedData["logged_uid"].ToString()).users[0];
                        ArrayList friends = plugin.GetFriendList();
                        UserList friendsInfo = friends != null ? plugin.GetUsersInfo(friends) : null;
                        Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() => MyLogin_NextTo_MyFriends(channel, me, friendsInfo)));
                    });
                    load.IsBackground = true;
                    load.Start();
                    break;
            }
        }

        public void Category_NextTo_Logout()
        {
            Is_NewAccount_Mode = true;
            my_logout.m_plugin = m_plugin;
            ShowPage(my_logout);
        }

        public void NextTo_Welcome()
        {
            ShowPage(welcome);
        }

        public void MyLogin_NextTo_MyFriends(ChannelInfo channel, UserList.user me, UserList friends)
        {
            my_friends_list = new My_Friends_List();
            my_friends_list.Tag = this;
            my_friends_list.m_plugin = m_plugin;
            my_friends_list.m_host = m_host;
            my_friends_list.m_channel = channel;
            ShowPage(my_friends_list);
            my_friends_list.setUserList(me, friends);
        }

        public void MyLogin_NextTo_MyLogin2(ChannelInfo channel, UserList.user me, UserList friends)
        {
            my_login_2.m_plugin = m_plugin;
            my_login_2.m_host = m_host;
            my_login_2.m_channel = channel;
            ShowPage(my_login_2);
        }

        /// <summary>
        /// Back to the login page once the offline permission is granted: the authorization is
        /// done, so Next reads the session at once.
        /// </summary>
        public void MyLogin2_NextTo_MyLogin3()
        {
            my_login_3.bnNext.IsEnabled = true;
            ShowPage(my_login_3);
        }

        public void MyFriends_PreviousTo_MyLogin()
        {
            this.Height = 300;
            ShowLogin();
        }

        public void MyLogin_PreviousTo_Category()
        {
            this.Height = 300;
            ShowPage(category);
        }

        /// <summary>
        /// A new settings page per call, so album check boxes of an earlier visit do not pile up.
        /// </summary>
        public void MyFriends_NextTo_MySetting(ChannelInfo channel, string name, AlbumInfoCollection albums, bool isMine)
        {
            My_Setting my_setting = new My_Setting(isMine);
            my_setting.Tag = this;
            my_setting.m_host = m_host;
            my_setting.m_plugin = m_plugin;
            my_setting.UserId = channel.Account;
            my_setting.UserName = name;
            my_setting.MyChannel = channel;
            my_setting.setAlbumInformation(albums);
            ShowPage(my_setting);
        }

        public void MySetting_NextTo_MySettingFinal(ChannelInfo channel)
        {
            this.Height = 300;
            My_Setting_Final final = new My_Setting_Final();
            final.Tag = this;
            final.m_host = m_host;
            final.m_plugin = m_plugin;
            final.m_channel = channel;
            ShowPage(final);
        }

        public void MySetting_PreviousTo_MyFriends(ChannelInfo channel)
        {
            this.Height = 300;
            my_friends_list.m_channel = channel;
            ShowPage(my_friends_list);
        }

        /// <summary>
        /// Another channel from the same sign-in: the friends page with the channel the last one
        /// left (lastChannel).
        /// </summary>
        public void MySettingFinal_PreviousTo_MyFriends(ChannelInfo channel)
        {
            MySetting_PreviousTo_MyFriends(channel);
        }
    }
}
