/*
 * Collects a Picasa account email and password and verifies them on a worker thread; when they are
 * valid, it fetches the account's album list before moving the wizard on. Next builds a MYALBUM
 * ChannelInfo in the shared channel field, disables Next, shows the waiting grid and starts a
 * background thread. That thread calls the plugin's CheckValid and, on success, RetrieveAlbumList,
 * then passes the results to the hosting MainWindow in Tag through the Dispatcher. A login or
 * connection failure resets the controls and shows a message. m_plugin and Tag must be set before
 * Next is clicked.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;

namespace PicasaPlugin
{
    public partial class My_Login : UserControl
    {
        /// <summary>
        /// These codes are compared with CheckValid's result; for any other value no UI update is
        /// queued, so the page stays in its waiting state.
        /// </summary>
        private const int CheckResultValid = 33024;
        private const int CheckResultConnectFail = 33026;
        private const int CheckResultLoginFail = 33030;

        private DFPlugin myPlugin;
        private ChannelInfo channel;
        /// <summary>
        /// Kept so that Previous can abort a check or album fetch that is still running.
        /// </summary>
        private Thread checkAccountThread;

        public DFPlugin m_plugin
        {
            get { return myPlugin; }
            set { myPlugin = value; }
        }

        public My_Login()
        {
            InitializeComponent();
            text_LoginDescribe.Text = Properties.Resources.MyAccount_String_Login_Description;
            text_NoPicasaAlbum.Text = Properties.Resources.MyAccount_String_Without_Picasa_Account;
            text_GotoPicasa.Text = Properties.Resources.MyAccount_String_Without_Picasa_Account_Goto;
            textEmailTitle.Text = Properties.Resources.MyAccount_String_Email_Title;
            textPasswordTitle.Text = Properties.Resources.MyAccount_String_Password_Title;
            bnCancel.Content = Properties.Resources.Button_Cancel;
            bnPrevious.Content = Properties.Resources.Button_Previous;
            buttonNext.Content = Properties.Resources.Button_Next;
            this.Loaded += new RoutedEventHandler(My_Login_Loaded);
        }

        private void My_Login_Loaded(object sender, RoutedEventArgs e)
        {
            initUI();
        }

        private void textGotoPicasa_MouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            // Launches a fixed address through Process.Start; any exception from the launch is
            // swallowed, so the page stays as it is.
            try
            {
                Process.Start("http://picasaweb.google.com/");
            }
            catch (Exception)
            {
            }
        }

        private void OnButtonPreviousClick(object sender, RoutedEventArgs e)
        {
            // Aborting here also stops an album fetch in progress, so the worker does not go on to
            // advance the wizard after the user has gone back.
            if (checkAccountThread != null)
            {
                checkAccountThread.Abort();
                checkAccountThread = null;
            }
            ((MainWindow)this.Tag).Previous_toInit();
        }

        private void OnButtonNextClick(object sender, RoutedEventArgs e)
        {
            // A missing email or password shows the login-failure message, with an information
            // icon, and the plugin is never called.
            if (textAccountEmail.Text.Length == 0 || textAccountPassword.Password.Length == 0)
            {
                string caption = Properties.Resources.MyAccount_MessageBox_LoginFail_Caption;
                string message = Properties.Resources.MyAccount_MessageBox_LoginFail_Message;
                MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // Next stays disabled until initUI runs after a failure, so this button never starts a
            // second check while one is running.
            buttonNext.IsEnabled = false;
            gridWaiting.Visibility = Visibility.Visible;
            channel = new ChannelInfo();
            channel.Resource = PhotoResource.Picasa;
            channel.Source = "Picasa";
            // Unlike the keyword page, no AlbumClass is set here; the account and password go in
            // the channel to both CheckValid and RetrieveAlbumList.
            channel.AlbumMode = ALBUMMODE.MYALBUM;
            channel.Account = textAccountEmail.Text;
            channel.Password = textAccountPassword.Password;
            checkAccountThread = new Thread(new ThreadStart(() => checkAccount()));
            checkAccountThread.IsBackground = true;
            checkAccountThread.Start();
        }

        private void checkAccount()
        {
            // This runs on the worker thread, so both blocking plugin calls stay off the UI
            // thread; controls are touched only inside Dispatcher callbacks.
            int result = (m_plugin as PlugIn).CheckValid(channel);
            switch (result)
            {
                case CheckResultValid:
                    {
                        // The album list is fetched on the worker before the hand-off, so
                        // MyAccount_NextSetting receives the channel and its albums together.
                        AlbumInfoCollection albumCollection = m_plugin.RetrieveAlbumList(channel);
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                        {
                            ((MainWindow)this.Tag).MyAccount_NextSetting(channel, albumCollection);
                        }));
                        break;
                    }
                case CheckResultLoginFail:
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                    {
                        // A rejected login clears only the password; the email is kept, so the
                        // user just has to retype the password.
                        textAccountPassword.Password = null;
                        initUI();
                        string caption = Properties.Resources.MyAccount_MessageBox_LoginFail_Caption;
                        string message = Properties.Resources.MyAccount_MessageBox_LoginFail_Message;
                        MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }));
                    break;
                case CheckResultConnectFail:
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                    {
                        // Both fields are kept after a connection failure, so the same credentials
                        // can be sent again unchanged.
                        initUI();
                        string caption = Properties.Resources.String_MessageBox_Connect_Fail_Caption;
                        string message = Properties.Resources.String_MessageBox_Connect_Fail_Message;
                        MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }));
                    break;
            }
        }

        /// <summary>
        /// One reset serves both load and every failure: it re-enables Next as the default button
        /// so Enter submits, hides the waiting overlay and focuses the email box.
        /// </summary>
        private void initUI()
        {
            buttonNext.IsEnabled = true;
            buttonNext.IsDefault = true;
            gridWaiting.Visibility = Visibility.Collapsed;
            textAccountEmail.Focus();
        }

        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            ((MainWindow)this.Tag).Close();
        }

        public delegate void MyAccountDelegate();
    }
}
