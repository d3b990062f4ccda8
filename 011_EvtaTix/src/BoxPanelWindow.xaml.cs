/*
 * A caption-bar panel window that stays over a player window and forwards user input to it. Its
 * public _playerWindow field must be set before any handler runs, since every handler dereferences
 * it. Hovering pauses the player's panel-close timer. Pressing the mouse drags the player window.
 * The three buttons run the player's close, full-screen and minimize commands, and the player then
 * takes focus back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.InteropServices;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Interop;

using WinForms = System.Windows.Forms;




namespace EvtaTix
{
    /// <summary>
    /// BoxPanelWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BoxPanelWindow : Window
    {
        [DllImport("user32.dll")]
        static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);
        public BoxPanelWindow()
        {
            InitializeComponent();
        }
        public PlayerWindow _playerWindow;
        public ControlPanelWindow _controlPanel;

        private void OnActivated(object sender, EventArgs e)
        {
            WindowInteropHelper helperThis = new WindowInteropHelper(this);
            WindowInteropHelper helper = new WindowInteropHelper(_playerWindow);

            // Passing the player's handle as the insert-after window places this window directly
            // behind the player in z-order, without moving, resizing or activating it.
            SetWindowPos(helperThis.Handle, helper.Handle, 0, 0, 0, 0, (uint)(PlayerWindow.SetWindowPosFlag.SWP_NOSIZE | PlayerWindow.SetWindowPosFlag.SWP_NOMOVE | PlayerWindow.SetWindowPosFlag.SWP_NOACTIVATE | PlayerWindow.SetWindowPosFlag.SWP_SHOWWINDOW));
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            e.Handled = true;
            // Measuring at the new width with unbounded height gives the panel's natural content
            // height, and the window height is then set to match it.
            BoxPanel.Measure(new System.Windows.Size(e.NewSize.Width, Double.PositiveInfinity));
            this.Height = BoxPanel.DesiredSize.Height;
        }
        private void OnMouseEnterPanel(object sender, MouseEventArgs e)
        {
            e.Handled = true;
            // While the pointer is over the panel, the player's close timer is paused so the panel
            // stays open; leaving the panel starts the timer again.
            _playerWindow._closeNormalPanelTimer.Stop();
        }
        private void OnMouseLeavePanel(object sender, MouseEventArgs e)
        {
            e.Handled = true;
            _playerWindow._closeNormalPanelTimer.Start();
        }
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            // Finishing running panel animations first keeps them from fighting the drag; DragMove
            // moves the player window, not this one.
            _playerWindow.FinishNormalPanelAnimations();
            _playerWindow.DragMove();
            _playerWindow.Focus();
        }
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            _playerWindow.Focus();
        }

        private void OnCloseBoxClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // The player's own button is the command target, so the command runs as if that button
            // had been clicked.
            PlayerWindow.CloseCommand.Execute(null, _playerWindow.CloseBox);
            _playerWindow.Focus();
        }

        private void OnMaximizeBoxClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            PlayerWindow.SwitchFullScreenCommand.Execute(null, _playerWindow.MaximizeBox);
            _playerWindow.Focus();
        }

        private void OnMinimizeBoxClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            PlayerWindow.MinimizeCommand.Execute(null, _playerWindow.MinimizeBox);
            _playerWindow.Focus();
        }

        /// <summary>
        /// This hides Window.Top, so only code that uses the BoxPanelWindow type goes through this
        /// setter.
        /// </summary>
        public new double Top
        {
            get => base.Top;
            set
            {
                var animation = new DoubleAnimation(value, TimeSpan.FromSeconds(PlayerWindow.AnimationDuration));
                var clock = animation.CreateClock();
                var controller = clock.Controller;
                ApplyAnimationClock(TopProperty, clock);
                // Seeking to the full duration at once puts the window straight at its target. The
                // animation clock still holds Top at that value.
                controller.SeekAlignedToLastTick(TimeSpan.FromSeconds(PlayerWindow.AnimationDuration), TimeSeekOrigin.BeginTime);
            }
        }
    }
}
