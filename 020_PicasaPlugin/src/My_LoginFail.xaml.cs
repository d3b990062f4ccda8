/*
 * Re-prompts for a Picasa account password after a failed login and checks the new credentials on
 * a background thread, posting the result back to the UI thread. setInformation fills the labels
 * and prefills the account, Next starts checkAccount, and checkAccount calls the plugin's
 * CheckValid. The caller must set m_plugin to a PlugIn and Tag to a My_Modify, because
 * checkAccount relies on both. windowClosed lets a success that arrives after Cancel be ignored.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using DigitalFrame.PluginInterface;
using System.Threading;

namespace PicasaPlugin
{
    /// <summary>
    /// My_LoginFail.xaml 的互動邏輯
    /// </summary>
    public partial class My_LoginFail : System.Windows.Window
    {
        /// <summary>
        /// checkAccount converts this with "as PlugIn" and calls CheckValid on the result, so any
        /// other DFPlugin type gives null there and the call throws.
        /// </summary>
        private DFPlugin myPlugin = null;
        public DFPlugin m_plugin
        {
            get { return myPlugin; }
            set { myPlugin = value; }
        }

        private Thread checkAccountThread = null;
        /// <summary>
        /// Written by the Closed handler and read inside dispatched callbacks, so both accesses run
        /// on the UI thread.
        /// </summary>
        private bool windowClosed;

        public My_LoginFail()
        {
            InitializeComponent();
            this.Closed += delegate { windowClosed = true; };
        }

        //讓視窗可以往上拖
        private void Header_PreviewMouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            this.DragMove();
        }

        //xml內顯示的詞(可以做語言切換)
        public void setInformation(DigitalFrame.StructureDefine.ChannelInfo ch)
        {
            this.textTitle.Text = Properties.Resources.String_Modify_Source;
            this.textSubTitle.Text = Properties.Resources.MyAccount_LoginFail_Error_Title;
            this.textGoogle.Text = Properties.Resources.MyAccount_LoginFail_Error_SubTitle;
            this.textAccountDescription.Text = Properties.Resources.MyAccount_String_Email_Title;
            this.textPasswordDescription.Text = Properties.Resources.MyAccount_String_Password_Title;

            // Only the account is prefilled, so the user has to type the password again.
            this.textAccount.Text = ch.Account;
            this.bnCancel.Content = Properties.Resources.Button_Cancel;
            this.bnNext.Content = Properties.Resources.Button_Next;
        }

        private void OnButtonNextClick(object sender, RoutedEventArgs e)
        {
            if (checkAccountThread != null)
                checkAccountThread = null;

            // A fresh ChannelInfo is checked, so the channel held by Tag is left alone unless the
            // check succeeds.
            DigitalFrame.StructureDefine.ChannelInfo channel = new DigitalFrame.StructureDefine.ChannelInfo();
            channel.Account = textAccount.Text;
            channel.Password = textPassword.Password;
            channel.AlbumMode = DigitalFrame.StructureDefine.ALBUMMODE.MYALBUM;
            channel.Resource = DigitalFrame.StructureDefine.PhotoResource.Picasa;

            //進行確認
            progressBar.Visibility = Visibility.Visible;
            // Next stays disabled until the result comes back, so only one check runs at a time.
            bnNext.IsEnabled = false;
            ThreadStart checkAccountThread_func = delegate() { checkAccount(channel); };
            checkAccountThread = new Thread(checkAccountThread_func);
            // A background thread does not keep the process alive if the application exits while a
            // check is pending.
            checkAccountThread.IsBackground = true;
            checkAccountThread.Start();
        }

        //把check結果部分分開來(獨立出來)
        private void checkAccount(DigitalFrame.StructureDefine.ChannelInfo channel)
        {
            // CheckValid blocks this worker thread, not the UI. Only three status codes are
            // handled, so for any other code the progress bar stays visible and Next stays
            // disabled.
            int statusCode = (myPlugin as PlugIn).CheckValid(channel);
            switch (statusCode)
            {
                //驗證成功
                case 0x8100:
                    // The controls belong to the UI thread, so each result is posted there with
                    // BeginInvoke.
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
                    {
                        // A check that ends after Cancel closed the dialog changes nothing.
                        if (windowClosed)
                        {
                            return;
                        }
                        // Only on success is the typed password written into the My_Modify
                        // window's channel, read from the box on the UI thread.
                        progressBar.Visibility = Visibility.Collapsed;
                        ((My_Modify)this.Tag).MyChannel.Password = textPassword.Password;
                        // Setting DialogResult needs the window to have been opened with
                        // ShowDialog, and it returns true to that caller.
                        this.DialogResult = true;
                        this.Close();
                    });
                    break;

                //登入失敗
                case 0x8106:
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
                    {
                        progressBar.Visibility = Visibility.Collapsed;
                        bnNext.IsEnabled = true;
                        // Clearing the password and re-enabling Next lets the user retry with the
                        // same account.
                        textPassword.Password = null;
                    });
                    break;

                //無法連到伺服器
                case 0x8102:
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
                    {
                        progressBar.Visibility = Visibility.Collapsed;
                        bnNext.IsEnabled = true;
                        string msgCaption = Properties.Resources.String_MessageBox_Connect_Fail_Caption;
                        string msgMessage = Properties.Resources.String_MessageBox_Connect_Fail_Message;
                        // Next is already re-enabled, so the user can try again after closing the
                        // message.
                        MessageBox.Show(msgMessage, msgCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                    });
                    break;
            }//end switch
        }//end func

        //取消鈕
        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            // Returns false to the ShowDialog caller, and the channel in Tag stays unchanged.
            this.DialogResult = false; //結束(叉叉)
            this.Close();
        }
    }
}
