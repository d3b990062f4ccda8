/*
 * Edits an existing Picasa keyword-search channel. Assigning MyChannel immediately copies its play
 * style, name, keyword and download limit into the controls, so it must be set after construction
 * and before the window is shown. On Done, the name and download limit are validated. Then the
 * play style, limit and name are written into that same ChannelInfo, which is passed to the host
 * with SetChannelData before the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DigitalFrame.PluginInterface;

using DigitalFrame.StructureDefine;

namespace PicasaPlugin
{
    /// <summary>
    /// Interaction logic for Keyword_Modify.xaml
    /// </summary>
    public partial class Keyword_Modify : System.Windows.Window
    {
        private DFPluginHost myHost;
        public DFPluginHost m_host
        {
            get { return myHost; }
            set { myHost = value; }
        }


        private DFPlugin myPlugin;
        public DFPlugin m_plugin
        {
            get { return myPlugin; }
            set { myPlugin = value; }
        }

        private ChannelInfo _channel;

        public ChannelInfo MyChannel
        {
            get { return _channel; }
            // The setter fills the controls as a side effect, so assigning null throws at the
            // first property read.
            set
            {
                _channel = value;

                // Play styles other than these two leave the radio buttons as they were.
                switch (_channel.PlayStyle)
                {
                    case PLAYSTYLE.SEQUENCE:
                        rb_PlaySequence.IsChecked = true;
                        break;
                    case PLAYSTYLE.RANDOM:
                        rb_PlayRandom_byAlbum.IsChecked = true;
                        break;
                }                

                textTitle.Text = Properties.Resources.String_Modify_Window_Title + _channel.Name;
                textChannelName.Text = _channel.Name;
                textKeyword.Text = _channel.Keyword;

                textbox_DownloadLimit.Text = _channel.DownloadLimit.ToString();
            }
        }


        /// <summary>
        /// Only the localized labels are set here. Channel data arrives later through MyChannel.
        /// </summary>
        public Keyword_Modify()
        {
            InitializeComponent();

            #region LanguageTransformer
            this.Title = Properties.Resources.String_Plugin_Name;
            textSourceDescription.Text = Properties.Resources.String_Modify_Source_Description;
            textSource.Text = Properties.Resources.String_Modify_Source;
            textTypeDescribe.Text = Properties.Resources.String_Subcribe_Type;
            textType.Text = Properties.Resources.String_Type_Keyword;

            textKeywordDescribe.Text = Properties.Resources.Keyword_String_Keyword_Description;

            group.Header = Properties.Resources.GroupBox_PlayStyle_Header;
            rb_PlaySequence.Content = Properties.Resources.RadioButton_PlayStyle_Sequence;
            rb_PlayRandom_byAlbum.Content = Properties.Resources.RadioButton_PlayStyle_RandomByAlbum;

            text_DownloadLimit.Text = Properties.Resources.Keyword_String_Maximun_Search;

            buttonCancel.Content = Properties.Resources.Button_Cancel;
            buttonDefault.Content = Properties.Resources.Button_Default;
            buttonDone.Content = Properties.Resources.Button_Confirm;

            textChannelNameDescription.Text = Properties.Resources.String_Fill_Channel_Name;

            #endregion
        }

        /// <summary>
        /// The suggestion uses the channel's stored Keyword rather than the current text of
        /// textKeyword. For example, the keyword "sunset" gives "sunset in Picasa".
        /// </summary>
        private void OnDefaultButtonClick(object sender, RoutedEventArgs e)
        {
            textChannelName.Text = this.MyChannel.Keyword + " in Picasa";
        }

        #region 视窗事件处理

        /// <summary>
        /// Lets the header drag the whole window.
        /// </summary>
        void Header_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            this.DragMove();
        }

        private void OnButtonDoneClick(object sender, RoutedEventArgs e)
        {
            if (textChannelName.Text.Length == 0)
            {
                String captionStr = Properties.Resources.String_MessageBox_ChannelName_Caption;
                String messageStr = Properties.Resources.String_MessageBox_ChannelName_Message;

                MessageBox.Show(messageStr, captionStr, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            

            int downloadLimit = 0;

            // TryParse rejects empty input, text and values outside the Int32 range; it also sets
            // downloadLimit to 0 on failure, which the range test would reject as well.
            bool parsed = Int32.TryParse(this.textbox_DownloadLimit.Text, out downloadLimit);

            // The accepted range is 1 to 1000 inclusive. "1000" passes, while "0", "1001" and
            // "abc" show the error and nothing is saved.
            if (!parsed || downloadLimit > 1000 || downloadLimit < 1)
            {

                String str = Properties.Resources.Keyword_String_Maximun_Search_ErrorMessage_Caption + "\n" + Properties.Resources.Keyword_String_Maximun_Search_ErrorMessage_Message;

                MessageBox.Show(str,"", MessageBoxButton.OK, MessageBoxImage.Exclamation);

                return;
            }
           


            // This is the same object as MyChannel, so the changes below modify the caller's
            // channel in place. Only the play style, download limit and name are written.
            ChannelInfo channel = this.MyChannel;


            // If neither radio button is checked, the previous PlayStyle is kept.
            if ((bool)rb_PlaySequence.IsChecked)
            {
                channel.PlayStyle = PLAYSTYLE.SEQUENCE;
            }

            if ((bool)rb_PlayRandom_byAlbum.IsChecked)
            {
                channel.PlayStyle = PLAYSTYLE.RANDOM;
            }

            channel.DownloadLimit = downloadLimit;

            channel.Name = textChannelName.Text;

            // The host receives the updated channel and this plugin, and the window closes after
            // the call returns.
            this.m_host.SetChannelData(this.m_plugin, channel);
             
            this.Close();
        }

        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion
    }
}
