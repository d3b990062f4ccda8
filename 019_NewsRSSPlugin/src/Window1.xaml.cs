/*
 * Adds a news feed channel in two steps that share one window. In the first step, Next checks that
 * the typed address parses as an absolute URI. It then asks the plugin for the feed title on a
 * background thread. If a title comes back, the dispatcher swaps the first panel for a second one
 * with the title filled in as the channel name. In the second step, Next builds a ChannelInfo from
 * that panel and passes it to the host. The field result links the two steps: while it is null or
 * empty, Next runs the check again, and once it holds a title, Next saves. m_host and m_plugin
 * must be set before use, and m_plugin must be a PlugIn.
 */
using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;
using System;
using System.Collections;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace NewsRSSPlugin
{
    public partial class Window1 : Window
    {
        // 程式主平台
        private DFPluginHost myHost;
        public DFPluginHost m_host { get { return myHost; } set { myHost = value; } }
        // 外掛程式
        private DFPlugin myPlugin;
        public DFPlugin m_plugin { get { return myPlugin; } set { myPlugin = value; } }
        //channel info
        private ChannelInfo myCh = null;
        //檢查RSS連結的Thread
        private Thread checkThread = null;
        //儲存RSS title的地方
        string result = null;
        /// <summary>
        /// 新聞RSS新增頻道方法
        /// </summary>
        public Window1()
        {
            InitializeComponent();
            Loaded += Window1_Loaded;
        }

        /// <summary>
        /// 視窗初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window1_Loaded(object sender, RoutedEventArgs e)
        {
            this.Title = Properties.Resources.String_Title;
            bnCancel.Content = Properties.Resources.Button_Cancel;
            bnNext.Content = Properties.Resources.Button_Next;
            bnDefaultChannelName.Content = Properties.Resources.Button_Default;
            textTitle.Text = Properties.Resources.String_Title;
            textWebsiteTitle.Text = Properties.Resources.String_WebSite_Title;
            textWebsite.Focus();
            textWebsiteTitle2.Text = Properties.Resources.String_Website_Description;
            textChannelNameTitle.Text = Properties.Resources.String_Fill_ChannelName_Description;
        }
        /// <summary>
        /// 關閉視窗事件
        /// </summary>
        private void OnButtonCloseClick(object sender, RoutedEventArgs e)
        {
            if (checkThread != null) //當取消按鈕按下時，中斷檢查中的Thread。
            {
                // Stops a check that is still running before the window closes; the field is
                // cleared so the reference is not reused.
                checkThread.Abort();
                checkThread = null;
            }
            this.Close();
        }

        /// <summary>
        /// 視窗移動事件
        /// </summary>
        private void Header_PreviewMouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            this.DragMove();
        }
        /// <summary>
        /// 將拿到的RSS title設定為預設，做確認動作。
        /// </summary>
        private void bnNext_Click(object sender, RoutedEventArgs e)
        {

            // This branch is the first step. It also runs again after a failed check, because
            // CheckRSS leaves an empty string in result.
            if (result == null || result == string.Empty)
            {
                // Disabling Next keeps a second check from starting while one is in progress.
                bnNext.IsEnabled = false;
                progressbar.Visibility = Visibility.Visible;
                // A bare word with no scheme is not an absolute URI, so ValidateURL returns null
                // and the error message below is shown.
                string validUrl = ValidateURL(textWebsite.Text);
                if (validUrl == null)
                {
                    progressbar.Visibility = Visibility.Hidden;
                    progressbar.IsIndeterminate = false;
                    string caption = Properties.Resources.String_MessageBox_Invalid_RSS_Caption;
                    string message = Properties.Resources.String_MessageBox_Invalid_RSS_Message;
                    MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    bnNext.IsEnabled = true;
                    return;
                }
                // The lambda captures the normalized address, so the worker checks the same text
                // that passed validation.
                ThreadStart ts = () => { CheckRSS(validUrl); };
                checkThread = new Thread(ts);
                // As a background thread, the check does not keep the process alive after the
                // window and application exit.
                checkThread.IsBackground = true;
                checkThread.Start();
            }
            else
            {
                // In the second step, only an empty name blocks saving. The name starts as the
                // fetched title but may have been edited.
                if (textChannelName.Text.Length == 0)//檢查頻道名稱是否為空白
                {
                    string caption = Properties.Resources.String_MessageBox_ChannelName_Caption;
                    string message = Properties.Resources.String_MessageBox_ChannelName_Message;
                    MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Question);
                    return;
                }

                ChannelInfo newch = null;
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
                // textWebsite2 holds the address copied from the first step, and it is also stored
                // as ChannelURL below.
                newch.ImagePath = textWebsite2.Text;
                newch.Resource = PhotoResource.RSS;
                newch.Source = "News RSS";
                newch.PlayStyle = PLAYSTYLE.SEQUENCE;
                newch.AlbumMode = ALBUMMODE.INFORMATION;
                newch.AlbumClass = ALBUMCLASS.DYNAMIC;
                newch.ChannelURL = newch.ImagePath;
                newch.IsDelete = true;
                // Saves the fetched title under the key that the modify window's Default button
                // reads later.
                cus.Add("DefaultChannelName", this.result);
                newch.CustomizedData = cus;
                // The new channel goes to the host along with the plugin that owns it.
                m_host.SetChannelData(m_plugin, newch);
                Close();
            }
        }

        /// <summary>
        /// 檢查RSS連結。
        /// </summary>
        /// <param name="url">RSS連結</param>
        private void CheckRSS(string url)
        {
            // Runs on the worker thread. A title that is empty after trimming is treated as a feed
            // that could not be read.
            result = (m_plugin as PlugIn).getChannelTitle(url).Trim();
            if (result == string.Empty)
            {
                // Changes to controls are posted to the window's dispatcher because WPF controls
                // may only be touched from the thread that created them.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    progressbar.Visibility = Visibility.Hidden;
                    bnNext.IsEnabled = true;
                }));
                string caption = Properties.Resources.String_MessageBox_Invalid_RSS_Caption;
                string message = Properties.Resources.String_MessageBox_Invalid_RSS_Message;
                MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
            {
                // On success, the posted action hides the first panel and shows the second. It
                // fills in the name and website and relabels Next as Done, so the next click takes
                // the save branch.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    bnNext.IsEnabled = true;
                    progressbar.Visibility = Visibility.Hidden;
                    gridInit.Visibility = Visibility.Hidden;
                    gridSetting.Visibility = Visibility.Visible;
                    textChannelName.Text = result.Trim();
                    textWebsite2.Text = textWebsite.Text;
                    bnNext.Content = Properties.Resources.Button_Done;
                }));
            }
        }

        /// <summary>
        /// 回復頻道名稱為預設
        /// </summary>
        private void bnDefaultChannelName_Click(object sender, RoutedEventArgs e)
        {
            // Puts the fetched title back as the name, undoing any edits the user made in the
            // second step.
            textChannelName.Text = this.result;
        }
        /// <summary>
        /// 取代Sender裡面委派相關功能
        /// </summary>
        private delegate void UIAction();
        /// <summary>
        /// Returns the normalized absolute form of the text, or null when it cannot be parsed as an
        /// absolute URI.
        /// </summary>
        public string ValidateURL(string url)
        {
            Uri newUri;
            if (Uri.TryCreate(url, UriKind.Absolute, out newUri))
            {
                return newUri.AbsoluteUri;
            }
            else
            {
                return null;
            }
        }
    }
}
