using System.Windows;
using DigitalFrame.StructureDefine;
using DigitalFrame.PluginInterface;

namespace Facebook
{
    /// <summary>
    /// Shown by MyAccount_Modify when the stored sign-in is no longer valid: the failure dialog
    /// first (its close starts a new authorization), then Next lists the albums again.
    /// </summary>
    public partial class MyAccount_AuthorInValid : Window
    {
        private DFPlugin myPlugin = null;
        private ChannelInfo _channel = new ChannelInfo();

        /// <summary>
        /// Set when an earlier check found the offline permission missing.
        /// </summary>
        public bool checkoffline = false;

        public DFPlugin m_plugin
        {
            get { return myPlugin; }
            set { myPlugin = value; }
        }

        public ChannelInfo Channel
        {
            get { return _channel; }
            set { _channel = value; }
        }

        public MyAccount_AuthorInValid()
        {
            InitializeComponent();

            this.bnCancel.Content = Properties.Resources.Button_Cancel;
            this.bnNext.Content = Properties.Resources.Button_Next;
            this.Loaded += new RoutedEventHandler(MyAccount_AuthorInValid_Loaded);
        }

        private void MyAccount_AuthorInValid_Loaded(object sender, RoutedEventArgs e)
        {
            new My_login_fail { Owner = this, m_plugin = this.m_plugin, WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog();
        }

        private void Header_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// DialogResult false tells MyAccount_Modify the user gave up, and it closes too.
        /// </summary>
        private void OnButtonCloseClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Tag holds the MyAccount_Modify that opened this window; it closes this one once the
        /// check is done.
        /// </summary>
        private void bnNextClick(object sender, RoutedEventArgs e)
        {
            progressbar.Visibility = Visibility.Visible;
            ((MyAccount_Modify)Tag).ListAlbum(Channel);
        }
    }
}
