/*
 * Edits an existing photo channel's settings in a dialog whose labels all come from localized
 * resources. The caller sets m_host and m_plugin, then passes the channel to setChannlInfo, which
 * fills the name box, folder box and play style buttons from it. Done requires a non-empty name.
 * It then writes the form back into that same ChannelInfo object, or into a new one if none was
 * given, hands it to the host through SetChannelData and closes. Cancel only closes.
 */
using System.Windows;
using System.Collections;
using DigitalFrame.StructureDefine;
using DigitalFrame.PluginInterface;
namespace HDPlugin
{
    /// <summary>
    /// Interaction logic for Modify.xaml
    /// </summary>
    public partial class Modify : Window
    {
        #region Window Member

        /// <summary>
        /// Host and plugin references supplied by the caller; Done dereferences the host, so both
        /// must be set before the user confirms.
        /// </summary>
        private DFPluginHost myHost;
        private DFPlugin myPlugin;

        public DFPluginHost m_host
        {
            set { myHost = value; }
            get { return myHost; }
        }

        public DFPlugin m_plugin
        {
            set { myPlugin = value; }
            get { return myPlugin; }
        }

        /// <summary>
        /// Channel being edited; when it is null, Done builds a new ChannelInfo with an empty
        /// CustomizedData table instead.
        /// </summary>
        private ChannelInfo   myCh;         // Channel

        #endregion

        public Modify()
        {
            InitializeComponent();
            this.Title = HDPlugin.Properties.Resources.String_Plugin_Name;
            this.textSourceTitle.Text = HDPlugin.Properties.Resources.String_Modify_ChannelResource;
            this.textSource.Text = HDPlugin.Properties.Resources.String_Plugin_Name;
            this.textDirPathSubcribe.Text = HDPlugin.Properties.Resources.String_Text_Select_Dir_Modify;
            this.textSetChName.Text = HDPlugin.Properties.Resources.String_Text_Set_ChannelName;
            this.rbPlaySequence.Content = HDPlugin.Properties.Resources.RadioButton_Sequence;
            this.rbPlayAlbumRandom.Content = HDPlugin.Properties.Resources.RadioButton_AlbumRandom;
            this.buttonCancel.Content = HDPlugin.Properties.Resources.Button_Cancel;
            this.buttonDefault.Content = HDPlugin.Properties.Resources.Button_DefaultName;
            this.buttonDone.Content = HDPlugin.Properties.Resources.Button_Confirm;
            this.groupPlayStyle.Header = HDPlugin.Properties.Resources.Groupbox_PlayStyle;
        }

        #region plugin function

        public void setChannlInfo(ChannelInfo ch)
        {
            // The placeholder path "DefaultMyPicturesChannel" is swapped for the current user's My
            // Pictures folder directly on the passed object, so the caller's ChannelInfo changes
            // too, URL included.
            if (ch.ImagePath == "DefaultMyPicturesChannel")
            {
                ch.ImagePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
                ch.ChannelURL = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
            }
            myCh = ch;
            textTitle.Text = HDPlugin.Properties.Resources.String_WindowTitle_Modify + ch.Name;
            textChannelName.Text = ch.Name;
            FolderPath.Text = ch.ImagePath;
            // A play style other than RANDOM or SEQUENCE leaves the radio buttons in whatever
            // state the XAML declares.
            switch (ch.PlayStyle)
            {
                case PLAYSTYLE.RANDOM:
                    rbPlayAlbumRandom.IsChecked = true;
                    break;
                case PLAYSTYLE.SEQUENCE:
                    rbPlaySequence.IsChecked = true;
                    break;
            }
        }
        #endregion

        private void Header_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            DragMove();
        }
        private void OnDefaultNameClick(object sender, RoutedEventArgs e)
        {
            // Takes the last backslash-separated segment as the name: "C:\Photos\Trip" gives
            // "Trip". Split always returns at least one element, so the index is valid, but an
            // empty path or a trailing backslash yields an empty name, which Done then rejects.
            string[] pathParts = this.FolderPath.Text.Split('\\');
            this.textChannelName.Text = pathParts[pathParts.Length - 1].ToString();
        }

        private void OnBnDoneClick(object sender, RoutedEventArgs e)
        {          
            if (textChannelName.Text.Length == 0)
            {
                string Caption = HDPlugin.Properties.Resources.String_MessageBox_ChannelName_Caption;
                string MessageBoxContent = HDPlugin.Properties.Resources.String_MessageBox_ChannelName_Message;
                MessageBox.Show(MessageBoxContent, Caption, MessageBoxButton.OK, MessageBoxImage.Question);

                return;
            }

            ChannelInfo   ci = null;
            Hashtable     customizedData = null;

            // Reusing myCh means the edit is applied to the caller's own object rather than a
            // copy, and its existing CustomizedData table is kept.
            if (myCh != null)
                ci = myCh;
            else
                ci = new ChannelInfo();

            if (myCh != null)
                customizedData = myCh.CustomizedData;
            else
                customizedData = new Hashtable();

            ci.Resource = PhotoResource.HD;
            ci.Source = "Local HD";
            ci.Name = this.textChannelName.Text;

            ci.ImagePath = FolderPath.Text;
            ci.ChannelURL = FolderPath.Text;

            ci.AlbumMode = ALBUMMODE.NULL;
            ci.AlbumClass = ALBUMCLASS.NULL;

            // If neither button is checked, PlayStyle keeps its previous value; if both somehow
            // were, SEQUENCE wins because it is tested last.
            if (rbPlayAlbumRandom.IsChecked == true)
            {
                ci.PlayStyle = PLAYSTYLE.RANDOM;
            }
            if (rbPlaySequence.IsChecked == true)
            {
                ci.PlayStyle = PLAYSTYLE.SEQUENCE;
            }

            ci.CustomizedData = customizedData;

            // The window closes only after the host has received the updated channel.
            m_host.SetChannelData(m_plugin, ci);

            this.Close();
        }

        private void OnBnCancelClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

    }
}
