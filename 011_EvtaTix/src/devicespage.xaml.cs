/*
 * A WPF page for one device: it shows the device's details and two channel lists, one of channels
 * to sync to the device and one of channels to delete from it, and turns the user's choices into
 * sync or delete requests. Setting MyDeviceInfo fills the labels and rebuilds the delete list. The
 * sync and delete buttons check the selection and open a SyncProgressWindow.
 * SyncCheckGalleryContains, SyncGallery and Sync_Delete each put the chosen channels in a
 * Hashtable keyed by device id, record the mode and count in AllMsgData, and send MSG_SET_SYNC
 * through DFTM.Instance. Tag must hold the evtaTixMain window, and AllMsgData must be set, before
 * these run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Collections;
using EvtaTix.Properties;
using DigitalFrame.MessageDefine;
using DigitalFrame.StructureDefine;
using DigitalFrame.TerminalManager;
namespace EvtaTix
{
	/// <summary>
	/// devicesPage.xaml 的互动逻辑
	/// </summary>
	public partial class devicesPage : System.Windows.Controls.UserControl
	{
		#region 有关于storage的变数
		private Int64 _totalMemory;
		/// <summary>
		/// Set in kilobytes by RadioButton_SelectChannels_Checked, which divides its byte total by
		/// 1024.
		/// </summary>
		private Int64 _currentSelectMemory;
		/// <summary>
		/// Shared message state; this page writes SyncCount, CurrentSyncDelete and SyncGUID on it
		/// before each MSG_SET_SYNC.
		/// </summary>
		private allMsgCenter _allMsg;
		#endregion

		/// <summary>
		/// Most members dereference this, so MyDeviceInfo must be assigned before DisplayCardName,
		/// CardSelected or any sync or delete action runs.
		/// </summary>
		private DigitalFrame.StructureDefine.DeviceInfo _deviceInfo;

		/// <summary>
		/// The last SlotWindow opened by OnBrowseSlotClick, kept so GetCardGalleryResponse can
		/// forward replies to it.
		/// </summary>
		public SlotWindow _slotwindow;

        public devicesPage()
		{
 			// InitializeComponent must come first because it creates the radio buttons and list
 			// boxes set below.
 			this.InitializeComponent();
			// Starting state is "sync all" with the sync list disabled, and "delete selected" with
			// the delete list enabled, so the checked radios and list states agree.
			this.radioBn_SelecteAll.IsChecked = true;
			this.radioBn_DeleteSelecteChannels.IsChecked = true;
			this.listbox_Channels.IsEnabled = false;
			this.listbox_DeleteChannels.IsEnabled = true;
            this.Loaded += new RoutedEventHandler(devicesPage_Loaded);
		}

        private void devicesPage_Unloaded(object sender, RoutedEventArgs e)
        {
			
        }

		private void devicesPage_Loaded(object sender, RoutedEventArgs e)
		{
			// Forces a layout pass so the visible rows have item containers before any code looks
			// them up.
			this.listbox_Channels.UpdateLayout();
			this.listbox_DeleteChannels.UpdateLayout();
		}

		public Int64 TotalMemory
		{
			get{return _totalMemory;}
			set{_totalMemory = value;}
		}

		public Int64 CurrentSelectMemory
		{
			get{return _currentSelectMemory;}
			set 
			{
				_currentSelectMemory = value;
				ProgressBarState();
			}
		}

		public allMsgCenter AllMsgData
		{
			get{return _allMsg;}
			set{_allMsg = value;}
		}

		public string CardSelected
		{
			// Write-only: shows the card in the destination labels, stores it as CardInuse, and
			// sends MSG_MODIFY_DEVICE_INFO with the whole device info.
			set
			{
				DisplayCardName(value);
				this.MyDeviceInfo.CardInuse = value;
				DFTM.Instance.SendMsg(SettingMsg.MSG_MODIFY_DEVICE_INFO, MyDeviceInfo);
			}
		}

        /// <summary>
        /// A null name falls back to the stored CardInuse. "favor" maps to the internal-memory
        /// label and "USB" to the USB label; any other name gets the slot label. Both labels then
        /// read "&lt;label&gt; in &lt;DeviceName&gt;".
        /// </summary>
        public void DisplayCardName(string cardname)
        {
			if (cardname == null)
			{
				cardname = this.MyDeviceInfo.CardInuse;
			}

				if (cardname == "favor")
				{
					textSyncDestination.Text = Properties.Resources.DevicePage_String_SyncDestination_InternalMemory + " in " + _deviceInfo.DeviceName;
					textDeleteDestination.Text = Properties.Resources.DevicePage_String_SyncDestination_InternalMemory + " in " + _deviceInfo.DeviceName;
					return;
				}
				else
					if (cardname == "USB")
					{
						textSyncDestination.Text = Properties.Resources.DevicePage_String_SyncDestination_USB + " in " + _deviceInfo.DeviceName;
						textDeleteDestination.Text = Properties.Resources.DevicePage_String_SyncDestination_USB + " in " + _deviceInfo.DeviceName;
						return;
					}
					else
					{
						textSyncDestination.Text =Properties.Resources.DevicePage_String_SyncDestination_Slot + " in " + _deviceInfo.DeviceName;
						textDeleteDestination.Text = Properties.Resources.DevicePage_String_SyncDestination_Slot + " in " + _deviceInfo.DeviceName;
					}
        }

		public DigitalFrame.StructureDefine.DeviceInfo MyDeviceInfo
		{
			get { return _deviceInfo; }
			set
			{
				_deviceInfo = value;

				// _deviceInfo is assigned above before any field is read, because DisplayCardName
				// reads it too.
				this.txtDeviceName.Text = _deviceInfo.DeviceName;
				this.txtIPAddress.Text = _deviceInfo.IPAddress;
				// Shows only the last six characters of the upper-cased id: "00a1b2c3d4e5" becomes
				// "C3D4E5". An id shorter than six characters makes Substring throw.
				string serialnumber = _deviceInfo.DeviceID.ToUpper();
				serialnumber = serialnumber.Substring(serialnumber.Length -6 ,6);
				this.txtSerialNumber.Text = serialnumber;

				// Splits the version into pairs behind a "V". i counts characters since the last
				// separator, and the third one is given a " . " prefix: "1234" gives "V12 . 34"
				// and "12345" gives "V12 . 34 . 5".
				string firmware = "V";
				int i = 0;
				foreach (char c in _deviceInfo.FirmwareVersion)
				{
					if (i == 2)
					{
						i = 1;
						firmware = firmware + " . " + c.ToString();
						continue;
					}
					
					firmware = firmware + c.ToString();
					i++;
				}

				this.txtSoftwareVersion.Text =  firmware;

				DisplayCardName(value.CardInuse);
				
				SimplifyChannelInfoCollection existChannels = new SimplifyChannelInfoCollection();
				// The delete list is only rebuilt when the device reports channels; otherwise the
				// previous ItemsSource and Delete button state stay.
				if (_deviceInfo.PhotoLibraryChannels != null)
				{
					existChannels = _deviceInfo.PhotoLibraryChannels;
					CustomObservableCollection<listviewContent> SourceListViewContent = new CustomObservableCollection<listviewContent>();

					foreach (SimplifyChannelInfo info in existChannels)
					{
						SourceListViewContent.Add(new listviewContent(info));
					}

					this.listbox_DeleteChannels.ItemsSource = SourceListViewContent;
					// Delete is only enabled when the device has at least one channel to offer.
					this.buttonDelete.IsEnabled = this.listbox_DeleteChannels.Items.Count == 0 ? false : true;
				}

				// The path and both action descriptions show the device name.
				this.textCurrentPath.Text = _deviceInfo.DeviceName;
				this.textDeviceDeleteDescription.Text = _deviceInfo.DeviceName;
				this.textDeviceSyncDescription.Text = _deviceInfo.DeviceName;

			}
		}

		/// <summary>
		/// The container of the item at index i; an item scrolled out of view gets its container
		/// generated first.
		/// </summary>
		private static System.Windows.Controls.ListBoxItem ContainerFromIndex(ListBox listbox, int i)
		{
			System.Windows.Controls.ListBoxItem item = listbox.ItemContainerGenerator.ContainerFromIndex(i) as System.Windows.Controls.ListBoxItem;
			if (item == null)
			{
				// A virtualized list only creates containers for rows in view, so scrolling to the
				// item and running layout lets the generator make one; the result can still be
				// null.
				listbox.ScrollIntoView(listbox.Items[i]);
				listbox.UpdateLayout();
				item = listbox.ItemContainerGenerator.ContainerFromIndex(i) as System.Windows.Controls.ListBoxItem;
			}
			return item;
		}

		private void ConvertStringToLong(CardInfo cardinfo)
		{
		}


		private void RadioButton_AllChannels_Checked(object sender, RoutedEventArgs e)
		{
			// "All" mode disables the list and clears its selection; -1 means no row is selected.
			if (this.radioBn_SelecteAll.IsChecked.Value)
			{
				this.listbox_Channels.IsEnabled = false;
				this.listbox_Channels.SelectedIndex = -1;
			}
		}

		private void RadioButton_SelectChannels_Checked(object sender, RoutedEventArgs e)
		{
			if (radioBn_SelecteChannels.IsChecked == true)
			{
				this.listbox_Channels.IsEnabled = true;

				Int64 tempmemory = 0;

				#region Calculate the total select channel memory in byte.

				// Adds DirSize, in bytes, of each checked row. The item template must be a Border
				// whose first child is the CheckBox. Rows without a generated container are
				// skipped rather than scrolled into view.
				for(int i = 0;i<this.listbox_Channels.Items.Count;i++)
				{
					System.Windows.Controls.ListBoxItem item = this.listbox_Channels.ItemContainerGenerator.ContainerFromIndex(i) as System.Windows.Controls.ListBoxItem;
					if (item != null)
					{
						Border border = VisualTreeHelper.GetChild(item, 0) as Border;
						CheckBox checkbox = VisualTreeHelper.GetChild(border, 0) as CheckBox;
						if (checkbox.IsChecked == true)
						{

							tempmemory = tempmemory + (item.DataContext as listviewContent).DirSize;
						}
					}
                }

				#endregion

				// Integer division truncates: 2048 + 1024 bytes gives 3, and 1500 bytes gives 1.
				CurrentSelectMemory = tempmemory / 1024; 
				ProgressBarState();
	        }
		}

		#region OnCheckBoxClicked Event

		private void OnCheckBoxClicked(object sender, RoutedEventArgs e)
		{
			// Takes the channel from the clicked element's DataContext and selects its row in each
			// list that holds it, so one channel can be selected in both lists. Rows with no
			// container are left alone.
			listviewContent mySchInfo = (e.OriginalSource as FrameworkElement).DataContext as listviewContent;
			#region 如果Sync清单有这个 channel的話 , 那么进行选取
			if (this.listbox_Channels.Items.Contains(mySchInfo))
			{

				System.Windows.Controls.ListBoxItem item = this.listbox_Channels.ItemContainerGenerator.ContainerFromItem(mySchInfo) as System.Windows.Controls.ListBoxItem;
				if (item != null)
				{
					item.IsSelected = true; 
				}
			}
			#endregion

			#region 如果Delete清单有这个 channel的話 , 那么进行选取
			if (this.listbox_DeleteChannels.Items.Contains(mySchInfo))
			{
				System.Windows.Controls.ListBoxItem item = this.listbox_DeleteChannels.ItemContainerGenerator.ContainerFromItem(mySchInfo) as System.Windows.Controls.ListBoxItem; 
				if (item != null)
				{
					item.IsSelected = true;
				}
			}
			#endregion
		}

		#endregion

		private void RadioButton_DeleteSelecteAll_Click(object sender, RoutedEventArgs e)
		{
			// Same pattern as the sync radios: "delete all" disables the list and clears its
			// selection.
			if (this.radioBn_DeleteSelecteAll.IsChecked.Value == true)
			{
				this.listbox_DeleteChannels.IsEnabled = false;
				this.listbox_DeleteChannels.SelectedIndex = -1;
			}
		}
		private void RadioButton_DeleteSelecteChannels_Click(object sender, RoutedEventArgs e)
		{
			if (this.radioBn_DeleteSelecteChannels.IsChecked.Value == true)
			{
				
				this.listbox_DeleteChannels.IsEnabled = true;
			}
		}

		#region ProgressBar的见面状态

		private void ProgressBarState()
		{
		}

		#endregion

		//Slot Browser按下去后透过Pop Up Slot Window让使用者选择要拿视频的Slot
		#region OnBrowseSlotClick Slot Browse按下后出现的Pop Up Window选取Storage品项

		private void OnBrowseSlotClick(object sender, RoutedEventArgs e)
		{
			// The slot window gets this page as Tag and the main window as Owner. Each card
			// becomes a row labelled by its kind, with the CardInfo as its DataContext.
			SlotWindow slotWindow = new SlotWindow(this.MyDeviceInfo);
			slotWindow.Tag = this;
			// this.Tag must hold the evtaTixMain window, or the cast throws.
			slotWindow.Owner = (evtaTixMain)(this.Tag);
			for(int i = 0;i < this.MyDeviceInfo.CardInfos.Count;i++)
			{
				System.Windows.Controls.ListBoxItem item = new System.Windows.Controls.ListBoxItem();
				if(MyDeviceInfo.CardInfos[i].CardName == "favor")
				{
					item.Content = Properties.Resources.DevicePage_String_SyncDestination_InternalMemory;
				}
				else if (MyDeviceInfo.CardInfos[i].CardName == "USB")
				{
					item.Content = Properties.Resources.DevicePage_String_SyncDestination_USB;
				}
				else 
				{
					item.Content = Properties.Resources.DevicePage_String_SyncDestination_Slot;
				}
				
				item.DataContext = MyDeviceInfo.CardInfos[i];
				slotWindow.listbox_SlotList.Items.Add(item);
			}

			// Stored before ShowDialog, which blocks, so gallery replies that arrive while the
			// dialog is open reach this window.
			this._slotwindow = slotWindow;
			slotWindow.ShowDialog();
		}

		public void GetCardGalleryResponse(Hashtable galleryInfo)
		{
			// The response is keyed by device id, and a missing key gives a null size.
			string gallerySize = galleryInfo[this.MyDeviceInfo.DeviceID] as string;

			if (this._slotwindow != null)
			{
				// Every reply clears the pending gallery check. If a cancel was requested, the
				// flag is reset, a stop is sent and the size is dropped; otherwise the size,
				// possibly null, is passed on.
				_slotwindow.IsGalleryCheck = false;
				if (_slotwindow.IsCanceling)
				{
					_slotwindow.IsCanceling = false;
					_slotwindow.SendStopMoveDeviceGallery();
					return;
				}

				_slotwindow.GetGallerySize(gallerySize);

			}
		}

        #endregion

		#region 当Sync按下 , sync progress bar pop up

		private void bnSync_Click(object sender, RoutedEventArgs e)
		{
			// A sync only starts when the chosen card is still among the device's cards.
			if (IsSyncDestionExist())
				SyncClick(MyDeviceInfo.DeviceID);
		}
        /// <summary>
        /// Matches CardInuse by name against CardInfos. When nothing matches, it names the card as
        /// USB for "USB" and as a slot for anything else, including "favor", then returns false.
        /// </summary>
        public bool IsSyncDestionExist()
		{
			#region 选择的Card可能已经被拿掉了

			bool find = false;

			List<CardInfo> cardinfolist = MyDeviceInfo.CardInfos;
			foreach (CardInfo card in cardinfolist)
			{
				if (card.CardName == MyDeviceInfo.CardInuse)
				{
					find = true;
					break;
				}
			}

			if (!find)
			{
				string str;
				if (MyDeviceInfo.CardInuse == "USB")
				{
					str = Properties.Resources.DevicePage_String_SyncDestination_USB;
				}
				else
				{
					str = Properties.Resources.DevicePage_String_SyncDestination_Slot;
				}
				MessageBox.Show(str + " " + Properties.Resources.DevicePage_String_MessageBox_Sync_Destination_Not_Available);
				
			}
			#endregion
			return find;
		}

		public void SyncClick(string device_id)
		{
			SimplifyChannelInfoCollection selectSChInfos = new SimplifyChannelInfoCollection();

			// In "selected channels" mode at least one box must be checked. Each checked channel's
			// shared SChInfo gets IsSyncToDevice set here, although the collected list is used
			// only for the emptiness check.
			if (radioBn_SelecteChannels.IsChecked == true)
			{
				List<string> selectChGuids = new List<string>();
				#region add selected items.

				for(int i=0;i<this.listbox_Channels.Items.Count;i++)
				{
					listviewContent itemContent = this.listbox_Channels.Items[i] as listviewContent;
					System.Windows.Controls.ListBoxItem item = ContainerFromIndex(this.listbox_Channels, i);
					Border border = VisualTreeHelper.GetChild(item, 0) as Border;
					CheckBox checkbox = border.Child as CheckBox;
					if (checkbox.IsChecked.Value)
					{
						selectChGuids.Add(itemContent.SChInfo.CHGUID);
						itemContent.SChInfo.IsSyncToDevice = true;
						selectSChInfos.Add(itemContent.SChInfo);
					}
				}
				#endregion

				if (selectChGuids.Count == 0)
				{
					MessageBox.Show(Properties.Resources.DevicePage_String_MessageBox_Empty_Channels_Message, Properties.Resources.DevicePage_String_MessageBox_Empty_Channels_Caption);
					return;
				}
			}


			// true marks a sync window; bnDelete_Click passes false for a delete.
			SyncProgressWindow progresswindow = new SyncProgressWindow(true);

			progresswindow.Owner = (evtaTixMain)this.Tag;
			progresswindow.Tag = this;

			progresswindow._deviceGUID = this.MyDeviceInfo.DeviceID;
			((evtaTixMain)this.Tag).syncWindow = progresswindow;
			progresswindow.ShowDialog();

		}

		#endregion

		#region 进行Sync all , 先check看看Gallery有没有所有东西。

		public void SyncCheckGalleryContains(string device_id)
		{
			SimplifyChannelInfoCollection selectSChInfos = new SimplifyChannelInfoCollection();

			// In "all" mode the channel list comes from the main window's photo library, and every
			// entry is flagged IsSyncAll and IsSyncToDevice.
			if(radioBn_SelecteAll.IsChecked.Value)
			{
				#region 全部的选项被选择了，那么就将现有的channel都选取起来

				SimplifyChannelInfoCollection result = ((evtaTixMain)this.Tag).getExistPhotoLibraryChannels();
				List<string> existChGuids = new List<string>();
				for(int i = 0;i < result.Count;i++)
				{
					SimplifyChannelInfo info = result[i];
					info.IsSyncAll = true;
					info.IsSyncToDevice = true;
					selectSChInfos.Add(info);
					existChGuids.Add(info.CHGUID);
				}

				// Set before the removal entries are added, so it counts only the channels to
				// send.
				this.AllMsgData.SyncCount = selectSChInfos.Count;

				// Device channels missing from the library are added with IsSyncToDevice false,
				// which marks them for removal. With library {A,B} and device {B,C}, the message
				// holds A and B to sync plus C to remove, and SyncCount is 2.
				for (int i = 0; this.MyDeviceInfo.PhotoLibraryChannels != null && i < this.MyDeviceInfo.PhotoLibraryChannels.Count; i++)
				{
					//去除已经存在的channel。
					SimplifyChannelInfo info = MyDeviceInfo.PhotoLibraryChannels[i];
					if (!existChGuids.Contains(info.CHGUID))
					{
						info.IsSyncAll = true;
						info.IsSyncToDevice = false;
						selectSChInfos.Add(info);
					}
				}

				#endregion

				this.AllMsgData.CurrentSyncDelete = SyncDelete.Sync;

				Hashtable ht = new Hashtable();
				ht.Add(device_id, selectSChInfos);

				DFTM.Instance.SendMsg(UIActionMsg.MSG_SET_SYNC, ht);
				((evtaTixMain)this.Tag).OpenSyncProgressWindow(this.MyDeviceInfo.DeviceID, SyncDelete.Sync, true);
				return;
			}


			#region 清单项Check是不是有勾起来 , 有勾起来就加选起来

			List<string> selectChGuids = new List<string>();
			for(int i=0;i<this.listbox_Channels.Items.Count;i++)
			{
				listviewContent itemContent = this.listbox_Channels.Items[i] as listviewContent;
				System.Windows.Controls.ListBoxItem item = ContainerFromIndex(this.listbox_Channels, i);
				Border border = VisualTreeHelper.GetChild(item, 0) as Border;
				CheckBox checkbox = border.Child as CheckBox;
				if (checkbox.IsChecked.Value)
				{
					selectChGuids.Add(itemContent.SChInfo.CHGUID);
					itemContent.SChInfo.IsSyncToDevice = true;
					selectSChInfos.Add(itemContent.SChInfo);
				}
			}

			// The device id is added only once, because SyncGallery reads the first entry of this
			// list.
			if (!this.AllMsgData.SyncGUID.Contains(device_id))
				this.AllMsgData.SyncGUID.Add(device_id);
			#endregion

			this.AllMsgData.CurrentSyncDelete = SyncDelete.Sync;
			this.AllMsgData.SyncCount = selectSChInfos.Count;
			Hashtable ht2 = new Hashtable();
			ht2.Add(device_id, selectSChInfos);
			DFTM.Instance.SendMsg(UIActionMsg.MSG_SET_SYNC, ht2);
			((evtaTixMain)this.Tag).OpenSyncProgressWindow(this.MyDeviceInfo.DeviceID, SyncDelete.Sync, false);
		}

		#endregion

		#region Sync all。呼叫这个之前要确定，device上，gallery有的东西。此时呼叫这个动作 -- send sync message.

		public void SyncGallery()
		{
			SimplifyChannelInfoCollection selectSChInfos = new SimplifyChannelInfoCollection();

			// Does nothing until a device id has been queued in SyncGUID.
			if (this.AllMsgData.SyncGUID.Count == 0)
				return;
			string device_id = this.AllMsgData.SyncGUID[0];

			// A null IsChecked falls through to the checked-list branch.
			if(this.radioBn_SelecteAll.IsChecked.HasValue)
			{
				if(this.radioBn_SelecteAll.IsChecked.Value)
				{
					#region 全部的选项被选择了，那么就将现有的channel都选取起来

					// Unlike SyncCheckGalleryContains, this sends only the library channels, with
					// no removal entries and no IsSyncAll flag.
					SimplifyChannelInfoCollection result = ((evtaTixMain)this.Tag).getExistPhotoLibraryChannels();
					for (int i = 0; i < result.Count; i++)
					{
						SimplifyChannelInfo info = result[i];
						info.IsSyncToDevice = true;
						selectSChInfos.Add(info);
					}

					#endregion
					this.AllMsgData.CurrentSyncDelete = SyncDelete.Sync;
					this.AllMsgData.SyncCount = selectSChInfos.Count;

					Hashtable ht = new Hashtable();
					ht.Add(device_id, selectSChInfos);

					DFTM.Instance.SendMsg(UIActionMsg.MSG_SET_SYNC, ht);
					return;
				}
			}

			#region 清单项Check是不是有勾起来 , 有勾起来就加选起来

			for(int i=0;i<this.listbox_Channels.Items.Count;i++)
			{
				listviewContent itemContent = this.listbox_Channels.Items[i] as listviewContent;
				// Containers come straight from the generator here, with no scrolling to rows that
				// are out of view.
				System.Windows.Controls.ListBoxItem item = this.listbox_Channels.ItemContainerGenerator.ContainerFromIndex(i) as System.Windows.Controls.ListBoxItem;
				Border border = VisualTreeHelper.GetChild(item, 0) as Border;
				CheckBox checkbox = border.Child as CheckBox;
				if (checkbox.IsChecked.Value)
				{
					itemContent.SChInfo.IsSyncToDevice = true;
					selectSChInfos.Add(itemContent.SChInfo);
				}
			}
			#endregion

			this.AllMsgData.CurrentSyncDelete = SyncDelete.Sync;
			this.AllMsgData.SyncCount = selectSChInfos.Count;
			Hashtable ht2 = new Hashtable();
			ht2.Add(device_id, selectSChInfos);
			DFTM.Instance.SendMsg(UIActionMsg.MSG_SET_SYNC, ht2);
		}

		#endregion

		#region Delete Click

		private void bnDelete_Click(object sender, RoutedEventArgs e)
		{
			// Only "delete selected" mode needs at least one checked row; "delete all" goes
			// straight to the window.
			if (radioBn_DeleteSelecteChannels.IsChecked == true)
			{

				SimplifyChannelInfoCollection selectSChInfos = new SimplifyChannelInfoCollection();

				for(int i = 0;i<this.listbox_DeleteChannels.Items.Count;i++)
				{
					listviewContent itemContent = this.listbox_DeleteChannels.Items[i] as listviewContent;
					System.Windows.Controls.ListBoxItem item = ContainerFromIndex(this.listbox_DeleteChannels, i);
					Border border = VisualTreeHelper.GetChild(item, 0) as Border;
					CheckBox checkbox = border.Child as CheckBox;
					if (checkbox.IsChecked.Value)
					{
						// Both flags false marks a channel to remove from the device.
						itemContent.SChInfo.IsSyncToDevice = false; //-- Remove & Delete
						itemContent.SChInfo.IsSyncAll = false;
						selectSChInfos.Add(itemContent.SChInfo);
					}
				}

				if (selectSChInfos.Count == 0)
				{
					MessageBox.Show(Properties.Resources.DevicePage_String_MessageBox_Empty_Channels_Message, Properties.Resources.DevicePage_String_MessageBox_Empty_Channels_Caption);
					return;
				}
			}


			// false makes this a delete window; Sync_Delete builds the actual request.
			SyncProgressWindow progresswindow = new SyncProgressWindow(false);

			progresswindow.Owner = (evtaTixMain)this.Tag;
			progresswindow.Tag = this;

			progresswindow._deviceGUID = this.MyDeviceInfo.DeviceID;
			((evtaTixMain)this.Tag).syncWindow = progresswindow;
			progresswindow.ShowDialog();

		}

		public void Sync_Delete()
		{
			SimplifyChannelInfoCollection selectSChInfos = new SimplifyChannelInfoCollection();
			string device_id = this.MyDeviceInfo.DeviceID;

			// "Delete all" takes every row in the delete list without reading its checkbox;
			// otherwise only checked rows are taken.
			if (this.radioBn_DeleteSelecteAll.IsChecked.Value)
			{
				for (int i = 0; i < this.listbox_DeleteChannels.Items.Count; i++)
				{
					listviewContent itemContent = this.listbox_DeleteChannels.Items[i] as listviewContent;
					itemContent.SChInfo.IsSyncAll = false;
					itemContent.SChInfo.IsSyncToDevice = false;
					selectSChInfos.Add(itemContent.SChInfo);
				}
			}
			else
			{
				for (int i = 0; i < this.listbox_DeleteChannels.Items.Count; i++)
				{
					listviewContent itemContent = this.listbox_DeleteChannels.Items[i] as listviewContent;
					System.Windows.Controls.ListBoxItem item = ContainerFromIndex(this.listbox_DeleteChannels, i);
					Border border = VisualTreeHelper.GetChild(item, 0) as Border;
					CheckBox checkbox = border.Child as CheckBox;
					if (checkbox.IsChecked.Value)
					{
						itemContent.SChInfo.IsSyncToDevice = false;
						itemContent.SChInfo.IsSyncAll = false;
						selectSChInfos.Add(itemContent.SChInfo);
					}
				}

			}

			this.AllMsgData.CurrentSyncDelete = SyncDelete.Delete;

			Hashtable ht = new Hashtable();
			ht.Add(device_id, selectSChInfos);
			// SyncCount is recorded before sending, matching the entries in the Hashtable.
			this.AllMsgData.SyncCount = selectSChInfos.Count;
			DFTM.Instance.SendMsg(UIActionMsg.MSG_SET_SYNC, ht);
			((evtaTixMain)this.Tag).OpenSyncProgressWindow(MyDeviceInfo.DeviceID, SyncDelete.Delete, false);
		}

		#endregion

		#region -- OnBnRenameClick

		private void OnBnRenameClick(object sender, RoutedEventArgs e)
		{
			// Tag must hold the evtaTixMain window, which becomes both owner and Tag of the rename
			// dialog.
			evtaTixMain main = (evtaTixMain)this.Tag; 
			// The rename dialog gets the device info and the general settings held in AllMsgData.
			deviceRenameWindow renamewindow = new deviceRenameWindow(this.MyDeviceInfo, this.AllMsgData.GeneralSetting);
			renamewindow.Owner = main;
			renamewindow.Tag = main;
			renamewindow.ShowDialog();
		}
		#endregion

	}

}
