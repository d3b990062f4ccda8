/*
 * Shows the last step of the setup wizard after a channel has been saved. The step offers two
 * choices: close the wizard, or go back and set up another channel. Host, plugin and channel are
 * handed in through properties by the window that creates it. Tag must hold that MainWindow,
 * because both buttons cast it to reach the wizard.
 */
using System.Windows;
using System.Windows.Controls;
using DigitalFrame.StructureDefine;

namespace Facebook
{
	public partial class My_Setting_Final : UserControl
	{
        #region members

        private DigitalFrame.PluginInterface.DFPluginHost myHost;
        private DigitalFrame.PluginInterface.DFPlugin myPlugin;       
        private ChannelInfo _channel;
        #endregion

        #region properties
        /// <summary>
        /// Gets or sets the host.
        /// </summary>
        /// <value>The host.</value>
        public DigitalFrame.PluginInterface.DFPluginHost m_host
        {
            get { return myHost; }
            set { myHost = value; }
        }
        /// <summary>
        /// Gets or sets the plugin.
        /// </summary>
        /// <value>The plugin.</value>
        public DigitalFrame.PluginInterface.DFPlugin m_plugin
        {
            get { return myPlugin; }
            set { myPlugin = value; }
        }

        /// <summary>
        /// Gets or sets my channel.
        /// </summary>
        /// <value>My channel.</value>
        public ChannelInfo m_channel
        {
            get { return _channel; }
            set { _channel = value; }
        }
        #endregion

        #region constructor
       
        /// <summary>
        /// All label and button text comes from resources. bnNo shows the "Done" string, so the
        /// "No" choice reads as finishing the wizard.
        /// </summary>
        public My_Setting_Final()
        {
            InitializeComponent();

            textComplete.Text = Properties.Resources.MyAccount_String_Complete_Message;
            textComplete2.Text = Properties.Resources.MyAccount_String_Complete_Message_2;
            bnYes.Content = Properties.Resources.Button_Yes;
            bnNo.Content = Properties.Resources.Button_Done;
        }        
        #endregion

        #region

        /// <summary>
        /// Closes the owning MainWindow and with it the whole wizard.
        /// </summary>
        private void OnButtonNoClick(object sender, RoutedEventArgs e)
        {     
            ((MainWindow)Tag).Close();
        }

        /// <summary>
        /// Passes m_channel back to MainWindow so it can return to the friends step. m_channel
        /// should be assigned before the user can click, since it is forwarded as is.
        /// </summary>
        private void OnButtonYesClick(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Tag).MySettingFinal_PreviousTo_MyFriends(m_channel);         
        }
        #endregion
    }
}
