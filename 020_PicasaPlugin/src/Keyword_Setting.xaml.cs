/*
 * Provides the keyword-subscription page of a WPF wizard: it shows the channel's keyword, lets the
 * user name the channel and, behind an Advance toggle, choose a play style and a photo download
 * limit. The constructor localizes the XAML-declared controls, while the Loaded handler builds the
 * advanced controls in code and keeps them in fields, so the toggle inserts and removes the same
 * instances. The owning window is reached through Tag, which must hold a MainWindow for Previous,
 * Done, Cancel and the toggle to work. Done validates the inputs, fills the ChannelInfo given
 * through MyChannel and passes it to the host via SetChannelData before closing the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;
using DigitalFrame.GeneralFunction;

namespace PicasaPlugin
{
    /// <summary>
    /// Keyword_Setting.xaml 的互動邏輯
    /// </summary>
    public partial class Keyword_Setting : UserControl
    {
        /// <summary>
        /// Host and plugin references are set from outside through m_host and m_plugin and are used
        /// together only when Done hands the finished channel to the host.
        /// </summary>
        DigitalFrame.PluginInterface.DFPluginHost myHost = null;
        DigitalFrame.PluginInterface.DFPlugin myPlugin = null;
        public DigitalFrame.PluginInterface.DFPluginHost m_host
        {
            set { myHost = value; }
            get { return myHost; }
        }
        public DigitalFrame.PluginInterface.DFPlugin m_plugin
        {
            set { myPlugin = value; }
            get { return myPlugin; }
        }
        DigitalFrame.StructureDefine.ChannelInfo _channel;
        /// <summary>
        /// Setting the channel also copies its keyword into the keyword text; it must be set before
        /// the control loads, because the Loaded handler reads it to build the default channel
        /// name.
        /// </summary>
        public DigitalFrame.StructureDefine.ChannelInfo MyChannel
        {
            set
            {
                _channel = value;
                textKeyword.Text = _channel.Keyword;
            }
            get
            {
                return _channel;
            }
        }

        /// <summary>
        /// The advanced-option controls are created once here and filled in Loaded rather than in
        /// XAML, so they stay outside the visual tree until the Advance toggle inserts them.
        /// </summary>
        GroupBox group_PlayStyle = new GroupBox();
        StackPanel stackpanel_PlayStyle = new StackPanel();
        RadioButton rb_PlaySequence = new RadioButton(),
                    rb_PlayRandom_byAlbum = new RadioButton();
        StackPanel stackpanel_DownloadLimit = new StackPanel();
        TextBox textbox_DownloadLimit = new TextBox();
        
        /// <summary>
        /// True while the advanced controls are hidden, meaning the next Advance click should show
        /// them; each click flips it.
        /// </summary>
        bool isAdvance = true;

        public Keyword_Setting()
        {
            InitializeComponent();

            // Visible text comes from the resource strings, so the page follows the current UI
            // language.
            textTypeDescribe.Text = Properties.Resources.String_Subcribe_Type;
            textType.Text = Properties.Resources.String_Type_Keyword;
            textKeywordDescribe.Text = Properties.Resources.Keyword_String_Keyword_Description;
            textAdvance.Text = Properties.Resources.String_Advance;
            textChannelNameDescribe.Text = Properties.Resources.String_Fill_Channel_Name;
            bnCancel.Content = Properties.Resources.Button_Cancel;
            bnDefaultChannel.Content = Properties.Resources.Button_Default;
            bnDone.Content = Properties.Resources.Button_Done;
            bnPrevious.Content = Properties.Resources.Button_Previous;

            rb_PlayRandom_byAlbum.FontSize = 12;
            rb_PlaySequence.FontSize = 12;
            group_PlayStyle.FontSize = 12;
            textbox_DownloadLimit.FontSize = 12;

            rb_PlayRandom_byAlbum.Margin = new Thickness(0, 2, 0, 3);
            rb_PlaySequence.Margin = new Thickness(0, 2, 0, 3);

            rb_PlayRandom_byAlbum.FontFamily = new FontFamily("Arial");
            rb_PlaySequence.FontFamily = new FontFamily("Arial");
            group_PlayStyle.FontFamily = new FontFamily("Arial");
            textbox_DownloadLimit.FontFamily = new FontFamily("Arial");

            // Building the advanced panel waits for Loaded, by which time MyChannel is expected to
            // be set.
            this.Loaded += new RoutedEventHandler(Keyword_Setting_Loaded);
        }

        void Keyword_Setting_Loaded(object sender, RoutedEventArgs e)
        {
            group_PlayStyle.Header = Properties.Resources.GroupBox_PlayStyle_Header;
            group_PlayStyle.Margin = new Thickness(0, 14, 0, 0);
            
            stackpanel_PlayStyle.Orientation = Orientation.Vertical;
            rb_PlaySequence.Content = Properties.Resources.RadioButton_PlayStyle_Sequence;
            rb_PlayRandom_byAlbum.Content = Properties.Resources.RadioButton_PlayStyle_RandomByAlbum;
            rb_PlayRandom_byAlbum.FocusVisualStyle = null;
            rb_PlaySequence.FocusVisualStyle = null;
            // Sharing one group name makes the two buttons mutually exclusive; sequence starts
            // checked, so a play style is chosen even if the user never opens the advanced
            // options.
            rb_PlaySequence.GroupName = "PlayStyle";
            rb_PlayRandom_byAlbum.GroupName = "PlayStyle";
            rb_PlaySequence.IsChecked = true;
            stackpanel_PlayStyle.Children.Add(rb_PlaySequence);
            stackpanel_PlayStyle.Children.Add(rb_PlayRandom_byAlbum);
            group_PlayStyle.Content = stackpanel_PlayStyle;

            // The default name appends a fixed suffix to the keyword, e.g. keyword sunset gives
            // "sunset in Picasa"; this overwrites whatever the name box held.
            textChannelName.Text = MyChannel.Keyword + " in Picasa";

            stackpanel_DownloadLimit.Orientation = Orientation.Horizontal;
            stackpanel_DownloadLimit.Height = 24;
            stackpanel_DownloadLimit.Margin = new Thickness(0, 14, 0, 0);

            TextBlock text1 = new TextBlock();
            text1.VerticalAlignment = VerticalAlignment.Bottom;
            text1.Text = Properties.Resources.Keyword_String_Maximun_Search + " : ";
            stackpanel_DownloadLimit.Children.Add(text1);

            textbox_DownloadLimit.VerticalAlignment = VerticalAlignment.Bottom;
            textbox_DownloadLimit.Width = 50;
            // The limit starts at 500, inside the 1 to 1000 range that Done enforces and that the
            // label after the box states.
            textbox_DownloadLimit.Text = "500";
            textbox_DownloadLimit.Margin = new Thickness(5, 0, 0, 0);
            stackpanel_DownloadLimit.Children.Add(textbox_DownloadLimit);

            TextBlock text2 = new TextBlock();
            text2.VerticalAlignment = VerticalAlignment.Bottom;
            text2.Text = "photos ( 1~1000)";
            text2.Margin = new Thickness(5, 0, 0, 0);
            stackpanel_DownloadLimit.Children.Add(text2);
        }

        private void OnDefaultButtonClick(object sender, RoutedEventArgs e)
        {
            // Restores the same default name the Loaded handler computed from the keyword.
            textChannelName.Text = MyChannel.Keyword + " in Picasa";
        }

        private void TextAdvance_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // The first click shows the advanced controls and grows the window from 300 to 350 to
            // make room; the next click hides them and shrinks it back.
            if (isAdvance == true)
            {
                textAdvance.Text = Properties.Resources.String_Advance_BackNormal;
                (Tag as MainWindow).Height = 350;
                // Indices 4 and 5 land the play-style group and the download-limit row right before
                // the Advance link, which is child 4 of MainStackPanel, so above the button row.
                MainStackPanel.Children.Insert(4, group_PlayStyle);
                MainStackPanel.Children.Insert(5, stackpanel_DownloadLimit);
            }
            else
            {
                (Tag as MainWindow).Height = 300;
                textAdvance.Text = Properties.Resources.String_Advance;
                // Remove index 5 before index 4; removing 4 first would shift the download-limit
                // row down to 4 and RemoveAt(5) would then hit the Advance link.
                MainStackPanel.Children.RemoveAt(5);
                MainStackPanel.Children.RemoveAt(4);
            }
            isAdvance = !isAdvance;
        }

        /// <summary>
        /// Hands navigation back to the owning window so it can return to the previous input step.
        /// </summary>
        private void OnButtonPreviousClick(object sender, RoutedEventArgs e)
        {
            (Tag as MainWindow).Keyword_PreviousInput();
        }

        private void OnButtonDoneClick(object sender, RoutedEventArgs e)
        {
            String MessageBoxCaption;
            String MessageBoxMessage;

            // An empty channel name is refused with a notice, and nothing is saved.
            if (textChannelName.Text.Length == 0)
            {
                MessageBoxCaption = Properties.Resources.String_MessageBox_ChannelName_Caption;
                MessageBoxMessage = Properties.Resources.String_MessageBox_ChannelName_Message;
                MessageBox.Show(MessageBoxMessage, MessageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            int temp_downloadlimit_num = 0;
            // Text that is not an integer or lies outside 1 to 1000 is rejected, e.g. "abc", "0"
            // and "1001" fail while "1" and "1000" pass; the check runs even when the advanced
            // controls are hidden, in which case the default 500 is what gets saved.
            bool temp_downloadlimit_flag = int.TryParse(textbox_DownloadLimit.Text, out temp_downloadlimit_num);
            if((temp_downloadlimit_flag == false) || (temp_downloadlimit_num > 1000) || (temp_downloadlimit_num < 1))
            {
                String message;
                message = Properties.Resources.Keyword_String_Maximun_Search_ErrorMessage_Caption;

                message += "\n" + Properties.Resources.Keyword_String_Maximun_Search_ErrorMessage_Message;

                MessageBox.Show(message, "", MessageBoxButton.OK, MessageBoxImage.Exclamation);

                return;
            }

            // The channel is filled in only after both checks pass, so a refused input leaves it
            // untouched.
            ChannelInfo channel = MyChannel;

            // The two checks run in order, so if both buttons were somehow checked the random
            // style would win; if neither is checked the existing play style is kept.
            if (rb_PlaySequence.IsChecked.Value == true)
                channel.PlayStyle = PLAYSTYLE.SEQUENCE;
            if (rb_PlayRandom_byAlbum.IsChecked.Value == true)
                channel.PlayStyle = PLAYSTYLE.RANDOM;

            // The channel address is built by appending the keyword to a fixed search query.
            channel.ChannelURL =
                "http://picasaweb.google.com/lh/searchbrowse?psc=G&filter=1&q=" + channel.Keyword;
            channel.Name = textChannelName.Text;
            channel.DownloadLimit = temp_downloadlimit_num;
            channel.IsDelete = true;

            // The channel goes to the host only after every field is set, and the window closes
            // only after that call returns.
            m_host.SetChannelData(m_plugin, channel);
            (Tag as MainWindow).Close();
        }

        /// <summary>
        /// Cancel closes the window without passing any channel data to the host.
        /// </summary>
        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            (Tag as MainWindow).Close();
        }
    }
}
