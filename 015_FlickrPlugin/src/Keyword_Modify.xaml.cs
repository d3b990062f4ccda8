/*
 * Edits an existing Flickr keyword channel in a movable window. Setting MyChannel, directly or
 * through SetChannelInfo, loads the sort type from CustomizedData["type"] into three radio buttons
 * and fills the title, name, keyword and download limit. Done checks that the name is not empty
 * and that the limit is a whole number from 1 to 3000, writes the type string, name and limit back
 * into the channel, hands it to m_host.SetChannelData and closes. m_host and m_plugin must be set
 * before Done is pressed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;

namespace FlickrPlugin
{
    /// <summary>
    /// Interaction logic for Keyword_Modify.xaml
    /// </summary>
    public partial class Keyword_Modify : System.Windows.Window
    {
        #region Properties

        private DFPluginHost myHost;
        private DFPlugin myPlugin;

        /// <summary>
        /// 宿主設定
        /// </summary>
        public DFPluginHost m_host
        {
            get
            {
                return myHost;
            }
            set
            {
                myHost = value;
            }
        }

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

        private ChannelInfo _channel;

        /// <summary>
        /// 外部傳入的ChannelInfo
        /// </summary>
        public ChannelInfo MyChannel
        {
            set
            {
                _channel = value;

                // The three type strings map to rb1, rb2 and rb3; any other value leaves rb1
                // checked from the constructor.
                if ((string)_channel.CustomizedData["type"] == "relevence")
                {
                    rb1.IsChecked = true;
                }
                else if ((string)_channel.CustomizedData["type"] == "latest")
                {
                    rb2.IsChecked = true;
                }
                else if ((string)_channel.CustomizedData["type"] == "interestingness")
                {
                    rb3.IsChecked = true;
                }

                textTitle.Text = Properties.Resources.String_ModifyChannel_Title + _channel.Name;
                textChannelName.Text = _channel.Name;
                // The keyword is shown only; Done never reads it back, so this window cannot
                // change it.
                textKeyword.Text = _channel.Keyword;
                textbox_DownloadLimit.Text = _channel.DownloadLimit.ToString();
            }
            get
            {
                return _channel;
            }
        }

        #endregion

        public Keyword_Modify()
        {
            InitializeComponent();
            this.Title = Properties.Resources.String_ModifyChannel_Channel_Source;
            textSourceTitle.Text = Properties.Resources.String_ModifyChannel_Channel_Source_Title;
            textSource.Text = Properties.Resources.String_ModifyChannel_Channel_Source;

            textCategoryTitle.Text = Properties.Resources.String_Subcription_Type;
            textCategory.Text = Properties.Resources.String_Type_Keyword;

            textKeywordTitle.Text = Properties.Resources.Keyword_Keyword_Subscription;
            textChannelNameTitle.Text = Properties.Resources.String_Fill_ChannelName;

            groupbox.Header = Properties.Resources.GroupBox_PlayStyle_Header;

            rb1.Content = Properties.Resources.Keyword_RadioButton_Related;
            rb2.Content = Properties.Resources.Keyword_RadioButton_Recent;
            rb3.Content = Properties.Resources.Keyword_RadioButton_Interesting;

            // Default choice, kept when the channel's type matches none of the three strings.
            rb1.IsChecked = true;

            bnDefaultName.Content = Properties.Resources.Button_Default;
            bnDone.Content = Properties.Resources.Button_Confirm;
            bnCancel.Content = Properties.Resources.Button_Cancel;

            text_DownloadLimit.Text = Properties.Resources.Keyword_String_Maximun_Search;
        }

        /// <summary>
        /// 外部傳入的ChannelInfo
        /// </summary>
        /// <param name="channel"></param>
        public void SetChannelInfo(ChannelInfo channel)
        {
            MyChannel = channel;
        }

        #region Event Handler

        private void Header_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // Called from a left-button press on the header, which DragMove requires in order to
            // start dragging the window.
            this.DragMove();
        }

        private void OnButtonCloseClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void bnDefaultName_Click(object sender, RoutedEventArgs e)
        {
            // Default name is the keyword plus " in Flickr", e.g. "sunset in Flickr".
            textChannelName.Text = this.MyChannel.Keyword + " in Flickr";
        }

        private void bnDone_Click(object sender, RoutedEventArgs e)
        {
            if (textChannelName.Text.Length == 0)
            {
                string Caption = Properties.Resources.String_MessageBox_ChannelName_Caption;
                string Message = Properties.Resources.String_MessageBox_ChannelName_Message;
                System.Windows.MessageBoxResult result = System.Windows.MessageBox.Show(Message, Caption,
                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Question);
            }
            else
            {
                int intDownloadLimit = 0;
                // "abc" fails to parse, "0" is below 1 and "5000" is above 3000, so all three are
                // rejected; "3000" is accepted.
                bool parseResult = Int32.TryParse(textbox_DownloadLimit.Text, out intDownloadLimit);
                if ((parseResult == false) || (intDownloadLimit > 3000) || (intDownloadLimit < 1))
                {
                    string errorMessage = Properties.Resources.Keyword_String_Maximun_Search_ErrorMessage_Caption + "\n" + Properties.Resources.Keyword_String_Maximun_Search_ErrorMessage_Message;
                    MessageBox.Show(errorMessage, "", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                ChannelInfo ChannelModify = this.MyChannel;

                // Writes the same three strings the MyChannel setter recognizes, so a saved choice
                // is selected again when the channel is reopened.
                if (rb1.IsChecked == true)
                {
                    ChannelModify.CustomizedData["type"] = "relevence";
                }
                else if (rb2.IsChecked == true)
                {
                    ChannelModify.CustomizedData["type"] = "latest";
                }
                else if (rb3.IsChecked == true)
                {
                    ChannelModify.CustomizedData["type"] = "interestingness";
                }

                ChannelModify.Name = this.textChannelName.Text;
                ChannelModify.DownloadLimit = intDownloadLimit;

                // Only the type, name and limit change before the channel goes back to the host.
                m_host.SetChannelData(m_plugin, ChannelModify);

                this.Close();
            }
        }
        #endregion
    }
}
