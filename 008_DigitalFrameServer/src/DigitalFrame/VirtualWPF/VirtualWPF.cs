/*
 * Parks the shared image display element inside a hidden window: the constructor places a
 * zero-size, borderless tool window far off screen and adds that element to its grid, and Release
 * empties the grid again.
 */
using System.Windows;
using System.Windows.Controls;

namespace DigitalFrame.VirtualWPF
{
    public class VirtualWPF:Window
    {
        public VirtualWPF()
        {
            // A huge negative offset keeps the window outside any monitor's area.
            Top = -1000000000;
            Left = -1000000000;
            
            Width = 0;
            Height = 0;
            WindowStyle = WindowStyle.None;
            ShowInTaskbar = false;
            Focusable = false;
            ResizeMode = ResizeMode.NoResize;
            WindowStyle = WindowStyle.ToolWindow;
            // 增加虚拟布局
            Content = new Grid();
            // 去除右键菜单
            ContextMenu = null;
            
            (this.Content as Grid).Children.Add(ImageModule.ImageModule.Instance2.RootDisplay);
        }

        /// <summary>
        /// Detaches the display element; WPF allows an element only one parent, so call this before
        /// adding it to another panel.
        /// </summary>
        public void Release()
        {
            (this.Content as Grid).Children.Clear();
        }
        /// <summary>
        /// 			
        ///  WPF 界面想隐藏，但是不让ALT-TAB 显示，方法就是用到了WIN32 API 的 ToolWindow ，
        ///  当WPF界面的 ShowInTaskBar 为 false 的时候，代码设置 WS_EX_TOOLWINDOW 属性，
        ///  这样界面上的Button 都还是好用的，只是不显示在任务栏中，并且也不显示在 ALT-TAB 列表中了
        /// </summary>
        protected System.Windows.Forms.CreateParams CreateParams
        {

            [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, UnmanagedCode = true)]
            get
            {
                System.Windows.Forms.CreateParams parms = new System.Windows.Forms.CreateParams();
                // The OR adds the tool-window bit without clearing other extended styles.
                parms.ExStyle |= ImageModule.Win32.WS_EX_TOOLWINDOW;
                return parms;
            }
        }
    }
}
