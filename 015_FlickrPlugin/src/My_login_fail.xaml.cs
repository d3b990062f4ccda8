/*
 * Shows a message when Flickr authorization is invalid, and its button starts authentication again
 * through the plugin before closing the window.
 */
using System.Windows;
using System.Windows.Controls;

using DigitalFrame.PluginInterface;

namespace FlickrPlugin
{
    /// <summary>
    /// Interaction logic for My_login_fail.xaml
    /// </summary>
    public partial class My_login_fail : System.Windows.Window
    {
        private DFPlugin myPlugin;

        /// <summary>
        /// Plugin設定
        /// </summary>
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

        /// <summary>
        /// 建構子
        /// </summary>
        public My_login_fail()
        {
            InitializeComponent();

            this.Title = Properties.Resources.String_Plugin_Name;
            this.textCaption.Text = Properties.Resources.MyAccount_Authorized_InValid_Caption;
            this.textMessage.Text = Properties.Resources.MyAccount_Authorized_InValid_Message;

            this.buttonRetry.Content = Properties.Resources.Button_Retry;
        }

        private void This_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // Drags the window only when the press did not start on a button, so button clicks are
            // not taken over by DragMove.
            Button button = e.Source as Button;
            if (button == null)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// m_plugin must be set and be a PlugIn; authentication restarts before this window closes.
        /// </summary>
        private void OnButtonCloseClick(object sender, RoutedEventArgs e)
        {
            ((PlugIn)m_plugin).startAuthenticate();

            this.Close();
        }
    }
}
