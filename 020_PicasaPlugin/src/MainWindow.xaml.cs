/*
 * Hosts the subscription wizard and swaps pages in gridMainContent; each navigation method clears
 * the grid and adds a single page. The four entry pages are created once and reused. The
 * constructor points their Tag at this window so they can call back into these methods, and
 * SubcribeType clears their inputs before showing them. Settings pages are built fresh on each
 * Next, with the channel, host and plugin passed in.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DigitalFrame.StructureDefine;
using DigitalFrame.PluginInterface;

namespace PicasaPlugin
{
	/// <summary>
	/// Main.xaml 的互動邏輯
	/// </summary>
	public partial class MainWindow : Window
	{
		public MainWindow()
		{
			this.InitializeComponent();

			// Insert code required on object creation below this point.
			initContent.Tag = this;
			m_login.Tag = this;
			g_account.Tag = this;
			k_input.Tag = this;

			this.Loaded += new RoutedEventHandler(Window1_Loaded);
		}

		private DFPluginHost myHost;

		/// <summary>
		/// Passed on to each settings page when it is created, so it must be assigned before the
		/// wizard reaches that step.
		/// </summary>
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

		private DFPlugin myPlugin;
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

		private InitContent initContent = new InitContent();
		private My_Login m_login = new My_Login();
		private General_AccountPage g_account = new General_AccountPage();
		private Keyword_Input k_input = new Keyword_Input();

		void Window1_Loaded(object sender, RoutedEventArgs e)
		{
			gridMainContent.Children.Add(initContent);

			//Init language 
			textTitle.Text = Properties.Resources.String_Subcription_Window_Title;
			this.Title = Properties.Resources.String_Plugin_Name;
		}

		private void OnButtonCloseClick(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void Header_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
		{
			this.DragMove();
		}

		/// <summary>
		/// type 0 shows the login page with email and password cleared, 1 the general-account page,
		/// and 2 the keyword page. Any other value leaves the current page in place. m_plugin is
		/// copied into the page here, so it must be set before this call.
		/// </summary>
		public void SubcribeType(int type)
		{
			switch (type)
			{
				case 0:
					m_login.textAccountEmail.Text = null;
					m_login.textAccountPassword.Password = null;

					m_login.m_plugin = m_plugin;
					gridMainContent.Children.Clear();
					gridMainContent.Children.Add(m_login);
					break;

				case 1:
					g_account.textGeneralAccount.Text = null;

					g_account.m_plugin = m_plugin;
					gridMainContent.Children.Clear();
					gridMainContent.Children.Add(g_account);
					break;

				case 2:
					k_input.textKeyword.Text = null;

					k_input.m_plugin = m_plugin;
					gridMainContent.Children.Clear();
					gridMainContent.Children.Add(k_input);
					break;
			}
		}

		public void Previous_toInit()
		{
			// Every return and Next path except the two keyword methods resets the window height
			// to 300.
			this.Height = 300;
			gridMainContent.Children.Clear();
			gridMainContent.Children.Add(initContent);
		}

		public void MyAccountPrevious_toLogin()
		{
			this.Height = 300;

			// Only the password is cleared, so the email entered earlier is kept when going back
			// to login.
			m_login.textAccountPassword.Password = null;

			gridMainContent.Children.Clear();
			gridMainContent.Children.Add(m_login);
		}

		public void MyAccount_NextSetting(ChannelInfo channel, AlbumInfoCollection albumCollection)
		{
			this.Height = 300;

			// A new page per call means nothing carries over from an earlier visit; its Tag lets
			// it call back into this window.
			My_Setting my_Setting = new My_Setting();
			my_Setting.Tag = this;
			my_Setting.MyChannel = channel;
			my_Setting.setAlbumInfo(albumCollection);
			my_Setting.m_host = m_host;
			my_Setting.m_plugin = m_plugin;
			gridMainContent.Children.Clear();
			gridMainContent.Children.Add(my_Setting);
		}

		public void General_PreviousAccount()
		{
			this.Height = 300;
			gridMainContent.Children.Clear();
			gridMainContent.Children.Add(g_account);
		}

		/// <summary>
		/// General_AccountPage.checkAccount calls this through Dispatcher.BeginInvoke, so it runs
		/// on the UI thread with the channel and albums fetched by that validation.
		/// </summary>
		public void General_NextSetting(ChannelInfo channel, AlbumInfoCollection albumcollection)
		{
			this.Height = 300;

			General_Setting generalSetting = new General_Setting();
			generalSetting.Tag = this;
			generalSetting.m_host = m_host;
			generalSetting.m_plugin = m_plugin;
			generalSetting.MyChannel = channel;
			generalSetting.setAlbumInfo(albumcollection);
			gridMainContent.Children.Clear();
			gridMainContent.Children.Add(generalSetting);
		}

		/// <summary>
		/// Unlike the other Next methods, this keeps the current window height and passes no album
		/// list.
		/// </summary>
		public void Keyword_NextSetting(ChannelInfo channel)
		{
			Keyword_Setting keywordSetting = new Keyword_Setting();
			keywordSetting.Tag = this;
			keywordSetting.m_host = m_host;
			keywordSetting.m_plugin = m_plugin;
			keywordSetting.MyChannel = channel;
			gridMainContent.Children.Clear();
			gridMainContent.Children.Add(keywordSetting);
		}

		public void Keyword_PreviousInput()
		{
			gridMainContent.Children.Clear();
			gridMainContent.Children.Add(k_input);
		}
	}
}
