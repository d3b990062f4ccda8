/*
 * A WPF dialog asks the user to confirm a device sync or a delete, then shows that operation's
 * progress and lets the user cancel it. Its Tag must be a devicesPage whose own Tag is the
 * evtaTixMain window, and the casts throw otherwise. Outside code sets the public counters,
 * _syncStatus and _deviceGUID, then calls Sync_Progress to redraw the bars. While _isSynchronizing
 * is true, cancelling sends DFTM messages keyed by _deviceGUID.
 */
namespace EvtaTix
{
    using DigitalFrame.MessageDefine;
    using DigitalFrame.StructureDefine;
    using DigitalFrame.TerminalManager;
    using EvtaTix.Properties;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class SyncProgressWindow : Window
    {
        public bool _isSynchronizing;
        public bool _isDeleteSynchronizing;
        public int _totalCount;
        public int _currentIndex;
        public SyncDelete _syncStatus;
        private bool _isDeviceSync;
        public string _deviceGUID = string.Empty;

        /// <summary>
        /// isDeviceSync picks the prompt text here, and in OnButtonYesClick it picks whether a sync
        /// or a delete is started.
        /// </summary>
        public SyncProgressWindow(bool isDeviceSync)
        {
            this.InitializeComponent();
            this.Closing += new CancelEventHandler(this.SyncProgressWindow_Closing);
            this._isDeviceSync = isDeviceSync;
            this.textTip.Text = isDeviceSync ? EvtaTix.Properties.Resources.DevicePage_String_MessageBox_Sync_Message : EvtaTix.Properties.Resources.DevicePage_String_MessageBox_Comfirm_Delete_Text;
        }

        private void SyncProgressWindow_Closing(object sender, CancelEventArgs e)
        {
            // Closing during a sync sends a cancel. The cancel button clears the flag before
            // closing, so only one MSG_CANCEL_SYNC is sent on that path.
            if (this._isSynchronizing)
            {
                DFTM.Instance.SendMsg(UIActionMsg.MSG_CANCEL_SYNC, this._deviceGUID);
            }
            // Tag must be a devicesPage whose own Tag is an evtaTixMain, or these casts throw
            // InvalidCastException.
            devicesPage tag = (devicesPage) base.Tag;
            ((evtaTixMain) tag.Tag).syncWindow = null;
            ((evtaTixMain) tag.Tag)._currentSyncIndex = 0;
        }

        private void Header_PreviewMouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            base.DragMove();
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            if (this._isSynchronizing)
            {
                // The sync is paused while the modal Yes/No box is open. No, which is also the
                // default answer, resumes it.
                DFTM.Instance.SendMsg(UIActionMsg.MSG_PAUSE_SYNC, this._deviceGUID);
                string caption = EvtaTix.Properties.Resources.Device_SyncProgress_CancelSync_Caption;
                string messageBoxText = EvtaTix.Properties.Resources.Device_SyncProgress_CancelSync_Message;
                if (System.Windows.MessageBox.Show(messageBoxText, caption, MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    // The flag is cleared before Close so that the Closing handler does not send a
                    // second cancel.
                    this._isSynchronizing = false;
                    DFTM.Instance.SendMsg(UIActionMsg.MSG_CANCEL_SYNC, this._deviceGUID);
                    devicesPage tag = (devicesPage) base.Tag;
                    ((evtaTixMain) tag.Tag).syncWindow = null;
                    base.Close();
                }
                else
                {
                    DFTM.Instance.SendMsg(UIActionMsg.MSG_RESUME_SYNC, this._deviceGUID);
                }
            }
            else
            {
                devicesPage page2 = (devicesPage) base.Tag;
                ((evtaTixMain) page2.Tag).syncWindow = null;
                base.Close();
            }
        }

        private void OnMinimizeButtonClick(object sender, RoutedEventArgs e)
        {
            // Minimizing acts on the main window, which is set minimized and then hidden, not on
            // this dialog.
            evtaTixMain tag = (evtaTixMain) ((devicesPage) base.Tag).Tag;
            tag.WindowState = WindowState.Minimized;
            tag.Hide();
        }

        public void Sync_Progress(List<Hashtable> syncList)
        {
            // info starts as an empty instance, so it is used unchanged when no Hashtable holds
            // _deviceGUID. The first match wins, and if its value is not a SimplifyChannelInfo,
            // `as` yields null.
            SimplifyChannelInfo info = new SimplifyChannelInfo();
            for (int i = 0; i < syncList.Count; i++)
            {
                if (syncList[i].Contains(this._deviceGUID))
                {
                    info = syncList[i][this._deviceGUID] as SimplifyChannelInfo;
                    break;
                }
            }
            this.textSyncStatus.Text = EvtaTix.Properties.Resources.SyncProgressWindow_TextBlock_SyncProgressStatus;
            // In Delete mode the bar is indeterminate, and the channel counter is written only
            // when IsSyncAll is false.
            if (this._syncStatus == SyncDelete.Delete)
            {
                this.syncProgressBar.IsIndeterminate = true;
                if (!info.IsSyncAll)
                {
                    this.textSyncStatus_Channel.Text = this._currentIndex.ToString() + " / " + this._totalCount.ToString() + "\t" + info.Name;
                }
            }
            else if (this._syncStatus == SyncDelete.Sync)
            {
                this.syncProgressBar.IsIndeterminate = false;
                int totalDownloadPhoto = info.TotalDownloadPhoto;
                // Channels with no photos to download leave both bars and both texts unchanged.
                if (totalDownloadPhoto > 0)
                {
                    // This is the share of channels finished before the current one. For example,
                    // _currentIndex 3 of _totalCount 4 gives (3-1)/4 = 0.5.
                    this.syncProgressBar.Value = ((double) (this._currentIndex - 1)) / ((double) this._totalCount);
                    if (this.syncProgressBar_Photo.Visibility == Visibility.Hidden)
                    {
                        this.syncProgressBar_Photo.Visibility = Visibility.Visible;
                    }
                    // This is the photo share within the current channel. For example, 20 of 80
                    // photos gives 0.25.
                    this.syncProgressBar_Photo.Value = ((double) info.DownloadCurrentPhoto) / ((double) totalDownloadPhoto);
                    this.textSyncStatus_Channel.Text = this._currentIndex.ToString() + " / " + this._totalCount.ToString() + "\t" + info.Name;
                    this.textSyncStatus_Photo.Text = info.DownloadCurrentPhoto.ToString() + " / " + totalDownloadPhoto.ToString() + " photos";
                }
            }
        }

        /// <summary>
        /// Yes starts the work through the devices page and the main window, then switches the
        /// dialog from the confirmation grid to an indeterminate progress view.
        /// </summary>
        private void OnButtonYesClick(object sender, RoutedEventArgs e)
        {
            devicesPage tag = (devicesPage) base.Tag;
            ((evtaTixMain) tag.Tag).StartSyncSreenOnKaleido();
            if (this._isDeviceSync)
            {
                tag.SyncCheckGalleryContains(this._deviceGUID);
            }
            else
            {
                tag.Sync_Delete();
            }
            this.syncProgressBar.IsIndeterminate = true;
            this.textSyncStatus.Text = EvtaTix.Properties.Resources.SyncProgressWindow_TextBlock_SyncProgressStatus;
            this.gridMessageComfirm.Visibility = Visibility.Collapsed;
        }

        private void OnButtonNoClick(object sender, RoutedEventArgs e)
        {
            // No only closes the dialog, and the Closing handler still clears the main window's
            // syncWindow and resets _currentSyncIndex.
            base.Close();
        }
    }
}
