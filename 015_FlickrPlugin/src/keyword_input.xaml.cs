/*
 * A wizard page for entering a search keyword. Next builds a keyword-search ChannelInfo, then runs
 * the plugin's CheckValid on a background thread and returns its result to the UI thread through
 * the Dispatcher. Tag must hold the owning MainWindow, which receives the channel on success and
 * also handles going back and closing. While a check runs, Next is disabled and a waiting grid is
 * shown; initUI restores both when the page loads and after a failed check.
 */
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using DigitalFrame.StructureDefine;

namespace FlickrPlugin
{
	/// <summary>
	/// keyword_input.xaml の相互作用ロジック
	/// </summary>
	public partial class Keyword_Input : UserControl
	{
		public delegate void KeywordDelegate();
		DigitalFrame.PluginInterface.DFPlugin myPlugin;
		public DigitalFrame.PluginInterface.DFPlugin m_plugin
		{
			get { return myPlugin; }
			set { myPlugin = value; }
		}
	
		ChannelInfo channel;
		/// <summary>
		/// The worker running checkKeyword. It is kept so that Previous can stop a pending check.
		/// </summary>
		Thread checkKeywordThread;

		public Keyword_Input()
		{
			this.InitializeComponent();

			this.textTypeTitle.Text = Properties.Resources.String_Subcription_Type;
			textType.Text = Properties.Resources.String_Type_Keyword;
			this.textKeywordTitle.Text = Properties.Resources.Keyword_String_Fillin_Keyword_Description;
			textDescription.Text = Properties.Resources.Keyword_String_Input_Description;

			this.bnCancel.Content = Properties.Resources.Button_Cancel;
			this.bnPrevious.Content = Properties.Resources.Button_Previous;
			this.buttonNext.Content = Properties.Resources.Button_Next;

			this.Loaded += new RoutedEventHandler(Keyword_Input_Loaded);
		}

		void Keyword_Input_Loaded(object sender, RoutedEventArgs e)
		{
			initUI();
		}

		void OnButtonPreviousClick(object sender, RoutedEventArgs e)
		{
			// Stopping the worker before going back keeps a late result from calling
			// Keyword_NextSetting after the user has left this page.
			if (checkKeywordThread != null)
			{
				checkKeywordThread.Abort();
				checkKeywordThread = null;
			}

			((MainWindow)this.Tag).backToCategory();
		}

		void OnButtonNextClick(object sender, RoutedEventArgs e)
		{
			// An empty keyword shows a message, starts no thread and leaves Next enabled.
			if (this.textKeyword.Text.Length == 0)
			{
				string msgString, msgCaptionString;
				msgString = Properties.Resources.Keyword_MessageBox_EmptyKeyword_Message;
				msgCaptionString = Properties.Resources.Keyword_MessageBox_EmptyKeyword_Caption;
				MessageBox.Show(msgString, msgCaptionString, MessageBoxButton.OK, MessageBoxImage.Question);
				return;
			}

			// Disabling Next blocks a second check while one is running. It is enabled again only
			// by initUI.
			buttonNext.IsEnabled = false;
			this.gridWaiting.Visibility = Visibility.Visible;

			// A new channel is built on each click, and the worker reads this field.
			channel = new ChannelInfo();
			channel.Resource = PhotoResource.Flickr;
			channel.Source = "Flickr";
			channel.AlbumClass = ALBUMCLASS.SEARCH;
			channel.AlbumMode = ALBUMMODE.ALBUMCLASS;
			channel.Keyword = this.textKeyword.Text;

			ThreadStart ts = new ThreadStart(()=>
			{
				checkKeyword();
			});
			checkKeywordThread = new Thread(ts);
			// A background thread does not keep the process alive after the windows close.
			checkKeywordThread.IsBackground = true;
			checkKeywordThread.Start();
		}

		void OnButtonCancelClick(object sender, RoutedEventArgs e)
		{
			((MainWindow)this.Tag).Close();
		}


		private void checkKeyword()
		{
			// This runs off the UI thread, so every UI change below goes through
			// Dispatcher.BeginInvoke.
			int ret = ((PlugIn)m_plugin).CheckValid(channel);
			switch (ret)
			{
				// On success, Next stays disabled and the waiting grid stays visible while
				// MainWindow moves on.
				case PlugIn.DFP_CONTINUE:
					this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() => { ((MainWindow)this.Tag).Keyword_NextSetting(channel); })); 
					break;
				case PlugIn.DFP_KEYWORD_INVALID:
					this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
						{
							initUI();
							string msgCaptionString = Properties.Resources.Keyword_MessageBox_InvalidKeyword_Caption;
							string msgString = Properties.Resources.Keyword_MessageBox_InvalidKeyword_Message;
							MessageBox.Show(msgString, msgCaptionString, MessageBoxButton.OK, MessageBoxImage.Warning);
						})); 
					break;
				case PlugIn.DFP_SERVER_NA:
					this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
						{
							initUI();
							string msgCaptionString = Properties.Resources.String_Connection_Fail_Caption;
							string msgString = Properties.Resources.String_Connection_Fail_Message;
							MessageBox.Show(msgString, msgCaptionString, MessageBoxButton.OK, MessageBoxImage.Error);
						})); 
					break;
				// Any other code dispatches nothing, so Next stays disabled and the waiting grid
				// stays shown.
				default:
					break;
			}
		}

		void initUI()
		{
			this.buttonNext.IsEnabled = true;
			// With IsDefault set, pressing Enter in the keyword box triggers Next.
			this.buttonNext.IsDefault = true;
			this.gridWaiting.Visibility = Visibility.Collapsed;
			this.textKeyword.Focus();
		}
	}
}
