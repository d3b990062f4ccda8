/*
 * Sets up a fixed 800×480 window at the screen's top-left corner, kept out of the taskbar and
 * unfocusable, holding an empty Grid whose children Release clears. It also exposes a CreateParams
 * value built from defaults plus one extended style bit.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Security.Permissions;
using System.Windows.Interop;
using System.Windows.Forms;

namespace DigitalFrame.MonitorWPF
{
    /// <summary>
    ///  Monitor View
    /// </summary>
    public class MonitorWPF : System.Windows.Window
    {
        public MonitorWPF()
        {
            Top = 0;
            Left = 0;
            Width = 800;
            Height = 480;
            WindowStyle = System.Windows.WindowStyle.None;
            ShowInTaskbar = false;
            Focusable = false;
            // This later assignment replaces the None style set above, so the window ends up with
            // the ToolWindow style.
            this.WindowStyle = System.Windows.WindowStyle.ToolWindow;
            // Release casts Content to Grid, so Content must remain a Grid or Release fails.
            this.Content = new Grid();
            this.ContextMenu = null;
        }


        /// <summary>
        ///  Release Resources
        /// </summary>
        public void Release()
        {
            (Content as Grid).Children.Clear();
        }

        protected System.Windows.Forms.CreateParams CreateParams
        {
            // The link demand requires the immediate caller to hold unmanaged-code permission.
            [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
            get
            {
                //Start from the default parameters
                System.Windows.Forms.CreateParams cp = new System.Windows.Forms.CreateParams();
                //Add the WS_EX_TOOLWINDOW extended window style
                cp.ExStyle |= 0x80;
                return cp;
            }
        }
    }
}
