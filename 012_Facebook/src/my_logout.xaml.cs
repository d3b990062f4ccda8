/*
 * Shows a sign-out step inside the host MainWindow. The step fills its labels from resources when
 * it loads. Its sign-out button opens a logout page, forgets the last channel and moves the wizard
 * back to the welcome step. Its cancel button closes the whole wizard.
 */
using System.Windows;
using System.Windows.Controls;
using DigitalFrame.StructureDefine;

namespace Facebook
{
	public partial class My_Logout : UserControl
	{
        private DigitalFrame.PluginInterface.DFPlugin myPlugin;
        private ChannelInfo channel;
        private System.Threading.Thread checkAccountThread=null;
		public delegate void MyAccountDelegate();

       
        #region ÁČ©šĽ∂ŚĪ¨śÄß

        public DigitalFrame.PluginInterface.DFPlugin m_plugin
        {
            get { return myPlugin; }
            set { myPlugin = value; }
        }

        public ChannelInfo myChannel
        {
            get { return channel; }
            set { channel = value; }
        }

        #endregion

        
        #region ŚłłŤ¶Ź

        public My_Logout()
        {
            InitializeComponent();

            bnNext.Content = Properties.Resources.Button_Next;
            bnCancel.Content = Properties.Resources.Button_Cancel;

            // The header, description and sign-out button text are set on Loaded rather than in
            // the constructor.
            Loaded += new RoutedEventHandler(My_Logout_Loaded);
        }

        #endregion





        private void My_Logout_Loaded(object sender, RoutedEventArgs e)
        {
            textHeader.Text = Properties.Resources.Logout_String_Header;
            textDescription.Text = Properties.Resources.Logout_String_Description;

            bnFacebookAuthorize.Content = Properties.Resources.Logout_String_Button;
        }
      

        #region .. global ..
        /// <summary>
        /// Setting PlugIn.lastChannel to null drops the remembered session, so later steps cannot
        /// reuse it. Tag must hold the owning MainWindow, or the cast throws InvalidCastException
        /// before NextTo_Welcome is reached.
        /// </summary>
        private void OnButtonFacebookLogout(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://wiki.developers.facebook.com/index.php?title=Special:Userlogout&returnto=Main_Page");
            PlugIn.lastChannel = null;
            ((MainWindow)Tag).NextTo_Welcome();

        }
            
        /// <summary>
        /// Cancel closes the owning MainWindow, which ends the wizard rather than just this step.
        /// It relies on the same Tag cast as the sign-out handler.
        /// </summary>
        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {	       
            ((MainWindow)Tag).Close();
        }
        #endregion
    }
}
