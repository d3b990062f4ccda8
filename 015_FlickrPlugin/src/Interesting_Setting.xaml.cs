/*
 * Final wizard step for the Interesting subscription: it lets the user name the channel and, on
 * Done, builds a ChannelInfo for Flickr's Interestingness list and hands it to the host. The name
 * box starts with the default name from the resources, and Default puts that name back. Before
 * Done, m_host and m_plugin must be set and Tag must hold the MainWindow, because Done passes the
 * channel to m_host.SetChannelData and then closes the window. Previous and Cancel use only the
 * MainWindow.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;

namespace FlickrPlugin
{
    /// <summary>
    /// Interaction logic for Interesting_Setting.xaml
    /// </summary>
    public partial class Interesting_Setting : UserControl
    {
        #region Variables

        /// <summary>
        /// Receives the finished channel in OnButtonDoneClick.
        /// </summary>
        private DFPluginHost myHost;
        /// <summary>
        /// Passed with the channel to SetChannelData; nothing else in this class uses it.
        /// </summary>
        private DFPlugin myPlugin;

        #endregion Variables

        #region Property

        public DFPluginHost m_host
        {
            get { return myHost; }
            set { myHost = value; }
        }

        public DFPlugin m_plugin
        {
            get { return myPlugin; }
            set { myPlugin = value; }
        }

        #endregion Property

        public Interesting_Setting()
        {
            // Required to initialize variables
            InitializeComponent();
            // retrieve string
            textTypeTitle.Text = Properties.Resources.String_Subcription_Type;
            textType.Text = Properties.Resources.String_Type_Interesting;
            textDescription.Text =Properties.Resources.String_Fill_ChannelName;
            bnCancel.Content = Properties.Resources.Button_Cancel;
            bnPrevious.Content = Properties.Resources.Button_Previous;
            bnDone.Content = Properties.Resources.Button_Done;
            bnDefault.Content = Properties.Resources.Button_Default;
            
            // Filled when the control is built so that Done works without any typing; clearing the
            // box makes Done refuse.
            textChannelName.Text = Properties.Resources.Interesting_String_Default_ChannelName;
        }

        #region Interactive Func

        /// <summary>
        /// Unlike General_AccountPage, this step has no background work to stop before going back.
        /// </summary>
        private void OnButtonPreviousClick(object sender, RoutedEventArgs e)
        {
            // back to category window
            ((MainWindow)Tag).backToCategory();
        }

        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Tag).Close();
        }

        private void OnDefaultButtonClick(object sender, RoutedEventArgs e)
        {
            textChannelName.Text = Properties.Resources.Interesting_String_Default_ChannelName;
        }

        private void OnButtonDoneClick(object sender, RoutedEventArgs e)
        {
            // Check UI
            if (textChannelName.Text.Length == 0)
            {
                string caption = Properties.Resources.String_MessageBox_ChannelName_Caption;
                string message = Properties.Resources.String_MessageBox_ChannelName_Message;
                MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Question);
                return;
            }
            else
            {
                ChannelInfo cInfo = new ChannelInfo();

                // fill basic info
                cInfo.Resource = PhotoResource.Flickr;
                cInfo.Source = "Flickr";
                // The channel is the Interestingness list at a fixed address, so no account or album is
                // asked for on this path.
                cInfo.AlbumClass = ALBUMCLASS.HOT;

                // The channel is defined by the ALBUMCLASS mode together with the HOT class set
                // above, not by an Account, which stays unset.
                cInfo.AlbumMode = ALBUMMODE.ALBUMCLASS;
                cInfo.PlayStyle = PLAYSTYLE.SEQUENCE;
                cInfo.Name = textChannelName.Text;
                cInfo.ChannelURL = "http://www.flickr.com/explore/interesting/7days/";
                cInfo.IsDelete = true;

                // The window closes only after SetChannelData returns; if that call throws, the
                // window stays open.
                m_host.SetChannelData(m_plugin, cInfo);
                
                ((MainWindow)Tag).Close();
            }
        }
        #endregion Interactive Func
    }
}
