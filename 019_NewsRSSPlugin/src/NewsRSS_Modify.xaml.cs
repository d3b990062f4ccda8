/*
 * Lets the user edit an existing news feed channel's name and website. The caller sets m_host and
 * m_plugin, then calls setChannel so the form is filled and the channel is kept for saving. Done
 * rebuilds that channel's fields from the text boxes and hands it to the host, while Default
 * restores the name stored in the channel's custom data when it was first added. Cancel and the
 * close button close the window without saving.
 */
using System.Windows;
using System.Windows.Media.Animation;
using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;
using System.Windows.Threading;
using System.Collections;

namespace NewsRSSPlugin
{
    public partial class NewsRss_Modify : Window
    {

        // 程式主平台
        private DFPluginHost myHost;
        /// <summary>
        /// Read by bnDoneClick when saving, so it must be assigned before the user presses Done.
        /// </summary>
        public DFPluginHost m_host { get { return myHost; } set { myHost = value; } }
        // 外掛程式
        private DFPlugin myPlugin;
        /// <summary>
        /// Passed back to the host together with the channel so the host knows which plugin owns
        /// it.
        /// </summary>
        public DFPlugin m_plugin { get { return myPlugin; } set { myPlugin = value; } }
        //Channel Info
        private ChannelInfo myCh = null;

        /// <summary>
        /// 頻道修改方法
        /// </summary>
        public NewsRss_Modify()
        {
            InitializeComponent();
            Loaded += NewsRss_Modify_Loaded;
        }

        /// <summary>
        /// 視窗初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NewsRss_Modify_Loaded(object sender, RoutedEventArgs e)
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
        /// <summary>
        /// 視窗移動事件
        /// </summary>
        private void Header_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            this.DragMove();
        }
        /// <summary>
        /// 關閉視窗事件
        /// </summary>
        private void OnButtonCloseClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// 設定頻道資料
        /// </summary>
        /// <param name="ch">頻道資料</param>
        public void setChannel(ChannelInfo ch)
        {
            // Keeping the channel here lets Done update this same object and lets the Default
            // button read its stored default name; setChannel must run before either button is
            // used.
            myCh = ch;
            // The header shows the resource prefix followed by the current channel name.
            textTitle.Text = Properties.Resources.Modify_Window_Title + ch.Name;
            textWebsite.Text = ch.ChannelURL;
            textChannelName.Text = ch.Name;
        }

        /// <summary>
        /// Default Title按鈕事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bnDefaultChannelNameClick(object sender, RoutedEventArgs e)
        {
            // The value under this key is the feed title that Window1 saved when the channel was
            // created, so the name goes back to that title.
            textChannelName.Text = myCh.CustomizedData["DefaultChannelName"] as string;
        }
        /// <summary>
        /// 取消按鈕事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bnCancelClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// 完成按鈕事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bnDoneClick(object sender, RoutedEventArgs e)
        {
            // Only the length is checked, so a name made of spaces is accepted while an empty one
            // stops the save.
            if (textChannelName.Text.Length == 0)//檢查頻道名稱是否為空白
            {
                string caption = Properties.Resources.String_MessageBox_ChannelName_Caption;
                string message = Properties.Resources.String_MessageBox_ChannelName_Message;
                MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Question);
                return;
            }

            // Reusing the existing object and its custom data keeps the stored default name; a
            // fresh channel and an empty table are used only when setChannel was never called.
            ChannelInfo newch = myCh;
            Hashtable cus = null;
            if (myCh != null)
            {
                newch = myCh;
                cus = myCh.CustomizedData;
            }
            else
            {
                newch = new ChannelInfo();
                cus = new Hashtable();
            }
            newch.Name = textChannelName.Text;
            // The edited website is written to ImagePath and then copied to ChannelURL below, so
            // both hold the same address.
            newch.ImagePath = textWebsite.Text;
            newch.Resource = PhotoResource.RSS;
            newch.Source = "News RSS";
            newch.PlayStyle = PLAYSTYLE.SEQUENCE;
            newch.AlbumMode = ALBUMMODE.INFORMATION;
            newch.AlbumClass = ALBUMCLASS.DYNAMIC;
            newch.ChannelURL = newch.ImagePath;
            // Sets IsDelete to true for the saved channel, the same value Window1 uses when it
            // adds one.
            newch.IsDelete = true;
            newch.CustomizedData = cus;
            // The host receives the updated channel before the window closes.
            m_host.SetChannelData(m_plugin, newch);
            this.Close();
        }
    }
}
