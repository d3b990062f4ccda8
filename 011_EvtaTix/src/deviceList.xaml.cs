/*
 * Shows one device as the single row of a list view and runs its connect and disconnect flow.
 * RefreshList and the button handler each replace the whole ItemsSource with a new one-row
 * collection, and HeaderText then summarises row statuses in the header text. A link request sets
 * IsConnecting to true and starts a 60-second timer. If no refresh arrives first, the row switches
 * to a failed state (false) for 5 seconds and then returns to neutral (null). The timer field and
 * IsConnecting are shared by all these paths, and AllMsgData must be set before any row is built,
 * because its IsPlaying value is read each time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using System.Diagnostics;
using System.Timers;
using System.Windows.Threading;
using DigitalFrame.MessageDefine;
using DigitalFrame.StructureDefine;
using EvtaTix.Properties;
using System.Threading;
using DigitalFrame.TerminalManager;

namespace EvtaTix
{
    /// <summary>
    /// Interaction logic for DeviceList.xaml
    /// </summary>
    public partial class deviceList : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Backing field for AllMsgData; every row constructor here reads its IsPlaying, so it
        /// needs to be assigned before rows are built.
        /// </summary>
        private allMsgCenter _allMsg;
        public allMsgCenter AllMsgData
        {
            get
            {
                return _allMsg;
            }
            set
            {
                _allMsg = value;
            }
        }
        /// <summary>
        /// Holds the GUID of the device a link request was last sent for.
        /// </summary>
        public string _connectingDeviceGUID;
        /// <summary>
        /// One timer serves both the 60-second connecting wait and the 5-second failure display;
        /// code disposes and nulls it before moving on so the two never run on the same field.
        /// </summary>
        private System.Timers.Timer timer;
        /// <summary>
        /// Three states: true while waiting for a link, false during the failure display, null when
        /// idle.
        /// </summary>
        private bool? _isConnecting = null;

        public deviceList()
        {
            InitializeComponent();
            // Registered with handledEventsToo set to true, so column-resize drags reach
            // Thumb_DragDelta even after the header thumb has handled them.
            lvDeviceList.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(Thumb_DragDelta), true);
            this.Loaded += deviceList_Loaded;
        }

        /// <summary>
        /// If the control is loaded again while a link is pending, the connecting row is rebuilt;
        /// then the first row is selected and the header is refreshed.
        /// </summary>
        void deviceList_Loaded(object sender, RoutedEventArgs e) 
        {
            if (IsConnecting != null && IsConnecting == true)
                DisplayConnecting();
            if (lvDeviceList.Items.Count > 0)
            {
                lvDeviceList.SelectedIndex = 0;
            }
            HeaderText();
        }

        /// <summary>
        /// Enforces a 120-pixel minimum column width: dragging a column down to 90 snaps its Width
        /// back to 120.
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb thumb = e.OriginalSource as Thumb;
            GridViewColumnHeader header = thumb.TemplatedParent as GridViewColumnHeader;
            if (header == null)
            {
                return;
            }
            if (header.Column.ActualWidth < 120)
            {
                header.Column.Width = 120;
            }
        }

        private void textBannerMore_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // A failed launch of the link is swallowed so it cannot bring down the UI.
            try
            {
                System.Diagnostics.Process.Start(Properties.Resources.DeviceList_TextBlock_Banner_More_Link);
            }
            catch (Exception)
            {
            }
        }

        public void RefreshList(DeviceInfo deviceInfo, string syncGUID = null)
        {
            CustomObservableCollection<listviewContent> newMsg = new CustomObservableCollection<listviewContent>();
            if (newMsg == null)
                return;

            // Fresh device info supersedes any pending connect attempt, so its timer is disposed
            // and the connecting state is cleared before the row is rebuilt.
            if (IsConnecting != null)
            {
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
                IsConnecting = null;
            }
            // An update with an empty name reuses the name from the current row with the same
            // GUID, keeping the shown label; if no row matches, the name stays empty.
            if (deviceInfo.DeviceName == "" && lvDeviceList.ItemsSource != null)
            {

                CustomObservableCollection<listviewContent> oldSource = lvDeviceList.ItemsSource as CustomObservableCollection<listviewContent>;
                foreach (listviewContent li in oldSource)
                {
                    if (li.DeviceGUID == deviceInfo.DeviceID)
                    {
                        deviceInfo.DeviceName = li.DeviceName;
                        break;
                    }
                }
            }

            // The list is replaced by a single new row, not merged with old rows.
            newMsg.Add(new listviewContent(deviceInfo.DeviceName, deviceInfo.DeviceID, null, deviceInfo.IsConnect, deviceInfo.IsTransmit, null, AllMsgData.IsPlaying));
            lvDeviceList.ItemsSource = newMsg;
            lvDeviceList.UpdateLayout();
            if (lvDeviceList.Items.Count > 0)
            {
                lvDeviceList.SelectedIndex = 0;
            }
            HeaderText();
        }

        /// <summary>
        /// Counts rows by status and reports only one category, by priority: synchronizing, then
        /// streaming, then connected. One streaming row plus one connected row gives "1" plus the
        /// streaming text. Other statuses are ignored, and with no source or no counted rows the
        /// header reads "0" plus the connected text.
        /// </summary>
        public void HeaderText()
        {
            CustomObservableCollection<listviewContent> oldSource = lvDeviceList.ItemsSource as CustomObservableCollection<listviewContent>;
            int connCount = 0;
            int streamingCount = 0;
            int syncCount = 0;
            if (oldSource == null)
            {
                textHeader.Text = "0 " + Properties.Resources.DeviceList_TextBlock_Device_Connected;
                return;
            }
            for (int i = 0; i < oldSource.Count; i++)
            {
                switch (oldSource[i].DeviceCurrentStatus)
                {
                    case DeviceStatus.Connected:
                        connCount++;
                        break;
                    case DeviceStatus.Streaming:
                        streamingCount++;
                        break;
                    case DeviceStatus.Synchronizing:
                        syncCount++;
                        break;
                    default:
                        break;
                }
            }
            if (syncCount > 0)
            {
                textHeader.Text = syncCount.ToString() + " Device Synchronizing";
                return;
            }
            if (streamingCount > 0)
            {
                textHeader.Text = streamingCount.ToString() + " " + Properties.Resources.DeviceList_TextBlock_Device_Streaming;
                return;
            }
            else if (connCount > 0)
            {
                textHeader.Text = connCount.ToString() + " " + Properties.Resources.DeviceList_TextBlock_Device_Connected;
                return;
            }
            textHeader.Text = "0 " + Properties.Resources.DeviceList_TextBlock_Device_Connected;

        }

        public bool? IsConnecting
        {
            get { return _isConnecting; }
            set
            {
                _isConnecting = value;

            }
        }

        #region connect button

        private void OnActionButtonClick(object sender, RoutedEventArgs e)
        {
            // The button's DataContext is its row, which is also made the selected item.
            listviewContent item = (sender as FrameworkElement).DataContext as listviewContent;
            lvDeviceList.SelectedItem = item;
            // An offline device gets a link request, a connecting row and the 60-second timer; any
            // other status gets a disconnect, timer cancellation and a neutral row.
            if (item.DeviceCurrentStatus == DeviceStatus.Offline)
            {
                DFTM.Instance.SendMsg(SettingMsg.MSG_LINK_DEVICE, item.DeviceGUID);
                IsConnecting = true;
                _connectingDeviceGUID = item.DeviceGUID;
                CustomObservableCollection<listviewContent> newOC = new CustomObservableCollection<listviewContent>();
                newOC.Add(new listviewContent(item.DeviceName, item.DeviceGUID, null, false, false, true, AllMsgData.IsPlaying));
                lvDeviceList.ItemsSource = newOC;
                lvDeviceList.SelectedIndex = 0;
                StartTimer_Connecting();
            }
            else
            {
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
                DFTM.Instance.SendMsg(SettingMsg.MSG_DISCONNECT_DEVICE, item.DeviceGUID);
                Console.WriteLine ("***Sam send disconnect @ Line 189, device list");
                IsConnecting = null;
                CustomObservableCollection<listviewContent> newOC = new CustomObservableCollection<listviewContent>();
                newOC.Add(new listviewContent(item.DeviceName, item.DeviceGUID, null, false, false, null, AllMsgData.IsPlaying));
                lvDeviceList.ItemsSource = newOC; 
                if(newOC.Count > 0)
                    lvDeviceList.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Rebuilds the first row with the connecting flag set to true, matching IsConnecting being
        /// true.
        /// </summary>
        private void DisplayConnecting()
        {
            if (lvDeviceList.Items.Count > 0)
            {
                listviewContent item = lvDeviceList.Items[0] as listviewContent;
                CustomObservableCollection<listviewContent> newOC = new CustomObservableCollection<listviewContent>();
                newOC.Add(new listviewContent(item.DeviceName, item.DeviceGUID, null, false, false, true, AllMsgData.IsPlaying));
                lvDeviceList.ItemsSource = newOC;
                lvDeviceList.SelectedIndex = 0;
            }

        }

        public void StartTimer_Connecting()
        {
            // 60000 ms gives the link 60 seconds; a RefreshList call before then disposes this
            // timer and cancels the failure path.
            timer = new System.Timers.Timer(60000);
            timer.Elapsed += new ElapsedEventHandler(StartTimer_Connecting_Elapsed);
            timer.Start();
        }

        void StartTimer_ConnectFail()
        {
            timer = new System.Timers.Timer(5000);
            timer.Elapsed += new ElapsedEventHandler(StartTimer_ConnectFail_Elapsed);
            timer.Start();
        }

        /// <summary>
        /// Elapsed runs on a thread-pool thread, so the timer is dropped first and the UI changes
        /// are marshalled through the list's Dispatcher.
        /// </summary>
        void StartTimer_Connecting_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
            if (!lvDeviceList.Dispatcher.CheckAccess())
            {
                lvDeviceList.Dispatcher.Invoke(DispatcherPriority.Normal, new CounterStatus(delegate
                {
                    // Starts the 5-second failure timer in place of the disposed 60-second one.
                    StartTimer_ConnectFail();
                    CustomObservableCollection<listviewContent> oldOC = lvDeviceList.ItemsSource as CustomObservableCollection<listviewContent>;
                    CustomObservableCollection<listviewContent> newOC = new CustomObservableCollection<listviewContent>();
                    // With an empty list nothing is redrawn, but IsConnecting still becomes false
                    // and the failure timer still runs.
                    if (oldOC.Count > 0)
                    {

                        // The flag false marks the row as failed.
                        newOC.Add(new listviewContent(oldOC[0].DeviceName, oldOC[0].DeviceGUID, null, false, false, false, AllMsgData.IsPlaying));
                        lvDeviceList.ItemsSource = newOC;
                        lvDeviceList.SelectedIndex = 0;
                    }
                    IsConnecting = false;

                }));
            }
        }

        void StartTimer_ConnectFail_Elapsed(object sender, ElapsedEventArgs e)
        {
            // After the 5-second failure display, the list is returned to its idle state.
            ConnectFailFinally();
        }

        /// <summary>
        /// Public so it can also be called from outside; it cancels any timer and then, on the UI
        /// thread, rebuilds the first row with a null connecting flag and sets IsConnecting to
        /// null.
        /// </summary>
        public void ConnectFailFinally()
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
            lvDeviceList.Dispatcher.Invoke(DispatcherPriority.Normal, new CounterStatus(delegate
            {
                CustomObservableCollection<listviewContent> newOC = new CustomObservableCollection<listviewContent>();
                if (lvDeviceList.Items.Count > 0)
                {
                    listviewContent item = lvDeviceList.Items[0] as listviewContent;
                    


                    newOC.Add(new listviewContent(item.DeviceName, item.DeviceGUID, null, false, false, null,AllMsgData.IsPlaying));
                    lvDeviceList.ItemsSource = newOC;
                    lvDeviceList.SelectedIndex = 0;
                }
                IsConnecting = null;
            }));
        }


        #endregion
        /// <summary>
        /// Parameterless delegate type used to pass the anonymous UI-update blocks to
        /// Dispatcher.Invoke.
        /// </summary>
        delegate void CounterStatus();
    }
}
