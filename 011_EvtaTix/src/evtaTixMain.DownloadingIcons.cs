/*
 * Drives the busy indicators of the photo library tree and finds which channel list row is under
 * the pointer. A visibility handler spins a downloading icon while it is shown. Expand and
 * collapse handlers show or hide the header's indicator and the per-item indicators whenever msg
 * reports channels being downloaded or updated. The header indicator is found by walking the tree
 * view's applied template by fixed child positions. A row hit-test walks the list's generated
 * containers and compares each one's bounds with a pointer position supplied by the caller.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DigitalFrame.TerminalManager;
using Microsoft.Win32;
using Brush = System.Windows.Media.Brush;

namespace EvtaTix
{
    public partial class evtaTixMain : Window, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Sequential layout keeps the fields in declared order for passing to native code.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class MONITORINFOEX
        {
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public int dwFlags;
            /// <summary>
            /// The device name is marshalled as an inline array of exactly 32 chars, not as a
            /// pointer.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public char[] szDevice;
        }

        public static bool _IsSetChannelInfo = false;
        public static bool IsRenameDevice = false;
        public static bool _IsEditingGroupName = false;

        /// <summary>
        /// Nullable, so it holds three states: null, true or false.
        /// </summary>
        public static Nullable<bool> _isEditingDevice = null;

        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        private delegate void UIAction(object o);
        private delegate void UIActionSyncProgress(object o);
        private delegate void UIActionDownloadProgress(object o);
        private delegate void UIActionNoParam();
        private delegate void UIActionUpdateDeviceButton();
        private delegate void UIActionUpdateToggleButton(object o);
        private delegate void UpdateStatus();
        private delegate void UpdateStatusNew();
        private delegate Point GetPositionDelegate(IInputElement element);


        private void DownloadingIcon_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Image IconDownloading = sender as Image;

            // This tests the image's own Visibility, not IsVisible. If an ancestor is hidden,
            // Visibility stays Visible, so this branch runs again and attaches a new animated
            // transform.
            if (IconDownloading.Visibility == Visibility.Visible)
            {
                RotateTransform rotateTransform = new RotateTransform();
                DoubleAnimationUsingKeyFrames _animation = new DoubleAnimationUsingKeyFrames();

                // Discrete keyframes make the icon jump 45 degrees every 0.2 seconds instead of
                // turning smoothly, reaching 360 at 1.6 seconds before the animation repeats.
                _animation.KeyFrames.Add(new DiscreteDoubleKeyFrame(45, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.2))));
                _animation.KeyFrames.Add(new DiscreteDoubleKeyFrame(90, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.4))));
                _animation.KeyFrames.Add(new DiscreteDoubleKeyFrame(135, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.6))));
                _animation.KeyFrames.Add(new DiscreteDoubleKeyFrame(180, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.8))));
                _animation.KeyFrames.Add(new DiscreteDoubleKeyFrame(225, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1))));
                _animation.KeyFrames.Add(new DiscreteDoubleKeyFrame(270, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1.2))));
                _animation.KeyFrames.Add(new DiscreteDoubleKeyFrame(315, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1.4))));
                _animation.KeyFrames.Add(new DiscreteDoubleKeyFrame(360, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1.6))));
                _animation.RepeatBehavior = RepeatBehavior.Forever;

                IconDownloading.RenderTransform = rotateTransform;
                // A relative origin of (0.5, 0.5) turns the image about its centre rather than its
                // top-left corner.
                IconDownloading.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);

                rotateTransform.BeginAnimation(RotateTransform.AngleProperty, _animation);
            }
            else
            {
                // Removing the transform drops the running rotation. Hidden, unlike Collapsed,
                // keeps the icon's layout space.
                IconDownloading.RenderTransform = null;
                IconDownloading.Visibility = Visibility.Hidden;
            }

            IconDownloading.UpdateLayout();
        }

        public void PhotoLibrary_ClearAlbumDownloadProgress(String guid)
        {
            PhotoLibraryChannelPage.ProgressBarProgressClear(guid);
        }

        private void tvPhotoLibrary_Expanded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Layout is forced first so that the expanded items' containers and templates exist
            // before the display helpers walk the visual tree.
            this.UpdateLayout();

            // Expanded bubbles up from nested items; only a source whose Header is null goes on to
            // refresh the indicators.
            if ((e.OriginalSource as TreeViewItem).Header != null)
            {
                return;
            }

            if (msg.DownloadingChannelGUID.Count != 0 || msg.UpdateChannelGUID.Count != 0)
            {
                tvPhotoLibrary_Hearder_DisplayDownloading();
                tvPhotoLibrary_DisplayDownloading();
            }
        }

        private void tvPhotoLibrary_Collapsed(object sender, System.Windows.RoutedEventArgs e)
        {
            if ((e.OriginalSource as TreeViewItem).Header != null)
            {
                return;
            }

            // The header indicator is refreshed only when the root itself is collapsed. The
            // per-item indicators are skipped then, since those items are not shown.
            if (tvPhotoLibrary.IsExpanded == false)
            {
                if (msg.DownloadingChannelGUID.Count != 0 || msg.UpdateChannelGUID.Count != 0)
                {
                    tvPhotoLibrary_Hearder_DisplayDownloading();
                }
            }
        }

        public void tvPhotoLibrary_Hearder_DisplayDownloading()
        {
            // This depends on the template's shape: a Grid, then a StackPanel whose third child is
            // a ContentPresenter holding a Grid. If the template differs or is not yet applied, a
            // cast yields null and the next access throws.
            Grid Root = VisualTreeHelper.GetChild(tvPhotoLibrary, 0) as Grid;
            StackPanel sp = VisualTreeHelper.GetChild(Root, 0) as StackPanel;

            ContentPresenter contp = sp.Children[2] as ContentPresenter;
            Grid Root2 = VisualTreeHelper.GetChild(contp, 0) as Grid;

            if (msg.DownloadingChannelGUID.Count != 0 || msg.UpdateChannelGUID.Count != 0)
            {
                // The Grid's second child is the indicator; it is shown while either GUID
                // collection is non-empty.
                Root2.Children[1].Visibility = Visibility.Visible;
            }
            else
            {
                Root2.Children[1].Visibility = Visibility.Hidden;
            }
        }

        private int GetCurrentIndex(GetPositionDelegate getPosition)
        {
            int index = -1;
            for (int i = 0; i < ChannelsPage.listContent.Items.Count; ++i)
            {
                ListViewItem item = ChannelsPage.listContent.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem;
                // A null container, as with a row not generated yet, ends the scan with -1 even if
                // a later row is under the pointer.
                if (item == null)
                    return -1;

                // The first matching row wins. For example, with three generated rows and the
                // pointer over the second, the result is 1; with no match it stays -1.
                if (IsMouseOverTarget(item, getPosition))
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        private bool IsMouseOverTarget(Visual target, GetPositionDelegate getPosition)
        {
            // The descendant bounds and the pointer position are both in the target's own
            // coordinates, so they can be compared directly. The delegate lets callers pass the
            // GetPosition of whichever event or device they hold.
            Rect bounds = VisualTreeHelper.GetDescendantBounds(target);
            System.Windows.Point mousePos = getPosition((IInputElement)target);
            return bounds.Contains(mousePos);
        }
    }
}
