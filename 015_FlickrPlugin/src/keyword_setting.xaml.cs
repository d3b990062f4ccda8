/*
 * Acts as the keyword step of a Flickr subscription flow hosted by a MainWindow that is stored in
 * Tag. It shows the keyword and a suggested channel name. An advanced section with the search
 * order and a download limit is built in code during Loaded, kept in fields, and only inserted
 * into MainStackPanel when the user opens it. Done checks the name and the limit, then fills
 * MyChannel with the search type, a Flickr search URL, the name and the limit, and passes it to
 * m_host before closing the hosting window. Cancel and Previous only call the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DigitalFrame.StructureDefine;
using DigitalFrame.PluginInterface;
using System.Collections;
using System.Web;

namespace FlickrPlugin
{
    /// <summary>
    /// Keyword_Setting.xaml 的互動邏輯
    /// </summary>
    public partial class Keyword_Setting : UserControl
    {
        #region 宣告
        private DFPluginHost myHost;
        private DFPlugin myPlugin;

        /// <summary>
        /// Only static localized texts are set here; MyChannel is read later in Loaded, so it can
        /// be assigned after construction.
        /// </summary>
        public Keyword_Setting()
        {
            InitializeComponent();

            #region 加載語言
            textTypeDescribe.Text = Properties.Resources.String_Subcription_Type;
            textType.Text = Properties.Resources.String_Type_Keyword;
            textKeywordDescribe.Text = Properties.Resources.Keyword_Keyword_Subscription;
            textAdvance.Text = Properties.Resources.String_Advance;
            textChannelNameDescribe.Text = Properties.Resources.String_Fill_ChannelName;
            bnCancel.Content = Properties.Resources.Button_Cancel;
            bnDefault.Content = Properties.Resources.Button_Default;
            bnDone.Content = Properties.Resources.Button_Done;
            bnPrevious.Content = Properties.Resources.Button_Previous;
            #endregion

            this.Loaded += new RoutedEventHandler(Keyword_Setting_Loaded);
        }

        /// <summary>
        /// Builds the advanced controls and the keyword texts. The advanced controls stay outside
        /// the visual tree until TextAdvance_MouseLeftButtonDown inserts them.
        /// </summary>
        void Keyword_Setting_Loaded(object sender, RoutedEventArgs e)
        {
            #region 加載語言

            #region PlayStyle
            group_PlayStyle.Header = Properties.Resources.GroupBox_PlayStyle_Header;
            group_PlayStyle.Margin = new Thickness(0, 14, 0, 0);
            
            stackpanel_PlayStyle.Orientation = Orientation.Vertical;

            group_PlayStyle.FontFamily = new FontFamily("Arial");
            rb1.FontFamily = new FontFamily("Arial");
            rb2.FontFamily = new FontFamily("Arial");
            rb3.FontFamily = new FontFamily("Arial");

            rb1.FontSize = 12;
            rb2.FontSize = 12;
            rb3.FontSize = 12;
            group_PlayStyle.FontSize = 12;

            rb1.Content = Properties.Resources.Keyword_RadioButton_Related;
            rb2.Content = Properties.Resources.Keyword_RadioButton_Recent;
            rb3.Content = Properties.Resources.Keyword_RadioButton_Interesting;

            // A shared group name lets only one of the three search orders be checked at a time.
            rb1.GroupName = "PlayStyle";
            rb2.GroupName = "PlayStyle";
            rb3.GroupName = "PlayStyle";

            rb1.Margin = new Thickness(0, 2, 0, 3);
            rb2.Margin = new Thickness(0, 2, 0, 3);
            rb3.Margin = new Thickness(0, 2, 0, 3);

            // Related is the default search order.
            rb1.IsChecked = true;

            stackpanel_PlayStyle.Children.Add(rb1);
            stackpanel_PlayStyle.Children.Add(rb2);
            stackpanel_PlayStyle.Children.Add(rb3);

            group_PlayStyle.Content = stackpanel_PlayStyle;
            #endregion

            #region Keyword
            textKeyword.Text = MyChannel.Keyword;
            // Example: keyword "sunset" suggests the channel name "sunset in Flickr"; the Default
            // button restores this same text.
            textChannelName.Text = MyChannel.Keyword + " in Flickr";
            #endregion

            #region Download Limit
            stackpanel_DownloadLimit.Orientation = Orientation.Horizontal;
            stackpanel_DownloadLimit.Height = 24;
            stackpanel_DownloadLimit.Margin = new Thickness(0, 14, 0, 0);

            TextBlock t = new TextBlock();
            t.VerticalAlignment = VerticalAlignment.Bottom;
            t.Text = Properties.Resources.Keyword_String_Maximun_Search +  " : ";
            t.FontFamily = new FontFamily("Arial");
            t.FontSize = 12;
            stackpanel_DownloadLimit.Children.Add(t);

            textbox_DownloadLimit.VerticalAlignment = VerticalAlignment.Bottom;
            textbox_DownloadLimit.Width = 50;
            textbox_DownloadLimit.FontSize = 12;
            // Starts at 500. Only values from 1 to 3000 pass the check in OnButtonDoneClick,
            // matching the hint text beside the box.
            textbox_DownloadLimit.Text = "500";
            textbox_DownloadLimit.Margin = new Thickness(5, 0, 0, 0);
            stackpanel_DownloadLimit.Children.Add(textbox_DownloadLimit);

            TextBlock t2 = new TextBlock();
            t2.FontFamily = new FontFamily("Arial");
            t2.VerticalAlignment = VerticalAlignment.Bottom;
            t2.Text = "photos (1~3000)";
            t2.FontSize = 12;
            t2.Margin = new Thickness(5, 0, 0, 0);
            stackpanel_DownloadLimit.Children.Add(t2);

            #endregion
            #endregion
        }

        #region MyChannel
        private ChannelInfo _channel;

        public ChannelInfo MyChannel
        {
            get { return _channel; }
            set { _channel = value; }
        }
        #endregion

        /// <summary>
        /// Created with the control but kept out of the visual tree until the advanced section is
        /// opened.
        /// </summary>
        private GroupBox group_PlayStyle = new GroupBox();
        private StackPanel stackpanel_PlayStyle = new StackPanel();
        private RadioButton rb1 = new RadioButton();
        private RadioButton rb2 = new RadioButton();
        private RadioButton rb3 = new RadioButton();

        private StackPanel stackpanel_DownloadLimit = new StackPanel();
        private TextBox textbox_DownloadLimit = new TextBox();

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

        /// <summary>
        /// True while the advanced section is hidden, so the next click on the Advance text shows
        /// it.
        /// </summary>
        private bool isAdvance = true;

        #endregion

        #region 頁面事件

        private void OnDefaultButtonClick(object sender, RoutedEventArgs e)
        {
            textChannelName.Text = MyChannel.Keyword + " in Flickr";
        }

        /// <summary>
        /// Toggles the advanced section. Showing it grows the host window to 350 and inserts the
        /// play-style box at index 4 and the limit row at index 5. Hiding it shrinks the window to
        /// 300 and removes index 5 before index 4, so the first removal does not shift the second
        /// element out of place.
        /// </summary>
        private void TextAdvance_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            if (isAdvance)
            {
                textAdvance.Text = Properties.Resources.String_Advance_BackNormal;
                
                (this.Tag as MainWindow).Height = 350;
                MainStackPanel.Children.Insert(4, group_PlayStyle);
                MainStackPanel.Children.Insert(5, stackpanel_DownloadLimit);
            }
            else
            {
                (this.Tag as MainWindow).Height = 300;
                textAdvance.Text = Properties.Resources.String_Advance;
                MainStackPanel.Children.RemoveAt(5);
                MainStackPanel.Children.RemoveAt(4);
            }
            isAdvance = !isAdvance;
        }

        private void OnButtonPreviousClick(object sender, RoutedEventArgs e)
        {
            (this.Tag as MainWindow).Keyword_PreviousInput();
        }

        private void OnButtonDoneClick(object sender, RoutedEventArgs e)
        {
            if (textChannelName.Text.Length == 0)
            {
                string caption = Properties.Resources.String_MessageBox_ChannelName_Caption;
                string message = Properties.Resources.String_MessageBox_ChannelName_Message;
                MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Question);
            }
            else
            {
                // The limit must parse and fall within 1 to 3000: "abc", "0" or "3001" each show
                // the error and return before the channel is touched.
                int downloadInt = 0;
                bool parsed = int.TryParse(textbox_DownloadLimit.Text, out downloadInt);
                if (!parsed || downloadInt > 3000 || downloadInt < 1)
                {
                    string message = Properties.Resources.Keyword_String_Maximun_Search_ErrorMessage_Caption
                        + "\n" + Properties.Resources.Keyword_String_Maximun_Search_ErrorMessage_Message;
                    MessageBox.Show(message, "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                ChannelInfo channel = MyChannel;
                Hashtable ht = new Hashtable();

                // Stores the chosen search order under the "type" key; if no button is checked,
                // the table stays empty.
                if (rb1.IsChecked == true)
                {
                    ht.Add("type", "relevence");
                }
                else if (rb2.IsChecked == true)
                {
                    ht.Add("type", "latest");
                }
                else if (rb3.IsChecked == true)
                {
                    ht.Add("type", "interestingness");
                }

                channel.CustomizedData = ht;

                // UrlEncode escapes the keyword for the query string; for example "red car"
                // becomes "red+car".
                channel.ChannelURL = "http://www.flickr.com/search/?q=" + HttpUtility.UrlEncode(channel.Keyword) + "&w=all";
                channel.Name = textChannelName.Text;
                channel.DownloadLimit = downloadInt;
                channel.IsDelete = true;

                // The channel goes to the host before the hosting window is closed through Tag.
                m_host.SetChannelData(m_plugin, channel);

                (this.Tag as MainWindow).Close();
            }
        }

        /// <summary>
        /// Closes the hosting window without calling the host, so MyChannel is not submitted.
        /// </summary>
        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            (this.Tag as MainWindow).Close();
        }
        #endregion
    }
}
