using System;
using System.Windows;
using System.Windows.Threading;
using DigitalFrame.MessageDefine;
using DigitalFrame.TerminalManager;

namespace EvtaTix
{
    /// <summary>
    /// The pairing dialog. The main window fills it from the search result (none, one or
    /// several frames) and closes it once the frame it registers is added.
    /// </summary>
    public partial class SearchDeviceWindow : Window
    {
        private DispatcherTimer _registerTimer = new DispatcherTimer();

        /// <summary>True from the start of a registration until it ends or times out.</summary>
        public bool IsRegisting { get; set; }
        /// <summary>True when the search found exactly one frame.</summary>
        public bool IsSingle { get; set; }
        public string RegisterDeviceGUID { get; set; }

        public SearchDeviceWindow()
        {
            InitializeComponent();
            _registerTimer.Interval = TimeSpan.FromSeconds(30);
            _registerTimer.Tick += OnRegisterTimeout;
        }

        /// <summary>
        /// Waits for the frame being registered; if the window is still open when the time is up,
        /// the registration failed and only the close button is left.
        /// </summary>
        public void SearchDeviceWindow_StartTimer()
        {
            IsRegisting = true;
            _registerTimer.Start();
        }

        private void OnRegisterTimeout(object sender, EventArgs e)
        {
            _registerTimer.Stop();
            IsRegisting = false;
            textWaitingTitle.Text = Properties.Resources.SearchDeviceWindow_TextBlock_NoDevice;
            waitingProgressBar.Visibility = Visibility.Hidden;
            spButtons.Children[0].Visibility = Visibility.Visible;
            spButtons.Children[1].Visibility = Visibility.Collapsed;
        }

        protected override void OnClosed(EventArgs e)
        {
            _registerTimer.Stop();
            base.OnClosed(e);
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>Several frames were found: the chosen one is linked as a single one is.</summary>
        private void OnPairButtonClick(object sender, RoutedEventArgs e)
        {
            listviewContent item = lvDeviceList.SelectedItem as listviewContent;
            if (item == null)
            {
                MessageBox.Show(Properties.Resources.SearchDeviceWindow_String_MessageBox_Please_Select_Device);
                return;
            }
            textWaitingTitle.Text = Properties.Resources.SearchDeviceWindow_TextBlock_Registration_Success;
            gridWaiting.Visibility = Visibility.Visible;
            spButtons.Children[1].Visibility = Visibility.Collapsed;
            DFTM.Instance.SendMsg(SettingMsg.MSG_HARDWARE_CONNECT_CMD, item.DeviceGUID);
            RegisterDeviceGUID = item.DeviceGUID;
            SearchDeviceWindow_StartTimer();
        }
    }
}
