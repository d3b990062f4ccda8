/*
 * Main window of the EyeStage desktop client. The constructor binds shortcut commands, wires
 * window, tree and preview events, builds a hidden tray icon, registers SendMsg with DFTM as its
 * callback and asks for device, plugin, playlist and channel refreshes. evtaTixMain_DoLoading then
 * gives the shared allMsgCenter (msg) to the pages and reads the autorun registry value. Playback
 * state is shared through msg.IsPlaying, the _paused flag and the visibility of the preview grid's
 * third child, and showing the window can resume play. On close, OnClosing may cancel while a
 * download or sync runs; otherwise the Closing handler closes the player, removes the tray icon
 * and sends SCHEDULER_CLOSE.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using DigitalFrame.ImageModule;
using DigitalFrame.MessageDefine;
using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;
using DigitalFrame.TerminalManager;
using EvtaTix.Properties;
using Microsoft.Win32;
using Application = System.Windows.Application;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using DataFormats = System.Windows.Forms.DataFormats;
using DragDropEffects = System.Windows.Forms.DragDropEffects;
using DragEventArgs = System.Windows.DragEventArgs;
using MenuItem = System.Windows.Forms.MenuItem;
using MessageBox = System.Windows.MessageBox;
using Orientation = System.Windows.Controls.Orientation;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace EvtaTix
{
	public partial class evtaTixMain : Window, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
	{
		/// <summary>
		/// Shared state and message hub; this same instance is set as AllMsgData on the pages, the
		/// device list and any PlayerWindow, so they all see one IsPlaying, PluginList and
		/// GeneralSetting.
		/// </summary>
		private allMsgCenter msg = new allMsgCenter();
		/// <summary>
		/// Page instances kept for calls such as DisplayPlayingIcon and progress updates; each gets
		/// this window as its Tag in the constructor.
		/// </summary>
		private channelsPage ChannelsPage = new channelsPage();
		private devicesPage devicePage = new devicesPage();
		private photoLibraryPage PhotoLibraryPage = new photoLibraryPage();
		private pLibraryChannelPage PhotoLibraryChannelPage = new pLibraryChannelPage();
		private deviceList deviceListPage = new deviceList();
		private List<string> emptyThumbnailChannels = new List<string>();

		private Point _MouseRelativePlayerContainer = new Point();
		private Size _playerContainerSize = new Size();
		private List<listviewContent> selectedListItems = new List<listviewContent>();
		private Point _startPoint = new Point(-1000d, -1000d);
		private bool IsDragging;
		private ListView livechannelListview;

		private PlayerWindow player;
		private SearchDeviceWindow searchDeviceWindow;
		public SyncProgressWindow syncWindow;
		public System.Windows.Forms.NotifyIcon m_notifyIcon;
		/// <summary>
		/// Playlist Id chosen as the subscription target in command_SubcribeChannel: the selected
		/// node's playlist Id, or "0" when nothing with a playlist is selected.
		/// </summary>
		private string _addCHPlaylistID;
		/// <summary>
		/// Set true only by bnPause_Click and false by bnPlay_Click; evtaTixMain_IsVisibleChanged
		/// reads it so a user pause is not undone when the window is hidden and shown again.
		/// </summary>
		public bool _paused;
		#region 工具列的groupID編號
		/// <summary>
		/// Id of the playlist most recently created by command_AddGroup.
		/// </summary>
		private string strNewGroupGUID;

		private string strRenameGUID;

		#endregion
		public int _currentSyncIndex;
		private string _currentSyncChannelGUID;
		private bool _isEmbaddedPlayerRotate;
		private int filecount;
		private static ObjectDataProvider m_provider;
		private Hashtable _importInfo;

		#region Menu checked item

		private System.Windows.Controls.MenuItem repeatCheckedItem;
		private System.Windows.Controls.MenuItem channelTimerCheckedItem;
		private System.Windows.Controls.MenuItem timeCheckedItem;
		private System.Windows.Controls.MenuItem modeCheckedItem;
		/// <summary>
		/// modeCheckedItem's Name is parsed in PlayerWindowOpen: its last character must be a
		/// digit, which becomes the player mode.
		/// </summary>
		private System.Windows.Controls.MenuItem zoomCheckedItem;
		private System.Windows.Controls.MenuItem transitionsCheckedItem;
		private System.Windows.Controls.MenuItem dateFormateCheckedItem;
		private System.Windows.Controls.MenuItem timeFormateCheckedItem;
		private System.Windows.Controls.MenuItem languageCheckedItem;
		#endregion
		/// <summary>
		/// Gives msg to the channel, photo library and device list pages, hides the loading overlay
		/// and syncs the autorun menu check with the registry.
		/// </summary>
		public void evtaTixMain_DoLoading()
		{

			ChannelsPage.AllMsgData = msg;
			PhotoLibraryPage.AllMsgData = msg;
			deviceListPage.AllMsgData = msg;

			gridLoading.Visibility = System.Windows.Visibility.Hidden;
			string fileName = Process.GetCurrentProcess().MainModule.FileName;
			// Registry.GetValue returns the given default (null) when the value is absent, so the
			// menu item is checked whenever the Run key holds any value under this name.
			string runKey = (string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Run", "DORMETRO_EyeStage", null);
			if (runKey == null)
			{
				menuitem_AutoRun.IsChecked = false;
			}
			else
			{
				menuitem_AutoRun.IsChecked = true;
			}


		}

		/// <summary>
		/// The order matters: InitializeComponent must run first so that named elements such as
		/// rect, gridPreviewPlayer and the tree views exist before handlers are attached to them.
		/// </summary>
		public evtaTixMain()
		{
			InitializeComponent();

			CommandBindings.Add(
				new CommandBinding(CustomShortCutCommands.SubcribeChannelCommand, command_SubcribeChannel));
			CommandBindings.Add(
				new CommandBinding(CustomShortCutCommands.AddGroupCommand, command_AddGroup));
			CommandBindings.Add(new CommandBinding(CustomShortCutCommands.UpdateAllCommand, command_UpdateAll));
			CommandBindings.Add(new CommandBinding(CustomShortCutCommands.ExitAppCommand, command_ExitApp));
			CommandBindings.Add(new CommandBinding(CustomShortCutCommands.HelpCommand, command_EyeStageHelp));

			// The preview rectangle is painted with a VisualBrush of the shared root display, so
			// it mirrors whatever that visual shows. If this fails, the error is swallowed and the
			// rectangle stays unfilled.
			try
			{
				rect.Fill = new VisualBrush(ImageModule.Instance.RootDisplay);
			}
			catch (Exception) { }





			gridPreviewPlayer.MouseLeftButtonDown += gridPreviewPlayer_MouseLeftButtonDown;
			tvChannels.MouseRightButtonUp += tvChannels_MouseRightButtonUp;
			tvPhotoLibrary.PreviewMouseRightButtonUp += tvPhotoLibrary_PreviewMouseRightButtonUp;
			tvDevice.PreviewMouseRightButtonUp += tvDevice_PreviewMouseRightButtonUp;
			SourceInitialized += evtaTixMain_SourceInitialized;
			StateChanged += evtaTixMain_StateChanged;
			Activated += evtaTixMain_Activated;
			Deactivated += evtaTixMain_Deactivated;
			IsVisibleChanged += evtaTixMain_IsVisibleChanged;
			Closing += evtaTixMain_Closing;
			ChannelsPage.Tag = this;
			PhotoLibraryPage.Tag = this;
			PhotoLibraryChannelPage.Tag = this;
			devicePage.Tag = this;
			Init_DragDrop();

			// The tray icon starts hidden; CheckTrayIcon makes it visible whenever the window
			// itself is not visible.
			m_notifyIcon = new System.Windows.Forms.NotifyIcon();
			m_notifyIcon.BalloonTipTitle = "DORMETRO EyeStage";
			m_notifyIcon.Text = "DORMETRO EyeStage";
			// The pack URI is built from this assembly's name so the .ico resource resolves inside
			// this assembly. The icon is loaded at 16x16.
			Uri iconUri =
				new Uri("pack://application:,,,/" + Assembly.GetAssembly(typeof(evtaTixMain)).GetName().Name +
						";component/Images/DORMETRO_FrameControl.ico");
			m_notifyIcon.Icon =
				new Icon(Application.GetResourceStream(iconUri).Stream, 16, 16);
			m_notifyIcon.DoubleClick += m_notifyIcon_Click;
			System.Windows.Forms.ContextMenu notifyIconContextMenu = new System.Windows.Forms.ContextMenu();

			// The menu is filled lazily: notifyIconContextMenu_Popup clears and rebuilds the items
			// each time it opens.
			notifyIconContextMenu.Popup += notifyIconContextMenu_Popup;
			m_notifyIcon.ContextMenu = notifyIconContextMenu;
			// The right pane gets a fresh channelsPage instance, separate from the ChannelsPage
			// field.
			gridRightContent.Child = new channelsPage();
			try
			{
				// SendMsg is registered with DFTM before any message is sent, so DFTM has a way to
				// reach this window. Failures are swallowed so the window still opens.
				DFTM.Instance.ipvWPF = new SendMsgDelegate(SendMsg);
				DFTM.Instance.SendMsg(DFMSG_TYPE.UPDATE_SEARCH_DEVICE, null);
				DFTM.Instance.SendMsg(DFMSG_TYPE.UPDATE_PLUGIN_LIST, null);

				DFTM.Instance.SendMsg(DFMSG_TYPE.UPDATE_PLAYLIST, null);
				DFTM.Instance.SendMsg(DFMSG_TYPE.UPDATE_ALL_CHANNEL, null);
			}
			catch (Exception) { }


		}

		/// <summary>
		/// Clears and rebuilds the items on every popup: Open, separator, About, separator, Exit.
		/// The second divider is a newly created separator item rather than the same object added
		/// twice.
		/// </summary>
		void notifyIconContextMenu_Popup(object sender, EventArgs e)
		{
			System.Windows.Forms.ContextMenu m = sender as System.Windows.Forms.ContextMenu;
			m.MenuItems.Clear();
			MenuItem mi1 = new MenuItem(Properties.Resources.Menuitem_NotifyIcon_Open, m_notifyIcon_Click);
			MenuItem mis = new MenuItem("-");
			MenuItem about = new MenuItem(Properties.Resources.Menuitem_Main_Help_HelpAboutMonaco,
										  aboutAppMenuitem_Click);
			MenuItem mi4 = new MenuItem(Properties.Resources.Menuitem_Main_File_Exit,
										exitAppMenuitem_Click);


			m.MenuItems.Add(mi1);
			m.MenuItems.Add(mis);
			m.MenuItems.Add(about);
			mis = new MenuItem("-");
			m.MenuItems.Add(mis);
			m.MenuItems.Add(mi4);
			m_notifyIcon.ContextMenu = m;

		}
		private AboutWindow _aboutWindow;
		/// <summary>
		/// Used both for double-clicking the tray icon and for the Open menu item. Any About dialog
		/// is closed first, then the window is shown, restored from minimized and brought to the
		/// front.
		/// </summary>
		void m_notifyIcon_Click(object sender, EventArgs e)
		{
			if (_aboutWindow != null)
			{
				_aboutWindow.Close();
				_aboutWindow = null;
			}
			this.Show();
			this.WindowState = WindowState.Normal;
			this.Activate();
		}

		/// <summary>
		/// Opens at most one About dialog. ShowDialog blocks until it closes, and win_Closing
		/// clears _aboutWindow so a later click can open it again.
		/// </summary>
		private void aboutAppMenuitem_Click(object sender, EventArgs e)
		{
			if (_aboutWindow == null)
			{
				AboutWindow aw = new AboutWindow();
				aw.Owner = this;
				aw.WindowStartupLocation = WindowStartupLocation.CenterScreen;
				aw.Closing += win_Closing;
				_aboutWindow = aw;
				_aboutWindow.ShowDialog();
			}

		}
		void win_Closing(object sender, CancelEventArgs e)
		{
			_aboutWindow = null;
		}
		private void exitAppMenuitem_Click(object sender, EventArgs e)
		{
			this.Close();
		}
		/// <summary>
		/// Keeps the tray icon in step with visibility. When the window becomes visible, playback
		/// restarts only if the preview overlay (child 2) is collapsed, the user has not paused,
		/// and the first device node, when present, is not transmitting. Only tvDevice.Items[0] is
		/// checked.
		/// </summary>
		void evtaTixMain_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			CheckTrayIcon();
			if (this.IsVisible)
			{
				DigitalFrame.StructureDefine.DeviceInfo di = null;
				if (tvDevice.Items.Count != 0)
					di = (tvDevice.Items[0] as treeviewContent).MyDeviceInfo;
				if (gridPreviewPlayer.Children[2].Visibility == System.Windows.Visibility.Collapsed && !_paused)
				{
					if (di == null || (di != null && !di.IsTransmit))
					{
						DFTM.Instance.SendMsg(DFMSG_TYPE.SCHEDULER_START, null);
						OnButtonPlayClick();
					}
				}
			}
		}
		public bool? _searchDeviceResult = null;

		public PlayerWindow Player
		{
			set { this.player = value; }
		}

		public SearchDeviceWindow SearchDeviceWindow
		{
			set
			{
				this.searchDeviceWindow = value;
			}
		}

		/// <summary>
		/// The tray icon is shown exactly when the window is hidden. The null check matters because
		/// the Closing handler disposes the icon and sets it to null.
		/// </summary>
		public void CheckTrayIcon()
		{
			if (m_notifyIcon != null)
				m_notifyIcon.Visible = !IsVisible;
		}

		[DllImport("user32.dll")]
		private static extern IntPtr MonitorFromWindow(IntPtr hwnd, int dwFlags);

		[DllImport("user32.dll")]
		public static extern bool GetMonitorInfo(HandleRef hmonitor, [In, Out] MONITORINFOEX monitorInfo);

		private const int MONITOR_DEFAULTTONEAREST = 2;


		/// <summary>
		/// Caps MaxWidth and MaxHeight to the working area of the monitor nearest the window,
		/// converted from device pixels to WPF units, plus 5 in each direction. Example: at 144 DPI
		/// with a 1920x1040 px work area, (1925, 1045) is scaled by 96/144, giving about 1283.3 x
		/// 696.7.
		/// </summary>
		void evtaTixMain_SourceInitialized(object sender, EventArgs e)
		{
			WindowInteropHelper windowInteropHelper = new WindowInteropHelper(this);
			IntPtr monitor = MonitorFromWindow(windowInteropHelper.Handle, MONITOR_DEFAULTTONEAREST);

			MONITORINFOEX monitorInfo = new MONITORINFOEX();
			// cbSize must hold the structure's size before GetMonitorInfo is called, so the API
			// knows which structure layout it is filling.
			monitorInfo.cbSize = Marshal.SizeOf(monitorInfo);
			GetMonitorInfo(new HandleRef(this, monitor), monitorInfo);

			HwndSource source = HwndSource.FromHwnd(windowInteropHelper.Handle);
			// Without an HwndSource or a composition target there is no device-to-WPF transform,
			// so the size limits are left unchanged.
			if (source == null)
				return;
			if (source.CompositionTarget == null)
				return;
			var m = source.CompositionTarget.TransformFromDevice;
			var workingAreaRECT = monitorInfo.rcWork;
			var dpiCorrectedSize = m.Transform(new Point(workingAreaRECT.Right - workingAreaRECT.Left + 5, workingAreaRECT.Bottom - workingAreaRECT.Top + 5));


			MaxWidth = dpiCorrectedSize.X;
			MaxHeight = dpiCorrectedSize.Y;
		}
		/// <summary>
		/// While msg reports a download or sync in progress, the user must confirm exiting.
		/// Answering No sets Cancel and skips base.OnClosing, which is what raises the Closing
		/// event, so evtaTixMain_Closing does not run and the tray icon and scheduler are left as
		/// they are.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			if (msg.IsDownloadingSyncing)
			{
				string messageboxCaption = Properties.Resources.String_MessageBox_ExitinImporting_Caption;
				string messageboxText = Properties.Resources.String_MessageBox_ExitinImporting_Message;
				MessageBoxResult result = MessageBox.Show(messageboxText, messageboxCaption, MessageBoxButton.YesNo,
														  MessageBoxImage.Warning);
				if (result == MessageBoxResult.Yes)
					base.OnClosing(e);
				else
				{
					e.Cancel = true;
				}
			}
			else
			{
				base.OnClosing(e);
			}
		}
		/// <summary>
		/// Closes any open player through its CloseCommand, disposes the tray icon and sets it to
		/// null, then tells the scheduler to close.
		/// </summary>
		void evtaTixMain_Closing(object sender, CancelEventArgs e)
		{
			if (player != null)
			{
				PlayerWindow.CloseCommand.Execute(null, player.CloseBox);
			}
			m_notifyIcon.Dispose();
			m_notifyIcon = null;
			DFTM.Instance.SendMsg(DFMSG_TYPE.SCHEDULER_CLOSE, null);

		}

		void evtaTixMain_Activated(object sender, EventArgs e)
		{
			HeaderGrid.Background = Brushes.Transparent;
			BottomGrid.Background = Brushes.Transparent;
		}
		/// <summary>
		/// An inactive window gets a white tint at alpha 0x33 (51 of 255, about 20%) on the header
		/// and footer; Activated makes them transparent again.
		/// </summary>
		void evtaTixMain_Deactivated(object sender, EventArgs e)
		{

			HeaderGrid.Background = new SolidColorBrush(Color.FromArgb(0x33, 0xff, 0xff, 0xff));
			BottomGrid.Background = new SolidColorBrush(Color.FromArgb(0x33, 0xff, 0xff, 0xff));
		}
		/// <summary>
		/// When called off the UI thread, UpdateLayout and Activate are run on the UI thread
		/// synchronously at Send priority; on the UI thread they are skipped. The refresh messages
		/// are then sent from the calling thread, and msg is reattached to the two pages.
		/// </summary>
		private void InitializeData()
		{

			if (!Dispatcher.CheckAccess())
				Dispatcher.Invoke(DispatcherPriority.Send, new UpdateStatus(delegate()
			   {
				   UpdateLayout();
				   Activate();

			   }));
			DFTM.Instance.SendMsg(DFMSG_TYPE.UPDATE_SEARCH_DEVICE, null);
			DFTM.Instance.SendMsg(DFMSG_TYPE.UPDATE_PLAYLIST, null);
			DFTM.Instance.SendMsg(DFMSG_TYPE.UPDATE_ALL_CHANNEL, null);

			ChannelsPage.AllMsgData = msg;
			PhotoLibraryPage.AllMsgData = msg;

		}

		/// <summary>
		/// Sets the loading text from any thread: directly on the UI thread, otherwise through a
		/// synchronous Send-priority invoke, with any exception from that invoke swallowed.
		/// </summary>
		private void UpdateInitialStatus(string strStatus)
		{
			if (!textLoading.Dispatcher.CheckAccess())
			{
				try
				{
					textLoading.Dispatcher.Invoke(DispatcherPriority.Send, new UpdateStatus(delegate()
						   {
							   textLoading.Text = strStatus;
							   textLoading.UpdateLayout();
						   }));
				}
				catch { }
			}
			else
			{
				textLoading.Text = strStatus;
			}

		}
		#region header drag
		/// <summary>
		/// Drags only while BnMax is visible, which evtaTixMain_StateChanged sets in the Normal
		/// state, so a maximized window is not dragged. The pressed-button check matters because
		/// DragMove throws when the left button is up.
		/// </summary>
		private void UpGrid_MouseLeftButtonDown(object sender, MouseEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed && BnMax.Visibility == Visibility.Visible)
			{
				DragMove();
			}
		}


		private void BottomGrid_MouseLeftButtonDown(object sender, MouseEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed && BnMax.Visibility == Visibility.Visible)
			{
				DragMove();
			}

		}

		/// <summary>
		/// The loading overlay drags the window with no state or button check.
		/// </summary>
		private void gridLoading_PreviewMouseLeftButtonDown(object sender, MouseEventArgs e)
		{
			DragMove();
		}
		#endregion
		#region EventHandler
		#region Menu
		#region Command
		/// <summary>
		/// If no plugins are known yet, a plugin list refresh is requested first. The plugins are
		/// then copied out of the msg.PluginList hashtable into a list for the Subcribed dialog.
		/// Any exception while creating or showing the dialog produces a plugin error warning
		/// instead.
		/// </summary>
		private void command_SubcribeChannel(object sender, ExecutedRoutedEventArgs e)
		{
			if (msg.PluginList.Count == 0)
			{
				DFTM.Instance.SendMsg(DFMSG_TYPE.UPDATE_PLUGIN_LIST, null);
			}
			treeviewContent node = treeviewLeftMenu.SelectedItem as treeviewContent;
			if (node != null && node.PlayListInfo != null)
				_addCHPlaylistID = node.PlayListInfo.Id;
			else
				_addCHPlaylistID = "0";
			List<DFPlugin> plugList = new List<DFPlugin>();
			foreach (DictionaryEntry de in msg.PluginList)
			{
				plugList.Add(de.Value as DFPlugin);
			}

			try
			{
				Subcribed sc = new Subcribed();
				sc.PluginList = plugList;
				sc.Owner = this;
				sc.ShowDialog();
			}
			catch
			{
				string messageBoxText = Properties.Resources.String_MessageBox_PluginError_Message;
				MessageBox.Show(messageBoxText, "", MessageBoxButton.OK, MessageBoxImage.Warning);

			}
		}
		/// <summary>
		/// Creates a playlist with a new GUID, stored in strNewGroupGUID.
		/// allMsgCenter.GetPlaylistName receives the localized default name and the existing
		/// playlists, and writes back the name to use. ADD_PLAYLIST is sent before UPDATE_PLAYLIST
		/// so the refresh includes the new group; the channels tree is then expanded.
		/// </summary>
		private void command_AddGroup(object sender, ExecutedRoutedEventArgs e)
		{
			PlaylistInfo pl = new PlaylistInfo();
			pl.Id = System.Guid.NewGuid().ToString();
			strNewGroupGUID = pl.Id;
			string strTitleTmp = Properties.Resources.String_NewGroup;
			allMsgCenter.GetPlaylistName(strTitleTmp, msg.GeneralSetting.PlaylistCollection, out strTitleTmp);
			pl.Name = strTitleTmp;
			DFTM.Instance.SendMsg(DFMSG_TYPE.ADD_PLAYLIST, pl);
			DFTM.Instance.SendMsg(DFMSG_TYPE.UPDATE_PLAYLIST, null);


			tvChannels.IsExpanded = true;
		}
		/// <summary>
		/// Does nothing when the photo library tree is empty. Each library item whose channel GUID
		/// is also in msg.ChannelChCollection is added to the update queue, skipping duplicates.
		/// Example: collection {A, B} and library {B, C} queue B; library {C} alone shows a warning
		/// and returns.
		/// </summary>
		private void command_UpdateAll(object sender, ExecutedRoutedEventArgs e)
		{
			if (tvPhotoLibrary.HasItems)
			{
				List<string> allChannelGUIDList = new List<string>();
				SimplifyChannelInfoCollection tmp = msg.ChannelChCollection;
				for (int i = 0; i < tmp.Count; i++)
				{
					allChannelGUIDList.Add(tmp[i].CHGUID);
				}
				bool isEmptySubscribed = true;
				DFTM.Instance.SendMsg(DFMSG_TYPE.GET_ACTIVED_PLUGIN_LIST, null);
				List<string> updateChannelGUIDs = msg.UpdateChannelGUID;
				CustomObservableCollection<treeviewContent> list = tvPhotoLibrary.ItemsSource as CustomObservableCollection<treeviewContent>;
				for (int i = 0; i < list.Count; i++)
				{
					if (allChannelGUIDList.Contains(list[i].SimChannel.CHGUID))
					{
						isEmptySubscribed = false;
						if (!updateChannelGUIDs.Contains(list[i].SimChannel.CHGUID))
						{
							updateChannelGUIDs.Add(list[i].SimChannel.CHGUID);
						}
					}
				}
				if (isEmptySubscribed)
				{
					string messageboxCaption = Properties.Resources.String_Update_MessageBox_Caption;
					string messageboxText = Properties.Resources.String_Update_MessageBox_Message;
					MessageBox.Show(messageboxText, messageboxCaption, MessageBoxButton.OK,
										  MessageBoxImage.Warning);
					return;
				}
				else
					msg.UpdateChannelGUID = updateChannelGUIDs;
				// Both progress views are refreshed with the current download progress before
				// UPDATE_ALL_CHANNEL starts the update.
				PhotoLibraryPage.PhotoLibraryPage_DownloadProgress(msg.DownloadProgress);
				PhotoLibraryChannelPage.ProgressBarProgress(msg.DownloadProgress);
				DFTM.Instance.SendMsg(DFMSG_TYPE.UPDATE_ALL_CHANNEL, null);
			}
		}
		private void command_ExitApp(object sender, ExecutedRoutedEventArgs e)
		{
			this.Close();
		}
		/// <summary>
		/// Opens the localized help link with the shell; any failure to start it is ignored.
		/// </summary>
		private void command_EyeStageHelp(object sender, ExecutedRoutedEventArgs e)
		{
			string eyeStageHelpLink = Properties.Resources.Menuitem_Main_Help_Help_AboutEyeStage_Link;
			try
			{
				Process.Start(eyeStageHelpLink);
			}
			catch (Exception)
			{

			}
		}
		#endregion
		#endregion
		#region gridPreviewPlayer
		private void gridPreviewPlayer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			PlayerWindowOpen();
		}
		/// <summary>
		/// Reuses an existing player, only restoring it if minimized. Otherwise it builds one tied
		/// to msg and the shared root display, copies the play state and settings, and shows it. In
		/// both cases hotkey_execute then brings the player forward.
		/// </summary>
		public void PlayerWindowOpen()
		{
			if (player != null)
			{
				if (player.WindowState == WindowState.Minimized)
				{
					player.WindowState = WindowState.Normal;
				}
			}
			else
			{
				PlayerWindow pw = new PlayerWindow();
				pw._allMsgData = msg;
				pw.Tag = this;
				pw.IsInitialize = true;
				pw.addPlayerContent(ImageModule.Instance.RootDisplay);
				pw.IsPlaying = msg.IsPlaying;
				pw.PlayerGeneralSetting = msg.GeneralSetting;
				string strMode = modeCheckedItem.Name;
				// The mode is the last character of the checked mode item's Name: a name ending in
				// "3" gives mode 3. A non-digit there makes int.Parse throw a FormatException.
				int _mode = int.Parse(strMode[strMode.Length - 1].ToString());
				pw.setCurrentMode(_mode);
				pw.Show();
				player = pw;
			}
			hotkey_execute();
		}
		/// <summary>
		/// Takes the player's window handle on the UI thread. A background worker then waits 10 ms,
		/// calls SwitchToThisWindow on that handle, and, if a player still exists, restores the
		/// player's Owner to Normal through the player's dispatcher.
		/// </summary>
		void hotkey_execute()
		{
			IntPtr _handle = new WindowInteropHelper(player).Handle;
			BackgroundWorker worker = new BackgroundWorker();
			worker.DoWork += delegate(object s, DoWorkEventArgs args)
			{
				Thread.Sleep(10);
				SwitchToThisWindow(_handle, true);
				if (player != null)
					player.Dispatcher.Invoke(DispatcherPriority.Send, new UpdateStatus(delegate()
					{
						player.Owner.WindowState = WindowState.Normal;
					}));
			};
			worker.RunWorkerAsync();

		}

		[DllImport("user32.DLL")]
		private static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);
		#endregion

		#region WindowStyle

		#region Header
		private void bnMinimizeClick(object sender, RoutedEventArgs e)
		{
			this.WindowState = WindowState.Minimized;

		}
		private void bnMaximizeClick(object sender, RoutedEventArgs e)
		{
			this.WindowState = WindowState.Maximized;
		}
		private void bnNormalSizeClick(object sender, RoutedEventArgs e)
		{
			this.WindowState = WindowState.Normal;
		}
		/// <summary>
		/// Shows whichever of the maximize and restore buttons applies. A minimized state changes
		/// neither button.
		/// </summary>
		void evtaTixMain_StateChanged(object sender, EventArgs e)
		{
			if (WindowState == System.Windows.WindowState.Normal)
			{
				BnNormal.Visibility = Visibility.Hidden;
				BnMax.Visibility = Visibility.Visible;
			}
			if (WindowState == System.Windows.WindowState.Maximized)
			{
				BnMax.Visibility = Visibility.Hidden;
				BnNormal.Visibility = Visibility.Visible;
			}
		}

		#endregion

		#region Footer
		/// <summary>
		/// Starts playback through OnButtonPlayClick, sends SCHEDULER_START and clears _paused so
		/// later visibility changes may resume play.
		/// </summary>
		private void bnPlay_Click(object sender, RoutedEventArgs e)
		{
			OnButtonPlayClick();
			DFTM.Instance.SendMsg(DFMSG_TYPE.SCHEDULER_START, null);
			_paused = false;
		}
		/// <summary>
		/// SCHEDULER_START is sent here only when msg was not already playing. The method then
		/// marks msg as playing, collapses the preview overlay, swaps the play and pause buttons
		/// and labels, marks the channel in use on both pages, and updates any open player.
		/// </summary>
		public void OnButtonPlayClick()
		{
			msg.IsLoadingImage = true;
			if (!msg.IsPlaying)
			{
				DFTM.Instance.SendMsg(DFMSG_TYPE.SCHEDULER_START, null);
			}
			msg.IsPlaying = true;
			if (gridPreviewPlayer.Children[2].Visibility == Visibility.Visible)
			{
				gridPreviewPlayer.Children[2].Visibility = Visibility.Collapsed;
			}
			bnPlay.Visibility = Visibility.Hidden;
			bnPause.Visibility = Visibility.Visible;
			textPause.Visibility = Visibility.Visible;
			textPlay.Visibility = Visibility.Hidden;
			ChannelsPage.DisplayPlayingIcon(msg.ChannelInUse);
			PhotoLibraryPage.DisplayPlayingIcon(msg.ChannelInUse);
			SetChannelInUse(msg.ChannelInUse);
			toggle_IsPlaying.IsChecked = true;
			if (player != null)
			{
				player.IsPlaying = true;
				player.OnLoading = true;
			}
			// If the first device node is transmitting, the device list is replaced with a single
			// row for that device and the row is selected.
			if (tvDevice.Items.Count != 0)
			{
				DigitalFrame.StructureDefine.DeviceInfo di = (tvDevice.Items[0] as treeviewContent).MyDeviceInfo;
				if (di.IsTransmit)
				{
					CustomObservableCollection<listviewContent> lvc = new CustomObservableCollection<listviewContent>();
					lvc.Add(new listviewContent(di.DeviceName, di.DeviceID, null, di.IsConnect, di.IsTransmit, null, msg.IsPlaying));
					deviceListPage.AllMsgData = msg;
					deviceListPage.lvDeviceList.ItemsSource = lvc;
					if (deviceListPage.lvDeviceList.Items.Count > 0)
					{
						deviceListPage.lvDeviceList.SelectedIndex = 0;
					}
				}
			}
		}
		/// <summary>
		/// Runs OnButtonPauseClick, marks any player as not playing, sets _paused so showing the
		/// window again won't auto-resume, and sends SCHEDULER_STOP.
		/// </summary>
		private void bnPause_Click(object sender, RoutedEventArgs e)
		{
			OnButtonPauseClick();
			if (player != null)
			{
				player.IsPlaying = false;
			}
			_paused = true;
			DFTM.Instance.SendMsg(DFMSG_TYPE.SCHEDULER_STOP, null);
		}
		#endregion
		#endregion

		#endregion
	}
}
