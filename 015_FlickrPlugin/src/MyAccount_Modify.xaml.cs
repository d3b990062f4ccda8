/*
 * Edits an existing my-account channel. On load it fills in the name and account, shows the
 * loading panel and starts a background thread that asks the plugin to check the channel. The
 * result code decides what happens next: listing the albums, showing the re-authorization dialog,
 * or a connection warning. Each of these is queued back to the UI thread with
 * Dispatcher.BeginInvoke. Done writes the ticked albums, play style, private-album flag, play-all
 * choice and name back into the same ChannelInfo and passes it to the host. The invalidWindow
 * field and windowClosed flag coordinate this window with the re-authorization dialog.
 */
using System;
using System.Threading;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using DigitalFrame.StructureDefine;
using DigitalFrame.PluginInterface;

namespace FlickrPlugin
{
    public partial class MyAccount_Modify : Window
    {
        private DFPluginHost myHost = null;
        private DFPlugin myPlugin = null;
        /// <summary>
        /// Must be set through MyChannel or SetChannelInfo before the window loads, since the
        /// Loaded handler reads its Name and Account.
        /// </summary>
        private ChannelInfo _channel = null;

        private Thread checkAccountThread;
        /// <summary>
        /// Set by the Closed handler and read by the queued re-authorization callback, so no dialog
        /// is opened over a window the user has already closed.
        /// </summary>
        private bool windowClosed;
        /// <summary>
        /// The open re-authorization dialog, or null. A later check result closes it by setting its
        /// DialogResult to true.
        /// </summary>
        private MyAccount_AuthorInValid invalidWindow = null;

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

        public ChannelInfo MyChannel
        {
            get { return _channel; }
            set { _channel = value; }
        }

        public MyAccount_Modify()
        {
            InitializeComponent();

            this.Title = FlickrPlugin.Properties.Resources.String_ModifyChannel_Channel_Source;
            this.textSourceTitle.Text = FlickrPlugin.Properties.Resources.String_ModifyChannel_Channel_Source_Title;
            this.textSource.Text = FlickrPlugin.Properties.Resources.String_ModifyChannel_Channel_Source;
            this.textCategoryTitle.Text = FlickrPlugin.Properties.Resources.String_Subcription_Type;
            this.textCategory.Text = FlickrPlugin.Properties.Resources.String_Type_MyAccount;
            this.textIDTitle.Text = FlickrPlugin.Properties.Resources.MyAccount_String_Account_Description;
            this.textChannelNameTitle.Text = FlickrPlugin.Properties.Resources.String_Fill_ChannelName;
            this.textLoading.Text = FlickrPlugin.Properties.Resources.String_ModifyChannel_Loading;
            this.bnDefaultChannelName.Content = FlickrPlugin.Properties.Resources.Button_Default;
            this.bnDone.Content = FlickrPlugin.Properties.Resources.Button_Confirm;
            this.bnCancel.Content = FlickrPlugin.Properties.Resources.Button_Cancel;
            this.bnCancelLoading.Content = FlickrPlugin.Properties.Resources.Button_Cancel;
            this.groupBoxChannels.Header = FlickrPlugin.Properties.Resources.GroupBox_Album_Header;
            this.groupBoxPlayStyle.Header = FlickrPlugin.Properties.Resources.GroupBox_PlayStyle_Header;
            this.checkbox_AllPrivateAlbums.Content = FlickrPlugin.Properties.Resources.MyAccount_CheckBox_Album_Private;
            this.rbSequence.Content = FlickrPlugin.Properties.Resources.RadioButton_PlayStyle_Sequence;
            this.rbAlbumRandom.Content = FlickrPlugin.Properties.Resources.RadioButton_PlayStyle_Random_By_Album;
            this.rb_PlayAll.Content = FlickrPlugin.Properties.Resources.RadioButton_MyAccount_TextBlock_Albums_All;
            this.rb_PlaySelected.Content = FlickrPlugin.Properties.Resources.RadioButton_MyAccount_TextBlock_Albums_Selected;

            this.Loaded += new RoutedEventHandler(MyAccount_Modify_Loaded);
            this.Closed += delegate { windowClosed = true; };
        }

        private void MyAccount_Modify_Loaded(object sender, RoutedEventArgs e)
        {
            this.textTitle.Text = FlickrPlugin.Properties.Resources.String_ModifyChannel_Title + MyChannel.Name;
            this.textID.Text = MyChannel.Account;
            this.textChannelName.Text = MyChannel.Name;

            this.spLoading.Visibility = Visibility.Visible;

			ThreadStart myThreadDelegate = new ThreadStart(() =>
			{
				ListAlbum(this.MyChannel);
			});
            this.checkAccountThread = new Thread(myThreadDelegate);
            // As a background thread it does not keep the process alive if the window closes while
            // the check is running.
            this.checkAccountThread.IsBackground = true;
            this.checkAccountThread.Start();

		}


		public void SetChannelInfo(ChannelInfo channel)
		{
			this.MyChannel = channel;
		}

