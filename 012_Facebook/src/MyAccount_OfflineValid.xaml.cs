/*
 * Shows a window that, once it has loaded, opens a modal permission-failure dialog over itself and
 * hands that dialog the plugin. After that dialog closes, Next shows the progress bar and asks the
 * window stored in Tag, which must be a MyAccount_Modify, to list albums for Channel. The close
 * button ends the window with a false result.
 */
namespace Facebook
{
    using DigitalFrame.PluginInterface;
    using DigitalFrame.StructureDefine;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Threading;

    public partial class MyAccount_OfflineValid : Window
    {
        /// <summary>
        /// Starts as an empty ChannelInfo, so Channel is non-null until a caller replaces it.
        /// </summary>
        private ChannelInfo _channel = new ChannelInfo();
        private DFPlugin myPlugin;

        public MyAccount_OfflineValid()
        {
            this.InitializeComponent();
            this.bnCancel.Content = Facebook.Properties.Resources.Button_Cancel;
            this.bnNext.Content = Facebook.Properties.Resources.Button_Next;
            this.textSubject.Text = Facebook.Properties.Resources.MyAccount_String_Login_Header_2;
            this.textDescription.Text = Facebook.Properties.Resources.MyAccount_String_Login_Description_21;
            // The permission dialog opens from Loaded rather than here, so this window already
            // exists on screen to act as its Owner.
            this.Loaded += new RoutedEventHandler(this.MyAccount_AuthorInValid_Loaded);
        }

        private void bnNextClick(object sender, RoutedEventArgs e)
        {
            // The progress bar is shown before the album request and is not hidden here.
            this.progressbar.Visibility = Visibility.Visible;
            ((MyAccount_Modify) base.Tag).ListAlbum(this.Channel);
        }

        private void Header_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            base.DragMove();
        }

        private void MyAccount_AuthorInValid_Loaded(object sender, RoutedEventArgs e)
        {
            new My_login_fail_permission { Owner = this, m_plugin = this.m_plugin, WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog();
        }

        private void OnButtonCloseClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and makes that call
            // return false.
            base.DialogResult = false;
        }

        public DigitalFrame.StructureDefine.ChannelInfo Channel
        {
            get
            {
                return this._channel;
            }
            set
            {
                this._channel = value;
            }
        }

        public DFPlugin m_plugin
        {
            get
            {
                return this.myPlugin;
            }
            set
            {
                this.myPlugin = value;
            }
        }
    }
}
