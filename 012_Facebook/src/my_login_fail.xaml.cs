/*
 * Shows an invalid-authorization message in a window when the session check fails. The window
 * title, caption, message and retry text come from localized resources. The close handler restarts
 * authentication through the plugin unless checklastfail is set; in that case it clears the flag
 * and just closes. Pressing the mouse anywhere except on a button drags the window.
 */
using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;
using System.Windows;
using System.Windows.Controls;
namespace Facebook
{
    /// <summary>
    /// my_login_fail.xaml 的互動邏輯
    /// </summary>
    public partial class My_login_fail   : Window
    {
        private DFPlugin myPlugin = null;

        /// <summary>
        /// When true, the next close skips the new authentication and resets the flag, so it
        /// applies to one close only.
        /// </summary>
        public bool checklastfail=false;
        public DFPlugin m_plugin
        {
            get
            {
                return myPlugin;
            }
            set
            {
                myPlugin = value;
            }
        }


        public My_login_fail()
        {
            InitializeComponent();
            this.Title = Properties.Resources.String_Plugin_Name;
            textCaption.Text = Properties.Resources.MyAccount_Authorized_InValid_Caption;
            textMessage.Text = Properties.Resources.MyAccount_Authorized_InValid_Message;
            buttonRetry.Content = Properties.Resources.Button_Retry;
        }
        private void This_PreviewMouseLeftButtonDown(object sender, System.Windows.RoutedEventArgs e)
        {
            // Presses that start on a Button skip DragMove, so the button's own click still fires.
            var button = e.Source as Button;
            if (button == null)
            {
                this.DragMove();
            }
        }

        private void OnButtonCloseClick(object sender, RoutedEventArgs e)
        {
            if (checklastfail)
            {
                checklastfail = false;
            }
            else
            {
                (myPlugin as PlugIn).startAuthenticate();
            }
            Close();
            
        }
    }

}