		/// <summary>
		/// Can be called from the load thread or from the UI thread through the dialog's Next. It
		/// calls CheckValid on the calling thread and queues all UI work on the dispatcher. A
		/// result code that matches no case queues nothing, and the loading panel stays visible.
		/// </summary>
		public void ListAlbum(ChannelInfo ch)
		{
			int checkResult = ((PlugIn)m_plugin).CheckValid(ch);

			switch (checkResult)
			{
				// On 33024 any open dialog is closed as accepted, and the plugin's current token
				// is written under "token" (replaced if present, added otherwise), then the album
				// settings are filled in. After the dialog's Next has removed "token", the add
				// branch runs.
				case 33024:
					this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate ()
					{
						if (invalidWindow != null)
						{
							this.invalidWindow.DialogResult = true;
							this.invalidWindow = null;
							if (MyChannel.CustomizedData.ContainsKey("token"))
							{
								MyChannel.CustomizedData["token"] = ((PlugIn)m_plugin).getToken();
							}
							else
							{
								ch.CustomizedData.Add("token", ((PlugIn)m_plugin).getToken());
							}
						}
						ListAllOriginalSettings();
					}));
					break;
				// On 33030 any earlier dialog is closed first, so at most one is open at a time.
				case 33030:
					this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate ()
					{
						if (windowClosed)
						{
							return;
						}
						if (invalidWindow != null)
						{
							this.invalidWindow.DialogResult = true;
							this.invalidWindow = null;
						}

						MyAccount_AuthorInValid authorInValid = new MyAccount_AuthorInValid();
						authorInValid.textTitle = this.textTitle;
						authorInValid.Owner = this;
						authorInValid.m_plugin = m_plugin;
						authorInValid.Tag = this;
						authorInValid.Channel = ch;
						authorInValid.textSubject.Text = FlickrPlugin.Properties.Resources.MyAccount_Authorized_InValid_Modify_Caption;
						authorInValid.textDescription.Text = FlickrPlugin.Properties.Resources.MyAccount_Authorized_InValid_Modify_Message;
						invalidWindow = authorInValid;
						// ShowDialog runs a nested message loop, so a later 33024 callback can
						// still run and close this dialog with true. Only a false result, when the
						// user cancels, also closes this editor.
						bool? result = authorInValid.ShowDialog();
						if (result != null && result == false)
						{
							this.Close();
						}
					}));
					break;
				// On 33026 the progress bar stops and a warning is shown; the loading panel is
				// left visible.
				case 33026:
					this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate ()
					{
						this.progressbar.IsIndeterminate = false;
						this.progressbar.Visibility = Visibility.Hidden;
						string message = FlickrPlugin.Properties.Resources.String_Connection_Fail_Message;
						string caption = FlickrPlugin.Properties.Resources.String_Connection_Fail_Caption;
						MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
					}));
					break;
			}
		}

		/// <summary>
		/// Fetches every album with a temporary my-account channel so the list shows all albums,
		/// not just the saved selection; the token comes from the shared CustomizedData.
		/// </summary>
		private void ListAllOriginalSettings()
		{
			ChannelInfo tempCh = new ChannelInfo();
			tempCh.Account = this.MyChannel.Account;
			tempCh.Password = this.MyChannel.Password;
			tempCh.AlbumMode = ALBUMMODE.MYALBUM;
			tempCh.Resource = PhotoResource.Flickr;
			tempCh.Source = "Flickr";
			tempCh.CustomizedData = this.MyChannel.CustomizedData;

			// The album list is fetched on a worker thread while the dispatcher keeps pumping, so
			// the window and the loading cancel button stay responsive.
			AlbumInfoCollection infoCollect = null;
			Exception fetchError = null;
			// PushFrame runs a nested dispatcher loop until Continue becomes false. The worker
			// posts that change after the fetch has finished, whether it succeeded or threw, so
			// the loop always ends and the code below runs on the UI thread with the result.
			DispatcherFrame fetchFrame = new DispatcherFrame();
			Thread fetchThread = new Thread(() =>
			{
				try
				{
					infoCollect = this.m_plugin.RetrieveAlbumList(tempCh);
				}
				catch (Exception ex)
				{
					fetchError = ex;
				}
				this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate ()
				{
					fetchFrame.Continue = false;
				}));
			});
			fetchThread.IsBackground = true;
			fetchThread.Start();
			Dispatcher.PushFrame(fetchFrame);
			// An exception caught on the worker is rethrown here, on the thread that called this
			// method.
			if (fetchError != null)
			{
				throw fetchError;
			}
			ChannelInfo ch = this.MyChannel;
			List<string> aId = ch.AlbumId;
			ChannelInfo channel = ch;
			// Only SEQUENCE and RANDOM select a radio button; any other style leaves both
			// unchanged.
			switch (channel.PlayStyle)
			{
				case PLAYSTYLE.SEQUENCE:
					this.rbSequence.IsChecked = true;
					break;
				case PLAYSTYLE.RANDOM:
					this.rbAlbumRandom.IsChecked = true;
					break;
			}
			// The checkbox is ticked only for the exact value "yes"; any other value leaves it as
			// it was.
			if ((string)ch.CustomizedData["hideAllPrivate"] == "yes")
			{
				this.checkbox_AllPrivateAlbums.IsChecked = true;
			}

			// One checkbox per fetched album. DataContext keeps the AlbumInfo so bnDoneClick can
			// read it back. For example, with saved ids a1 and a3 and fetched albums a1, a2 and
			// a3, only a1 and a3 start ticked.
			foreach (AlbumInfo ai in infoCollect)
			{
				CheckBox cbox = new CheckBox();
				cbox.Margin = new Thickness(2, 1, 0, 1);
				cbox.Content = ai.Title;
				cbox.DataContext = ai;
				if (aId.Contains(ai.Id))
				{
					cbox.IsChecked = true;
				}
				else
				{
					cbox.IsChecked = false;
				}
				this.listbox_Albums.Items.Add(cbox);
			}

			this.rb_PlayAll.IsChecked = channel.PlayAll;
			this.rb_PlaySelected.IsChecked = !channel.PlayAll;
			// The album list can be edited only when the "selected albums" option is chosen.
			this.listbox_Albums.IsEnabled = !channel.PlayAll;
			this.spLoading.Visibility = Visibility.Hidden;
		}






		/// <summary>
		/// 設定視窗可在任何地方移動。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Header_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
		{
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

        private void bnDefaultChannelName_Click(object sender, RoutedEventArgs e)
        {
            // The default name is the account followed by a fixed resource suffix.
            this.textChannelName.Text = MyChannel.Account + FlickrPlugin.Properties.Resources.MyAccount_String_Default_Channel_Name;
        }

        private void bnDoneClick(object sender, RoutedEventArgs e)
        {
            // An empty name shows a prompt and saves nothing.
            if (this.textChannelName.Text.Length == 0)
            {
                string caption = FlickrPlugin.Properties.Resources.String_MessageBox_ChannelName_Caption;
                string message = FlickrPlugin.Properties.Resources.String_MessageBox_ChannelName_Message;
                System.Windows.MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Question);
                return;
            }

            ChannelInfo ch = this.MyChannel;

            // The album lists are replaced only in selected mode; with play-all the channel keeps
            // its earlier lists.
            if (this.rb_PlaySelected.IsChecked == true)
            {
                List<String> accountList = new List<String>();
                List<String> albumIDList = new List<String>();
                List<String> albumPwdList = new List<String>();

                for (int a = 0; a < this.listbox_Albums.Items.Count; a++)
                {
                    CheckBox cbox = (CheckBox)this.listbox_Albums.Items[a];
                    if (cbox.IsChecked == true)
                    {
                        AlbumInfo ai = (AlbumInfo)cbox.DataContext;
                        accountList.Add(ai.Account);
                        albumIDList.Add(ai.Id);
                        // The three lists stay index-aligned: an album with no password gets an
                        // empty string. For two ticked albums where only the first has a password,
                        // AlbumPwd is [pw, ""].
                        if (ai.Password != null)
                        {
                            albumPwdList.Add(ai.Password);
                        }
                        else
                        {
                            albumPwdList.Add(String.Empty);
                        }
                    }
                }

                // Selecting no albums shows a message and returns before anything is saved, so the
                // window stays open.
                if (accountList.Count == 0)
                {
                    String caption = FlickrPlugin.Properties.Resources.String_MessageBox_Setting_Album_Empty;
                    System.Windows.MessageBox.Show(caption);
                    return;
                }

                ch.AlbumAccount = accountList;
                ch.AlbumId = albumIDList;
                ch.AlbumPwd = albumPwdList;
            }



            // If neither radio is checked, the channel keeps its previous PlayStyle.
            if (this.rbSequence.IsChecked == true)
            {
                ch.PlayStyle = PLAYSTYLE.SEQUENCE;
            }
            if (this.rbAlbumRandom.IsChecked == true)
            {
                ch.PlayStyle = PLAYSTYLE.RANDOM;
            }

            // An indeterminate (null) checkbox leaves the stored "hideAllPrivate" value unchanged.
            if (this.checkbox_AllPrivateAlbums.IsChecked == true && this.checkbox_AllPrivateAlbums.IsChecked != null)
            {
                ch.CustomizedData["hideAllPrivate"] = "yes";
            }
            else if (this.checkbox_AllPrivateAlbums.IsChecked == false && this.checkbox_AllPrivateAlbums.IsChecked != null)
            {
                ch.CustomizedData["hideAllPrivate"] = "no";
            }

            if (this.rb_PlayAll.IsChecked != null)
            {
                ch.PlayAll = (bool)this.rb_PlayAll.IsChecked;
            }

            ch.Name = this.textChannelName.Text;

            // The host receives the same ChannelInfo object that was edited in place, and then the
            // window closes.
            this.m_host.SetChannelData(this.m_plugin, ch);
            this.Close();
        }

        private void rb_PlaySelected_Checked(object sender, RoutedEventArgs e)
        {
            this.listbox_Albums.IsEnabled = true;
        }

        private void rb_PlaySelected_Unchecked(object sender, RoutedEventArgs e)
        {
            this.listbox_Albums.IsEnabled = false;
        }

    }
}
