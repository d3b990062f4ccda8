/*
 * Drives the Flickr account login step of a channel setup wizard hosted in a MainWindow, which is
 * expected in the control's Tag. The user first triggers authorization through the plugin, then
 * presses Next. Next builds a fresh ChannelInfo and checks it on a background thread with the
 * plugin's CheckValid. The numeric result is handed back to the UI thread through the Dispatcher.
 * One code completes the channel and moves to the settings page with the album list, another opens
 * a failure dialog, and a third shows a warning message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;
using System.Collections;
using System.Threading;

namespace FlickrPlugin
{
    /// <summary>
    /// Interaction logic for My_Login.xaml
    /// </summary>
    public partial class My_Login : UserControl
    {
        public delegate void MyAccountDelegate();
        /// <summary>
        /// The handlers cast this to PlugIn with "as" and call it directly, so it has to hold that
        /// concrete type for authorization and validation to run.
        /// </summary>
        DFPlugin myPlugin;
        /// <summary>
        /// Rebuilt on each Next click and read by the background check, then completed on the UI
        /// thread before being passed to the settings page.
        /// </summary>
        private ChannelInfo channel = null;
        /// <summary>
        /// The worker is started by Next and marked as a background thread, so it does not keep the
        /// process alive on exit.
        /// </summary>
        private Thread checkAccountThread = null;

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

        //Local channel object use to transfer next step.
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

        public My_Login()
        {
            InitializeComponent();
            //Setting UI resource
            this.bnFlickrAuthorize.Content = FlickrPlugin.Properties.Resources.Button_Flickr_Authorize;
            this.bnPrevious.Content = FlickrPlugin.Properties.Resources.Button_Previous;
            this.bnNext.Content = FlickrPlugin.Properties.Resources.Button_Next;
            this.bnCancel.Content = FlickrPlugin.Properties.Resources.Button_Cancel;
            // Label texts are applied in Loaded, while button captions are set immediately in the
            // constructor.
            this.Loaded += new RoutedEventHandler(My_Login_Loaded);
        }
        private void My_Login_Loaded(object sender, RoutedEventArgs e)
        {
            this.textHeader.Text = FlickrPlugin.Properties.Resources.MyAccount_String_Login_Header;
            this.textDescription.Text = FlickrPlugin.Properties.Resources.MyAccount_String_Login_Description;
            this.textDescription_2.Text = FlickrPlugin.Properties.Resources.MyAccount_String_Login_Description2;
            this.textFlickr_1.Text = FlickrPlugin.Properties.Resources.MyAccount_String_WithoutFlickrAccount_Description;
            this.textFlickr_2.Text = FlickrPlugin.Properties.Resources.MyAccount_String_WithoutFlickrAccount_GotoFlickr;
            this.groupFlickrLogin.Header = FlickrPlugin.Properties.Resources.MyAccount_GroupBox_FlickrLogin;
        }


        /// <summary>
        /// Tag has to hold the owning MainWindow, because every navigation handler here casts it
        /// without a check.
        /// </summary>
        private void OnButtonPreviousClick(object sender, RoutedEventArgs e)
        {
            ((MainWindow)this.Tag).backToCategory();
        }

        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            ((MainWindow)this.Tag).Close();
        }

        /// <summary>
        /// Opens the Flickr site through the shell; any exception from starting the process is
        /// caught and ignored.
        /// </summary>
        private void textFlickr_2_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("http://www.flickr.com/");
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Switches the page into its second step by hiding the authorize button and the site link,
        /// swapping the description and enabling Next, then asks the plugin to start
        /// authentication.
        /// </summary>
        private void OnButtonFlickrAuthorize(object sender, RoutedEventArgs e)
        {
            this.bnNext.IsEnabled = true;
            bnFlickrAuthorize.Visibility = Visibility.Collapsed;
            gridGotoWebPageText.Visibility = Visibility.Hidden;
            textDescription_2.Text = FlickrPlugin.Properties.Resources.MyAccount_String_Login_Description_StepTwo;
            (this.m_plugin as PlugIn).startAuthenticate();
        }

        /// <summary>
        /// Puts the UI into a busy state and disables Next so a second check cannot start while one
        /// is running.
        /// </summary>
        private void OnButtonNextClick(object sender, RoutedEventArgs e)
        {
            this.progressbar.IsIndeterminate = true;
            this.progressbar.Visibility = Visibility.Visible;
            this.bnNext.IsEnabled = false;

            // A new Hashtable on each attempt means the keys added after a successful check never
            // collide with keys left from an earlier attempt.
            channel = new ChannelInfo();
            Hashtable hashtable = new Hashtable();

            channel.Resource = PhotoResource.Flickr;
            channel.Source = "Flickr";
            channel.AlbumMode = ALBUMMODE.MYALBUM;
            channel.CustomizedData = hashtable;

            //Thread - use to check Account that Isn't main thread.
            ThreadStart checkAccount = delegate
            {
                checkValid();
            };
            // CheckValid runs off the UI thread, so all control access after it goes through the
            // Dispatcher.
            checkAccountThread = new Thread(checkAccount);
            checkAccountThread.IsBackground = true;
            checkAccountThread.Start();
        }

        /// <summary>
        /// Runs on the worker thread. Only result codes 33024, 33030 and 33026 produce a UI
        /// reaction; any other value reaches default and does nothing.
        /// </summary>
        private void checkValid()
        {
            int result = (this.m_plugin as PlugIn).CheckValid(channel);
            switch (result)
            {
                case 33024:
                    {
                        // On the UI thread, stores the plugin token and a "no" hideAllPrivate flag
                        // in CustomizedData and sets the account name. It then fetches the album
                        // list synchronously and passes the channel and albums to the settings
                        // page.
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate
                        {
                            //Save necessary data to "channel"  
                            channel.CustomizedData.Add("token", (this.m_plugin as PlugIn).getToken());
                            channel.CustomizedData.Add("hideAllPrivate", "no");
                            channel.Account = (this.m_plugin as PlugIn).getCurUserName();

                            AlbumInfoCollection data = m_plugin.RetrieveAlbumList(channel);
                            ((MainWindow)this.Tag).MyAccountNext_toSetting(channel, data);
                        });
                    }
                    break;
                case 33030:
                    {
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate
                        {
                            // Restores Next and hides the progress bar before opening the modal
                            // failure dialog centered on the main window.
                            initUI();
                            My_login_fail loginFailWindow = new My_login_fail();
                            loginFailWindow.m_plugin = m_plugin;
                            loginFailWindow.Owner = (MainWindow)this.Tag;
                            loginFailWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            loginFailWindow.ShowDialog();
                        });
                    }
                    break;
                case 33026:
                    {
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate
                        {
                            // Unlike the 33030 case, Next stays disabled here after the progress
                            // bar is hidden.
                            this.progressbar.IsIndeterminate = false;
                            this.progressbar.Visibility = Visibility.Hidden;
                            this.bnNext.IsEnabled = false;

                            string caption = Properties.Resources.MyAccount_String_LoginFail_Caption;
                            string messageBoxText = Properties.Resources.MyAccount_String_LoginFail_Message;

                            MessageBox.Show(messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        });
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Returns the page to its ready state, with Next enabled and made the default button and
        /// the progress bar stopped and collapsed.
        /// </summary>
        private void initUI()
        {
            this.bnNext.IsEnabled = true;
            this.bnNext.IsDefault = true;
            this.progressbar.IsIndeterminate = false;
            this.progressbar.Visibility = Visibility.Collapsed;
        }
    }
}
