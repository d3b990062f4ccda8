/*
 * Hosts the ControlPanel in a window that acts as a remote for a PlayerWindow. Each button click
 * runs the matching PlayerWindow routed command, targeted at the player's own button of the same
 * role, then gives keyboard focus back to the player. The player and box-panel references are
 * public fields set from outside, and they must be assigned before any of these handlers run.
 * Hovering over the panel pauses the player's close timer, and the window's height is recomputed
 * from the panel whenever its size changes. Top is redefined so that assigning it moves the window
 * through an animation clock.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace EvtaTix
{
    /// <summary>
    /// ControlPanelWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ControlPanelWindow : Window
    {
        public PlayerWindow    _playerWindow;
        public BoxPanelWindow  _boxPanel;

        public ControlPanelWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Win32 SetWindowPos, used here only to change this window's z-order; the flag values come
        /// from PlayerWindow.SetWindowPosFlag.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern bool SetWindowPos(IntPtr hWnd,//window handle
         IntPtr hWndInsertAfter,//placement-order handle
         int X,//horizontal position
         int Y,//vertical position
         int cx,//width
         int cy,//height
         uint uFlags);//window positioning flags
        /// <summary>
        /// On each activation, this window is reinserted in the z-order directly after the player
        /// window; NOMOVE and NOSIZE make the zero position and size arguments ignored, and
        /// NOACTIVATE avoids a further activation.
        /// </summary>
        private void OnActivated(object sender, EventArgs e)
        {
            System.Windows.Interop.WindowInteropHelper thisHelper = new System.Windows.Interop.WindowInteropHelper(this);
            System.Windows.Interop.WindowInteropHelper playerWindowHelper = new System.Windows.Interop.WindowInteropHelper(_playerWindow);
            SetWindowPos(thisHelper.Handle, playerWindowHelper.Handle, 0, 0, 0, 0, (uint)(PlayerWindow.SetWindowPosFlag.SWP_NOACTIVATE | PlayerWindow.SetWindowPosFlag.SWP_NOMOVE | PlayerWindow.SetWindowPosFlag.SWP_NOSIZE | PlayerWindow.SetWindowPosFlag.SWP_SHOWWINDOW));
        }

        /// <summary>
        /// Measures the panel at the new width with unbounded height and adopts its desired height,
        /// so the window grows taller when the buttons wrap into two rows; setting Height raises
        /// this event again, but the width is unchanged.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            e.Handled = true;
            ControlPanel.Measure(new Size(e.NewSize.Width, double.PositiveInfinity));
            Height = ControlPanel.DesiredSize.Height;
        }

        /// <summary>
        /// Stopping the player's close timer while the pointer is over the panel keeps the
        /// countdown from running; leaving the panel restarts it.
        /// </summary>
        private void OnMouseEnterPanel(object sender, System.Windows.Input.MouseEventArgs e)
        {
            e.Handled = true;
            _playerWindow._closeNormalPanelTimer.Stop();
        }

        private void OnMouseLeavePanel(object sender, System.Windows.Input.MouseEventArgs e)
        {
            e.Handled = true;
            _playerWindow._closeNormalPanelTimer.Start();
        }

        /// <summary>
        /// Returns focus to the player so keyboard input keeps reaching it after a click on the
        /// panel background.
        /// </summary>
        private void OnMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
            _playerWindow.Focus();
        }

        /// <summary>
        /// Executing with the player's button as target routes the command from that element, so
        /// command bindings along the player's element tree handle it; the remaining click handlers
        /// follow the same pattern.
        /// </summary>
        private void OnPlayPauseButtonClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            PlayerWindow.PlayPauseCommand.Execute(null, _playerWindow.PlayPauseButton);
            _playerWindow.Focus();
        }

        private void OnGotoButtonClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            PlayerWindow.GotoCommand.Execute(null, _playerWindow.GotoButton);
            _playerWindow.Focus();
        }

        private void OnRefreshButtonClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            PlayerWindow.RefreshCommand.Execute(null, _playerWindow.RefreshButton);
            _playerWindow.Focus();
        }

        private void OnNextChannelButtonClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            PlayerWindow.NextChannelCommand.Execute(null, _playerWindow.NextChannelButton);
            _playerWindow.Focus();
        }

        private void OnPrevChannelButtonClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            PlayerWindow.PrevChannelCommand.Execute(null, _playerWindow.PrevChannelButton);
            _playerWindow.Focus();
        }

        private void OnNextPhotoButtonClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            PlayerWindow.NextPhotoCommand.Execute(null, _playerWindow.NextPhotoButton);
            _playerWindow.Focus();
        }

        private void OnPrevPhotoButtonClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            PlayerWindow.PrevPhotoCommand.Execute(null, _playerWindow.PrevPhotoButton);
            _playerWindow.Focus();
        }

        private void OnRepeatButtonClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            PlayerWindow.RepeatCommand.Execute(null, _playerWindow.RepeatButton);
            _playerWindow.Focus();
        }
        
        private void OnScreenRotateButtonClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            PlayerWindow.ScreenRotateCommand.Execute(null, _playerWindow.ScreenRotateButton);
            _playerWindow.Focus();
        }

        private void OnModeButtonClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            PlayerWindow.ChangeDisplayModeCommand.Execute(null, _playerWindow.ModeButton);
            _playerWindow.Focus();
        }

        private void OnRotateCounterClockwiseButtonClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            PlayerWindow.RotateCounterClockwiseCommand.Execute(null, _playerWindow.RotateCounterClockwiseButton);
            _playerWindow.Focus();
        }

        private void OnRotateClockwiseButtonClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            PlayerWindow.RotateClockwiseCommand.Execute(null, _playerWindow.RotateClockwiseButton);
            _playerWindow.Focus();
        }

        /// <summary>
        /// Closing is requested through the player's panel state rather than by closing this window
        /// here.
        /// </summary>
        private void OnClosePanelButtonClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            _playerWindow.NormalPanelState = PanelState.Closing;
            _playerWindow.Focus();
        }

        /// <summary>
        /// Hides Window.Top with new, so this setter runs only when the window is referenced as
        /// ControlPanelWindow; reading still returns the base value.
        /// </summary>
        public new double Top
        {
            get { return base.Top; }
            set 
            {
                // The new clock replaces any clock already applied to TopProperty, and seeking it
                // to its full duration makes it hold the target value at once; because an animated
                // value overrides the base value, this is how the setter moves the window.
                DoubleAnimation animation = new DoubleAnimation(value, TimeSpan.FromSeconds(PlayerWindow.AnimationDuration)); 
                AnimationClock clock = animation.CreateClock(); 
                ClockController controller = clock.Controller; 
                this.ApplyAnimationClock(Window.TopProperty, clock); 
                controller.SeekAlignedToLastTick(TimeSpan.FromSeconds(PlayerWindow.AnimationDuration), TimeSeekOrigin.BeginTime); 
            }
        }
     }

}
