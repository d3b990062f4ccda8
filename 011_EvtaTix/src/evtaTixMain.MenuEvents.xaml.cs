/*
 * Handles the main window's menu commands: unpairing devices, switching the UI language, starting
 * with Windows, changing the download folder, syncing, help links, file associations and
 * sync-progress display, plus window resizing and focus helpers. Most handlers read the shared msg
 * state, above all msg.GeneralSetting, and persist changes by sending SAVE_GENERALSET through
 * DFTM.Instance. Dialogs get this window as Owner, and some get it in Tag as well. The language
 * handler rebuilds whichever page sits in gridRightContent so its text is recreated under the new
 * culture. The resize handlers store the mouse position and window size when a drag starts, and
 * each delta computes the new size from that baseline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Globalization;
using System.Threading;
using System.Windows.Threading;
using System.ComponentModel;
using System.Windows.Controls.Primitives;

using System.Collections;

using System.IO;
using System.Net.Cache;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using Microsoft.Win32;
using System.Diagnostics;


using DigitalFrame.StructureDefine;
using DigitalFrame.TerminalManager;
using DigitalFrame.MessageDefine;

namespace EvtaTix
{
    /// <summary>
    /// evtaTixMain.xaml
    /// </summary>
    public partial class evtaTixMain : Window
    {
        #region Menu Event
        /// <summary>
        /// Builds one list row per saved pairing entry in GeneralSetting.ProvenceID, using its name
        /// and GUID, and shows the rows in a modal UnPairDevice dialog; a null or empty list opens
        /// the dialog with no rows.
        /// </summary>
        private void MenuItem_UnPairDevice(object sender, RoutedEventArgs e)
        {
            List<Hashtable> myProvenceID = msg.GeneralSetting.ProvenceID;
            CustomObservableCollection<listviewContent> lvUnPairDevice = new CustomObservableCollection<listviewContent>();
            if (myProvenceID != null && myProvenceID.Count != 0)
            {
                string guid;
                string name;
                foreach (var provenceID in myProvenceID)
                {
                    // Entries are Hashtables, so a missing key or a non-string value gives null
                    // through as, and the row is still added with that null.
                    guid = provenceID["GUID"] as string;
                    name = provenceID["Name"] as string;
                    lvUnPairDevice.Add(new listviewContent(name, guid));
                }
            }
            UnPairDevice unPairDeviceWindow = new UnPairDevice();
            // Tag hands the dialog a reference to this window, and Owner keeps the dialog over it;
            // ShowDialog below blocks until the dialog closes.
            unPairDeviceWindow.Tag = this;
            unPairDeviceWindow.Owner = this;
            unPairDeviceWindow.lvDeviceList.ItemsSource = lvUnPairDevice;
            unPairDeviceWindow.textTip.Text = Properties.Resources.UnPairDeviceWindow_TextBlock_Tip;
            unPairDeviceWindow.ShowDialog();
        }

        /// <summary>
        /// Makes the clicked item the only checked language item, maps its Name to a culture name,
        /// then switches resources, rebuilds the visible page and saves the setting.
        /// </summary>
        private void MenuItem_Language(object sender, RoutedEventArgs e)
        {
            // Unchecking the previously recorded item first makes the language items act like
            // radio buttons; a null record is skipped.
            if (languageCheckedItem != null)
            {
                languageCheckedItem.IsChecked = false;
            }
            languageCheckedItem = sender as MenuItem;
            languageCheckedItem.IsChecked = true;

            GeneralSetting setting = msg.GeneralSetting;
            // Any other item name leaves Language unchanged, so the culture below is built from
            // the language already stored.
            switch (languageCheckedItem.Name)
            {
                case "menuitem_enus":
                    setting.Language = "en";
                    break;
                case "menuitem_zhtw":
                    setting.Language = "zh-TW";
                    break;
                default:
                    break;
            }
            // The resource culture must change before the pages reload so they pick up the new
            // strings; a culture name CultureInfo does not recognise throws here.
            Properties.Resources.Culture = new System.Globalization.CultureInfo(setting.Language);
            ResourceProvider.Refresh();

            //Change the now playing text.if playing.
            NowPlayingText();

            // The cast assumes the right-hand content is a UserControl, and its Name picks the
            // page to rebuild, e.g. "DeviceList" rebuilds the device rows.
            string contentName = (gridRightContent.Child as UserControl).Name;
            switch (contentName)
            {
                case "LiveChannels":
                    {
                        ChannelsPage.LoadChannelList();
                        break;
                    }
                case "MyGallery":
                    {
                        PhotoLibraryPage.LoadPhotoLibraryPage();
                        break;
                    }
                case "DeviceList":
                    {
                        CustomObservableCollection<listviewContent> lvDevice = new CustomObservableCollection<listviewContent>();
                        //For refresh device name.
                        if (tvDevice.Items.Count > 0)
                        {
                            // When the device tree has items, each item's DeviceInfo supplies the
                            // name, ID and connect and transmit flags, so renamed devices show
                            // their new names.
                            for (int i = 0; i < tvDevice.Items.Count; i++)
                            {
                                DeviceInfo deviceInfo = (tvDevice.Items[i] as treeviewContent).MyDeviceInfo;
                                lvDevice.Add(new listviewContent(deviceInfo.DeviceName,
                                                                    deviceInfo.DeviceID,
                                                                    null,
                                                                    deviceInfo.IsConnect,
                                                                    deviceInfo.IsTransmit,
                                                                    null,
                                                                    msg.IsPlaying));
                            }
                        }
                        else
                        {
                            // With an empty tree the rows come from the saved pairing list
                            // instead, marked as neither connected nor transmitting.
                            List<Hashtable> myProvenceID = msg.GeneralSetting.ProvenceID;
                            if (myProvenceID != null)
                            {
                                for (int i = 0; i < myProvenceID.Count; i++)
                                {
                                    string name = myProvenceID[i]["Name"] as string;
                                    string guid = myProvenceID[i]["GUID"] as string;
                                    lvDevice.Add(new listviewContent(name, guid, null, false, false, deviceListPage.IsConnecting, msg.IsPlaying));
                                }
                            }
                        }
                        deviceListPage.AllMsgData = msg;
                        deviceListPage.lvDeviceList.ItemsSource = lvDevice;

                        // Selects the first row only when there is one, since an index of 0 is not
                        // valid for an empty list.
                        if (deviceListPage.lvDeviceList.Items.Count > 0)
                        {
                            deviceListPage.lvDeviceList.SelectedIndex = 0;
                        }
                        deviceListPage.HeaderText();
                        break;
                    }
                case "DevicePage":
                {
                    devicePage.DisplayCardName(null);
                    break;
                }
                default:
                    {
                        break;
                    }
            }
            // The language is saved on every click, even when the item name matched no case.
            DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(MAIN_COMMAND.SAVE_GENERALSET, setting);
        }
        #endregion

        #region autorun & winRegistry
        /// <summary>
        /// Checked writes a value under the current user's Run key, holding the quoted executable
        /// path followed by -autorun, so Windows starts the program at logon with that argument;
        /// unchecked deletes that value.
        /// </summary>
        private void menuitem_AutoRun_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem.IsChecked)
            {
                string autoRunPath = Process.GetCurrentProcess().MainModule.FileName;
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Run", "DORMETRO_EyeStage", "\"" + autoRunPath + "\" " + "-autorun");
            }
            else
            {
                // CreateSubKey opens the Run key for writing, or creates it, and false makes
                // DeleteValue silent when the value is absent.
                RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run");
                key.DeleteValue("DORMETRO_EyeStage", false);
            }
        }

        private void Menuitem_ChangeDownloadLocation(object sender, RoutedEventArgs e)
        {
            string textContent;
            // The change is refused while the photo library is the playing position or a download
            // or sync is running; a message box explains why, and nothing else happens.
            if (msg.CurrentPlayingPosition == PlayingPosition.PhotoLibrary || msg.IsDownloadingSyncing)
            {
                textContent = Properties.Resources.Menuitem_Main_Advance_ChangeLocation_Message;
                MessageBox.Show(textContent);
                return;
            }

            List<string> channelsList = new List<string>();
            // The dialog gets the current setting plus the GUID of every photo-library channel.
            foreach (SimplifyChannelInfo channelInfo in msg.PhotoLibraryChCollection)
            {
                channelsList.Add(channelInfo.CHGUID);
            }

            ChangeDownloadLocation changeDl = new ChangeDownloadLocation(msg.GeneralSetting, channelsList);
            changeDl.Tag = this;
            changeDl.Owner = this;
            changeDl.ShowDialog();
        }

        /// <summary>
        /// Applies the outcome of a location change: on No it empties the photo-library tree, the
        /// channel and cover collections and the library list; in every case it saves the setting
        /// and then requests SORT_DOWNLOAD_FOLDER, which carries no data.
        /// </summary>
        public void Menuitem_ChangeDownloadLocation_Setting(MessageBoxResult result, GeneralSetting setting)
        {
            if (result == MessageBoxResult.No)
            {
                tvPhotoLibrary.ItemsSource = null;
                msg.PhotoLibraryChCollection.Clear();
                msg.PhotoLibraryCovers.Clear();
                PhotoLibraryPage.lvPhotoLibrary.ItemsSource = null;
            }

            DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(MAIN_COMMAND.SAVE_GENERALSET, setting);

            DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(MAIN_COMMAND.SORT_DOWNLOAD_FOLDER, null);
        }
        #endregion

        #region Synchronize
        private void menuitem_Sync_Click(object sender, RoutedEventArgs e)
        {
            // Syncs only the first device in the tree, and only when the device page reports that
            // a sync destination exists; otherwise the click does nothing.
            if (tvDevice.Items.Count > 0 && devicePage.IsSyncDestionExist())
            {
                DeviceInfo device = (tvDevice.Items[0] as treeviewContent).MyDeviceInfo;
                devicePage.SyncClick(device.DeviceID);
            }
        }
        #endregion

        #region Help
        private void Menuitem_Main_Help_Click(object sender, RoutedEventArgs e)
        {
            AboutWindow about = new AboutWindow();
            about.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            about.Owner = this;
            about.ShowDialog();
        }

        /// <summary>
        /// Opens the link stored in the resources through the shell; any exception, such as no
        /// registered handler, is ignored.
        /// </summary>
        private void Menuitem_Main_Help_HelpAboutDevice_Click(object sender, RoutedEventArgs e)
        {
            string link = Properties.Resources.Menuitem_Main_Help_HelpAboutDevice_Link;
            try
            {
                System.Diagnostics.Process.Start(link);
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Opens a different resource link in the same way; no update check is made in this method.
        /// </summary>
        private void Menuitem_Main_Check_Update_Click(object sender, RoutedEventArgs e)
        {
            string link = Properties.Resources.Menuitem_Main_Help_Help_AboutEyeStage_Link;
            try
            {
                System.Diagnostics.Process.Start(link);
            }
            catch (Exception)
            {
            }
        }

        #endregion

        /// <summary>
        /// A "Registry" header registers two extensions in HKEY_CLASSES_ROOT, each mapped to a
        /// ProgID with an icon from the Icon folder beside the executable and an open command; any
        /// other header removes those keys.
        /// </summary>
        private void Menuitem_Test(object sender, RoutedEventArgs e)
        {
            if ((sender as MenuItem).Header.ToString() == "Registry")
            {
                try
                {
                    RegistryKey key = Registry.ClassesRoot.CreateSubKey(".esgw");
                    key.SetValue("", "EyeStage.esgw");
                    key.Close();

                    key = Registry.ClassesRoot.CreateSubKey(".esgm");
                    key.SetValue("", "EyeStage.esgm");
                    key.Close();

                    string executablePath = Process.GetCurrentProcess().MainModule.FileName;
                    string exePath = System.IO.Path.GetDirectoryName(executablePath);

                    key = Registry.ClassesRoot.CreateSubKey("EyeStage.esgw");
                    key.SetValue("", "DORMETRO EyeStage");
                    RegistryKey iconKey = key.CreateSubKey("DefaultIcon");
                    iconKey.SetValue("", exePath + @"\Icon\DORMETRO_EyeStage_win.ico");

                    iconKey = key.CreateSubKey(@"shell\open\command");
                    // The executable path and %1 are each quoted, so paths with spaces reach the
                    // program as a single argument.
                    iconKey.SetValue("", "\"" + executablePath + "\" \"%1\"");
                    iconKey.Close();
                    key.Close();

                    key = Registry.ClassesRoot.CreateSubKey("EyeStage.esgm");
                    key.SetValue("", "DORMETRO EyeStage Mac");
                    iconKey = key.CreateSubKey("DefaultIcon");
                    iconKey.SetValue("", exePath + @"\Icon\DORMETRO_EyeStage_mac.ico");

                    iconKey = key.CreateSubKey(@"shell\open\command");
                    iconKey.SetValue("", "\"" + executablePath + "\" \"%1\"");
                    iconKey.Close();
                    key.Close();

                    // Writing to HKEY_CLASSES_ROOT usually needs elevated rights; any exception in
                    // the block shows the failure message instead.
                    MessageBox.Show("Registry success");
                }
                catch (Exception)
                {
                    MessageBox.Show("Registry failed");
                }
            }
            else
            {
                try
                {
                    // DeleteSubKeyTree throws when a key is missing, so the first absent key skips
                    // the remaining deletes and the success message.
                    Registry.ClassesRoot.DeleteSubKeyTree(".esgw");
                    Registry.ClassesRoot.DeleteSubKeyTree(".esgm");
                    Registry.ClassesRoot.DeleteSubKeyTree("EyeStage.esgw");
                    Registry.ClassesRoot.DeleteSubKeyTree("EyeStage.esgm");
                    MessageBox.Show("Remove Registry success");
                }
                catch (Exception) { }

                // These deletions run outside the try; false makes a missing key no error, but
                // DeleteSubKey still throws if the key has subkeys.
                Registry.ClassesRoot.DeleteSubKey(".eyestage", false);
                Registry.ClassesRoot.DeleteSubKey("EyeStage", false);
            }
        }

        //-- Open Syncing or Deleting Progress Window.
        public void OpenSyncProgressWindow(string deviceGUID, SyncDelete currentStatus, bool isSyncDelete)
        {
            // A Sync or Delete status opens or updates a single progress window kept in
            // syncWindow; any other status closes that window if it exists.
            if (currentStatus == SyncDelete.Sync || currentStatus == SyncDelete.Delete)
            {
                // When a window already exists, only its status, GUID and flags are updated, so
                // repeated calls never stack windows.
                if (syncWindow == null)
                {
                    SyncProgressWindow syncProgressWindow;
                    if (currentStatus == SyncDelete.Delete)
                    {
                        // Delete mode passes false to the constructor and hides the confirmation
                        // grid.
                        syncProgressWindow = new SyncProgressWindow(false);
                        syncProgressWindow.gridMessageComfirm.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        syncProgressWindow = new SyncProgressWindow(true);
                    }
                    syncProgressWindow.Owner = this;
                    syncProgressWindow.Tag = devicePage;
                    syncProgressWindow._deviceGUID = deviceGUID;
                    syncProgressWindow._isDeleteSynchronizing = isSyncDelete;
                    syncProgressWindow._isSynchronizing = true;
                    syncProgressWindow._syncStatus = msg.CurrentSyncDelete;
                    syncProgressWindow.textSyncStatus.Text = Properties.Resources.SyncProgressWindow_TextBlock_SyncProgressStatus;
                    syncProgressWindow.syncProgressBar.IsIndeterminate = true;
                    // The field is set before ShowDialog because ShowDialog blocks until the
                    // window closes; calls made while it is open take the update branch below.
                    syncWindow = syncProgressWindow;
                    syncProgressWindow.ShowDialog();
                }
                else
                {
                    syncWindow._syncStatus = msg.CurrentSyncDelete;
                    syncWindow._isDeleteSynchronizing = isSyncDelete;
                    syncWindow._deviceGUID = deviceGUID;
                    syncWindow._isSynchronizing = true;
                }
            }
            else
            {
                if (syncWindow != null)
                {
                    syncWindow.Close();
                }
            }
        }

        /// <summary>
        /// If something is playing, sends STOP_ALL and resets the pause button state, then closes
        /// any open player window by running CloseCommand with its CloseBox as the target.
        /// </summary>
        public void StartSyncSreenOnKaleido()
        {
            if (msg.IsPlaying)
            {
                DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(MAIN_COMMAND.STOP_ALL, null);
                OnButtonPauseClick();
            }
            if (player != null)
            {
                PlayerWindow.CloseCommand.Execute(null, player.CloseBox);
            }
        }


        #region Resize
        private void OnResizeStart(object sender, DragStartedEventArgs e)
        {
            // Stores the starting mouse position in screen coordinates and the current window
            // size; each later delta is measured from this baseline rather than from the previous
            // event.
            _MouseRelativePlayerContainer = PointToScreen(Mouse.GetPosition(this));
            _playerContainerSize = this.RenderSize;
            (sender as UIElement).CaptureMouse();
        }

        private void OnResizeDelta(object sender, DragDeltaEventArgs e)
        {
            e.Handled = true;
            double newWidth = 0, newHeight = 0;

            var newMouseRelativePlayerContainer = this.PointToScreen(Mouse.GetPosition(this));
            var delta_x = newMouseRelativePlayerContainer.X - _MouseRelativePlayerContainer.X;
            var delta_y = newMouseRelativePlayerContainer.Y - _MouseRelativePlayerContainer.Y;

            // Only the Resizer thumb resizes. Example: starting at 800x600 with the mouse moved by
            // +50 and -700 gives a width of 850 and a height of max(-100, MinHeight), which is
            // MinHeight.
            if (sender == Resizer)
            {
                newWidth = Math.Max(_playerContainerSize.Width + delta_x, this.MinWidth);
                newHeight = Math.Max(_playerContainerSize.Height + delta_y, this.MinHeight);
                this.Width = newWidth;
                this.Height = newHeight;
            }
        }

        private void OnResizeComplete(object sender, DragCompletedEventArgs e)
        {
            // Marking the event handled and releasing the capture taken at drag start ends the
            // resize.
            e.Handled = true;

            (sender as UIElement).ReleaseMouseCapture();
        }
        #endregion

        /// <summary>
        /// This function is called for device page's changing name.
        /// </summary>
        public void RenameDeviceName(string name)
        {
            // Renames the first device in the tree, rebuilds the tree with a new one-item
            // collection, and updates and saves the matching pairing entry; only the first entry
            // with the same GUID changes.
            if(tvDevice.Items.Count > 0)
            {
                DeviceInfo device = (tvDevice.Items[0] as treeviewContent).MyDeviceInfo;
                device.DeviceName = name;

                CustomObservableCollection<treeviewContent> treeList = new CustomObservableCollection<treeviewContent>();
                treeList.Add(new treeviewContent(device));
                tvDevice.ItemsSource = treeList;
                AddDeviceItem(device);

                //-- Reset device name for devicelist.
                List<Hashtable> myProvenceID = msg.GeneralSetting.ProvenceID;
                for (int i = 0; i < myProvenceID.Count; i++)
                {
                    string guid = myProvenceID[i]["GUID"] as string;
                    if (guid == device.DeviceID)
                    {
                        // The Hashtable in the list is changed in place, and that list is then
                        // assigned back to the setting before it is saved.
                        myProvenceID[i]["Name"] = name;
                        GeneralSetting setting = msg.GeneralSetting;
                        setting.ProvenceID = myProvenceID;
                        msg.GeneralSetting.ProvenceID = myProvenceID;
                        DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(MAIN_COMMAND.SAVE_GENERALSET, setting);
                        break;
                    }
                }
               
                try
                {
                    // Any exception from refreshing the tree is ignored.
                    tvDevice.Items.Refresh();
                }
                catch (Exception) 
                {
                }
            }
        }

        /// <summary>
        /// Detaches the device list's items source; the call does nothing when the source is
        /// already null.
        /// </summary>
        public void ClearDeviceList()
        {
            Console.WriteLine("******Kim ClearDeviceList @ Line 4556");
            if (deviceListPage.lvDeviceList.ItemsSource != null)
            {
                deviceListPage.lvDeviceList.ItemsSource = null;
            }
        }

        /// <summary>
        /// A background worker waits 10 ms, calls the User32 SwitchToThisWindow overload with this
        /// window's handle, then runs Activate and Focus through Dispatcher.Invoke, because WPF
        /// elements can only be touched on their owning thread.
        /// </summary>
        public void SwitchToThisWindow()
        {
            System.IntPtr hWndv = new WindowInteropHelper(DORMETRO_EyeStage).Handle;
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (d, e) =>
            {
                System.Threading.Thread.Sleep(10);
                //Call a Interop.User32 API to set the Window to the OS Foreground.
                SwitchToThisWindow(hWndv, true);
                //Use to reset GUI focus
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new UpdateStatus(() =>
                {
                    Activate();
                    this.Focus();
                }));
            };

            bw.RunWorkerAsync();
        }

        //-- Reload playlist info
        public void Import_ReloadChannels()
        {
            // Points the current playlist selection at the matching object in the reloaded
            // PlaylistCollection: Id "0" maps to the first entry, which needs the collection to be
            // non-empty, and any other Id is matched by value.
            if (ChannelsPage.CurrentSelect_PlaylistInfo != null)
            {
                if (ChannelsPage.CurrentSelect_PlaylistInfo.Id == "0")
                {
                    ChannelsPage.CurrentSelect_PlaylistInfo = msg.GeneralSetting.PlaylistCollection[0];
                }
                else
                {
                    PlaylistInfoCollection listCollection = msg.GeneralSetting.PlaylistCollection;
                    foreach (PlaylistInfo info in listCollection)
                    {
                        // If no entry has the same Id, the selection keeps the old object.
                        if (info.Id == ChannelsPage.CurrentSelect_PlaylistInfo.Id)
                        {
                            ChannelsPage.CurrentSelect_PlaylistInfo = info;
                            break;
                        }
                    }
                }
            }
            // The channel list is reloaded and the tree refreshed even when no playlist was
            // selected.
            ChannelsPage.LoadChannelList();
            tvChannels.Items.Refresh();
        }
    }

}
