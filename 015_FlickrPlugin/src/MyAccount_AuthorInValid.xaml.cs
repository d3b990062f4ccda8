/*
 * Dialog shown when a saved account's authorization is no longer valid. As soon as it loads, it
 * opens a modal My_login_fail window over itself with the invalid-authorization caption and
 * message. Close sets DialogResult to false, which ends the dialog and makes the opener's
 * ShowDialog return false. Next clears the channel's stored token and asks the MyAccount_Modify
 * window in Tag to check the channel again, so Tag must hold that type.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

using DigitalFrame.StructureDefine;
using DigitalFrame.PluginInterface;

namespace FlickrPlugin
{
    public partial class MyAccount_AuthorInValid : Window
    {
        private DFPlugin myPlugin = null;
        /// <summary>
        /// Starts as an empty channel; the opener replaces it with the channel being edited.
        /// </summary>
        private ChannelInfo _channel = new ChannelInfo();

        public DFPlugin m_plugin
        {
            get
            {
                return (this.myPlugin);
            }
            set
            {
                this.myPlugin = value;
            }
        }

        public ChannelInfo Channel
        {
            get { return _channel; }
            set { _channel = value; }
        }

        public MyAccount_AuthorInValid()
        {
            InitializeComponent();

            this.bnCancel.Content = FlickrPlugin.Properties.Resources.Button_Cancel;
            this.bnNext.Content = FlickrPlugin.Properties.Resources.Button_Next;
            this.textSubject.Text = FlickrPlugin.Properties.Resources.MyAccount_Authorized_InValid_Modify_Caption;
            this.textDescription.Text = FlickrPlugin.Properties.Resources.MyAccount_Authorized_InValid_Modify_Message;
            this.groupboxText.Header = FlickrPlugin.Properties.Resources.String_Flickr_Login;
            this.Loaded += new RoutedEventHandler(MyAccount_AuthorInValid_Loaded);
        }

        private void MyAccount_AuthorInValid_Loaded(object sender, RoutedEventArgs e)
        {
            //顯示帳號有問題訊息
            My_login_fail myfail = new My_login_fail();
            // With Owner set, CenterOwner places the message over this dialog. ShowDialog below
            // blocks the Loaded handler until the message is dismissed.
            myfail.Owner = this;
            myfail.m_plugin = this.m_plugin;
            myfail.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            
            //授權帳號有問題
            myfail.textCaption.Text = FlickrPlugin.Properties.Resources.MyAccount_Authorized_InValid_Caption;
            
            //訊息可能是您從Flickr.com 秘密撤回您的授權。 請至<A href="http://www.flickr.com/services/auth/">網頁</A>確認後，或重新授權您的帳號。
            myfail.textMessage.Text = FlickrPlugin.Properties.Resources.MyAccount_Authorized_InValid_Message;
            myfail.ShowDialog();
        }



		private void Header_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
		{
			this.DragMove();
		}

		private void OnButtonCloseClick(object sender, System.Windows.RoutedEventArgs e)
		{
			// Setting DialogResult on a window opened with ShowDialog closes it, and ShowDialog
			// returns false.
			DialogResult = false;
		}

        private void bnNextClick(object sender, RoutedEventArgs e)
        {
            //確認之前，要先取得所有相簿之資訊
            //重置此頻道之token，當重新授權時它會讀取新的Token.
            progressbar.Visibility = Visibility.Visible;
            // The token is removed before the recheck so the owner's ListAlbum stores a freshly
            // fetched token instead of keeping the old one.
            Channel.CustomizedData.Remove("token");

            ((MyAccount_Modify)Tag).ListAlbum(Channel);
        }
    }
}
