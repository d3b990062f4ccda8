/*
 * Drives the wizard step where the user enters a Picasa account name or gallery URL for a
 * general-account channel. On Next, the account name is pulled out of the input and a ChannelInfo
 * is built, then a background thread asks the plugin to validate it. The worker posts every UI
 * change back through the Dispatcher. On one result it hands the channel and album list to the
 * hosting MainWindow; on the others it restores the controls and shows a message. Navigation goes
 * through the MainWindow stored in Tag, which MainWindow's constructor sets.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DigitalFrame.StructureDefine;
using DigitalFrame.PluginInterface;

namespace PicasaPlugin
{
	/// <summary>
	/// General_AccountPage.xaml 的互動邏輯
	/// </summary>
	public partial class General_AccountPage : UserControl
	{
		public General_AccountPage()
		{
			this.InitializeComponent();

			// Insert code required on object creation below this point.
			textTypeDescribe.Text = Properties.Resources.String_Subcribe_Type;
			textType.Text = Properties.Resources.String_Type_GeneralAccount;
			textURLDescribe.Text = Properties.Resources.GeneralAccount_URL_Description;
			bnCancel.Content = Properties.Resources.Button_Cancel;
			bnPrevious.Content = Properties.Resources.Button_Previous;
			buttonNext.Content = Properties.Resources.Button_Next;

			// Loaded fires again each time the page is re-added to the window, so a return visit
			// finds Next enabled and the waiting grid hidden.
			this.Loaded += new RoutedEventHandler(General_AccountPage_Loaded);
		}

		private DFPlugin myPlugin;

		/// <summary>
		/// MainWindow assigns this before showing the page, and checkAccount casts it to PlugIn to
		/// call CheckValid.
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

		void General_AccountPage_Loaded(object sender, RoutedEventArgs e)
		{
            initUI();
		}

		private void OnButtonPreviousClick(object sender, RoutedEventArgs e)
		{
			// Stops a pending validation so its result cannot navigate away from the page the user
			// has gone back to.
			if (checkAccountThread != null)
			{
				checkAccountThread.Abort();
				checkAccountThread = null;
			}

			(this.Tag as MainWindow).Previous_toInit();
		}

		private void OnButtonNextClick(object sender, RoutedEventArgs e)
		{

			if (textGeneralAccount.Text.Length == 0)
			{
				string show = Properties.Resources.GeneralAccount_MessageBox_EmpryAccount;
				MessageBox.Show(show);
				return;
			}

			// A whitespace-only entry passes the length check above but trims to an empty name
			// here, so it gets the invalid-account message.
			string account = getPicasaAccount(textGeneralAccount.Text);
			if (account == string.Empty)
			{
				string captionPicasaAccountInvalid = Properties.Resources.GeneralAccount_MessageBox_InvalidAccount_Caption;
				string messagePicasaAccountInvalid = Properties.Resources.GeneralAccount_MessageBox_InvalidAccount_Message;
				string show = captionPicasaAccountInvalid + "\n" + messagePicasaAccountInvalid;
				MessageBox.Show(show, "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}

			// Next stays disabled until initUI runs, so a second validation thread cannot be
			// started while one is pending.
			buttonNext.IsEnabled = false;
			gridWaiting.Visibility = Visibility.Visible;
			channel = new DigitalFrame.StructureDefine.ChannelInfo();
			channel.Account = account;
			channel.AlbumMode = DigitalFrame.StructureDefine.ALBUMMODE.GENERALACCOUNT;
			channel.Resource = DigitalFrame.StructureDefine.PhotoResource.Picasa;
			channel.Source = "Picasa";

			checkAccountThread = new Thread(new ThreadStart(() => { checkAccount(); }));
			checkAccountThread.IsBackground = true;
			checkAccountThread.Start();
		}

        private ChannelInfo channel;
        private Thread checkAccountThread;

		/// <summary>
		/// Runs on the worker thread, so the validation and album fetch block here rather than on
		/// the UI thread; WPF controls belong to the UI thread, so each branch touches them only
		/// through Dispatcher.BeginInvoke.
		/// </summary>
		private void checkAccount()
		{
			int err = (m_plugin as PlugIn).CheckValid(channel);
			switch (err)
			{
                case 33024:
				    {
					    AlbumInfoCollection albumCollection = m_plugin.RetrieveAlbumList(channel);

					    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
					    {
						    (this.Tag as MainWindow).General_NextSetting(channel, albumCollection);
					    }));
					    break;
				    }
				// Each of the other handled codes calls initUI before its message, so the user can
				// edit the account and retry.
				case 33028:
					this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
						{
							initUI();
							MessageBox.Show("Error");
						}));
					break;

                case 33030:
				    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
					    {
						    initUI();
						    string captionPicasaAccountInvalid = Properties.Resources.GeneralAccount_MessageBox_InvalidAccount_Caption;
						    string messagePicasaAccountInvalid = Properties.Resources.GeneralAccount_MessageBox_InvalidAccount_Message;
						    string show = captionPicasaAccountInvalid + "\n" + messagePicasaAccountInvalid;
						    MessageBox.Show(show, "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
					    }));
				    break;

				case 33026:
					this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
						{
							initUI();
							string caption = Properties.Resources.String_MessageBox_Connect_Fail_Caption;
							string message = Properties.Resources.String_MessageBox_Connect_Fail_Message;
							MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
						}));
					break;
			}
		}

		private void initUI()
		{
			buttonNext.IsEnabled = true;
			buttonNext.IsDefault = true;
			gridWaiting.Visibility = Visibility.Collapsed;
			textGeneralAccount.Focus();
		}

		private string getPicasaAccount(string userInputString)
		{
			string[] temp = userInputString.Split('/');
			string validURL = "picasaweb.google.com";

			if (temp.Length == 1)
				return userInputString.Trim();

			if (temp[0].Trim() == "http:")
			{
				if (temp[1] != "")
					return string.Empty;

				if (temp.Length > 3 && temp[2].Contains(validURL))
					return temp[3].Trim();

				return string.Empty;
			}
			else
			{
				if (temp[0].Contains(validURL))
					return temp[1].Trim();

				return string.Empty;
			}
		}

		private void OnButtonCancelClick(object sender, RoutedEventArgs e)
		{
			(this.Tag as MainWindow).Close();
		}

		public delegate void GeneralAccountDelegate();

	}
}
