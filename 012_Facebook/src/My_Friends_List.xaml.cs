/*
 * Lets the user pick whose albums to use: their own, through rb_Mine, or one friend from a
 * name-sorted radio list that setUserList builds and inserts into MainStackPanel. On Next, the
 * chosen user's uid is written to the shared channel as both Account and ChannelURL. The plugin,
 * which must be a PlugIn, then fetches the album list on a background thread, and the result is
 * posted back to the UI thread for MainWindow.MyFriends_NextTo_MySetting. The MainWindow in Tag
 * drives all page changes, and m_channel and m_plugin must be set before Next is pressed.
 */
namespace Facebook
{
    using DigitalFrame.PluginInterface;
    using DigitalFrame.StructureDefine;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Threading;

    public partial class My_Friends_List : UserControl
    {
        /// <summary>
        /// Has no initializer, so it stays null until m_channel is assigned; Next writes into it
        /// directly.
        /// </summary>
        private DigitalFrame.StructureDefine.ChannelInfo _channel;
        private GroupBox group_friends = new GroupBox();
        private DFPluginHost myHost;
        private DFPlugin myPlugin;
        /// <summary>
        /// Holds only the most recently started worker; earlier ones are neither tracked nor
        /// joined.
        /// </summary>
        private Thread processThread;
        private StackPanel stackpanel_friends = new StackPanel();
        private ListBox listbox_friends = new ListBox();

        public My_Friends_List()
        {
            this.InitializeComponent();
            this.group_friends.FontSize = 12.0;
            this.group_friends.FontFamily = new FontFamily("Arial");
            this.group_friends.Header = Facebook.Properties.Resources.Friend_album;
            this.textPlz.Text = Facebook.Properties.Resources.Please_select_album;
            this.bnCancel.Content = Facebook.Properties.Resources.Button_Cancel;
            this.bnNext.Content = Facebook.Properties.Resources.Button_Next;
        }

        private void initUI()
        {
        }

        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            ((MainWindow) base.Tag).Close();
        }

