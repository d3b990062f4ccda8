/*
 * Shows a small window that tells the user the account lacks the permissions the plugin needs. The
 * window offers a retry action that opens the authorization page in the default browser and then
 * closes the window. The caption, message and button text come from the resource strings and are
 * set in the constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DigitalFrame.StructureDefine;
using Facebook;
using DigitalFrame.PluginInterface;

namespace Facebook
{
    public partial class My_login_fail_permission : Window
    {

        private DFPlugin myPlugin; 

       
        #region ÁČ©šĽ∂ŚĪ¨śÄß

        public DFPlugin m_plugin
        {
            get { return myPlugin; }
            set { myPlugin = value; }
        }

       

        #endregion

        
        #region ŚłłŤ¶Ź

        public My_login_fail_permission()
        {
            InitializeComponent();

            Title = Properties.Resources.String_Plugin_Name;
            textCaption.Text = Properties.Resources.MyAccount_Authorized_InValid_Caption_Permission;
            textMessage.Text = Properties.Resources.MyAccount_Authorized_InValid_Message_Permission;
            buttonRetry.Content = Properties.Resources.Button_Retry;
            
        }

        #endregion



        #region ŤŅĹŤęćšļčśĖĻś≥ē


        #region ŤŅĹŤęćšļčśĖĻś≥ēÔľąŤ¶ĖÁ™óšļčšĽ∂ÔľČ

        /// <summary>
        /// śĒĻŚŹėÁīĘŚľēÔľõ
        /// </summary>
        private void This_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // DragMove runs only when the press did not come from a Button, so the buttons still
            // receive their clicks while the rest of the window drags it.
            Button button = e.Source as Button;
            if (button == null)
                this.DragMove();
        }

        /// <summary>
        /// Process.Start hands the authorization address, which asks for the photo and
        /// offline-access scopes, to the default browser. Any exception from the launch is
        /// swallowed, so the window closes whether or not a browser opened.
        /// </summary>
        private void OnButtonCloseClick(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("https://graph.facebook.com/oauth/authorize?client_id=YOUR_CLIENT_ID&redirect_uri=http://login.facebook.com/desktopapp.php?api_key=YOUR_API_KEY&display=popup&scope=user_photos,friends_photos,offline_access");
            }
            catch (Exception)
            {
            }
            this.Close();
        }

        #endregion

        #endregion 
        


    }
}
