/*
 * Edits an existing Photo RSS channel in place. The caller passes the channel to setChannel, which
 * fills the address and name boxes. Done writes the edited fields back onto that same ChannelInfo,
 * hands it to m_host.SetChannelData and closes. Cancel and the close button discard the edits
 * without telling the host.
 */
using System.Windows;
using System.Collections;
using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;

namespace PhotoRSSPlugin
{
    /// <summary>
    /// Modifies an existing Photo RSS channel: its feed address and name.
    /// </summary>
    public partial class PhotoRss_Modify : Window
    {
        private DFPluginHost myHost;
        public DFPluginHost m_host { get { return myHost; } set { myHost = value; } }

        private DFPlugin myPlugin;
        public DFPlugin m_plugin { get { return myPlugin; } set { myPlugin = value; } }

        /// <summary>
        /// Null until setChannel is called; Done then builds a new channel instead of editing one.
        /// </summary>
        private ChannelInfo myCh = null;

        public PhotoRss_Modify()
        {
            InitializeComponent();
            Loaded += PhotoRss_Modify_Loaded;
        }

        private void PhotoRss_Modify_Loaded(object sender, RoutedEventArgs e)
        {
            this.Title = Properties.Resources.String_Plugin_Name;
            textSourceTitle.Text = Properties.Resources.String_Modify_ChannelResource;
            textSource.Text = Properties.Resources.String_Plugin_Name;
            textWebsiteTitle.Text = Properties.Resources.String_Website_Description;
            textChanneNameTitle.Text = Properties.Resources.String_Fill_ChannelName_Description;
            bnCancel.Content = Properties.Resources.Button_Cancel;
            bnDone.Content = Properties.Resources.Button_Confirm;
            bnDefaultChannelName.Content = Properties.Resources.Button_Default;
        }

        private void Header_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            this.DragMove();
        }

        private void OnButtonCloseClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public void setChannel(ChannelInfo ch)
        {
            myCh = ch;
            // In the default text, Modify_Window_Title ends with a colon and a space, so a channel
            // named Beach shows as "Modify Photo RSS channel: Beach".
            textTitle.Text = Properties.Resources.Modify_Window_Title + ch.Name;
            textWebsite.Text = ch.ChannelURL;
            textChannelName.Text = ch.Name;
        }

        /// <summary>
        /// Call only after setChannel, since this reads myCh. The as-cast yields null when the key
        /// is missing or its value is not a string.
        /// </summary>
        private void bnDefaultChannelNameClick(object sender, RoutedEventArgs e)
        {
            // The feed title Window1 stored when the channel was created.
            textChannelName.Text = myCh.CustomizedData["DefaultChannelName"] as string;
        }

        private void bnCancelClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void bnDoneClick(object sender, RoutedEventArgs e)
        {
            // Only an empty name is refused; a name of spaces alone passes, and the address is not
            // checked at all.
            if (textChannelName.Text.Length == 0)
            {
                string caption = Properties.Resources.String_MessageBox_ChannelName_Caption;
                string message = Properties.Resources.String_MessageBox_ChannelName_Message;
                MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Question);
                return;
            }

            // newch is the caller's own object, so the channel passed to setChannel already
            // carries the changes before the host stores it.
            ChannelInfo newch = myCh;
            Hashtable cus = null;
            if (myCh != null)
            {
                cus = myCh.CustomizedData;
            }
            else
            {
                newch = new ChannelInfo();
                cus = new Hashtable();
            }
            // The same values as Window1 gives a new channel.
            newch.Name = textChannelName.Text;
            // The address box feeds both ImagePath and ChannelURL, so the two always match after a
            // save.
            newch.ImagePath = textWebsite.Text;
            newch.Resource = PhotoResource.RSS;
            newch.Source = "Photo RSS";
            newch.PlayStyle = PLAYSTYLE.SEQUENCE;
            newch.AlbumMode = ALBUMMODE.ALLPHOTO;
            newch.AlbumClass = ALBUMCLASS.SIMPLEPHOTOSTREAMING;
            newch.ChannelURL = newch.ImagePath;
            newch.IsDelete = true;
            // Keeps the existing custom data, so DefaultChannelName survives the edit for a later
            // Default click; a channel built here gets an empty table.
            newch.CustomizedData = cus;
            // The window closes only after this call returns.
            m_host.SetChannelData(m_plugin, newch);
            this.Close();
        }
    }
}
