/*
 * Runs a two-stage wizard that subscribes a new RSS channel. In the first stage bnNext validates
 * the typed URL and starts a background thread, and that thread asks the plugin for the feed's
 * title through getChannelTitle. A non-empty title is stored in result, and the UI, updated
 * through the Dispatcher, switches to the settings grid with the title pre-filled. Once result is
 * non-empty, bnNext builds a ChannelInfo and hands it to the host, which ties the stage to that
 * field. m_plugin must be a PlugIn, because CheckRSS casts to it.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Threading;
using DigitalFrame.StructureDefine;
using DigitalFrame.PluginInterface;


namespace PhotoRSSPlugin
{
    /// <summary>Interaction logic for Window1.xaml</summary>
    public partial class Window1 : Window
    {
        private delegate void UIAction();

        private DFPluginHost myHost;
        public DFPluginHost m_host
        {
            get { return this.myHost; }
            set { this.myHost = value; }
        }

        private DFPlugin myPlugin;
        /// <summary>
        /// Must hold a PlugIn, since CheckRSS casts it and calls getChannelTitle on the result.
        /// </summary>
        public DFPlugin m_plugin
        {
            get { return this.myPlugin; }
            set { this.myPlugin = value; }
        }
        private ChannelInfo myCh;

        #region RSS Search
        private Thread checkThread;
        /// <summary>
        /// The feed title written by the worker thread. Empty or null keeps bnNext in the URL
        /// stage, and any other value switches it to saving the channel.
        /// </summary>
        private string result = null;
        #endregion

        public Window1()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Window1_Loaded);
        }

        private void Window1_Loaded(object sender, RoutedEventArgs e)
        {
            this.Title = Properties.Resources.String_Plugin_Name;
            bnCancel.Content = Properties.Resources.Button_Cancel;
            bnNext.Content = Properties.Resources.Button_Next;
            bnDefaultChannelName.Content = Properties.Resources.Button_Default;
            textTitle.Text = Properties.Resources.String_Title;
            textWebsiteTitle.Text = Properties.Resources.String_WebSite_Title;
            textWebsite.Focus();
            textWebsiteTitle2.Text = Properties.Resources.String_Website_Description;
            textChannelNameTitle.Text = Properties.Resources.String_Fill_ChannelName_Description;
        }

        /// <summary>
        /// Aborts a feed check that is still running before closing, so its Dispatcher callbacks do
        /// not target a closed window.
        /// </summary>
        private void OnButtonCloseClick(object sender, RoutedEventArgs e)
        {
            #region RSS Search

            if (checkThread != null)
            {
                checkThread.Abort();
                checkThread = null;
            }

            #endregion
            this.Close();
        }

        private void Header_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.DragMove();
        }

        private void bnNext_Click(object sender, RoutedEventArgs e)
        {
            // An empty title after a failed check falls back into this branch, so pressing Next
            // again retries the lookup.
            if (result == null || result == string.Empty)
            {
                #region RSS Search

                bnNext.IsEnabled = false;
                progressbar.Visibility = Visibility.Visible;
                string url = ValidateURL(textWebsite.Text);
                if (url == null)
                {
                    progressbar.Visibility = Visibility.Collapsed;
                    progressbar.IsIndeterminate = false;
                    string caption = Properties.Resources.String_MessageBox_Invalid_RSS_Caption;
                    string message = Properties.Resources.String_MessageBox_Invalid_RSS_Message;
                    MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                    bnNext.IsEnabled = true;
                    return;
                }

                // The lookup runs on a background thread so the window stays responsive, and being
                // a background thread it does not keep the process alive.
                ThreadStart thread = delegate() { CheckRSS(url); };
                checkThread = new Thread(thread);
                checkThread.IsBackground = true;
                checkThread.Start();

                #endregion
            }
            else
            {
                if (textChannelName.Text.Length == 0)
                {
                    string caption = Properties.Resources.String_MessageBox_ChannelName_Caption;
                    string message = Properties.Resources.String_MessageBox_ChannelName_Message;
                    MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Question);
                    return;
                }

                // Reuses myCh and its CustomizedData table when set; otherwise it starts a fresh
                // channel and table.
                ChannelInfo ch = null;
                System.Collections.Hashtable temp = null;
                if (myCh != null)
                {
                    ch = myCh;
                    temp = myCh.CustomizedData;
                }
                else
                {
                    ch = new ChannelInfo();
                    temp = new System.Collections.Hashtable();
                }

                ch.Name = textChannelName.Text;
                // ImagePath, which becomes the feed address in GetAllPhotos and SavePhoto, comes
                // from textWebsite2. CheckRSS filled it with the text as typed, not the normalised
                // URL.
                ch.ImagePath = this.textWebsite2.Text;
                ch.Resource = PhotoResource.RSS;
                ch.Source = "Photo RSS";
                ch.PlayStyle = PLAYSTYLE.SEQUENCE;
                ch.AlbumMode = ALBUMMODE.ALLPHOTO;
                ch.AlbumClass = ALBUMCLASS.SIMPLEPHOTOSTREAMING;
                ch.ChannelURL = ch.ImagePath;
                ch.IsDelete = true;

                // Update default channel name
                temp.Add("DefaultChannelName", this.result);
                ch.CustomizedData = temp;
                m_host.SetChannelData(m_plugin, ch);
                this.Close();
            }
        }

        #region RSS Search
        /// <summary>
        /// Runs on the worker thread. It writes result directly, and touches controls only through
        /// BeginInvoke.
        /// </summary>
        private void CheckRSS(string url)
        {
            result = (m_plugin as PlugIn).getChannelTitle(url).Trim();
            if (result == string.Empty)
            {
                //Invalid rss
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate()
                    {
                        progressbar.Visibility = Visibility.Collapsed;
                        bnNext.IsEnabled = true;
                    })
                );

                string caption = Properties.Resources.String_MessageBox_Invalid_RSS_Caption;
                string message = Properties.Resources.String_MessageBox_Invalid_RSS_Message;
                MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                // On success, the settings grid replaces the URL grid, the name field gets the
                // title, and bnNext becomes the Done button for the second click.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate()
                    {
                        bnNext.IsEnabled = true;
                        progressbar.Visibility = Visibility.Collapsed;
                        gridInit.Visibility = Visibility.Collapsed;
                        gridSetting.Visibility = Visibility.Visible;
                        textChannelName.Text = result.Trim();
                        textWebsite2.Text = textWebsite.Text;
                        bnNext.Content = Properties.Resources.Button_Done;
                    })
                );
            }
        }
        #endregion

        /// <summary>
        /// Restores the channel name to the feed title fetched during the check.
        /// </summary>
        private void bnDefaultChannelName_Click(object sender, RoutedEventArgs e)
        {
            textChannelName.Text = result;
        }

        public string ValidateURL(string url)
        {
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return uri.AbsoluteUri;
            }
            else
            {
                return null;
            }
        }
    }
}
