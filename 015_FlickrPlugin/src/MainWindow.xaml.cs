/*
 * Runs a multi-page subscription wizard inside one window by swapping the single child of
 * gridMainContent: the category page at load, then the page for the chosen subscription type, then
 * a per-type settings page. Each page gets this window through its Tag, and the public methods
 * here are the navigation steps between pages. The login, general-account and keyword-input pages
 * are built once and reused, so their controls are reset on each entry. Settings pages are built
 * fresh on every visit from the channel and albums passed in. The plugin and host set on this
 * window are handed on to each page.
 */
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

using DigitalFrame.StructureDefine;
using DigitalFrame.PluginInterface;

namespace FlickrPlugin
{
    public partial class MainWindow : Window
    {
        private DFPluginHost myHost = null;
        private DFPlugin myPlugin = null;

        public DFPluginHost m_host
        {
            get { return myHost; }
            set { myHost = value; }
        }

        public DFPlugin m_plugin
        {
            get
            {
                return (this.myPlugin);
            }
            set
            {
                this.myPlugin = value;
            }
        }


		/// <summary>
		/// Built once per window and reused on every visit, so any state left from an earlier visit
		/// is cleared in SubcribeType or the Previous methods.
		/// </summary>
		private Category category = new Category();
		private My_Login my_login = new My_Login();

		private General_AccountPage general_account = new General_AccountPage();
		private Keyword_Input keyword_input = new Keyword_Input();

        public MainWindow()
        {
            InitializeComponent();

            // Gives every reused page a reference back to this window.
            category.Tag = this;
            my_login.Tag = this;
			general_account.Tag = this;
			keyword_input.Tag = this;
            this.Loaded += new RoutedEventHandler(MainWindow_Loaded);
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The window caption and the header text show the same resource string, and the
            // category page becomes the first page shown.
            this.Title = FlickrPlugin.Properties.Resources.TextBlock_MainTitle;
            this.textTitle.Text = FlickrPlugin.Properties.Resources.TextBlock_MainTitle;
            this.gridMainContent.Children.Add(category);
        }


		/// <summary>
		/// 設定視窗可在任何地方移動。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Header_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
		{
			// DragMove only works while the left button is held, which this preview handler
			// ensures.
			this.DragMove();
		}

		/// <summary>
		/// 關好視窗。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnButtonCloseClick(object sender, System.Windows.RoutedEventArgs e)
		{
			this.Close();
		}

        /// <summary>
        /// Index 0 to 3 picks the page; any other value matches no case and leaves the current page
        /// showing. For example, index 2 builds a new Interesting_Setting, while index 0 reuses
        /// my_login.
        /// </summary>
        public void SubcribeType(int index)
        {
            switch (index)
            {
                case 0://My account.
                    // Puts the reused login page back to its pre-authorization look: authorize
                    // button and hint shown, progress hidden, Next disabled.
                    my_login.bnFlickrAuthorize.Visibility = Visibility.Visible;
                    my_login.gridGotoWebPageText.Visibility = Visibility.Visible;
                    my_login.progressbar.Visibility = Visibility.Hidden;
                    my_login.bnNext.IsEnabled = false;

                    // The plugin is copied on every visit rather than in the constructor, because
                    // m_plugin is still null when the constructor runs.
                    my_login.m_plugin = m_plugin;
                    this.gridMainContent.Children.Clear();
                    this.gridMainContent.Children.Add(my_login);
                    break;
                case 1://General account.
                    general_account.textGeneralAccount.Text = null;

                    general_account.m_plugin = m_plugin;
                    this.gridMainContent.Children.Clear();
                    this.gridMainContent.Children.Add(general_account);
                    break;

                case 2://Interesting photos
                    // Unlike the other cases, this page is new on each visit and also gets the
                    // host.
                    Interesting_Setting interesting_Setting = new Interesting_Setting();   

                    interesting_Setting.Tag = this;
                    interesting_Setting.m_plugin = m_plugin;
                    interesting_Setting.m_host = m_host;

                    this.gridMainContent.Children.Clear();
                    this.gridMainContent.Children.Add(interesting_Setting);
                    break;
                case 3://Keywords
                    keyword_input.textKeyword.Text = null;

                    keyword_input.m_plugin = m_plugin;
                    this.gridMainContent.Children.Clear();
                    this.gridMainContent.Children.Add(keyword_input);          
                    break;
            }
        }

        public void backToCategory()
        {
            this.gridMainContent.Children.Clear();
            this.gridMainContent.Children.Add(category);
        }

        /// <summary>
        /// Applies the same login-page reset as case 0 and sets the height back to 300, but keeps
        /// whatever plugin my_login already holds.
        /// </summary>
        public void MyAccountPrevious_toLogin()
        {
            this.Height = 300;
            my_login.bnFlickrAuthorize.Visibility = Visibility.Visible;
            my_login.gridGotoWebPageText.Visibility = Visibility.Visible;
            my_login.progressbar.Visibility = Visibility.Hidden;
            my_login.bnNext.IsEnabled = false;

            this.gridMainContent.Children.Clear();
            this.gridMainContent.Children.Add(my_login);
        }

        /// <summary>
        /// Each call builds a new settings page from the caller's channel and album collection, so
        /// nothing carries over from an earlier visit.
        /// </summary>
        public void MyAccountNext_toSetting(ChannelInfo channel, AlbumInfoCollection albumCollection)
        {
            My_Setting my_setting = new My_Setting();

            my_setting.Tag = this; 
            my_setting.m_host = m_host;
            my_setting.m_plugin = m_plugin;
            my_setting.MyChannel = channel;
            my_setting.setAlbumInformation(albumCollection);

            this.gridMainContent.Children.Clear();
            this.gridMainContent.Children.Add(my_setting);
        }

		/// <summary>
		/// Returns to the reused general-account page without clearing its text, so the earlier
		/// entry stays.
		/// </summary>
		public void General_PreviousAccount()
		{
            this.Height = 300;
            this.gridMainContent.Children.Clear();
			this.gridMainContent.Children.Add(general_account);
		}

        public void GeneralAccount_toSetting(ChannelInfo channel, AlbumInfoCollection albumCollection)
        {
            General_Setting general_setting = new General_Setting();

            general_setting.Tag = this; 
            general_setting.m_plugin = m_plugin;
            general_setting.m_host = m_host;
            general_setting.MyChannel = channel;
            general_setting.setAlbumInfo(albumCollection);

            this.gridMainContent.Children.Clear();
            this.gridMainContent.Children.Add(general_setting);
        }

		/// <summary>
		/// The keyword settings page gets only the channel; no album collection is passed.
		/// </summary>
		public void Keyword_NextSetting(ChannelInfo channel)
		{
            Keyword_Setting keyword_setting = new Keyword_Setting();

            keyword_setting.Tag = this; 
            keyword_setting.m_host = m_host;
            keyword_setting.m_plugin = m_plugin;
            keyword_setting.MyChannel = channel;

            this.gridMainContent.Children.Clear();
            this.gridMainContent.Children.Add(keyword_setting);
		}

        public void Keyword_PreviousInput()
        {
            this.gridMainContent.Children.Clear();
			this.gridMainContent.Children.Add(keyword_input);
        }
    }
}
