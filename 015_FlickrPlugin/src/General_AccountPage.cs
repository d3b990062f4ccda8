/*
 * Second wizard step for subscribing to another user's photos: it turns a typed name or profile
 * address into an account name and checks that account on a background thread. Next validates the
 * input, freezes the page, fills the shared channel field and starts the thread. The thread asks
 * the plugin to check the channel and posts the outcome back through the Dispatcher, either moving
 * the MainWindow to the settings step with the album list or restoring the page with a message.
 * Previous aborts a check still running before going back, and Tag must hold the MainWindow while
 * m_plugin must be a PlugIn.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.Threading;

using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;

namespace FlickrPlugin
{
    /// <summary>
    /// Interaction logic for General_AccountPage.xaml
    /// </summary>
    public partial class General_AccountPage : UserControl
    {
        private DFPlugin myPlugin;
        public delegate void GeneralAccountDelegate();

        public DFPlugin m_plugin
        {
            get { return myPlugin; }
            set { myPlugin = value; }
        }

        /// <summary>
        /// Built in OnButtonNextClick and read by checkAccount on the worker thread; each Next
        /// click replaces it.
        /// </summary>
        private ChannelInfo channel;
        /// <summary>
        /// Kept so Previous can abort a check that is still running; it is not cleared when the
        /// check finishes on its own.
        /// </summary>
        private Thread checkAccountThread;

        public General_AccountPage()
        {
            // Required to initialize variables
            InitializeComponent();

            // set string
            textTypeDescribe.Text = Properties.Resources.String_Subcription_Type;
            textType.Text = Properties.Resources.String_Type_GeneralAccount;
            textURLDescribe.Text = Properties.Resources.GeneralAccount_Fill_GeneralAccount_Description;

            bnPrevious.Content = Properties.Resources.Button_Previous;
            bnCancel.Content = Properties.Resources.Button_Cancel;
            bnNext.Content = Properties.Resources.Button_Next;

            this.Loaded += new RoutedEventHandler(General_AccountPage_Loaded);            
        }

        /// <summary>
        /// Calling initUI here re-enables Next and hides the waiting grid each time the page is
        /// loaded.
        /// </summary>
        void General_AccountPage_Loaded(object sender, RoutedEventArgs e)
        {
            initUI();
        }

        private void OnButtonPreviousClick(object sender, RoutedEventArgs e)
        {
            // Aborting before going back stops a check that is still running from later calling
            // GeneralAccount_toSetting once the wizard is at the category step.
            if (checkAccountThread != null)
            {
                checkAccountThread.Abort();
                checkAccountThread = null;
            }
            
            // back to category window
            ((MainWindow)Tag).backToCategory();
        }

        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Tag).Close();
        }

        private void OnButtonNextClick(object sender, RoutedEventArgs e)
        {
            string messageString;

            // Check UI
            if (textGeneralAccount.Text.Length == 0)
            {
                messageString = Properties.Resources.GeneralAccount_Fill_GeneralAccount_Description;
                MessageBox.Show(messageString);
                return;
            }

            // Check account
            string userName = getFlickrAccount(textGeneralAccount.Text);
            if (userName == string.Empty)
            {
                string caption = Properties.Resources.GeneralAccount_MessageBox_Invalid_GeneralAccount_Caption;
                string message = Properties.Resources.GeneralAccount_MessageBox_Invalid_GeneralAccount_Message;
                messageString = caption + "\n"
                              + message;
                MessageBox.Show(messageString, "", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // freeze UI
            bnNext.IsEnabled = false;
            gridWaiting.Visibility = Visibility.Visible;

            // check account on Flickr
            channel = new ChannelInfo();
            channel.Account = userName;
            channel.AlbumMode = ALBUMMODE.GENERALACCOUNT;
            channel.Resource = PhotoResource.Flickr;
            channel.Source = "Flickr";


            // CheckValid and RetrieveAlbumList run off the UI thread so the page stays responsive
            // with the waiting grid shown. IsBackground lets the process exit without waiting for
            // this thread.
            ThreadStart checkAccountStart = () => checkAccount();
            checkAccountThread = new Thread(checkAccountStart);
            checkAccountThread.IsBackground = true;
            checkAccountThread.Start();
        }

        private void checkAccount()
        {
            // This runs on the worker thread, so every UI change below goes through
            // Dispatcher.BeginInvoke.
            int icheckResult = ((PlugIn)m_plugin).CheckValid(channel);
            switch (icheckResult)
            {
                // Only this result fetches the album list, still on the worker thread, and hands
                // the channel and the albums to the MainWindow for the settings step.
                case 33024:

                    AlbumInfoCollection albumCollection = m_plugin.RetrieveAlbumList(channel);
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                                           (ThreadStart)delegate() { ((MainWindow)Tag).GeneralAccount_toSetting(channel, albumCollection); });
                    break;
                // The other three listed results call initUI to make the page editable again
                // before showing their message.
                case 33028:
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                                           (ThreadStart)delegate() { initUI(); MessageBox.Show("Error"); });
                    break;
                case 33030:
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                                           (ThreadStart)delegate()
                                           {
                                               initUI();
                                               string caption = Properties.Resources.GeneralAccount_MessageBox_Invalid_GeneralAccount_Caption;
                                               string message = Properties.Resources.GeneralAccount_MessageBox_Invalid_GeneralAccount_Message;
                                               string messageString = caption + "\n"
                                                                    + message;
                                               MessageBox.Show(messageString, "", MessageBoxButton.OK, MessageBoxImage.Warning);
                                           });
                    break;
                case 33026:
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                                           (ThreadStart)delegate() 
                                           {
                                               initUI(); 
                                               string caption = Properties.Resources.String_Connection_Fail_Caption;
                                               string message = Properties.Resources.String_Connection_Fail_Message;
                                               MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                                           });
                    break;
            };
        }

        private string getFlickrAccount(string userInputString)
        {
            // Input with no '/' is taken as the account name itself, so "alice " gives "alice".
            // Anything that contains a '/', such as a profile address, is resolved by the plugin.
            string[] urlParts = userInputString.Split('/');
            if (urlParts.Length == 1)
            {
                return userInputString.Trim();
            }
            else
            {
                // wait to get the channel name by the user's url
                return ((PlugIn)m_plugin).GetUserNameByURL(userInputString);
            }
        }

        /// <summary>
        /// Restores the editable state that OnButtonNextClick froze and puts the focus in the
        /// account box.
        /// </summary>
        private void initUI()
        {
            bnNext.IsEnabled = true;
            bnNext.IsDefault = true;
            gridWaiting.Visibility = Visibility.Collapsed;
            textGeneralAccount.Focus();
        }
    }
}
