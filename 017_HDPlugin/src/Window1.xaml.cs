/*
 * Creates a local-folder photo channel through a dialog. On Loaded, the window localizes its text
 * and builds a play style group box in code with sequence preselected, but does not show it. The
 * Advance toggle inserts or removes that box at position 4 of StackMainPanel and resizes the
 * window. Browse picks a folder and derives a default channel name from it, and setChannel can
 * prefill the form from an existing channel. Done requires both a name and a folder, copies the
 * form into a ChannelInfo, passes it to the host with SetChannelData and closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections;
using DigitalFrame.StructureDefine;
using DigitalFrame.PluginInterface;

namespace HDPlugin
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        #region Window Member

        /// <summary>
        /// Host and plugin references supplied by the caller; Done dereferences the host, so it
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
        /// Channel to prefill and update; when null, Done creates a new ChannelInfo.
        /// </summary>
        private ChannelInfo   myCh;         // Channel

        /// <summary>
        /// Created in code rather than XAML so Advance_MouseLeftButtonDown can add and remove the
        /// whole group as one child at run time.
        /// </summary>
        private RadioButton rbPlaySequence = new RadioButton();
        private RadioButton rbPlayAlbumRandom = new RadioButton();
        private StackPanel stackpanel_PlayStyle = new StackPanel();

        private GroupBox groupBox = new GroupBox();
        #endregion

        public Window1()
        {
            InitializeComponent();

            // Insert code required on object creation below this point.
            this.Loaded += new RoutedEventHandler(Window1_Loaded);
        }

        /// <summary>
        /// True while the play style group is hidden; each Advance click flips it.
        /// </summary>
        private bool isAdvance = true;

        private void Window1_Loaded(object sender, RoutedEventArgs e)
        {
            this.Title = HDPlugin.Properties.Resources.String_WindowTitle;
            this.textTitle.Text = HDPlugin.Properties.Resources.String_WindowTitle;
            this.bnCancel.Content = HDPlugin.Properties.Resources.Button_Cancel;
            this.bnDone.Content = HDPlugin.Properties.Resources.Button_Done;
            this.textSelectPathDescribe.Text = HDPlugin.Properties.Resources.String_Text_Select_Dir;
            this.textSetChannelDescribe.Text = HDPlugin.Properties.Resources.String_Text_Set_ChannelName;
            this.textAdvance.Text = HDPlugin.Properties.Resources.String_Text_Advance;
            stackpanel_PlayStyle.Orientation = Orientation.Vertical;
            groupBox.Header = HDPlugin.Properties.Resources.Groupbox_PlayStyle;
            groupBox.Margin = new Thickness(0, 15, 0, 10);
            rbPlaySequence.Content = HDPlugin.Properties.Resources.RadioButton_Sequence;
            rbPlaySequence.IsChecked = true;
            // The shared GroupName makes the two buttons mutually exclusive, so checking one
            // unchecks the other.
            rbPlaySequence.GroupName = "PlayStyle";
            rbPlaySequence.Margin = new Thickness(5, 10, 0, 0);
            rbPlaySequence.Height = 24;
            rbPlaySequence.FocusVisualStyle = null;

            rbPlayAlbumRandom.Content = HDPlugin.Properties.Resources.RadioButton_AlbumRandom;
            rbPlayAlbumRandom.GroupName = "PlayStyle";
            rbPlayAlbumRandom.Margin = new Thickness(5, 5, 0, 0);
            rbPlayAlbumRandom.Height = 24;
            rbPlayAlbumRandom.FocusVisualStyle = null;

            groupBox.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 85, 85, 97));

            stackpanel_PlayStyle.Children.Add(rbPlaySequence);
            stackpanel_PlayStyle.Children.Add(rbPlayAlbumRandom);

            // The group is only assembled here; it enters the visual tree when Advance is first
            // clicked.
            groupBox.Content = stackpanel_PlayStyle;
            this.bnDefaultChannelName.Content = HDPlugin.Properties.Resources.Button_DefaultName;
            this.bnBrowse.Content = HDPlugin.Properties.Resources.Button_Browse_Dir;

            rbPlayAlbumRandom.FontSize = 12;
            rbPlaySequence.FontSize = 12;
            groupBox.FontSize = 12;
        }

        private void Header_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            DragMove();
        }

        private void Advance_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // Expanding grows the window from 230 to 350 to make room for the group. Index 4 must
            // stay the group's slot, because collapsing removes whatever child sits at index 4, so
            // adding or reordering StackMainPanel children in XAML shifts what gets removed.
            if (isAdvance)
            {
                this.Height = 350 ;
                this.textAdvance.Text = HDPlugin.Properties.Resources.String_Text_Advance_Back;
                this.StackMainPanel.Children.Insert(4, groupBox);
            }
            else
            {
                this.Height = 230;
                this.textAdvance.Text = HDPlugin.Properties.Resources.String_Text_Advance;
                this.StackMainPanel.Children.RemoveAt(4);
            }
            isAdvance = !isAdvance;
        }

        #region plugin function

        public void setChannel(ChannelInfo ch)
        {
            // "DefaultMyPicturesChannel" is replaced by the My Pictures folder on the caller's
            // object itself.
            if (ch.ImagePath == "DefaultMyPicturesChannel")
            {
                ch.ImagePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
                ch.ChannelURL = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
            }
            myCh = ch;
            textChannelName.Text = myCh.Name;
            FolderPath.Text = myCh.ImagePath;
            // RANDOM or SEQUENCE checks the matching button; any other value leaves the current
            // check in place.
            switch (myCh.PlayStyle)
            {
                case PLAYSTYLE.RANDOM:
                    rbPlayAlbumRandom.IsChecked = true;
                    break;
                case PLAYSTYLE.SEQUENCE:
                    rbPlaySequence.IsChecked = true;
                    break;
            }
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
            // With myCh set, the form writes into the caller's object and keeps its
            // CustomizedData; otherwise a fresh channel gets an empty table.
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

            // An empty folder returns without a message and without closing. With an existing
            // channel, Resource, Source and Name above have already been written to it by then.
            if (FolderPath.Text == null || FolderPath.Text == string.Empty)
            {
                return;
            }

            ci.ImagePath = FolderPath.Text;
            ci.ChannelURL = FolderPath.Text;

            ci.AlbumMode = ALBUMMODE.NULL;
            ci.AlbumClass = ALBUMCLASS.NULL;

            // If neither button is checked, PlayStyle keeps its previous value; SEQUENCE wins if
            // both were, being tested last.
            if (rbPlayAlbumRandom.IsChecked == true)
            {
                ci.PlayStyle = PLAYSTYLE.RANDOM;
            }
            if (rbPlaySequence.IsChecked == true)
            {
                ci.PlayStyle = PLAYSTYLE.SEQUENCE;
            }

            ci.CustomizedData = customizedData;

            // The dialog closes only after the host has received the channel.
            m_host.SetChannelData(m_plugin, ci);

            this.Close();
        }

        #endregion


        private void OnBrowseClick(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            // Rather than the dialog result, a non-empty SelectedPath decides whether a folder was
            // chosen; cancelling with nothing selected leaves the form as it was.
            folderBrowserDialog.ShowDialog();
            if (folderBrowserDialog.SelectedPath.Length > 0)
            {
                this.FolderPath.Text = folderBrowserDialog.SelectedPath.ToString();
                // Choosing a folder also overwrites any typed channel name with its last segment,
                // e.g. "D:\Pictures\Beach" gives "Beach", and enables Done.
                string[] pathParts = this.FolderPath.Text.Split('\\');
                this.textChannelName.Text = pathParts[pathParts.Length - 1].ToString();
                this.bnDone.IsEnabled = true;
            }
        }

        private void OnDefaultNameClick(object sender, RoutedEventArgs e)
        {
            // Same derivation on demand from whatever is in the folder box; an empty box or one
            // ending in a backslash yields an empty name, which Done rejects.
            string[] pathParts = this.FolderPath.Text.Split('\\');
            this.textChannelName.Text = pathParts[pathParts.Length - 1].ToString();
        }

        private void OnBnCancelClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

    }
}