        private void OnButtonNextClick(object sender, RoutedEventArgs e)
        {
            bool? isChecked = this.rb_Mine.IsChecked;
            if (isChecked.HasValue && this.rb_Mine.IsChecked.Value)
            {
                Facebook.User.UserList.user dataContext = this.rb_Mine.DataContext as Facebook.User.UserList.user;
                this._channel.Account = dataContext.uid;
                this._channel.ChannelURL = dataContext.uid;
                string name = dataContext.name;
                // Runs on the worker thread; name is copied into a local first, so the closure
                // carries the chosen user's name.
                ThreadStart start = delegate {
                    AlbumInfoCollection collection = (this.m_plugin as PlugIn).RetrieveAlbumList(this.m_channel);
                    // MainWindow belongs to the UI thread, so the navigation call is queued
                    // through the Dispatcher; true marks the albums as the user's own.
                    base.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() => ((MainWindow) base.Tag).MyFriends_NextTo_MySetting(this.m_channel, name, collection, true)));
                };
                this.processThread = new Thread(start);
                // A background thread does not keep the process alive if the window closes while
                // the album request is still running.
                this.processThread.IsBackground = true;
                this.processThread.Start();
            }
            // Every radio button here shares the group Friends with rb_Mine, so when rb_Mine is
            // checked none of these is, and this loop starts no second worker.
            for (int i = 0; i < this.listbox_friends.Items.Count; i++)
            {
                RadioButton button = this.listbox_friends.Items[i] as RadioButton;
                if (button.IsChecked.Value)
                {
                    Facebook.User.UserList.user userInfo = button.DataContext as Facebook.User.UserList.user;
                    this._channel.Account = userInfo.uid;
                    this._channel.ChannelURL = userInfo.uid;
                    string userName = userInfo.name;
                    ThreadStart start2 = delegate {
                        AlbumInfoCollection collection = (this.m_plugin as PlugIn).RetrieveAlbumList(this._channel);
                        // Same hand-off as for the user's own albums, but false marks them as a
                        // friend's.
                        base.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() => ((MainWindow) base.Tag).MyFriends_NextTo_MySetting(this._channel, userName, collection, false)));
                    };
                    this.processThread = new Thread(start2);
                    this.processThread.IsBackground = true;
                    this.processThread.Start();
                    // Stops at the first checked friend, so at most one fetch starts from this
                    // loop.
                    return;
                }
            }
        }

        private void OnButtonPreviousClick(object sender, RoutedEventArgs e)
        {
            // Outside new-account mode, Is_Last decides whether Back returns to the category page
            // or to login; in new-account mode it always returns to login.
            if (!((MainWindow) base.Tag).Is_NewAccount_Mode)
            {
                if (((MainWindow) base.Tag).Is_Last)
                {
                    ((MainWindow) base.Tag).MyLogin_PreviousTo_Category();
                }
                else
                {
                    ((MainWindow) base.Tag).MyFriends_PreviousTo_MyLogin();
                }
            }
            else
            {
                ((MainWindow) base.Tag).MyFriends_PreviousTo_MyLogin();
            }
        }

        /// <summary>
        /// Must run once per instance: it adds the list box and group box to panels, and a second
        /// call would add elements that already have a parent.
        /// </summary>
        public void setUserList(Facebook.User.UserList.user myInfo, Facebook.User.UserList friendsInfo)
        {
            this.stackpanel_friends.Orientation = Orientation.Vertical;
            this.listbox_friends.Height = 100.0;
            this.listbox_friends.BorderBrush = new SolidColorBrush(Color.FromRgb(0xff, 0xff, 0xff));
            if (friendsInfo != null)
            {
                int length = friendsInfo.users.Length;
                string[] strArray = new string[length];
                for (int i = 0; i < length; i++)
                {
                    strArray[i] = friendsInfo.users[i].name;
                }
                // Names are sorted, then for each sorted name every user is scanned for a match,
                // so buttons appear in sorted order. Example: users Cara, Ann and Bob give buttons
                // Ann, Bob and Cara, each with its user object as DataContext for Next to read uid
                // and name from.
                Array.Sort<string>(strArray);
                for (int j = 0; j < length; j++)
                {
                    for (int k = 0; k < length; k++)
                    {
                        if (strArray[j] == friendsInfo.users[k].name)
                        {
                            RadioButton button = new RadioButton();
                            button.Content = friendsInfo.users[k].name;
                            // A null FocusVisualStyle hides the dashed focus rectangle around the
                            // button.
                            button.FocusVisualStyle = null;
                            button.GroupName = "Friends";
                            button.DataContext = friendsInfo.users[k];
                            button.Margin = new Thickness(0.0, 2.0, 0.0, 3.0);
                            this.listbox_friends.Items.Add(button);
                        }
                    }
                }
            }
            this.rb_Mine.Content = myInfo.name + Facebook.Properties.Resources.String_My_Album;
            this.rb_Mine.DataContext = myInfo;
            this.rb_Mine.FocusVisualStyle = null;
            this.rb_Mine.GroupName = "Friends";
            this.rb_Mine.Margin = new Thickness(0.0, 0.0, 0.0, 14.0);
            // rb_Mine starts checked, so pressing Next without a choice loads the user's own
            // albums.
            this.rb_Mine.IsChecked = true;
            this.stackpanel_friends.Children.Add(this.listbox_friends);
            this.stackpanel_friends.Margin = new Thickness(0.0, 5.0, 0.0, 0.0);
            this.group_friends.Content = this.stackpanel_friends;
            ((MainWindow) base.Tag).Height = 300.0;
            // Index 2 places the friend group at a fixed position among the children defined in
            // XAML, and the window is made 300 high to fit it.
            this.MainStackPanel.Children.Insert(2, this.group_friends);
            this.MainStackPanel.UpdateLayout();
        }

        public DigitalFrame.StructureDefine.ChannelInfo m_channel
        {
            get
            {
                return this._channel;
            }
            set
            {
                this._channel = value;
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
    }
}
