/*
 * Collects a search keyword for a Picasa channel and checks it on a worker thread before moving
 * the wizard on. Clicking Next builds a ChannelInfo in the shared channel field, disables Next,
 * shows the waiting grid and starts a background thread that calls the plugin's CheckValid. The
 * worker sends the outcome back through the Dispatcher. A valid result hands the channel to the
 * hosting MainWindow held in Tag, while an invalid keyword or a connection failure resets the
 * controls and shows a message. m_plugin and Tag must be set before Next is clicked.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;

namespace PicasaPlugin
{
    public partial class Keyword_Input : UserControl
    {
        /// <summary>
        /// These are the result codes from CheckValid that checkKeyword tells apart; any other
        /// value matches no case in the switch.
        /// </summary>
        private const int CheckResultValid = 33024;
        private const int CheckResultInvalidKeyword = 33025;
        private const int CheckResultConnectFail = 33026;

        private DFPlugin myPlugin;
        private ChannelInfo channel;
        /// <summary>
        /// Kept so that Previous can abort a check that is still running; it is cleared only there.
        /// </summary>
        private Thread checkKeywordThread;

        public DFPlugin m_plugin
        {
            get { return myPlugin; }
            set { myPlugin = value; }
        }

        public Keyword_Input()
        {
            InitializeComponent();
            textTypeTitle.Text = Properties.Resources.String_Subcribe_Type;
            textType.Text = Properties.Resources.String_Type_Keyword;
            textKeywordTitle.Text = Properties.Resources.Keyword_String_Keyword_Title;
            textDescription.Text = Properties.Resources.Keyword_String_Description;
            bnCancel.Content = Properties.Resources.Button_Cancel;
            bnPrevious.Content = Properties.Resources.Button_Previous;
            buttonNext.Content = Properties.Resources.Button_Next;
            // Control state is set on Loaded rather than in the constructor, so the keyword box
            // can be given focus once the control is shown.
            this.Loaded += new RoutedEventHandler(Keyword_Input_Loaded);
        }

        private void Keyword_Input_Loaded(object sender, RoutedEventArgs e)
        {
            initUI();
        }

        private void OnButtonPreviousClick(object sender, RoutedEventArgs e)
        {
            // Stops a validation still in progress before going back, so the worker does not keep
            // running after the user has left this page.
            if (checkKeywordThread != null)
            {
                checkKeywordThread.Abort();
                checkKeywordThread = null;
            }
            ((MainWindow)this.Tag).Previous_toInit();
        }

        private void OnButtonNextClick(object sender, RoutedEventArgs e)
        {
            // An empty keyword is rejected here without contacting the plugin; text made only of
            // spaces still passes this check.
            if (textKeyword.Text.Length == 0)
            {
                MessageBox.Show(Properties.Resources.Keyword_MessageBox_EmptyKeyword);
                return;
            }
            // Next stays disabled until initUI runs after a failure, so this button starts only
            // one check at a time.
            buttonNext.IsEnabled = false;
            gridWaiting.Visibility = Visibility.Visible;
            channel = new ChannelInfo();
            channel.Resource = PhotoResource.Picasa;
            channel.Source = "Picasa";
            channel.AlbumClass = ALBUMCLASS.SEARCH;
            channel.AlbumMode = ALBUMMODE.ALBUMCLASS;
            channel.Keyword = textKeyword.Text;
            checkKeywordThread = new Thread(new ThreadStart(() => checkKeyword()));
            // A background thread, so a pending check does not keep the process alive once the
            // windows close.
            checkKeywordThread.IsBackground = true;
            checkKeywordThread.Start();
        }

        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            ((MainWindow)this.Tag).Close();
        }

        private void checkKeyword()
        {
            // This runs on the worker thread because CheckValid blocks, so every control access
            // below is queued through the Dispatcher.
            int result = (m_plugin as PlugIn).CheckValid(channel);
            // If the result matches none of the three codes, nothing is queued, so the waiting
            // grid stays visible and Next stays disabled.
            switch (result)
            {
                case CheckResultValid:
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                    {
                        ((MainWindow)this.Tag).Keyword_NextSetting(channel);
                    }));
                    break;
                case CheckResultInvalidKeyword:
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                    {
                        // The controls are restored before the modal message box, so the user can
                        // correct the keyword right after dismissing it.
                        initUI();
                        string caption = Properties.Resources.Keyword_MessageBox_InvalidKeyword_Caption;
                        string message = Properties.Resources.Keyword_MessageBox_InvalidKeyword_Message;
                        MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }));
                    break;
                case CheckResultConnectFail:
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                    {
                        initUI();
                        string caption = Properties.Resources.String_MessageBox_Connect_Fail_Caption;
                        string message = Properties.Resources.String_MessageBox_Connect_Fail_Message;
                        MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }));
                    break;
            }
        }

        /// <summary>
        /// One reset serves both load and every failure: it re-enables Next, makes it the default
        /// button so Enter submits, hides the waiting overlay and focuses the keyword box.
        /// </summary>
        private void initUI()
        {
            buttonNext.IsEnabled = true;
            buttonNext.IsDefault = true;
            gridWaiting.Visibility = Visibility.Collapsed;
            textKeyword.Focus();
        }

        public delegate void KeywordDelegate();
    }
}
